using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace Beldera.Gameserver.Model
{
	/// <summary>
	/// A player as the game server knows them: profile, statistics by leaderboard key, user data and
	/// the platforms linked to the account.
	/// </summary>
	public class User
	{
		public string id;
		public string name;
		public string icon;
		public Dictionary<string, float> achievements = new Dictionary<string, float>();
		public Dictionary<string, int> statistic = new Dictionary<string, int>();
		public Dictionary<string, string> userData = new Dictionary<string, string>();
		[JsonIgnore]
		public Dictionary<Platform, PlatformData> platformData = new Dictionary<Platform, PlatformData>();

		public string GetUserData(string key)
		{
			string value;
			return userData.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// Statistics are named by their leaderboard index ("0", "1"...) on the server; they are
		/// mapped back to the leaderboard keys of the settings.
		/// </summary>
		public static User FromPlayFab(PlayerProfileModel profile, Dictionary<string, UserDataRecord> data)
		{
			var user = new User();
			if (profile != null)
			{
				user.id = profile.PlayerId;
				user.name = profile.DisplayName;
				user.icon = profile.AvatarUrl;
				var keys = SingletonScriptable<GameserverSettings>.Instance.leaderboardNameToId;
				foreach (var stat in profile.Statistics ?? new List<StatisticModel>())
				{
					int index;
					if (int.TryParse(stat.Name, out index) && index >= 0 && index < keys.Length)
					{
						user.statistic[SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardKey(index)] = stat.Value;
					}
				}
			}
			if (data != null)
			{
				foreach (var item in data)
				{
					user.userData[item.Key] = item.Value.Value;
				}
			}
			return user;
		}
	}

	/// <summary>
	/// The player of this device. A copy is kept on the device (PlayerPrefs "GS_LU_copy", the id in
	/// DataStore "GS_LU_id"), so the game has the user before and without the server.
	/// </summary>
	public class LocalUser : User
	{
		const string copyKey = "GS_LU_copy";

		public LocalUser()
		{
			var copy = PlayerPrefs.GetString(copyKey, string.Empty);
			if (!string.IsNullOrEmpty(copy))
			{
				JsonConvert.PopulateObject(copy, this);
			}
			id = BelderaDataStore.DataStore.Instance.GetString("GS_LU_id");
		}

		public int GetStatistic(string key)
		{
			int value;
			return statistic.TryGetValue(key, out value) ? value : 0;
		}

		/// <summary>
		/// Takes the given statistics (the server's) without sending them back.
		/// </summary>
		public void SetStatistic(Dictionary<string, int> stats)
		{
			foreach (var item in stats)
			{
				statistic[item.Key] = item.Value;
			}
		}

		/// <summary>
		/// Sets the statistics, keeps them on the device and sends them to the server.
		/// </summary>
		public void UpdateStatistics(Dictionary<string, int> stats)
		{
			SetStatistic(stats);
			SaveLocalCopy();
			API.AddScore(stats);
		}

		public void SendStatisticsToServer()
		{
			API.AddScore(new Dictionary<string, int>(statistic));
		}

		public void SetNameWithoutSync(string newName)
		{
			name = newName;
		}

		public void SetIconWithoutSync(string newIcon)
		{
			icon = newIcon;
		}

		/// <summary>
		/// Keeps the higher progress of each achievement.
		/// </summary>
		public void MergeAchievements(Dictionary<string, float> other)
		{
			foreach (var item in other)
			{
				float value;
				achievements[item.Key] = achievements.TryGetValue(item.Key, out value) ? Mathf.Max(value, item.Value) : item.Value;
			}
		}

		public void AddPlatformData(PlatformData data)
		{
			platformData[data.platform] = data;
		}

		public void LoadUserDataFromDictionary(Dictionary<string, string> data)
		{
			userData = new Dictionary<string, string>(data);
		}

		public void SaveLocalCopy()
		{
			PlayerPrefs.SetString(copyKey, JsonConvert.SerializeObject(this));
		}
	}

	/// <summary>
	/// The answer of the game server to added friends: how many were added and who.
	/// </summary>
	public class NewFriends : IAPIResult
	{
		public int count;
		public List<User> friends = new List<User>();
	}
}
