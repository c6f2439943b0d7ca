/*
 * Lists the top-level reports of one category, remembered in actual, with status, vote count and
 * status colour on each row. Clicking a row opens its detail popup; the row's vote button toggles
 * the local user's vote and reloads the list a second later. ShowAdd opens the add form, set up to
 * file a new report in this category.
 */
namespace Beldera.Gameserver.Debugger {
	using System.Linq;
	using RestSharp.Contrib;
	using TMPro;
	using Beldera.UI;
	using Popup;
	using UnityEngine;
	using UnityEngine.UI;

	public class UIReportCategory: MonoBehaviour {
		public UIListViewer buglist;
		public UIReportDetail reportDetail;
		public UIReportAdd addWindow;

		int actual = 0;

		public void ShowReports(int category) {
			actual = category;
			Debugger.Instance.GetReports(
				(Reports result) => {
					buglist.Empty();
					foreach (var report in result.reports) {
						var shownReport = report;
						buglist.Add(report.name,
							report.status,
							report.votes.Length.ToString(),
							report.GetStatusColor(),
							()=>{
								PopupWindow.instance.ShowPopup(reportDetail.gameObject, shownReport.name, true,
									popup => {
										var detail = popup.GetComponent<UIReportDetail>();
										detail.ShowReport(shownReport);
									});
							},
							() => {
								//vote
								int status = shownReport.votes.Contains(GameserverManager.LocalUser.name) ? 0 : 1;
								// status is 0 when the local user's name is already among the
								// votes and 1 otherwise. The list reloads after 1 s so the new
								// count can appear.
								Debugger.Instance.VoteForReport(shownReport.id, GameserverManager.LocalUser.name, status);
								Invoke("Reload", 1);
							}
						);
					}
					buglist.AutoResize();
				}, 0, category
			);
		}

		void Reload() {
			ShowReports(actual);
		}

		public void ShowAdd() {
			PopupWindow.instance.ShowPopup(addWindow.gameObject, "Add report to {0}|" + PopupWindow.instance.headerText.text, true,
				popup => {
					var add = popup.GetComponent<UIReportAdd>();
					add.category = actual;
					// The form may have been used for a comment before: it files a new report again.
					add.subreport = 0;
					add.nameField.interactable = true;
					add.btn.interactable = true;
				}
			);
		}

	}
}
