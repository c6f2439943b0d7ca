using System;
using System.Collections;
using System.Reflection;
using Beldera.Gameserver;
using Beldera.Gameserver.Facebook;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// Facebook sign-in and notifications in the menu: the Facebook debug panel (its Login signs in with
    /// Facebook), the notification manager with an action for the reminders' "gameReminder" key whose events
    /// a scene would wire to the game (here they log), and the connector that registers for push on sign-in.
    /// Built before the game server objects, so on a new start of the player the Facebook sign-in's static
    /// state is as at launch before GameserverManager.init starts it.
    /// </summary>
    public class FacebookScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override int Order { get { return -20; } }

        /// <summary>This run's kept notification manager: gone after a new start of the player.</summary>
        static NotificationManager notifications;

        public override void Build()
        {
            bool newRun = notifications == null;
            if (newRun) NewRun();

            new GameObject("FacebookDebug").AddComponent<FacebookDebug>();

            var action = new NotificationManager.NotificationAction
            {
                respondForDictionaryKey = "gameReminder",
                onNotificationReceived = new NotificationManager.UnityEventString(),
                onNotificationClicked = new NotificationManager.UnityEventString(),
            };
            action.onNotificationReceived.AddListener(value => Debug.Log("reminder received: " + value));
            action.onNotificationClicked.AddListener(value => Debug.Log("reminder opened: " + value));
            var manager = new GameObject("NotificationManager").AddComponent<NotificationManager>();
            manager.notificationActions = new[] { action };
            if (newRun) notifications = manager;

            new GameObject("NotificationRegistrationConnector").AddComponent<NotificationRegistrationConnector>();
        }

        static void NewRun()
        {
            foreach (var f in typeof(FacebookPlatformManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                if (f.IsInitOnly) ((IDictionary)f.GetValue(null)).Clear();
                else if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
            typeof(FacebookPlatformManager).GetField("data", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new FacebookData());
        }
    }
}
