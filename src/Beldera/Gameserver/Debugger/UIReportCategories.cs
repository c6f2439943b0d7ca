/*
 * Each time it is enabled, fetches the category list and fills categoriesList with one entry per
 * category. Choosing an entry opens the category popup and asks it to show that category's
 * reports.
 */
namespace Beldera.Gameserver.Debugger {
	using Beldera.UI;
	using Popup;
	using UnityEngine;

	public class UIReportCategories: MonoBehaviour {
		public UIListViewer categoriesList;
		public UIReportCategory categoryDetail;

		public void OnEnable() {
			Debugger.Instance.GetCategories(
				(Categories result) => {
					categoriesList.Empty();
					foreach (var category in result.categories) {
						// The click closure keeps this category for when the entry is chosen.
						var shownCategory = category;
						categoriesList.Add(category.name,
							() => {
								PopupWindow.instance.ShowPopup(categoryDetail.gameObject, shownCategory.name, true,
									popup => {
										var detail = popup.GetComponent<UIReportCategory>();
										detail.ShowReports(shownCategory.id);
									});
							}
						);
					}
					categoriesList.AutoResize();
				}
			);

		}
	}
}
