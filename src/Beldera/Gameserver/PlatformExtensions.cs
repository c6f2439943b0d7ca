using UnityEngine;

namespace Beldera.Gameserver
{
	static class PlatformExtensions
	{
		public static string GetName(this Platform s1)
		{
			switch (s1) {
			case Platform.GameService:
				// The label shown to the player depends on the device, so the same enum value
				// reads "Google" on Android and "Game center" elsewhere.
				return Application.platform == RuntimePlatform.Android ? "Google" : "Game center";
			default:
				return s1.ToString ();
			}
		}
	}
}
