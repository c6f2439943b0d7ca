using System;
using System.Collections.Generic;
using UnityEngine;

namespace Confirmator
{
	/// <summary>
	/// One dialog waiting in the queue: its texts and what its two buttons do.
	/// </summary>
	public class Confirmation
	{
		public string title;
		public string text;
		public string cancelText;
		public string okText;
		public Action okAction;
		public Action cancelAction;
	}

	/// <summary>
	/// Shows dialogs one at a time: Confirm (two buttons) and Info (one button). A text "fmt|a,b"
	/// fills {0}, {1} of fmt with a and b. The window's buttons call Ok and Cancel.
	/// </summary>
	public class ConfirmationManager : MonoBehaviour
	{
		public static ConfirmationManager instance;

		public GameObject window;

		protected Queue<Confirmation> que = new Queue<Confirmation>();
		protected Confirmation current;
		protected Action cancelAction;
		protected Action okAction;

		bool shown = false;

		public void OnEnable()
		{
			instance = this;
		}

		public void Confirm(string title, string text, string cancelText, string okText, Action onOk, Action onCancel)
		{
			que.Enqueue(new Confirmation() { title = title, text = Format(text), cancelText = cancelText, okText = okText, okAction = onOk, cancelAction = onCancel });
			if (current == null)
			{
				ShowNext();
			}
		}

		public void Info(string title, string text, string okText, Action onOk = null)
		{
			Confirm(title, text, null, okText, onOk, null);
		}

		public static string Format(string text)
		{
			var parts = text.Split(new char[] { '|' }, 2);
			return parts.Length == 1 ? text : string.Format(parts[0], parts[1].Split(','));
		}

		void ShowNext()
		{
			current = que.Count > 0 ? que.Dequeue() : null;
			if (current == null)
			{
				return;
			}
			okAction = current.okAction;
			cancelAction = current.cancelAction;
			Debug.LogFormat("#confirm# {0}: {1} [{2}] [{3}]", current.title, current.text, current.cancelText, current.okText);
			showConfirm();
		}

		/// <summary>
		/// The OK button.
		/// </summary>
		public void Ok()
		{
			Close(okAction);
		}

		/// <summary>
		/// The cancel button.
		/// </summary>
		public void Cancel()
		{
			Close(cancelAction);
		}

		void Close(Action action)
		{
			hideConfirm();
			okAction = null;
			cancelAction = null;
			current = null;
			if (action != null)
			{
				action();
			}
			ShowNext();
		}

		protected void showConfirm()
		{
			shown = true;
			animateWindow(0.3f);
		}

		protected void hideConfirm()
		{
			shown = false;
			animateWindow(0.3f);
		}

		/// <summary>
		/// Brings the window to its shown or hidden state; time is the animation's length (nothing is
		/// animated here, the window is switched).
		/// </summary>
		protected void animateWindow(float time)
		{
			var target = window != null ? window : (transform.childCount > 0 ? transform.GetChild(0).gameObject : null);
			if (target != null)
			{
				target.SetActive(shown);
			}
		}
	}
}
