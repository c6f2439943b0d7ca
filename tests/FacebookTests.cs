/*
 * Checks Facebook sign-in in the menu scene through the debug login command. It covers linking the
 * profile to the local user and the game server, the one-time link bonus, the bonus for friends
 * who joined, profile pictures, authorisation by stored id and sign-out. It also covers the
 * reminder notifications and push token registration. Money figures add the 500 top-up and the
 * 1000 link bonus, plus 100 per new friend. Environment variables pick the Facebook user and
 * device for the friend's run and are cleared before the other runs start.
 */
using System;
using System.IO;
using System.Linq;
using Beldera.Gameserver;
using Beldera.Gameserver.Facebook;
using Beldera.Gameserver.Model;
using VoxelBusters.NativePlugins;
using User = Beldera.Gameserver.Model.User;
using Facebook.Unity;
using Beldera.Money;
using Xunit;

namespace Tests
{
    public class FacebookTests
    {
        [Fact]
        public void SignInLinksFacebookPushesTheProfileAndPaysTheLinkBonusOnce()
        {
            using var game = new Game("menu");
            // Three frames after the debug login, the local user carries the profile's name,
            // picture and Facebook id.
            game.Run("frames 3", "call FacebookDebug.Login", "frames 3");
            var user = GameserverManager.LocalUser;
            Assert.Equal("Tess Tester", user.name);
            Assert.Equal("https://graph.example/1001.jpg", user.icon);
            Assert.Equal("1001", user.platformData[Platform.Facebook].id);
            Assert.True(game.Logged("perform signed in platform Facebook"));
            Assert.True(game.Logged("loged in"));
            Assert.Equal(500 + 1000, MoneyManager.GetMoneyAmount()); // the first-level top-up (MenuConsitenceCheck) and the link bonus
            User onServer = null;
            // Reading the user back from the server shows that the name and picture were pushed
            // there too.
            API.GetUserInfo(user.id, u => onServer = u);
            game.Run("frames 2");
            Assert.Equal(("Tess Tester", user.icon), (onServer.name, onServer.icon));

            // A second login pays nothing more.
            game.Run("call FacebookDebug.Login", "frames 3");
            Assert.Equal(500 + 1000, MoneyManager.GetMoneyAmount());
        }

        /// <summary>Friend 1002 signs in on another device; then 1001 links Facebook; the next session pays for the new friend.</summary>
        [Fact]
        public void NewFriendIsPaidNextSessionAndPicturesAuthorisationAndSignOutAnswer()
        {
            Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER", "1002");
            Environment.SetEnvironmentVariable("DEVICE_ID", "friends-device");
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            // The friend runs in its own data folder. Only its game server file is copied into the
            // shared folder, so the later runs there meet the friend's account.
            using (var friend = new Game("menu"))
            {
                friend.Run("frames 3", "call FacebookDebug.Login", "frames 3");
                File.Copy(Path.Combine(friend.DataPath, "playfab-server.json"), Path.Combine(folder, "playfab-server.json"));
            }
            // Cleared so the following runs use the default test user and device.
            Environment.SetEnvironmentVariable("FACEBOOK_TEST_USER", null);
            Environment.SetEnvironmentVariable("DEVICE_ID", null);
            // This run links Facebook for the first user. The friend is only counted at the next
            // start on the same folder.
            using (var first = new Game("menu", folder))
                first.Run("frames 3", "call FacebookDebug.Login", "frames 3");

            using var game = new Game("menu", folder);
            game.Run("frames 5");
            // With one friend, the total is 500 + 1000 + 100 = 1600 coins.
            Assert.True(game.Logged("Friends joined!: 1 friend(s) joined the game. You got ^ 100 bonus!"));
            Assert.Equal(500 + 1000 + 100, MoneyManager.GetMoneyAmount());

            var facebook = GameserverManager.platform[Platform.Facebook];
            string url = null, none = null, silhouette = null;
            var friendUser = new User();
            friendUser.platformData[Platform.Facebook] = new FacebookData { id = "1002" };
            // A user with a Facebook id gets its picture. A user without one, and id 1003, get an
            // empty string. After the lookup for 404, url still holds friend 1002's picture.
            facebook.GetProfileImageUrl(friendUser, u => url = u);
            facebook.GetProfileImageUrl(new User(), u => none = u);
            FacebookPlatformManager.GetProfileImageUrl("1003", u => silhouette = u);
            Assert.Equal("https://graph.example/1002.jpg", url);
            Assert.Equal("", none);
            Assert.Equal("", silhouette);
            FacebookPlatformManager.GetProfileImageUrl("404", u => url = u);
            Assert.Equal("https://graph.example/1002.jpg", url);

            game.Run("call FacebookDebug.Login", "frames 3");
            // After the login the user can be authorised but isn't yet. The stored fb_id must
            // match the profile's id: 1003 fails and 1001 passes.
            Assert.True(facebook.CanBeAuthorised());
            Assert.False(facebook.IsUserAuthorised());
            GameserverManager.LocalUser.userData["fb_id"] = "1003";
            facebook.CheckIfUserIsAuthorised(null);
            Assert.False(facebook.IsUserAuthorised());
            GameserverManager.LocalUser.userData["fb_id"] = "1001";
            facebook.CheckIfUserIsAuthorised(null);
            Assert.True(facebook.IsUserAuthorised());

            bool signedOut = false;
            // Sign-out calls back at once, and both the platform and the Facebook SDK report
            // signed out.
            GameserverManager.SignOut(Platform.Facebook, () => signedOut = true);
            Assert.True(signedOut && !facebook.IsSigned && !FB.IsLoggedIn);
            Assert.True(game.Logged("perform signed out platform Facebook"));
        }

