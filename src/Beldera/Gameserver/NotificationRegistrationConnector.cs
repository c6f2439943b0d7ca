/*
 * Once RegisterNotification is called, every GameserverManager.OnSignedIn either reuses the cached
 * device token for push or asks the OS for one; the token then registers itself on arrival.
 */
using UnityEngine;

namespace Beldera.Gameserver
{
	public class NotificationRegistrationConnector : MonoBehaviour {
		public void RegisterNotification(){
			GameserverManager.OnSignedIn += (Platform platform)=>{
				Debug.Log("**** notification registering after sign");

				if (string.IsNullOrEmpty(NotificationManager.deviceIdToken)) {
					NotificationManager.Instance.RegisterForRemoteNotifications();
				} else {
					GameserverManager.RegisterForPush(NotificationManager.deviceIdToken);
				}
			};

		}
	}
}
