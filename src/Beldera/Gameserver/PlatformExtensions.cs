/*
 * Gives a display name per platform: GameService reads "Google" on Android and "Game center"
 * elsewhere, and other values use their enum names.
 */
using UnityEngine;

namespace Beldera.Gameserver
{
	static class PlatformExtensions
	{
		public static string GetName(this Platform platform)
		{
			switch (platform) {
			case Platform.GameService:
				return Application.platform == RuntimePlatform.Android ? "Google" : "Game center";
			default:
				return platform.ToString ();
			}
		}
	}
}
