/*
 * Fills the detail popup for one report: its decoded text, author, translated status in its
 * colour, one button per screenshot, and its comments. The comments are the reports fetched with
 * this report's id as subreports. Voting on a comment toggles the local user's vote and redraws
 * the whole view a second later through Reload. ShowAdd reuses the add form in comment mode, with
 * subreport set to this report's id.
 */
namespace Beldera.Gameserver.Debugger {
	using System.Linq;
	using RestSharp.Contrib;
	using TMPro;
	using Beldera.UI;
	using Popup;
	using UnityEngine;
	using UnityEngine.UI;

	public class UIReportDetail: MonoBehaviour {
		public TMP_Text description;
		public TMP_Text author;
		public TMP_Text status;

		public UIListViewer comments;
		public UIListViewer screenshots;

		public UIReportAdd addWindow;
		public ScreenshotViewer screenshotViewer;

		Report actual;

		public void ShowReport(Report report) {
			actual = report;
			// The report text is HTML-decoded before display.
			description.SetText(HttpUtility.HtmlDecode(report.text));
			author.SetText(report.author);
			status.SetTranslatedText(report.status);
			status.color = report.GetStatusColor();

			screenshots.Empty();
			// Screenshot buttons are labelled img1, img2 and so on in list order; a report with no
			// screenshots shows none.
			int id = 1;
			if (report.screenshots != null) {
				foreach (var screenshot in report.screenshots) {
					string screenshotUrl = screenshot;
					screenshots.Add("img" + id++,
						() => {
							PopupWindow.instance.ShowPopup(screenshotViewer.gameObject, "Screenshot", true,
								popup => {
									var viewer = popup.GetComponent<ScreenshotViewer>();
									viewer.ShowScreenshot(screenshotUrl);
								}
							);
						}
					);
				}
			}

			Debugger.Instance.GetReports(
				(Reports result) => {
					comments.Empty();
					foreach (var comment in result.reports) {
						var shownComment = comment;
						comments.Add("<b>" + shownComment.author + ": </b>" + shownComment.text,
							shownComment.votes.Length.ToString(),
							()=>{
								//vote
								int status = shownComment.votes.Contains(GameserverManager.LocalUser.name) ? 0 : 1;
								// Same toggle as the report list: 0 when the local user's name is
								// already in votes, 1 otherwise.
								Debugger.Instance.VoteForReport(shownComment.id, GameserverManager.LocalUser.name, status);
								Invoke("Reload", 1);
							}
						);
					}
					comments.AutoResize();
				}, report.id, 0
			);
		}

		void Reload() {
			ShowReport(actual);
		}

		public void ShowAdd() {
			PopupWindow.instance.ShowPopup(addWindow.gameObject, "Add comment", true,
				popup => {
					var add = popup.GetComponent<UIReportAdd>();
					add.subreport = actual.id;
					// The name field only shows which report is answered; UIReportAdd sends an
					// empty name for comments.
					add.nameField.text = "Reply to " + actual.name;
					add.nameField.interactable = false;
					add.btn.interactable = true;
				}
			);
		}
	}
}
