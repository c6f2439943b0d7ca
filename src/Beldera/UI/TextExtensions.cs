namespace Beldera.UI {
	using TMPro;

	public static class TextExtensions {

		/// <summary>
		/// Sets a text written in the translation form "text|arg1,arg2": the arguments after '|' fill
		/// {0}, {1}... in the text. A text without '|' is set as it is.
		/// </summary>
		public static void SetTranslatedText(this TMP_Text label, string text) {
			int bar = text.IndexOf('|');
			label.SetText(bar < 0 ? text : string.Format(text.Substring(0, bar), text.Substring(bar + 1).Split(',')));
		}
	}
}
