/*
 * Form that files either a new report or, when subreport holds a report id, a comment on that
 * report through Debugger.SendReport, then closes its popup after a second.
 */
namespace Beldera.Gameserver.Debugger {
	using Beldera.UI;
	using Popup;
	using RestSharp.Contrib;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class UIReportAdd: MonoBehaviour {
		public int category = 0;
		public int subreport = 0;

		public TMP_InputField nameField;
		public TMP_InputField descritpionField;

		public Button btn;
		public void Send() {
			// && binds before ||, so a new report (subreport 0) needs a name and a comment needs a
			// description. Comments send an empty name.
			if (!string.IsNullOrEmpty(nameField.text) && subreport == 0 || subreport != 0 && !string.IsNullOrEmpty(descritpionField.text)) {
				Debugger.Instance.SendReport(
					subreport == 0 ? nameField.text : string.Empty,
					descritpionField.text,
					GameserverManager.LocalUser.name,
					category,
					subreport,
					ScreenhotManager.instance == null ? "" : ScreenhotManager.instance.GetScreenshots()
				);
				btn.interactable = false;
				if (ScreenhotManager.instance != null) ScreenhotManager.instance.ClearCache();
				Invoke("Autoback", 1f);
			}
		}

		public void Autoback() {
			PopupWindow.instance.Back();
		}

	}
}
