using System.Linq;
using Beldera.Gameserver;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests
{
    public class FacebookTests
    {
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
