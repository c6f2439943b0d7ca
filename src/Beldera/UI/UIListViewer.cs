namespace Beldera.UI {
	using System;
	using UnityEngine;

	/// <summary>
	/// A list of entries shown under this object. Each entry is a child object, named after the list
	/// and its place in it (for example "Reports/1"), whose UIListEntry holds its texts and what its
	/// open and vote buttons do.
	/// </summary>
	public class UIListViewer : MonoBehaviour {

		public float entryHeight = 60f;

		/// <summary>
		/// Height of the list's content, set by AutoResize to fit the entries.
		/// </summary>
		public float height;

		int count = 0;

		public void Empty() {
			foreach (Transform entry in transform) {
				entry.SetParent(null);
				Destroy(entry.gameObject);
			}
			count = 0;
		}

		public void Add(string text, Action onOpen) {
			Add(text, "", "", Color.white, onOpen, null);
		}

		public void Add(string text, string votes, Action onVote) {
			Add(text, "", votes, Color.white, null, onVote);
		}

		public void Add(string text, string status, string votes, Color color, Action onOpen, Action onVote) {
			var entry = new GameObject(name + "/" + ++count).AddComponent<UIListEntry>();
			entry.transform.SetParent(transform, false);
			entry.text = text;
			entry.status = status;
			entry.votes = votes;
			entry.color = color;
			entry.onOpen = onOpen;
			entry.onVote = onVote;
		}

		public void AutoResize() {
			height = count * entryHeight;
		}
	}

	/// <summary>
	/// One entry of a UIListViewer: its text, status (in its colour) and vote count, and its buttons.
	/// </summary>
	public class UIListEntry : MonoBehaviour {
		public string text;
		public string status;
		public string votes;
		public Color color;
		public Action onOpen;
		public Action onVote;

		public void Open() {
			if (onOpen != null) onOpen();
		}

		public void Vote() {
			if (onVote != null) onVote();
		}
	}
}
