/*
 * Works the debug tool's report screens in the menu scene the way a tester would. Commands open a
 * category, a report and the add form, while helpers fill input fields and read list entries by
 * GameObject name. Assertions read what the debug server started by Game has received. Most sends
 * are followed by 61 frames before the server's lists or the refreshed screens are read.
 */
using System;
using System.IO;
using System.Linq;
using Beldera.Gameserver.Debugger;
using Beldera.UI;
using Popup;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The debug tool's report screens, as a tester uses them, against the debug server started here.</summary>
    public class DebuggerReportsTests
    {
        static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

        static UIListEntry[] Entries(string list) { return GameObject.Find(list).GetComponentsInChildren<UIListEntry>(); }

        static void Type(string field, string text) { Find<TMP_InputField>(field).text = text; }

        /// <summary>
        /// Reports and comments sent from this device carry the local user's name as author.
        /// </summary>
        static string Author { get { return Beldera.Gameserver.GameserverManager.LocalUser.name; } }

        [Fact]
        public void SendFilesAReportWithItsScreenshotsOrACommentAndNothingWithoutANameOrText()
        {
            using var game = new Game("menu");
            var server = game.Server;
            // 150 frames give the menu time to fill the category list from the server. Category 2
            // is the one whose header names Graphics.
            game.Run("frames 150", "call CategoryList/2.Open", "frames 1", "call Category.ShowAdd", "frames 1");
            Assert.Equal("Add report to Graphics", Find<TMP_Text>("PopupHeader").text);
            // Sending the empty form files nothing.
            game.Run("call ReportAdd.Send", "frames 1");
            Assert.Empty(server.reports);
            Type("ReportName", "Falls through floor");
            Type("ReportText", "At level 3");
            // A screenshot is taken, then the form is sent. The report holds one screenshot link
            // on the server's address, the server stores that image under id 1, and the view
            // returns to the category.
            game.Run("call ReportAdd.MakeScreenshot", "frames 2", "call ReportAdd.Send", "frames 61");
            var report = server.reports.Single();
            Assert.Equal(("Falls through floor", "At level 3", Author, 2), (report.name, report.text, report.author, report.category));
            Assert.Equal(new[] { DebuggerSettings.Instance.serverAddress + "/debug/screenshot/1" }, report.screenshots);
            // Only the first four bytes of the stored image are compared.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, server.screenshots[1].Take(4));
            Assert.Equal("Graphics", Find<TMP_Text>("PopupHeader").text);

            // Back on report 1, the add form now files a comment. Empty text is refused, and with
            // text the comment is filed with parent 1.
            game.Run("call Popup.Back", "call CategoryList/2.Open", "frames 1", "call ReportList/1.Open", "frames 1", "call Report.ShowAdd", "frames 1");
            Type("ReportText", "");
            game.Run("call ReportAdd.Send", "frames 1");
            Assert.Single(server.reports);
            Type("ReportText", "Me too");
            game.Run("call ReportAdd.Send", "frames 61");
            Assert.Equal(1, server.reports[1].parent);

            // The same form, opened from the category again, files a new report.
            game.Run("call Popup.Back", "call Category.ShowAdd", "frames 1");
            // The report filed from this form has parent 0 and no screenshots left over from the
            // first one.
            Assert.True(Find<UnityEngine.UI.Button>("SendButton").interactable && Find<TMP_InputField>("ReportName").interactable);
            Type("ReportName", "Crash");
            game.Run("call ReportAdd.Send", "frames 1");
            Assert.Equal((0, "Crash", 0), (server.reports[2].parent, server.reports[2].name, server.reports[2].screenshots.Count));
        }

        [Fact]
        public void BrowsesCategoriesReportsAndCommentsAndAVoteTogglesOnce()
        {
            using var game = new Game("menu");
            var server = game.Server;
            game.Run("frames 150");
            // The category list comes from the server in this order.
            Assert.Equal(new[] { "Gameplay", "Graphics", "Crashes" }, Entries("CategoryList").Select(e => e.text));
            // The text holds an HTML entity, and the description screen later shows it decoded:
            // "&amp;" appears as "&".
            Debugger.Instance.SendReport("Slow menu", "Menu &amp; shop lag", "Ann", 1);
            game.Run("frames 1", "call CategoryList/1.Open", "frames 1");
            Assert.Equal("Slow menu", Entries("ReportList").Single().text);

            // Voting once shows 1 vote. Voting again takes it back to 0 rather than adding a
            // second vote.
            game.Run("call ReportList/1.Vote", "frames 61");
            Assert.Equal("1", Entries("ReportList").Single().votes);
            game.Run("call ReportList/1.Vote", "frames 61");
            Assert.Equal("0", Entries("ReportList").Single().votes);

            game.Run("call ReportList/1.Open", "frames 1");
            Assert.Equal("Menu & shop lag", Find<TMP_Text>("ReportDescription").text);
            Assert.Equal(("Ann", "new"), (Find<TMP_Text>("ReportAuthor").text, Find<TMP_Text>("ReportStatus").text));
            // Replying fills in the name from the report's name. The comment is then listed with
            // the author in bold before its text.
            game.Run("call Report.ShowAdd", "frames 1");
            Assert.Equal("Reply to Slow menu", Find<TMP_InputField>("ReportName").text);
            Type("ReportText", "Same here");
            game.Run("call ReportAdd.Send", "frames 61", "call Popup.Back", "call ReportList/1.Open", "frames 1");
            Assert.Equal("<b>" + Author + ": </b>Same here", Entries("CommentList").Single().text);
        }
    }
}
