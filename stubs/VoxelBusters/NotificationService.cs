// Stand-in for VoxelBusters Native Plugins' notification service (NPBinding.NotificationService) and the
// device under it: keeps the scheduled local notifications, delivers them when the device clock passes
// their fire date (weekly ones are scheduled again), hands out a push token, and raises the static events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class NPBinding
{
    /// <summary>The scene's notification service, or a new one on its own kept object.</summary>
    public static VoxelBusters.NativePlugins.NotificationService NotificationService
    {
        get
        {
            var service = UnityEngine.Object.FindObjectOfType<VoxelBusters.NativePlugins.NotificationService>();
            if (service == null)
            {
                service = new GameObject("NotificationService").AddComponent<VoxelBusters.NativePlugins.NotificationService>();
                UnityEngine.Object.DontDestroyOnLoad(service.gameObject);
            }
            return service;
        }
    }
}

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE, WEEK }

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties { public bool HasAction; public string AlertAction; }
        public class AndroidSpecificProperties { public string ContentTitle, TickerText, LargeIcon; }

        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public string SoundName;
        public IDictionary UserInfo;
        public iOSSpecificProperties iOSProperties;
        public AndroidSpecificProperties AndroidProperties;
        internal string id;

        /// <summary>The ID the service gave it when it was scheduled (null before).</summary>
        public string GetNotificationID() { return id; }

        internal CrossPlatformNotification Copy() { return (CrossPlatformNotification)MemberwiseClone(); }
    }

    public class NotificationService : MonoBehaviour
    {
        public delegate void NotificationEvent(CrossPlatformNotification _notification);
        public delegate void RegisterEvent(string _deviceToken, string _error);

        public static event RegisterEvent DidFinishRegisterForRemoteNotificationEvent;
        public static event NotificationEvent DidLaunchWithLocalNotificationEvent;
        public static event NotificationEvent DidLaunchWithRemoteNotificationEvent;
        public static event NotificationEvent DidReceiveLocalNotificationEvent;
        public static event NotificationEvent DidReceiveRemoteNotificationEvent;

        public readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();
        public readonly List<CrossPlatformNotification> delivered = new List<CrossPlatformNotification>();
        NotificationType types;
        string pushToken;
        /// <summary>How far the device clock is ahead of the real one.</summary>
        TimeSpan clockAhead;
        int lastId;

        public void RegisterNotificationTypes(NotificationType _notificationTypes) { types = _notificationTypes; }
        public NotificationType EnabledNotificationTypes() { return types; }

        /// <summary>The device answers with its push token (made on first registration).</summary>
        public void RegisterForRemoteNotifications()
        {
            pushToken = pushToken ?? "push-" + Guid.NewGuid().ToString("N");
            DidFinishRegisterForRemoteNotificationEvent?.Invoke(pushToken, null);
        }

        public void UnregisterForRemoteNotifications() { pushToken = null; }

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            _notification.id = (++lastId).ToString();
            scheduled.Add(_notification);
            return _notification.id;
        }

        public void CancelLocalNotification(string _notificationID) { scheduled.RemoveAll(n => n.id == _notificationID); }
        public void CancelAllLocalNotification() { scheduled.Clear(); }
        public void ClearNotifications() { delivered.Clear(); }

        /// <summary>Device side: moves the device clock on; notifications now due are delivered on the next frame.</summary>
        public void PassSeconds(double seconds) { clockAhead += TimeSpan.FromSeconds(seconds); }

        /// <summary>Device side: the user opens the app from the delivered notification at index.</summary>
        public void Tap(int index) { DidLaunchWithLocalNotificationEvent?.Invoke(delivered[index]); }

        void Update()
        {
            DateTime now = DateTime.Now + clockAhead;
            foreach (var n in scheduled.Where(n => n.FireDate <= now).ToList())
            {
                delivered.Add(n);
                scheduled.Remove(n);
                if (n.RepeatInterval != eNotificationRepeatInterval.NONE)
                {
                    var next = n.Copy();
                    next.FireDate = n.FireDate.AddDays(7);
                    scheduled.Add(next);
                }
                DidReceiveLocalNotificationEvent?.Invoke(n);
            }
        }
    }
}

namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        /// <summary>The string, or "NULL" for none, to print in a log.</summary>
        public static string GetPrintableString(this string _string) { return _string ?? "NULL"; }
    }
}
