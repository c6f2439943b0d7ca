/*
 * Wraps PlayFab client calls for the game: leaderboards, statistics, user data, display name and
 * avatar, friends, analytics events and cloud-script functions. Most public methods build a
 * PlayFab request and pass it to CallApi. CallApi sends the request only while the connection is
 * up and the client is logged in. Otherwise it signs in through an authorised platform or the
 * login window and then replays the same call. Failures go through HandleError. LoadLocalUser
 * reconciles the server profile with GameserverManager.LocalUser using the data version in
 * GameserverManager.UserVersion, which SetData also raises.
 */
using BelderaLogger;
using Beldera.Gameserver.Model;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SharedModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

namespace Beldera.Gameserver
{

	public class API
	{
		/// <summary>
		/// Same status and message pair that PromoCode reads out of the promoCode cloud-script
		/// result.
		/// </summary>
		[Serializable]
		public class PromoCodeResult
		{
			public bool status;
			public string message;
		}

		/// <summary>
		/// Counts promo codes the server rejected during this process; it is static and not
		/// persisted, and PlayFab transport errors do not increase it.
		/// </summary>
		private static int failCode = 0;

		/// <summary>
		/// T is the request type and V the result type; apiCall is a PlayFabClientAPI method with
		/// the (request, success, error, customData, headers) shape, so any client endpoint can be
		/// routed through the same connection and login checks.
		/// </summary>
		public static void CallApi<T,V>(Action<T, Action<V>, Action<PlayFabError>, object, Dictionary<string, string>> apiCall, T reuqest, Action<V> success, Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null, bool cacheResult = false) where V : PlayFabResultCommon
		{
			try
			{
				if (Application.isEditor)
				{
					// Request JSON is logged only in the editor, so device builds do not serialize
					// every request.
					CLogger.LogFormat("#gameserver# Calling {0} with parameters {1}", apiCall.Method.Name, JsonUtility.ToJson(reuqest));
				}
				if (Connection.Instance.status == Status.Connected && PlayFabClientAPI.IsClientLoggedIn())
				{
					// Both callbacks are wrapped so that raw results can be logged and the
					// caller's callbacks may be null.
					apiCall(reuqest, new Action<V>((result) =>
					{
						if (cacheResult)
						{
							Debug.Log("cache not implemented yet.");
						}
						if (Application.isEditor)
						{
							CLogger.LogFormat("#gameserver# RAW result of {0}: {1}", apiCall.Method.Name, JsonUtility.ToJson(result));
						}
						if (success != null)
						{
							success(result);
						}
					}), new Action<PlayFabError>((playfabError) =>
					{
						// A Facebook API error for a user with Facebook platform data starts a
						// fresh Facebook sign-in with no callback, so the failed call is not
						// retried, but the error is still forwarded below.
						if (playfabError.Error == PlayFabErrorCode.FacebookAPIError && GameserverManager.IsAuthenticated && GameserverManager.LocalUser.platformData.ContainsKey(Platform.Facebook))
						{
							GameserverManager.SignIn(Platform.Facebook, null);
						}
						if (error != null)
						{
							error(playfabError);
						}
					}), customData, extraHeaders);
				}
				else if (Connection.Instance.status == Status.Connected && !PlayFabClientAPI.IsClientLoggedIn())
				{
					CLogger.LogFormat("#gameserver# Authentification required");
					// Platforms are tried in dictionary order. The first one whose user is
					// authorised starts a sign-in whose callback re-enters CallApi with identical
					// arguments, and break ensures only one sign-in is started.
					bool authorisedPlatformFound = false;
					foreach (var item in GameserverManager.platform)
					{
						if (item.Value.IsUserAuthorised())
						{
							GameserverManager.SignIn(item.Key, (s) =>
							{
								CallApi(apiCall, reuqest, success, error, customData, extraHeaders, cacheResult);
							});
							authorisedPlatformFound = true;
							break;
						}
						CLogger.LogFormat("#gameserver# Platform {0} not authorised.", item.Key);
					}
					// The login window is used only when no platform is authorised, a window
					// instance exists, and the active scene name matches the allowed login scene
					// from the settings.
					if (!authorisedPlatformFound && LoginWindowManager.loginInstance != null)
					{
						if (SceneManager.GetActiveScene().name.Equals(GameserverManager.setup.allowedSceneToLogin))
						{
							// A successful login replays the call. A failed one reports an
							// AccountNotFound error to the caller.
							LoginWindowManager.loginInstance.ShowLogin(() =>
							{
								CallApi(apiCall, reuqest, success, error, customData, extraHeaders, cacheResult);
							}, () =>
							{
								Debug.LogError("Login failed");
								if (error != null)
								{
									error(new PlayFabError() { Error = PlayFabErrorCode.AccountNotFound, ErrorMessage = "Platform for login not selected." });
								}
							});
						}
						else
						{
							Debug.LogWarning("Can't open login window");
						}
					}
					else
					{
						// Reached either because a platform sign-in is already running or because
						// no login window instance exists.
						if (authorisedPlatformFound)
						{
							CLogger.Log("#gameserver# No need of login window. There is authorised platform.");
						}
						else
						{
							Debug.LogWarning("Can't open login window");
						}
					}
				}
				else
				{
					CLogger.LogWarningFormat("#gamesever# handling offline requests not implemented");
				}
			}
			catch (Exception e)
			{
				// Exceptions thrown while building or issuing the call are logged and swallowed,
				// and the caller's error callback is not invoked for them.
				Debug.LogError("Error while call API");
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// The key is mapped to a PlayFab statistic name through
		/// GameserverSettings.GetLeaderboardId. Global uses the title-wide board; otherwise the
		/// friends board is used. Both start at position 0 and return up to maxCount entries, 30 by
		/// default. Both endpoints yield GetLeaderboardResult, so success is passed straight
		/// through.
		/// </summary>
		public static void GetLeaderboard(string key, bool global, Action<GetLeaderboardResult> success, Action<PlayFabError> error = null, int maxCount = 30)
		{
			if (global)
			{
				CallApi(PlayFabClientAPI.GetLeaderboard, new GetLeaderboardRequest()
				{
					MaxResultsCount = maxCount,
					StatisticName = SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardId(key).ToStringNullOk(),
					StartPosition = 0,
					ProfileConstraints = new PlayerProfileViewConstraints()
					{
						ShowAvatarUrl = true,
						ShowDisplayName = true,
						ShowLinkedAccounts = false
					}
				}, success, (message) =>
				{
					HandleError(message, error);
				});
			}
			else
			{
				CallApi(PlayFabClientAPI.GetFriendLeaderboard, new GetFriendLeaderboardRequest()
				{
					MaxResultsCount = maxCount,
					StatisticName = SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardId(key).ToStringNullOk(),
					StartPosition = 0,
					ProfileConstraints = new PlayerProfileViewConstraints()
					{
						ShowAvatarUrl = true,
						ShowDisplayName = true,
						ShowLinkedAccounts = false
					}
				}, success, (message) =>
				{
					HandleError(message, error);
				});
			}
		}

		/// <summary>
		/// Type arguments are spelled out because success does not match the endpoint's result
		/// type. Each result is converted with LeaderboardConverter, so callers get the same
		/// GetLeaderboardResult as from GetLeaderboard. No start position is given; the window
		/// comes from the player's own rank.
		/// </summary>
		public static void GetLeaderboardAroundPlayer(string key, bool global, Action<GetLeaderboardResult> success, Action<PlayFabError> error = null, int maxCount = 30)
		{
			if (global)
			{
				CallApi<GetLeaderboardAroundPlayerRequest, GetLeaderboardAroundPlayerResult>(PlayFabClientAPI.GetLeaderboardAroundPlayer, new GetLeaderboardAroundPlayerRequest()
				{
					MaxResultsCount = maxCount,
					StatisticName = SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardId(key).ToStringNullOk(),
					ProfileConstraints = new PlayerProfileViewConstraints()
					{
						ShowAvatarUrl = true,
						ShowDisplayName = true,
						ShowLinkedAccounts = false
					}
				}, (result) =>
				{
					success(LeaderboardConverter(result));
				}, (message) =>
				{
					HandleError(message, error);
				});
			}
			else
			{
				CallApi<GetFriendLeaderboardAroundPlayerRequest, GetFriendLeaderboardAroundPlayerResult>(PlayFabClientAPI.GetFriendLeaderboardAroundPlayer, new GetFriendLeaderboardAroundPlayerRequest()
				{
					MaxResultsCount = maxCount,
					StatisticName = SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardId(key).ToStringNullOk(),
					ProfileConstraints = new PlayerProfileViewConstraints()
					{
						ShowAvatarUrl = true,
						ShowDisplayName = true,
						ShowLinkedAccounts = false
					}
				}, (result) =>
				{
					success(LeaderboardConverter(result));
				}, (message) =>
				{
					HandleError(message, error);
				});
			}
		}

		/// <summary>
		/// Copies the shared fields into a GetLeaderboardResult. The Leaderboard list reference is
		/// assigned, so both results point at the same list.
		/// </summary>
		private static GetLeaderboardResult LeaderboardConverter(GetLeaderboardAroundPlayerResult result)
		{
			return new GetLeaderboardResult()
			{
				Leaderboard = result.Leaderboard,
				CustomData = result.CustomData,
				NextReset = result.NextReset,
				Request = result.Request,
				Version = result.Version
			};
		}

		private static GetLeaderboardResult LeaderboardConverter(GetFriendLeaderboardAroundPlayerResult result)
		{
			return new GetLeaderboardResult()
			{
				Leaderboard = result.Leaderboard,
				CustomData = result.CustomData,
				NextReset = result.NextReset,
				Request = result.Request,
				Version = result.Version
			};
		}

		/// <summary>
		/// Wraps the single pair in a dictionary so both overloads share one path.
		/// </summary>
		public static void AddScore(string leaderboardKey, int value, Action success = null, Action<PlayFabError> error = null)
		{
			AddScore(
				new Dictionary<string, int>()
				{
					{leaderboardKey, value }
				},
				success,
				error
			);
		}

		/// <summary>
		/// Sends every value in one UpdatePlayerStatistics request, with each key mapped to its
		/// leaderboard id. An empty dictionary sends an empty statistics list and reaches no
		/// platform.
		/// </summary>
		public static void AddScore(Dictionary<string, int> values, Action success = null, Action<PlayFabError> error = null)
		{
			List<StatisticUpdate> stats = new List<StatisticUpdate>();
			foreach (var item in values)
			{
				stats.Add(new StatisticUpdate() { StatisticName = SingletonScriptable<GameserverSettings>.Instance.GetLeaderboardId(item.Key).ToStringNullOk(), Value = item.Value });
			}
			CallApi<UpdatePlayerStatisticsRequest, UpdatePlayerStatisticsResult>(PlayFabClientAPI.UpdatePlayerStatistics, new UpdatePlayerStatisticsRequest()
			{
				Statistics = stats
			}, (result) =>
			{
				if (success != null)
				{
					success();
				}
			}, (message) =>
			{
				HandleError(message, error);
			});

			// This loop runs right after CallApi returns, without waiting for the PlayFab result.
			// Each platform receives the unmapped key, not the leaderboard id.
			foreach (var platform in GameserverManager.platform)
			{
				foreach (var item in values)
				{
					platform.Value.AddScore(item.Key, item.Value);
				}
			}
		}

		public static void GetFriends(Action<GetFriendsListResult> success, Action<PlayFabError> error = null)
		{
			// Statistics are requested in the profiles so friend entries carry their scores.
			CallApi(PlayFabClientAPI.GetFriendsList, new GetFriendsListRequest()
			{
				ProfileConstraints = new PlayerProfileViewConstraints()
				{
					ShowAvatarUrl = true,
					ShowLinkedAccounts = false,
					ShowStatistics = true,
					ShowDisplayName = true
				}
			}, success, (message) =>
			{
				HandleError(message, error);
			});
		}

		/// <summary>
		/// Uses GameserverManager.Request instead of CallApi, so there is no PlayFab login check
		/// here. Ids are joined with '|', for example {"a","b"} becomes "a|b".
		/// </summary>
		public static void AddFriends(string[] friendIds, Action<NewFriends> success, Action<NewFriends> error = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("friends", String.Join("|", friendIds));

			GameserverManager.Request<NewFriends>("/add-friends", success, error, form);
		}

		public static void SetData(string key, string value, Action success = null, Action<PlayFabError> error = null)
		{
			// Wraps the single pair in a dictionary so both overloads share one path.
			SetData(
				new Dictionary<string, string>()
				{
					{
						key,
						value
					}
				},
				success,
				error
			);
		}

		/// <summary>
		/// Data is written with public permission, so other players can read it through GetData
		/// with their own id.
		/// </summary>
		public static void SetData(Dictionary<string, string> data, Action success = null, Action<PlayFabError> error = null)
		{
			CallApi<UpdateUserDataRequest, UpdateUserDataResult>(PlayFabClientAPI.UpdateUserData, new UpdateUserDataRequest()
			{
				Data = data,
				Permission = UserDataPermission.Public
			}, (result) =>
			{
				CLogger.LogFormat("#gameserver# updating version to {0}", result.DataVersion);
				// Keeping the maximum means the local version never goes down. For example, local
				// 7 and a returned DataVersion of 5 keeps 7. LoadLocalUser compares this value
				// with the server's.
				GameserverManager.UserVersion = Math.Max(result.DataVersion, GameserverManager.UserVersion);
				HandleCallback(success);
			}, (message) =>
			{
				HandleError(message, error);
			});
		}

		public static void UpdateName(string name, Action success = null, Action<PlayFabError> error = null)
		{
			CLogger.Log("API Updating name");
			CallApi<UpdateUserTitleDisplayNameRequest, UpdateUserTitleDisplayNameResult>(PlayFabClientAPI.UpdateUserTitleDisplayName, new UpdateUserTitleDisplayNameRequest()
			{
				DisplayName = name
			}, (result) =>
			{
				HandleCallback(success);
			}, (message) =>
			{
				HandleError(message, error);
			});
		}

		/// <summary>
		/// Reads the local user's server profile and renames only when the server display name is
		/// empty. If a name already exists, neither success nor error is called.
		/// </summary>
		public static void UpdateNameIfEmpty(string name, Action success = null, Action<PlayFabError> error = null)
		{
			CLogger.Log("API Updating name");
			CallApi<GetPlayerProfileRequest, GetPlayerProfileResult>(PlayFabClientAPI.GetPlayerProfile, new GetPlayerProfileRequest()
			{
				PlayFabId = GameserverManager.LocalUser.id
			}, (result) =>
			{
				if (string.IsNullOrEmpty(result.PlayerProfile.DisplayName))
				{
					UpdateName(name, success, error);
					// The local name is set as soon as the rename is issued, before UpdateName
					// reports back.
					GameserverManager.LocalUser.name = name;
				}
			}, (message) =>
			{
				HandleError(message, error);
			});

		}

		public static void UpdateIcon(string icon, Action success = null, Action<PlayFabError> error = null)
		{
			// The icon string is stored as the avatar URL unchanged. The endpoint returns an
			// EmptyResult.
			CallApi<UpdateAvatarUrlRequest, EmptyResult>(PlayFabClientAPI.UpdateAvatarUrl, new UpdateAvatarUrlRequest()
			{
				ImageUrl = icon
			}, (result) =>
			{
				HandleCallback(success);
			}, (message) =>
			{
				HandleError(message, error);
			});
		}

		public static void CustomEvent(string name, Dictionary<string, object> data)
		{
			// Unity Analytics always records the event. PlayFab gets it only when already logged
			// in, so analytics never triggers CallApi's sign-in path.
			Analytics.CustomEvent(name, data);
			if (!PlayFabClientAPI.IsClientLoggedIn())
			{
				return;
			}
			// The method group is held in a typed delegate because the untyped success lambda
			// gives the compiler nothing to infer V from.
			Action<WriteClientPlayerEventRequest, Action<WriteEventResponse>, Action<PlayFabError>, object, Dictionary<string, string>> method = PlayFabClientAPI.WritePlayerEvent;

			var request = new WriteClientPlayerEventRequest()
			{
				Body = data,
				EventName = name
			};

			CallApi(method, request, (result) =>
			{

			}, (message) =>
			{
				HandleError(message, null);
			});
		}

		public static void UpdateId(string type, string id, Action<Response> success = null, Action<Response> error = null)
		{
			// Only logs a warning; neither callback is invoked.
			Debug.LogWarning("Update id is deprecated, use Link account playfab api instead!");
		}

		public static void RegisterDeviceForNotifications(string notificationCode, Action<Response> success = null, Action<Response> error = null)
		{
		}

		public static void GetData(string key, Action<GetUserDataResult> success, string userId = null, Action<PlayFabError> error = null)
		{
			List<string> keys = new List<string>();
			// A null or empty key requests the default user-data key list from GameserverSettings
			// instead of a single key.
			if (string.IsNullOrEmpty(key))
			{
				keys.AddRange(SingletonScriptable<GameserverSettings>.Instance.defaultUserData);
			}
			else
			{
				keys.Add(key);
			}
			GetData(keys, success, userId, error);
		}

		public static void GetData(List<string> keys, Action<GetUserDataResult> success, string userId = null, Action<PlayFabError> error = null)
		{
			// Without a user id, the local user's own data is read.
			if (string.IsNullOrEmpty(userId))
			{
				userId = GameserverManager.LocalUser.id;
			}
			if (keys == null || keys.Count == 0)
			{
				// A null key list is replaced by an empty one, so the request never carries null.
				keys = new List<string>();
			}
			CallApi<GetUserDataRequest, GetUserDataResult>(PlayFabClientAPI.GetUserData, new GetUserDataRequest()
			{
				PlayFabId = userId,
				Keys = keys
			}, (result) =>
			{
				HandleCallback(success, result);
			}, (message) =>
			{
				HandleError(message, error);
			});
		}

		public static void GetUserInfo(string userId, Action<User> success, Action<PlayFabError> error = null)
		{
			// Fetches another player's profile, user data and statistics, but not account info.
			// The result is turned into a User through User.FromPlayFab.
			CallApi<GetPlayerCombinedInfoRequest, GetPlayerCombinedInfoResult>(PlayFabClientAPI.GetPlayerCombinedInfo, new GetPlayerCombinedInfoRequest()
			{
				PlayFabId = userId,
				InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
				{
					GetUserData = true,
					GetPlayerProfile = true,
					GetPlayerStatistics = true,
					GetUserAccountInfo = false,
					UserDataKeys = null,
					ProfileConstraints = new PlayerProfileViewConstraints()
					{
						ShowAvatarUrl = true,
						ShowLinkedAccounts = false,
						ShowStatistics = true,
						ShowDisplayName = true
					}
				}
			}, (result) =>
			{
				var payload = result.InfoResultPayload;
				var user = User.FromPlayFab(payload.PlayerProfile, payload.UserData);
				success(user);
			}, (message) =>
			{
				HandleError(message, error);
			});
		}

		public static void LoadLocalUser(Action success = null, Action error = null)
		{
			CLogger.Log("sync user called");
			// No PlayFabId is set, so the combined info is for the logged-in player. Account info
			// is included so linked platforms can be registered below.
			CallApi<GetPlayerCombinedInfoRequest, GetPlayerCombinedInfoResult>(PlayFabClientAPI.GetPlayerCombinedInfo, new GetPlayerCombinedInfoRequest()
			{
				InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
				{
					GetUserData = true,
					GetPlayerProfile = true,
					UserDataKeys = null,
					GetUserAccountInfo = true,
					ProfileConstraints = new PlayerProfileViewConstraints()
					{
						ShowAvatarUrl = true,
						ShowLinkedAccounts = false,
						ShowStatistics = true,
						ShowDisplayName = true
					}
				}
			}, (result) =>
			{
				var payload = result.InfoResultPayload;
				var user = User.FromPlayFab(payload.PlayerProfile, payload.UserData);
				// Achievements are merged on every load, even when the version check below ends
				// early.
				GameserverManager.LocalUser.MergeAchievements(user.achievements);
				// Server statistics win when present. If the server has none but local ones exist,
				// the local ones are uploaded.
				if (user.statistic.Count != 0)
				{
					GameserverManager.LocalUser.SetStatistic(user.statistic);
				}
				else if (GameserverManager.LocalUser.statistic.Count != 0)
				{
					GameserverManager.LocalUser.SendStatisticsToServer();
				}

				// An empty server name with a non-empty local name uploads the local one.
				// Otherwise the server name, even an empty one, is adopted without starting
				// another sync.
				if (string.IsNullOrEmpty(payload.PlayerProfile.DisplayName) && !string.IsNullOrEmpty(GameserverManager.LocalUser.name))
				{
					UpdateName(GameserverManager.LocalUser.name);
				}
				else
				{
					GameserverManager.LocalUser.SetNameWithoutSync(payload.PlayerProfile.DisplayName);
				}

				// Same rule as the name, applied to the avatar URL and the local icon.
				if (string.IsNullOrEmpty(payload.PlayerProfile.AvatarUrl) && !string.IsNullOrEmpty(GameserverManager.LocalUser.icon))
				{
					UpdateIcon(GameserverManager.LocalUser.icon);
				}
				else
				{
					GameserverManager.LocalUser.SetIconWithoutSync(payload.PlayerProfile.AvatarUrl);
				}

				if (payload.AccountInfo != null)
				{
					if (payload.AccountInfo.FacebookInfo != null)
					{
						GameserverManager.LocalUser.AddPlatformData(new Gameserver.Facebook.FacebookData()
						{
							id = payload.AccountInfo.FacebookInfo.FacebookId
						});
					}
					if (payload.AccountInfo.CustomIdInfo != null)
					{
						// The custom id is turned into a platform id with AndroidData.IdFromToken
						// before it is stored.
						GameserverManager.LocalUser.AddPlatformData(new Gameserver.GameService.AndroidData()
						{
							id = Gameserver.GameService.AndroidData.IdFromToken(payload.AccountInfo.CustomIdInfo.CustomId)
						});
					}

					if (payload.AccountInfo.GameCenterInfo != null)
					{
						GameserverManager.LocalUser.AddPlatformData(new Gameserver.GameService.iOSData()
						{
							id = payload.AccountInfo.GameCenterInfo.GameCenterId
						});
					}
				}

				// Same data version and same player id means user data is already current. Only
				// the steps above apply, and success is reported.
				if (GameserverManager.UserVersion == payload.UserDataVersion && GameserverManager.LocalUser.id == result.PlayFabId)
				{
					CLogger.LogFormat("#gameserver# no need to sync, same user version.");
					if (success != null)
					{
						success();
					}
					return;
				}
				CLogger.LogFormat("#gameserver# local version = {0}, server version = {1}", GameserverManager.UserVersion, payload.UserDataVersion);

				// Otherwise the larger version is kept and the server user data is loaded. For
				// example, local 3 and server 5 give version 5. Local 6 and server 5 keep 6, yet
				// still load the server data.
				GameserverManager.UserVersion = Math.Max(payload.UserDataVersion, GameserverManager.UserVersion);
				GameserverManager.LocalUser.id = result.PlayFabId;
				// The player id is persisted in the local data store under "GS_LU_id".
				BelderaDataStore.DataStore.Instance.SetString("GS_LU_id", result.PlayFabId);
				GameserverManager.LocalUser.LoadUserDataFromDictionary(user.userData);
				foreach (var item in user.platformData)
				{
					GameserverManager.LocalUser.AddPlatformData(item.Value);
				}
				GameserverManager.LocalUser.SaveLocalCopy();
				// The local copy is saved and the synced notification is raised before the
				// caller's success runs.
				GameserverManager.PerformUserSynced();
				if (success != null)
				{
					success();
				}
			}, (message) =>
			{
				// The caller's error callback takes no arguments, so the PlayFab error details are
				// not passed on.
				HandleCallback(error);
			});
		}

		public static void PromoCode(string code, Action<string> success, Action<string> error)
		{
			Debug.Log(code);
			// The local lockout starts after 11 rejected codes, because failCode must exceed 10.
			// From then on, calls fail without contacting the server for the rest of the process.
			if (failCode > 10)
			{
				error("To much wrong codes was entered.");
				return;
			}

			// The anonymous object serializes to a parameter object with a single code property
			// for the promoCode cloud script.
			var request = new ExecuteCloudScriptRequest()
			{
				FunctionName = "promoCode",
				FunctionParameter = new
				{
					code
				}
			};

			CallApi<ExecuteCloudScriptRequest, ExecuteCloudScriptResult>(PlayFabClientAPI.ExecuteCloudScript, request, (result) =>
			{
				Debug.Log(result.FunctionResult);

				// The function result is read as a JSON object, and its status and message entries
				// decide the outcome.
				var dictionary = (PlayFab.Json.JsonObject)result.FunctionResult;

				object message;
				dictionary.TryGetValue("message", out message);

				object status;
				dictionary.TryGetValue("status", out status);

				if ((bool)status)
				{
					success(message.ToString());
				}
				else
				{
					// Only server-side rejections count toward the lockout. Transport or PlayFab
					// errors below pass their message to error without counting.
					failCode++;
					error(message.ToString());
				}


			}, (message) =>
			{
				HandleError(message, (errorResult) =>
				{
					error(errorResult.ErrorMessage);
				});
			});
		}

		/// <summary>
		/// Typed result of the notifyFriends cloud script; ExecuteCloudScript&lt;NotifyResult&gt;
		/// deserializes the function result into it.
		/// </summary>
		[Serializable]
		public class NotifyResult
		{
			public bool friendNotificationEnd;
		}

		public static void NotifyFriendsAboutNewUser()
		{
			// The PlayerPrefs value 2 marks notification as finished, so later calls return
			// immediately.
			if (PlayerPrefs.GetInt("friendsNotified", 0) == 2)
			{
				return;
			}

			if (GameserverManager.IsAuthenticated)
			{
				if (Connection.Instance.status == Status.Connected)
				{
					var request = new ExecuteCloudScriptRequest()
					{
						FunctionName = "notifyFriends",
					};
					// Calls PlayFab directly rather than through CallApi, so nothing is sent and
					// no sign-in is attempted unless the user is authenticated and connected.
					PlayFabClientAPI.ExecuteCloudScript<NotifyResult>(request, (result) =>
					{
						var notifyResult = result.FunctionResult as NotifyResult;
						// The flag is stored only when the script reports friendNotificationEnd.
						// Until then, every call asks the script again.
						if (notifyResult.friendNotificationEnd)
						{
							PlayerPrefs.SetInt("friendsNotified", 2);
						}
					}, (message) =>
					{
						HandleError(message, null);
					});
				}
			}
		}

		public static void SendNotification(string recipient, string message, string subject = null)
		{
			if (Connection.Instance.status == Status.Connected)
			{
				// Recipient, message and optional subject are passed as the cloud-script parameter
				// object. This only checks the connection, not the login, and bypasses CallApi.
				var request = new ExecuteCloudScriptRequest()
				{
					FunctionName = "sendNotification",
					FunctionParameter = new
					{
						recipient,
						message,
						subject
					}
				};
				PlayFabClientAPI.ExecuteCloudScript<NotifyResult>(request, (result) =>
				{
					CLogger.LogFormat("#gameserver# Notification sent");
				}, (msg) =>
				{
					HandleError(msg, null);
				});
			}
		}

		/// <summary>
		/// Invokes the callback with its argument only when one was supplied.
		/// </summary>
		private static void HandleCallback<T>(Action<T> action, T param)
		{
			if (action != null)
			{
				action(param);
			}
		}

		/// <summary>
		/// Parameterless variant, used where callers may omit success or error.
		/// </summary>
		private static void HandleCallback(Action action)
		{
			if (action != null)
			{
				action();
			}
		}

		/// <summary>
		/// Logs the numeric error code, message and details JSON only when the logger is in debug
		/// mode, then forwards the error to the callback if one is given.
		/// </summary>
		private static void HandleError(PlayFabError error, Action<PlayFabError> callback)
		{
			if (CLogger.Instance.debugModeLog())
			{
				CLogger.LogFormat("#gamesever# Error: (code = {2}) {0} \n Details: {1}", error.ErrorMessage, JsonUtility.ToJson(error.ErrorDetails), (int)error.Error);
			}
			if (callback != null)
			{
				callback(error);
			}
		}
	}

}
