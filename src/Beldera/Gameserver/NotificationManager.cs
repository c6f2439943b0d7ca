/*
 * Wraps the native plugin's notification service as a persistent singleton. OnEnable subscribes to
 * the plugin's launch, receive and remote-registration events and clears delivered notifications.
 * If remindGame is set, it also replaces all scheduled local notifications with two weekly
 * reminders. All four launch and receive events go through ProccessNotification, which matches
 * UserInfo keys against the inspector-configured notificationActions and fires their UnityEvents.
 * A successful remote registration stores the device token in the static deviceIdToken and passes
 * it to GameserverManager.RegisterForPush.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using Newtonsoft.Json;
using BelderaLogger;
using Beldera.Gameserver.Model;

namespace Beldera.Gameserver
{
	public class NotificationManager : Singleton<NotificationManager, DontDestroyOnLoad> {
		/// <summary>
		/// Static so NotificationRegistrationConnector can read it without an instance; it is set
		/// only in DidFinishRegisterForRemoteNotificationEvent, and only when the token is
		/// non-empty.
		/// </summary>
		public static string deviceIdToken;

		[Serializable]
		public class UnityEventString : UnityEngine.Events.UnityEvent<string>{}

		/// <summary>
		/// One inspector-configured response: it fires when a notification's UserInfo contains
		/// respondForDictionaryKey, and it passes that entry's value as a string.
		/// </summary>
		[Serializable]
		public class NotificationAction{
			public string respondForDictionaryKey;
			public UnityEventString onNotificationClicked;
			public UnityEventString onNotificationReceived;

			/// <summary>
			/// Falls back to a fixed prompt text while no key is set.
			/// </summary>
			public override string ToString(){ return respondForDictionaryKey != null ? respondForDictionaryKey : "enter key"; }
		}

		public NotificationAction[] notificationActions;
		public bool remindGame = true;
		/// <summary>
		/// Passed through LanguageManager.Translated in OnEnable before it is scheduled, so the
		/// shown text is the translation.
		/// </summary>
		public string remindGameTitle = "Don't you miss the adrenaline?";
		public string remingGameText = "Your friends are beating you by now. Let's run Tetrun!";

		protected void OnEnable()
		{
			// Registering for events
			NotificationService.DidFinishRegisterForRemoteNotificationEvent += DidFinishRegisterForRemoteNotificationEvent;
			NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
			NotificationService.DidLaunchWithRemoteNotificationEvent += DidLaunchWithRemoteNotificationEvent;
			NotificationService.DidReceiveLocalNotificationEvent += DidReceiveLocalNotificationEvent;
			NotificationService.DidReceiveRemoteNotificationEvent += DidReceiveRemoteNotificationEvent;

			// Delivered notifications are cleared every time the manager is enabled.
			ClearNotifications();

			if (remindGame) {
				// Cancelling first keeps reminders from piling up, since every enable schedules
				// two more. It also cancels any other local notification scheduled earlier.
				CancelAllLocalNotifications();
				string title = LanguageManager.Instance.Translated(remindGameTitle); 
				string message = LanguageManager.Instance.Translated(remingGameText); 

				// 60*60*24*3 = 259200 seconds, so the first reminder fires three days from now and
				// then repeats weekly. The "gameReminder" entry lets a notificationAction with
				// that key tell the 3-day and 7-day reminders apart.
				RegisterNotification (60 * 60 * 24 * 3, title, message, eNotificationRepeatInterval.WEEK, new Dictionary<string,string> {
					{ "gameReminder", "3" }
				}
				);
				// 60*60*24*7 = 604800 seconds, so this one fires seven days out, also repeating
				// weekly.
				RegisterNotification (60 * 60 * 24 * 7, title, message, eNotificationRepeatInterval.WEEK, new Dictionary<string,string> {
					{ "gameReminder", "7" }
				}
				);
			}
		}

		/// <summary>
		/// Must remove exactly the handlers OnEnable added. The events are static, so without this
		/// they would keep invoking this component after it is disabled.
		/// </summary>
		protected void OnDisable()
		{
			// Un-Registering for events
			NotificationService.DidFinishRegisterForRemoteNotificationEvent -= DidFinishRegisterForRemoteNotificationEvent;
			NotificationService.DidLaunchWithLocalNotificationEvent -= DidLaunchWithLocalNotificationEvent;
			NotificationService.DidLaunchWithRemoteNotificationEvent -= DidLaunchWithRemoteNotificationEvent;
			NotificationService.DidReceiveLocalNotificationEvent -= DidReceiveLocalNotificationEvent;
			NotificationService.DidReceiveRemoteNotificationEvent -= DidReceiveRemoteNotificationEvent;
		}

		// Normal Functionalities

		public void RegisterNotificationTypes (NotificationType _notificationTypes)
		{
			// This and the following service methods forward straight to
			// NPBinding.NotificationService. Only ScheduleLocalNotification adds anything, a log
			// line.
			NPBinding.NotificationService.RegisterNotificationTypes(_notificationTypes);
		}

		public NotificationType EnabledNotificationTypes ()
		{
			return NPBinding.NotificationService.EnabledNotificationTypes();
		}

		public void RegisterForRemoteNotifications ()
		{
			NPBinding.NotificationService.RegisterForRemoteNotifications();
		}

		public void UnregisterForRemoteNotifications ()
		{
			NPBinding.NotificationService.UnregisterForRemoteNotifications();
		}

		public string ScheduleLocalNotification (CrossPlatformNotification _notification)
		{
			// AndroidProperties must be non-null here, because its ContentTitle is read for the
			// log message.
			BelderaLogger.CLogger.LogFormat ("#notification#Schedule notification: {0}:{1} for time {2}", _notification.AndroidProperties.ContentTitle, _notification.AlertBody, _notification.FireDate);
			return NPBinding.NotificationService.ScheduleLocalNotification(_notification);
		}

		public void CancelLocalNotification (string _notificationID)
		{
			NPBinding.NotificationService.CancelLocalNotification(_notificationID);
		}

		public void CancelAllLocalNotifications ()
		{
			NPBinding.NotificationService.CancelAllLocalNotification();
		}

		public void ClearNotifications ()
		{
			NPBinding.NotificationService.ClearNotifications();
		}

		// Event handling functions

		private void DidLaunchWithLocalNotificationEvent (CrossPlatformNotification _notification)
		{
			// Handling received notification
			Debug.Log("Application did launch with local notification.");

			// True means the app was started from this notification, so matching actions get both
			// their received and clicked events.
			ProccessNotification (_notification, true);
		}

		private void DidLaunchWithRemoteNotificationEvent (CrossPlatformNotification _notification)
		{
			// Handling received notification
			Debug.Log("Application did launch with remote notification.");

			ProccessNotification (_notification, true);
		}

		private void DidReceiveLocalNotificationEvent (CrossPlatformNotification _notification)
		{
			// Handling received notification
			Debug.Log("Application received local notification.");

			// False means the notification arrived while running, so only onNotificationReceived
			// fires.
			ProccessNotification (_notification, false);
		}

		private void DidReceiveRemoteNotificationEvent (CrossPlatformNotification _notification)
		{
			// Handling received notification
			Debug.Log("Application received remote notification.");
			ProccessNotification (_notification, false);
		}

		private void DidFinishRegisterForRemoteNotificationEvent (string _deviceToken, string _error)
		{
			// An empty token counts as failure: the error is only logged and deviceIdToken keeps
			// its previous value.
			if (string.IsNullOrEmpty(_deviceToken))
			{
				CLogger.LogErrorFormat ("#gameserver#Request to register for remote notification finished. Error = {0}.", _error.GetPrintableString());
			}
			else
			{
				// Cached so later sign-ins can register for push without asking the OS for a token
				// again.
				deviceIdToken = _deviceToken;

				CLogger.LogErrorFormat ("#gameserver#new token is {0}", _deviceToken);
				GameserverManager.RegisterForPush (_deviceToken);
			}
		}

		/// <summary>
		/// Logs each flag set in the bit mask. For example, Badge|Alert logs "Badge" and "Alert",
		/// and None returns after one line.
		/// </summary>
		private void DisplayRegisteredNotificationTypes (NotificationType _notificationTypes)
		{
			if (_notificationTypes == NotificationType.None)
			{
				Debug.Log("Registered for none of the notification types.");
				return;
			}

			Debug.Log("Registered for following notification types:");
			if((_notificationTypes & NotificationType.Badge) != 0)
				Debug.Log("Badge");
			if((_notificationTypes & NotificationType.Sound) != 0)
				Debug.Log("Sound");
			if((_notificationTypes & NotificationType.Alert) != 0)
				Debug.Log("Alert");
		}

		private void ProccessNotification (CrossPlatformNotification _notification, bool notificationClicked)
		{
			string alert 	= _notification.AlertBody;

			// Dumps the whole notification as JSON to the log.
			Debug.Log(JsonConvert.SerializeObject(_notification));

			var id = _notification.GetNotificationID();
			var list = _notification.UserInfo;
			if (notificationActions!=null) {
				for (int i = 0; i < notificationActions.Length; i++) {
					var action = notificationActions [i];
					// Each action is checked independently in array order, so several actions can
					// fire for one notification. For each match, onNotificationReceived always
					// runs before onNotificationClicked.
					if (_notification.UserInfo != null && _notification.UserInfo.Contains (action.respondForDictionaryKey)) {
						action.onNotificationReceived.Invoke (_notification.UserInfo [action.respondForDictionaryKey].ToString ());
						if (notificationClicked) {
							action.onNotificationClicked.Invoke (_notification.UserInfo [action.respondForDictionaryKey].ToString ());
						}
					}
				}

			}
		}

		/// <summary>
		/// Builds and schedules a local notification that fires showAfterSeconds after the current
		/// local time. title is only used as the Android ContentTitle; the alert body on every
		/// platform is content.
		/// </summary>
		public string RegisterNotification (int showAfterSeconds, string title, string content, eNotificationRepeatInterval repeat = eNotificationRepeatInterval.NONE, Dictionary<string,string> userInfo = null) {

			CrossPlatformNotification.iOSSpecificProperties iosSettings = new CrossPlatformNotification.iOSSpecificProperties();
			iosSettings.HasAction = true;
			iosSettings.AlertAction ="Play Game";

			CrossPlatformNotification.AndroidSpecificProperties androidSettings = new CrossPlatformNotification.AndroidSpecificProperties();
			androidSettings.ContentTitle =title;
			androidSettings.TickerText =content;
			androidSettings.LargeIcon="icon.png";

			CrossPlatformNotification _notification = new CrossPlatformNotification();
			_notification.AlertBody 		= content;
			_notification.FireDate 			= DateTime.Now.AddSeconds(showAfterSeconds);
			_notification.RepeatInterval 	= repeat;
			_notification.iOSProperties 	= iosSettings;
			_notification.AndroidProperties	= androidSettings;
			_notification.UserInfo 			= userInfo;

			ScheduleLocalNotification(_notification);

			// The returned ID can be passed to CancelLocalNotification to remove this
			// notification.
			return _notification.GetNotificationID();
		}

		public void SendNotification(string recipient, string content, string title = null){
			// Forwards to API.SendNotification; title is passed as given, including null.
			API.SendNotification (recipient, content, title);
		}

		/// <summary>
		/// Builds a notification with fixed texts, a sound file and an empty UserInfo dictionary.
		/// Unlike RegisterNotification, it only returns the object and does not schedule it.
		/// </summary>
		private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
		{
			// Initialising notification content
			IDictionary _userInfo = new Dictionary<string,string>();

			CrossPlatformNotification.iOSSpecificProperties _iosSettings 	= new CrossPlatformNotification.iOSSpecificProperties();
			_iosSettings.HasAction											= true;
			_iosSettings.AlertAction										= "alert action";

			CrossPlatformNotification.AndroidSpecificProperties _androdiSettings 	= new CrossPlatformNotification.AndroidSpecificProperties();
			_androdiSettings.ContentTitle											= "content title";
			_androdiSettings.TickerText												= "ticker ticks over here";
			_androdiSettings.LargeIcon												= "NativePlugins.png";

			CrossPlatformNotification _notification = new CrossPlatformNotification()
			{
				AlertBody	    = "alert body",
				FireDate		= DateTime.Now.AddSeconds(_fireAfterSec),
				RepeatInterval	= _repeatInterval,
				SoundName		= "Notification.mp3",
				UserInfo		= _userInfo,
				iOSProperties	= _iosSettings,
				AndroidProperties    = _androdiSettings
			};

			return _notification;
		}
	}
}
