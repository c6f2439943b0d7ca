/*
 * Collects the ids of screenshots uploaded through Debugger, so the next report can carry them as
 * one comma-separated string. MakeScreenshot disables the send button until the upload callback
 * runs, keeps only non-empty ids and shows their count. ClearCache empties the list once a report
 * has been sent.
 */
namespace Beldera.Gameserver.Debugger {
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class ScreenhotManager: MonoBehaviour {

		public TMP_Text screenshotCount;

		public Button resetButton;

		public Button sendButton;

		public static ScreenhotManager instance;

		public void Awake() {
			instance = this;
		}

		List<string> ids = new List<string>();


		public void MakeScreenshot() {
			sendButton.interactable = false;
			Debugger.Instance.SendScreenShot(
				GameserverManager.LocalUser.name,
				(string nextId) => {
					if (!string.IsNullOrEmpty(nextId)) {
						ids.Add(nextId);
						resetButton.interactable = true;
					}
					sendButton.interactable = true;
					if(screenshotCount != null)screenshotCount.text = (ids.Count).ToString();
				}
			);
		}


		public void ClearCache() {
			ids.Clear();
			resetButton.interactable = false;
			if (screenshotCount != null) screenshotCount.text = "";
		}

		public string GetScreenshots() {
			return string.Join(",", ids.ToArray());
		}
	}
}
