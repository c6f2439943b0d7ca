namespace Popup {
	using System;
	using System.Collections.Generic;
	using Beldera.UI;
	using TMPro;
	using UnityEngine;

	/// <summary>
	/// The popup that shows one content panel at a time under its header. ShowPopup opens a panel and
	/// Back returns to the panel shown before it, or closes the popup after the first one.
	/// </summary>
	public class PopupWindow : MonoBehaviour {

		public static PopupWindow instance;

		public TMP_Text headerText;

		class Page {
			public GameObject content;
			public string title;
		}

		Stack<Page> history = new Stack<Page>();

		void Awake() {
			instance = this;
		}

		/// <summary>
		/// The title is a translated text ("text|args"). With keepHistory false the panels shown before
		/// are dropped, so Back closes the popup. onShow gets the shown panel.
		/// </summary>
		public void ShowPopup(GameObject content, string title, bool keepHistory, Action<GameObject> onShow) {
			if (history.Count > 0) history.Peek().content.SetActive(false);
			if (!keepHistory) history.Clear();
			history.Push(new Page { content = content, title = title });
			gameObject.SetActive(true);
			headerText.SetTranslatedText(title);
			content.SetActive(true);
			if (onShow != null) onShow(content);
		}

		public void Back() {
			if (history.Count == 0) return;
			history.Pop().content.SetActive(false);
			if (history.Count == 0) {
				gameObject.SetActive(false);
				return;
			}
			var page = history.Peek();
			headerText.SetTranslatedText(page.title);
			page.content.SetActive(true);
		}
	}
}
