using System;
using UnityEngine;

/// <summary>
/// Gives the text to show for a game text. Texts are written in English; a text may carry its
/// arguments after "|" ("{0} friend(s) joined|2"), which fill its {0}, {1}, ... in order.
/// </summary>
public class LanguageManager : Singleton<LanguageManager>
{
	public string Translated(string text)
	{
		if (text == null || !text.Contains("|"))
		{
			return text;
		}
		int bar = text.IndexOf('|');
		return string.Format(text.Substring(0, bar), text.Substring(bar + 1).Split(','));
	}
}
