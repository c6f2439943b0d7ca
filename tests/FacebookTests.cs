using System.Linq;
using Beldera.Gameserver;
using Beldera.Money;
using Beldera.Persist;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
    public class FacebookTests
    {
        [Fact]
        public void SignInLinksFacebookPushesTheProfileAndPaysTheLinkBonusOnce()
        {
            using var game = new Game("menu");
            game.Run("frames 3", "call FacebookDebug.Login", "frames 3");
            var user = GameserverManager.LocalUser;
            Assert.Equal("Tess Tester", user.name);
            Assert.Equal("https://graph.example/1001.jpg", user.icon);
            Assert.Equal("1001", user.platformData[Platform.Facebook].id);
            Assert.True(game.Logged("perform signed in platform Facebook"));
            Assert.True(game.Logged("loged in"));
            Assert.Equal(1000, MoneyManager.GetMoneyAmount());

            game.Run("call FacebookDebug.Login", "frames 3");
            Assert.Equal(1000, MoneyManager.GetMoneyAmount());
        }

        [Fact]
        public void RemindersAreScheduledRoutedAndThePushTokenIsRegisteredOnSignIn()
        {
            using var game = new Game("menu");
            game.Run("frames 3");
            var device = NPBinding.NotificationService;
            Assert.Equal(new[] { "3", "7" }, device.scheduled.Select(n => (string)n.UserInfo["gameReminder"]));
            Assert.All(device.scheduled, n => Assert.Equal("Don't you miss the adrenaline?", n.AndroidProperties.ContentTitle));

            game.Run("call NotificationService.PassSeconds 259200", "frames 2");
            Assert.True(game.Logged("reminder received: 3"));
            Assert.False(game.Logged("reminder opened"));
            game.Run("call NotificationService.Tap 0");
            Assert.True(game.Logged("reminder opened: 3"));

            game.Run("call NotificationRegistrationConnector.RegisterNotification", "call LoginWindow.SignIn GameService", "frames 5");
            Assert.StartsWith("push-", NotificationManager.deviceIdToken);
            Assert.True(game.Logged("Registration for push notifications was successfull."));
        }
    }
}
