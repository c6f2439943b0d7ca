using Beldera.Gameserver;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// Facebook sign-in and notifications in the menu: the Facebook debug panel (its Login signs in with
    /// Facebook), the notification manager with an action for the reminders' "gameReminder" key whose events
    /// a scene would wire to the game (here they log), and the connector that registers for push on sign-in.
    /// </summary>
    public class FacebookScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {

            var action = new NotificationManager.NotificationAction
            {
                respondForDictionaryKey = "gameReminder",
                onNotificationReceived = new NotificationManager.UnityEventString(),
                onNotificationClicked = new NotificationManager.UnityEventString(),
            };
            action.onNotificationReceived.AddListener(value => Debug.Log("reminder received: " + value));
            action.onNotificationClicked.AddListener(value => Debug.Log("reminder opened: " + value));
            new GameObject("NotificationManager").AddComponent<NotificationManager>().notificationActions = new[] { action };

            new GameObject("NotificationRegistrationConnector").AddComponent<NotificationRegistrationConnector>();
        }
    }
}
