using Beldera.Gameserver.Debugger;
using Beldera.UI;
using Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer.Scenes
{
    /// <summary>
    /// The debug tool's report screens in the first scene: the categories list (shown), the popup and
    /// the panels it opens (hidden until opened): a category's reports, one report with its comments,
    /// the add form with its screenshot buttons, and the screenshot viewer. List entries are named
    /// after their list, e.g. "CategoryList/1" (call CategoryList/1.Open, ReportList/1.Vote).
    /// </summary>
    public class DebuggerReportsScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        static T Make<T>(string name, bool active = true) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(active);
            return go.AddComponent<T>();
        }

        public override void Build()
        {
            var popup = Make<PopupWindow>("Popup");
            popup.headerText = Make<TMP_Text>("PopupHeader");

            var viewer = Make<ScreenshotViewer>("ScreenshotViewer", false);
            viewer.destination = Make<Image>("Screenshot");

            var add = Make<UIReportAdd>("ReportAdd", false);
            add.nameField = Make<TMP_InputField>("ReportName");
            add.descritpionField = Make<TMP_InputField>("ReportText");
            add.btn = Make<Button>("SendButton");
            var shots = add.gameObject.AddComponent<ScreenhotManager>();
            shots.sendButton = add.btn;
            shots.resetButton = Make<Button>("ResetScreenshots");
            shots.screenshotCount = Make<TMP_Text>("ScreenshotCount");

            var detail = Make<UIReportDetail>("Report", false);
            detail.description = Make<TMP_Text>("ReportDescription");
            detail.author = Make<TMP_Text>("ReportAuthor");
            detail.status = Make<TMP_Text>("ReportStatus");
            detail.comments = Make<UIListViewer>("CommentList");
            detail.screenshots = Make<UIListViewer>("ScreenshotList");
            detail.addWindow = add;
            detail.screenshotViewer = viewer;

            var category = Make<UIReportCategory>("Category", false);
            category.buglist = Make<UIListViewer>("ReportList");
            category.reportDetail = detail;
            category.addWindow = add;

            var categories = Make<UIReportCategories>("Categories");
            categories.categoriesList = Make<UIListViewer>("CategoryList");
            categories.categoryDetail = category;
        }
    }
}
