/*
 * Tests the game server layer through the game and menu scenes. It covers device sign-in and
 * resync, game-service sign-in, link conflicts between two devices, leaderboards and levels,
 * player data, promo codes, offline starts, image caching, and the login window shown when no
 * platform has signed in. Two devices are two Game objects sharing one data folder, with
 * OtherDevice giving the second a different device id. The static local user and API then belong
 * to the device started last, and that Game's frames drive their answers. StartOffline breaks the
 * connection check only while the Game starts, and tests that change Application.platform restore
 * it the same way in finally.
 */
using System.Collections.Generic;
using System.Linq;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using Beldera.Tetrun;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameserverTests
    {
        /// <summary>
        /// Static, so it reads whichever Game's sign-in ran last.
        /// </summary>
        static string Id { get { return GameserverManager.LocalUser.id; } }

        /// <summary>A second device signs in to the same game server (the data folder holds both).</summary>
        static Game OtherDevice(Game first)
        {
            // A different device id makes the game server create a separate account in the same
            // data folder.
            SystemInfo.deviceUniqueIdentifier = "second-device";
            var game = new Game("game", first.DataPath);
            game.Run("frames 5");
            return game;
        }

        /// <summary>A start whose connection check fails (the server can't be reached).</summary>
        static Game StartOffline(string dataPath = null)
        {
            var check = GameserverSettings.Instance.connectionCheck;
            string url = check.defaultTestUrl;
            // The failing URL is only in place while the constructor starts the scene. The finally
            // block puts the real one back for the rest of the run, and the image test loads that
            // restored URL.
            check.defaultTestUrl = "file://Resources/NO_SUCH_FILE.txt";
            try { return new Game("game", dataPath); }
            finally { check.defaultTestUrl = url; }
        }

        [Fact]
        public void StartSignsInWithTheDeviceAndASecondRunFindsTheSameAccount()
        {
            using var game = new Game("menu");
            game.Run("frames 5");
            // Five frames are enough to connect, sync the user and sign in with no platform.
            Assert.Equal(Status.Connected, Connection.Instance.status);
            Assert.True(game.Logged("perform user synced"));
            Assert.True(game.Logged("perform signed in platform NoPlatform"));
            string id = Id;
            Assert.False(string.IsNullOrEmpty(id));

            // A second Game on the same folder finds the same account and skips the sync because
            // the user version hasn't changed.
            using var again = new Game("menu", game.DataPath);
            again.Run("frames 5");
            Assert.Equal(id, Id);
            Assert.True(again.Logged("no need to sync, same user version."));
        }

        [Fact]
        public void GameServiceSignsInAndOut()
        {
            using var game = new Game("game");
            // Game-service sign-in links that platform to the user and authenticates. SignOut then
            // clears the platform's signed state.
            game.Run("frames 5", "call LoginWindow.SignIn GameService", "frames 5");
            Assert.True(game.Logged("perform signed in platform GameService"));
            Assert.True(GameserverManager.LocalUser.platformData.ContainsKey(Platform.GameService));
            Assert.True(GameserverManager.IsAuthenticated);

            GameserverManager.SignOut();
            Assert.True(game.Logged("perform signed out platform GameService"));
            Assert.False(GameserverManager.platform[Platform.GameService].IsSigned);
        }

        [Fact]
        public void AnotherGameServiceAccountSignsInWithItsOwnId()
        {
            // The account id is static and is restored in finally, so the other tests sign in with
            // the usual one.
            string account = VoxelBusters.NativePlugins.GameServices.accountId;
            using var game = new Game("game");
            game.Run("frames 5", "call LoginWindow.SignIn GameService", "frames 5");
            GameserverManager.SignOut();
            VoxelBusters.NativePlugins.GameServices.accountId = "g-other";
            try { game.Run("call LoginWindow.SignIn GameService", "frames 5"); }
            finally { VoxelBusters.NativePlugins.GameServices.accountId = account; }
            // The new account id shows up in the logged login id.
            Assert.True(game.Logged("id for android login: g-other|"));
        }

        [Theory]
        [InlineData("Ok", true)]
        [InlineData("Cancel", false)]
        public void LinkConflictRestoresTheOtherAccountOrKeepsThisOne(string button, bool restore)
        {
            using var game = new Game("game");
            game.Run("frames 5", "call LoginWindow.SignIn GameService", "frames 5");
            string first = Id;
            // The second device gets its own account first. It then tries to link the same
            // game-service profile, which is already linked to the first account.
            using var second = OtherDevice(game);
            string other = Id;
            Assert.NotEqual(first, other);

            second.Run("call LoginWindow.SignIn GameService", "frames 5");
            Assert.True(second.Logged("#confirm# Another profile found: You have already link this Google profile to different account."));
            // Ok restores the first account and logs in to it. Cancel keeps this account and links
            // a custom id instead.
            second.Run("call Confirmation." + button, "frames 10");
            Assert.Equal(restore ? first : other, Id);
            Assert.True(second.Logged(restore ? "Playfab success: LoginResult" : "Playfab success: LinkCustomIDResult"));
            Assert.True(second.Logged("perform signed in platform GameService"));
        }

        [Fact]
        public void ScoresMakeLeaderboardsAndTheLevel()
        {
            using var game = new Game("game");
            game.Run("frames 5");
            API.AddScore("TOTAL_SCORE", 8000);
            game.Run("frames 2");
            string first = Id;

            using var second = OtherDevice(game);
            // The first account has 8000 and this one 7999. The local user is reloaded before its
            // total and level are read.
            API.AddScore(new Dictionary<string, int> { { "TOTAL_SCORE", 7999 } });
            API.LoadLocalUser();
            second.Run("frames 3");
            Assert.Equal(7999, Info.GetTotalScore());
            // A total of 7999 puts the user at level 2.
            Assert.Equal(2, Info.GetLevel());

            GetLeaderboardResult board = null, around = null;
            API.GetLeaderboard("TOTAL_SCORE", true, r => board = r);
            API.GetLeaderboardAroundPlayer("TOTAL_SCORE", true, r => around = r);
            second.Run("frames 2");
            // Both scores appear highest first, and the around-player board lists the first
            // account, then this one. With the flag false, the board holds only this user.
            Assert.Equal(new[] { 8000, 7999 }, board.Leaderboard.Select(e => e.StatValue));
            Assert.Equal(new[] { first, Id }, around.Leaderboard.Select(e => e.PlayFabId));
            API.GetLeaderboard("TOTAL_SCORE", false, r => board = r);
            second.Run("frames 2");
            Assert.Equal(new[] { Id }, board.Leaderboard.Select(e => e.PlayFabId));

            // A total equal to level 3's score limit already counts as level 3.
            GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", Info.GetLevelScoreLimit(3) } });
            Assert.Equal(3, Info.GetLevel());
        }

        [Fact]
        public void PlayerDataAndProfile()
        {
            using var game = new Game("game");
            game.Run("frames 5");
            API.SetData("skin", "red");
            // The name is set only while empty, so the second call leaves the first name in place.
            API.UpdateNameIfEmpty("Ann");
            API.UpdateIcon("http://127.0.0.1/ann.png");
            game.Run("frames 3");
            API.UpdateNameIfEmpty("Bob");
            game.Run("frames 3");
            string first = Id;
            Assert.Equal("Ann", GameserverManager.LocalUser.name);

            using var second = OtherDevice(game);
            User ann = null;
            GetUserDataResult data = null;
            // From the second device, the first account's info and data are read by its id. The
            // custom event is logged for analytics with its fields as JSON.
            API.GetUserInfo(first, u => ann = u);
            API.GetData("skin", r => data = r, first);
            API.CustomEvent("level_end", new Dictionary<string, object> { { "score", 5 } });
            second.Run("frames 2");
            Assert.Equal("Ann", ann.name);
            Assert.Equal("red", ann.GetUserData("skin"));
            Assert.Equal("red", data.Data["skin"].Value);
            Assert.True(second.Logged("#analytics# level_end {\"score\":5}"));
        }

        [Fact]
        public void PromoCodesAreCheckedAndLockedAfterTenRefusals()
        {
            using var game = new Game("game");
            game.Run("frames 5");
            var answers = new List<string>();
            API.PromoCode("WELCOME100", m => answers.Add("ok " + m), m => answers.Add("no " + m));
            // Each wrong code gets its own frame, so its refusal arrives before the next code is
            // sent.
            for (int i = 0; i < 11; i++)
            {
                API.PromoCode("WRONG" + i, m => answers.Add("ok " + m), m => answers.Add("no " + m));
                game.Run("frames 1");
            }
            // After eleven refusals, the valid code is refused by the lock before any frame runs,
            // not by the server.
            API.PromoCode("WELCOME100", m => answers.Add("ok " + m), m => answers.Add("no " + m));
            Assert.StartsWith("ok Promo code accepted", answers[0]);
            Assert.Equal(11, answers.Count(a => a == "no This promo code is not valid."));
            Assert.Equal("no To much wrong codes was entered.", answers.Last());
        }

        [Fact]
        public void OfflineCallsAreDroppedAndImagesAreCached()
        {
            using var game = StartOffline();
            game.Run("frames 5");
            // With the check failing, the connection stays disconnected, and a request gets
            // neither its success callback nor its error callback.
            Assert.Equal(Status.Disconnected, Connection.Instance.status);
            bool answered = false;
            API.SetData("skin", "red", () => answered = true, e => answered = true);
            game.Run("frames 2");
            Assert.False(answered);
            Assert.True(game.Logged("handling offline requests not implemented"));

            // The restored test URL serves as the image. The second load for the same URL takes
            // the cached sprite, so only one download is logged.
            string url = GameserverSettings.Instance.connectionCheck.defaultTestUrl;
            var image = new GameObject("Avatar").AddComponent<Image>();
            var again = new GameObject("Avatar").AddComponent<Image>();
            Connection.Instance.LoadImage(url, image);
            game.Run("frames 2");
            Connection.Instance.LoadImage(url, again);
            game.Run("frames 2");
            Assert.NotNull(image.sprite);
            Assert.Same(image.sprite, again.sprite);
            Assert.Single(game.Log, l => l.Contains("downloading: "));
        }

        [Fact]
        public void AFailedImageDownloadIsTriedAgain()
        {
            using var game = new Game("game");
            string url = "file://Resources/NO_SUCH_IMAGE.png";
            // A failed download is not cached: loading the same missing file twice logs two
            // downloads.
            for (int i = 0; i < 2; i++)
            {
                Connection.Instance.LoadImage(url, new GameObject("Avatar").AddComponent<Image>());
                game.Run("frames 2");
            }
            Assert.Equal(2, game.Log.Count(l => l.Contains("downloading: " + url)));
        }

        [Fact]
        public void StatisticsMadeOfflineAreSentAtTheNextSync()
        {
            string dataPath;
            // Statistics set while offline stay in the data folder. They are sent when the next
            // online start syncs, so this account is the board's only entry, at 5000.
            using (var offline = StartOffline())
            {
                offline.Run("frames 5");
                GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 5000 } });
                dataPath = offline.DataPath;
            }
            using var game = new Game("game", dataPath);
            game.Run("frames 5");
            GetLeaderboardResult board = null;
            API.GetLeaderboard("TOTAL_SCORE", true, r => board = r);
            game.Run("frames 2");
            Assert.Equal(Id, board.Leaderboard.Single().PlayFabId);
            Assert.Equal(5000, board.Leaderboard.Single().StatValue);
        }

        [Fact]
        public void LoggedOutCallSignsInWithAnAuthorisedPlatformAndIsSent()
        {
            var platform = Application.platform;
            // On this platform nothing signs in at start, so the client stays logged out until the
            // game service authenticates.
            Application.platform = RuntimePlatform.LinuxPlayer;
            try
            {
                using var game = new Game("game");
                game.Run("frames 5");
                Assert.False(PlayFabClientAPI.IsClientLoggedIn());
                // Authenticating the game service first lets the logged-out SetData sign in with
                // it and then save.
                NPBinding.GameServices.LocalUser.Authenticate((ok, e) => { });
                bool saved = false;
                API.SetData("skin", "red", () => saved = true);
                game.Run("frames 5");
                Assert.True(game.Logged("perform signed in platform GameService"));
                Assert.True(saved);
            }
            finally
            {
                Application.platform = platform;
            }
        }

        [Fact]
        public void LoggedOutRequestOutsideTheLoginSceneAnswersWithAnError()
        {
            var platform = Application.platform;
            Application.platform = RuntimePlatform.LinuxPlayer;
            try
            {
                using var game = new Game("game");
                game.Run("frames 5");
                NewFriends error = null;
                // Outside the login scene, a logged-out request fails before any frame runs, with
                // a non-empty error.
                API.AddFriends(new[] { "1002" }, r => { }, e => error = e);
                Assert.False(string.IsNullOrEmpty(error?.error));
            }
            finally
            {
                Application.platform = platform;
            }
        }

        [Fact]
        public void LoginWindowShowsThePanelAndCancelGivesAccountNotFoundOrSignsInSilently()
        {
            var platform = Application.platform;
            Application.platform = RuntimePlatform.LinuxPlayer;
            try
            {
                using var game = new Game("menu");
                game.Run("frames 5");
                Assert.False(PlayFabClientAPI.IsClientLoggedIn());
                PlayFabError error = null;
                // In the menu, a logged-out request opens the login window. Cancelling answers
                // with AccountNotFound and closes the window.
                API.GetData("skin", r => { }, null, e => error = e);
                var window = LoginWindowManager.loginInstance;
                Assert.True(window.content.activeInHierarchy);
                game.Run("call LoginWindow.Cancel");
                Assert.Equal(PlayFabErrorCode.AccountNotFound, error.Error);
                Assert.False(window.content.activeInHierarchy);

                // With the game service authenticated, ShowLogin signs in and runs its callback,
                // and the panel ends up hidden.
                NPBinding.GameServices.LocalUser.Authenticate((ok, e) => { });
                bool signed = false;
                window.ShowLogin(() => signed = true, null);
                game.Run("frames 5");
                Assert.True(signed);
                Assert.True(PlayFabClientAPI.IsClientLoggedIn());
                Assert.False(window.content.activeInHierarchy);
            }
            finally
            {
                Application.platform = platform;
            }
        }

        [Fact]
        public void FriendsAddedShowsThePopupAndShowFriendsRunsItsAction()
        {
            using var game = new Game("game");
            game.Run("frames 2");
            var popup = Object.FindObjectOfType<FriendsAddedPopup>();
            bool shown = false;
            popup.actionOnShow.AddListener(() => shown = true);
            // One named friend plus 3 more make up the confirmation text. Ok on it takes the Show
            // friends path and runs the popup's show action.
            GameserverManager.PerformFriendsAdded(3, new List<User> { new User { name = "Ann" } });
            Assert.True(game.Logged("#confirm# New friends: Ann and 3 of your friends play too. [Close] [Show friends]"));
            game.Run("call Confirmation.Ok");
            Assert.True(shown);
        }
    }
}
