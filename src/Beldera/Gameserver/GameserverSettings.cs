/*
 * Holds the gameserver configuration as a singleton scriptable asset: connection-check timing,
 * platform managers, achievement definitions, leaderboard keys, login scene and user colours. It
 * also exposes play-mode status views read from GameserverManager and Connection.
 */
using UnityEngine;
using AdvancedInspector;
using PlayFab.ClientModels;
using System;
using Newtonsoft.Json;
using Beldera.Gameserver.Model;

namespace Beldera.Gameserver
{
	[System.Serializable]
	public class ConnectionCheck
	{
		public float timeBetweenConnectionCheck = 10.0f;
		public string defaultTestUrl = string.Empty;
		public string responseShoudContain = string.Empty;
	}


	public class GameserverSettings : SingletonScriptable<GameserverSettings>
	{
		[System.NonSerialized, Inspect("IfRunning")]
		public object debugLastResult = null;

		[SerializeField]
		public ConnectionCheck connectionCheck;

		public PlatformManager[] platforms;

		[SerializeField]
		public Beldera.Gameserver.Model.Achievement[] achievements;

		[SerializeField]
		public string[] defaultUserData;

		public string[] leaderboardNameToId;

		public Sprite defaultUserImage = null;

		public Color[] userRandomColors = null;

		public string allowedSceneToLogin = "menu";

		public bool autoCreateAccount = true;

		[Inspect]
		public void DebugSerialiseLastResult()
		{
			Debug.Log(JsonConvert.SerializeObject(debugLastResult));
		}

		[Inspect("IfRunning"), Group("Status")]
		public string AccessToken { get { return GameserverManager.AccessToken; } }

		[Inspect("IfRunning"), Group("Status")]
		public static LocalUser localUserInfo { get { return GameserverManager.LocalUser; } }


		/// <summary>
		/// Predicate named in the Inspect attributes; it is true only in play mode.
		/// </summary>
		bool IfRunning() { return Application.isPlaying; }

		/// <summary>
		/// Leaderboard ids are array positions: with ["daily", "weekly"], "weekly" gives 1. An
		/// unknown key logs a warning and returns -1.
		/// </summary>
		public int GetLeaderboardId(string key)
		{
			for (int i = 0; i < leaderboardNameToId.Length; ++i)
			{
				if (leaderboardNameToId[i].Equals(key))
				{
					return i;
				}
			}

			Debug.LogWarningFormat("Leadeboard with key {0} not defined.", key);
			return -1;
		}

		/// <summary>
		/// Has no bounds check, so -1 from GetLeaderboardId or any index outside the array throws.
		/// </summary>
		public string GetLeaderboardKey(int id)
		{
			return leaderboardNameToId[id];
		}

		[Inspect("IfRunning"), Group("Status")]
		public static Status status { get { return Application.isPlaying ? Connection.Instance.status : Status.Disconnected; } }

		/// <summary>
		/// Picks a stable colour per name by taking the absolute hash modulo the colour count; hash
		/// -10 with 4 colours gives index 2. Returns black when no colours are set.
		/// </summary>
		public static Color GetUserColorByName(string name)
		{
			if (Instance.userRandomColors == null || Instance.userRandomColors.Length == 0) return Color.black;
			int index = Mathf.Abs(Animator.StringToHash(name)) % Instance.userRandomColors.Length;
			return Instance.userRandomColors[index];
		}
	}
}