        [Fact]
        public void ForceLinkWithNobodySignedInToFacebookDoesNothing()
        {
            using var game = new Game("menu");
            game.Run("frames 3");
            // Force-linking with nobody logged in to Facebook adds no Facebook data to the user.
            GameserverManager.platform[Platform.Facebook].ForceLinkAcount();
            game.Run("frames 2");
            Assert.False(GameserverManager.LocalUser.platformData.ContainsKey(Platform.Facebook));
        }

        [Fact]
        public void RemindersAreScheduledRoutedAndThePushTokenIsRegisteredOnSignIn()
        {
            using var game = new Game("menu");
            game.Run("frames 3");
            var device = NPBinding.NotificationService;
            // At start, two reminders are scheduled, tagged 3 and 7, and each has the same title.
            Assert.Equal(new[] { "3", "7" }, device.scheduled.Select(n => (string)n.UserInfo["gameReminder"]));
            Assert.All(device.scheduled, n => Assert.Equal("Don't you miss the adrenaline?", n.AndroidProperties.ContentTitle));

            // Passing 259200 seconds (3 × 86400) delivers reminder 3, which counts as opened only
            // after the tap.
            game.Run("call NotificationService.PassSeconds 259200", "frames 2");
            Assert.True(game.Logged("reminder received: 3"));
            Assert.False(game.Logged("reminder opened"));
            game.Run("call NotificationService.Tap 0");
            Assert.True(game.Logged("reminder opened: 3"));

            // Registering and then signing in with the game service stores a push token that
            // starts with "push-".
            game.Run("call NotificationRegistrationConnector.RegisterNotification", "call LoginWindow.SignIn GameService", "frames 5");
            Assert.StartsWith("push-", NotificationManager.deviceIdToken);
            Assert.True(game.Logged("Registration for push notifications was successfull."));
        }

        [Fact]
        public void EnablingTheNotificationsAgainKeepsOneOfEachReminder()
        {
            using var game = new Game("menu");
            game.Run("frames 3");
            // Turning the manager off and on again reschedules without duplicates: there is still
            // one reminder 3 and one reminder 7.
            NotificationManager.Instance.enabled = false;
            NotificationManager.Instance.enabled = true;
            Assert.Equal(new[] { "3", "7" }, NPBinding.NotificationService.scheduled.Select(n => (string)n.UserInfo["gameReminder"]));
        }
    }
}
