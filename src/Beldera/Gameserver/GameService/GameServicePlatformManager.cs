/*
 * Connects the device's native game services (through NPBinding) to PlayFab and to the local user
 * model. Init waits until the login scene is active. After two one-second game-time delays, it
 * tries a device-id login and a silent game-service sign-in. SignIn authenticates the native user,
 * then SignInCallBack either logs into PlayFab or links the identity to an existing PlayFab
 * session. It uses a custom id on Android and other runtimes, and Game Center on iPhone. The
 * isSigned flag is set on native success and gates achievement and score reporting, while the
 * static data object carries the id into the local user's platform data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;
using Beldera.Gameserver.Model;
using PlayFab;
using PlayFab.ClientModels;

namespace Beldera.Gameserver.GameService
{
	/// <summary>
	/// Platform data that always reports Platform.GameService; subclasses supply accessToken.
	/// </summary>
	public abstract class GameServiceData : PlatformData
	{
		public GameServiceData()
		{
			platform = Platform.GameService;
		}
	}

	/// <summary>
	/// Builds the Android login token from the native user's identifier.
	/// </summary>
	public class AndroidData : GameServiceData
	{
		/// <summary>
		/// Holds the last built token. It is reused only while it starts with the current
		/// identifier followed by '|', so a change of signed-in user forces a rebuild.
		/// </summary>
		private string accessTokenCache = null;

		public AndroidData()
		{
		}

		public override string accessToken
		{
			get
			{
				if (!string.IsNullOrEmpty(accessTokenCache) && accessTokenCache.StartsWith(NPBinding.GameServices.LocalUser.Identifier + "|"))
				{
					return accessTokenCache;
				}

				// Returns empty when the native user is not authenticated or has no identifier;
				// SignInCallBack treats empty as a failed sign-in.
				if (NPBinding.GameServices.LocalUser.IsAuthenticated)
				{
					if (string.IsNullOrEmpty(NPBinding.GameServices.LocalUser.Identifier))
					{
						return string.Empty;
					}

					// The token has the form "identifier|value", where value is the ToString of
					// Hash128.Parse applied to the identifier plus a fixed suffix; IdFromToken
					// recomputes the same value to check it.
					accessTokenCache = NPBinding.GameServices.LocalUser.Identifier + "|" + Hash128.Parse(NPBinding.GameServices.LocalUser.Identifier + "TOKEN_SALT_PLACEHOLDER").ToString();

					return accessTokenCache;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Reverses accessToken. For "abc|V" it splits into "abc" and "V", recomputes the value for
		/// "abc", and returns "abc" only when that equals V. A token without exactly one '|' (so
		/// also any identifier containing '|') or with a mismatched value yields an empty string,
		/// and a null token throws on Split.
		/// </summary>
		public static string IdFromToken(string token)
		{
			var split = token.Split('|');
			if (split.Length != 2) return string.Empty;

			if (split[1].Equals(Hash128.Parse(split[0] + "TOKEN_SALT_PLACEHOLDER").ToString()))
			{
				return split[0];
			}

			return string.Empty;
		}
	}

	/// <summary>
	/// Never yields a token; the iPhone path in SignInCallBack uses the Game Center identifier
	/// instead.
	/// </summary>
	public class iOSData : GameServiceData
	{
		public iOSData()
		{
		}

		public override string accessToken
		{
			get
			{
				return string.Empty;
			}
		}
	}

	[CreateAssetMenu(fileName = "GAMESERVER_GAME_SERVICE", menuName = "Beldera/Gameserver/Game services settings")]
	public class GameServicePlatformManager : PlatformManager
	{
		/// <summary>
		/// Static, so every instance of the manager shares it. It starts as AndroidData on every
		/// runtime and is never replaced in this class.
		/// </summary>
		[Inspect]
		private static GameServiceData data = new AndroidData();

		private bool isSigned = false;
		private bool inited = false;

		public override Platform Platform
		{
			get
			{
				return Platform.GameService;
			}
		}

		public override bool IsSigned
		{
			get
			{
				return isSigned;
			}
		}

		/// <summary>
		/// Runs once per instance. In the login scene the internal start is scheduled at once;
		/// otherwise a scene-change handler waits for that scene.
		/// </summary>
		public override void Init()
		{
			if (inited) return;
			isSigned = false;
			inited = true;

			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(GameserverManager.setup.allowedSceneToLogin))
			{
				Invoker.InvokeDelayed(InitInternal, 1, TimeType.GameTime);
			}
			else
			{
				UnityEngine.SceneManagement.SceneManager.activeSceneChanged += CheckIfInit;
			}

		}

		void CheckIfInit(UnityEngine.SceneManagement.Scene old, UnityEngine.SceneManagement.Scene newScene)
		{
			if (!newScene.name.Equals(GameserverManager.setup.allowedSceneToLogin))
			{
				return;
			}

			Invoker.InvokeDelayed(InitInternal, 1, TimeType.GameTime);
			// The handler removes itself, so the start is scheduled only once even if the login
			// scene is entered again.
			UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= CheckIfInit;
		}

		/// <summary>
		/// Adds a second one-second delay, so the start runs about two seconds of game time after
		/// the login scene is active. Nothing happens if game services are unavailable.
		/// </summary>
		private void InitInternal()
		{
			Invoker.InvokeDelayed(delegate
			{
				if (NPBinding.GameServices.IsAvailable())
				{
					// InternalAutoSign is passed as both callback arguments, so the silent sign-in
					// follows whichever way the device-id login ends.
					GameserverManager.TryDeviceIdLogin(InternalAutoSign, InternalAutoSign, GameserverManager.setup.autoCreateAccount);
				}
			}, 1, TimeType.GameTime);
		}

		/// <summary>
		/// Stores 1 in the "autologinfailed" pref when the silent sign-in fails and 0 when it
		/// succeeds.
		/// </summary>
		private void InternalAutoSign()
		{
			SignIn((string result) =>
			{
				UnityEngine.PlayerPrefs.SetInt("autologinfailed", 0);
			}, (string error) =>
			{
				UnityEngine.PlayerPrefs.SetInt("autologinfailed", 1);
			});
		}

		public override void SignIn(Action<string> successCallBack = null, Action<string> failCallBack = null)
		{
			BelderaLogger.CLogger.LogFormat("#gameserver# start game service authenitfication...");
			NPBinding.GameServices.LocalUser.Authenticate((success, error) =>
			{
				SignInCallBack(success, error, successCallBack, failCallBack);
			});
		}

		/// <summary>
		/// Runs only when both the native user and the PlayFab client are signed in, so
		/// SignInCallBack takes a link branch with ForceLink set to true and no callbacks.
		/// </summary>
		public override void ForceLinkAcount()
		{
			if (!NPBinding.GameServices.LocalUser.IsAuthenticated
				|| !PlayFabClientAPI.IsClientLoggedIn())
			{
				return;
			}
			SignInCallBack(true, string.Empty, null, null, true);
		}

		/// <summary>
		/// allowOnlyHardLink becomes ForceLink on every link request, and on iPhone it also blocks
		/// a fresh Game Center login.
		/// </summary>
		private void SignInCallBack(bool success, string error, Action<string> successCallBack = null, Action<string> failCallBack = null, bool allowOnlyHardLink = false)
		{
			if (success)
			{
				// isSigned is set before the PlayFab step, so it stays true if that step fails. On
				// Android an empty token resets it through SignOut, but only if the native
				// sign-out succeeds.
				isSigned = true;
				data.id = NPBinding.GameServices.LocalUser.Identifier;
				BelderaLogger.CLogger.LogFormat("#gameserver# game service authenitfication success. Now login to server...");

				if (Application.platform == RuntimePlatform.Android)
				{
					// On Android the token ("identifier|value") is the PlayFab custom id.
					var id = data.accessToken;
					if (string.IsNullOrEmpty(id))
					{
						if (Confirmator.ConfirmationManager.instance != null)
						{
							Confirmator.ConfirmationManager.instance.Info("Can't sign in at the moment", "Can't sign to Google account. Please try again later.", "Ok");
						}
						if (failCallBack != null) failCallBack("Error: User id is empty.");
						SignOut();
						BelderaLogger.CLogger.LogError("#gameserver# Login failed. No id found...");
						return;
					}
					BelderaLogger.CLogger.LogFormat("#gameserver# id for android login: {0}", data.accessToken);

					// Without a PlayFab session, the call logs in and creates the account if
					// needed. With one, the id is linked to that account instead.
					if (!PlayFabClientAPI.IsClientLoggedIn())
					{
						LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
						{
							CreateAccount = true,
							CustomId = id
						};
						PlayFabClientAPI.LoginWithCustomID(request, (result) =>
						{
							HandlePlayFabSuccessLogin(result, successCallBack);
						}, (playFabError) =>
						{
							HandlePlayFabError(playFabError, failCallBack, successCallBack);
						});
					}
					else
					{
						LinkCustomIDRequest request = new LinkCustomIDRequest
						{
							CustomId = id,
							ForceLink = allowOnlyHardLink
						};
						PlayFabClientAPI.LinkCustomID(request, (result) =>
						{
							HandlePlayFabSuccessLink(result, successCallBack);
						}, (playFabError) =>
						{
							HandlePlayFabError(playFabError, failCallBack, successCallBack);
						});
					}
				}
				else if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					if (PlayFabClientAPI.IsClientLoggedIn())
					{
						LinkGameCenterAccountRequest request = new LinkGameCenterAccountRequest
						{
							GameCenterId = NPBinding.GameServices.LocalUser.Identifier,
							ForceLink = allowOnlyHardLink
						};
						PlayFabClientAPI.LinkGameCenterAccount(request, (result) =>
						{
							HandlePlayFabSuccessLink(result, successCallBack);
						}, (playFabError) =>
						{
							HandlePlayFabError(playFabError, failCallBack, successCallBack);
						});
					}
					else if (!allowOnlyHardLink)
					{
						LoginWithGameCenterRequest request = new LoginWithGameCenterRequest
						{
							CreateAccount = true,
							PlayerId = NPBinding.GameServices.LocalUser.Identifier
						};
						PlayFabClientAPI.LoginWithGameCenter(request, (result) =>
						{
							HandlePlayFabSuccessLogin(result, successCallBack);
						}, (playFabError) =>
						{
							HandlePlayFabError(playFabError, failCallBack, successCallBack);
						});
					}
				}
				else
				{
					// In the editor and other runtimes the custom id is built from the native
					// user's display name.
					if (!PlayFabClientAPI.IsClientLoggedIn())
					{
						LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
						{
							CreateAccount = true,
							CustomId = GetDebugCustomId()
						};
						PlayFabClientAPI.LoginWithCustomID(request, (result) =>
						{
							HandlePlayFabSuccessLogin(result, successCallBack);
						}, (playFabError) =>
						{
							HandlePlayFabError(playFabError, failCallBack, successCallBack);
						});
					}
					else
					{
						LinkCustomIDRequest request = new LinkCustomIDRequest
						{
							CustomId = GetDebugCustomId(),
							ForceLink = allowOnlyHardLink
						};
						PlayFabClientAPI.LinkCustomID(request, (result) =>
						{
							HandlePlayFabSuccessLink(result, successCallBack);
						}, (playFabError) =>
						{
							HandlePlayFabError(playFabError, failCallBack, successCallBack);
						});
					}
				}
			}
			else
			{
				// A native authentication failure never reaches PlayFab; only the failure callback
				// gets the error.
				BelderaLogger.CLogger.LogFormat("#gameserver# game service authenitfication failed. Error: {0}", error);
				if (failCallBack != null) failCallBack(error);
			}
		}

		public static string GetDebugCustomId()
		{
			return "DEBUG_CUSTOM_ID_" + NPBinding.GameServices.LocalUser.Name;
		}

		/// <summary>
		/// Runs in this order: fill the display name if empty, clear the auto-login failure flag,
		/// start the asynchronous achievement merge, store the platform data on the local user,
		/// then announce the sign-in.
		/// </summary>
		protected override void LoginOrLinkOperations()
		{
			API.UpdateNameIfEmpty(NPBinding.GameServices.LocalUser.Name);
			PlayerPrefs.SetInt("autologinfailed", 0);
			MergeAchievements();
			GameserverManager.LocalUser.AddPlatformData(data);
			GameserverManager.PerformSignedIn(Platform.GameService);
		}

		/// <summary>
		/// On native sign-out success, the caller's callback runs before isSigned is cleared and
		/// the sign-out is announced. On failure only the failure callback runs.
		/// </summary>
		public override void SignOut(Action successCallBack = null, Action<string> failCallBack = null)
		{
			NPBinding.GameServices.LocalUser.SignOut((success, error) =>
			{
				if (success)
				{
					if (successCallBack != null) successCallBack();
					isSigned = false;
					GameserverManager.LocalUser.AddPlatformData(data);
					GameserverManager.PerformSignedOut(Platform.GameService);
				}
				else
				{
					if (failCallBack != null) failCallBack(error);
				}
			});
		}

		public override bool CanBeAuthorised()
		{
			return NPBinding.GameServices.IsAvailable() && NPBinding.GameServices.LocalUser.IsAuthenticated;
		}

		/// <summary>
		/// Gives the same result as CanBeAuthorised; the extra authentication test adds no case.
		/// </summary>
		public override bool IsUserAuthorised()
		{
			return NPBinding.GameServices.LocalUser.IsAuthenticated && CanBeAuthorised();
		}

		/// <summary>
		/// Decides at once from the native authentication state, without the availability check
		/// that CanBeAuthorised makes, and calls exactly one of the two actions when it is not
		/// null.
		/// </summary>
		public override void CheckIfUserIsAuthorised(Action ifAuthorised, Action ifUnathorised = null)
		{
			if (NPBinding.GameServices.LocalUser.IsAuthenticated)
			{
				if (ifAuthorised != null) ifAuthorised();
			}
			else
			{
				if (ifUnathorised != null) ifUnathorised();
			}
		}

		/// <summary>
		/// Progress is a 0..1 fraction sent as a percentage, so 0.4 becomes 40. Calls made before
		/// sign-in are dropped silently, and report failures are only logged.
		/// </summary>
		public override void UpdateAchievement(string achievementKey, float progress)
		{
			if (isSigned)
			{
				NPBinding.GameServices.ReportProgressWithGlobalID(achievementKey, progress * 100, (status, error) =>
					{
						if (!status)
						{
							BelderaLogger.CLogger.LogFormat("#Gameserver# cant sent achievementKey progress: {0}", error);
						}
					}
				);
			}
		}

		public override void UpdateAchievements(Dictionary<string, float> achievements)
		{
			foreach (var achievement in achievements)
			{
				UpdateAchievement(achievement.Key, achievement.Value);
			}
		}

		public static VoxelBusters.NativePlugins.ExternalAuthenticationCredentials serverAuthData = null;

		/// <summary>
		/// Loads remote achievements, converts each percentage to a fraction (75 becomes 0.75),
		/// merges them into the local user's record, then reports every local achievement back,
		/// which scales each to a percentage again. A load error ends the merge silently, and a
		/// repeated GlobalIdentifier makes Dictionary.Add throw.
		/// </summary>
		public void MergeAchievements()
		{
			BelderaLogger.CLogger.LogFormat("#Gameserver# MergeAchievemnts called.");
			NPBinding.GameServices.LoadAchievements((loadedAchievements, error) =>
				{
					if (!string.IsNullOrEmpty(error))
					{
						return;
					}

					Dictionary<string, float> currentAchievements = new Dictionary<string, float>();

					var localUser = GameserverManager.LocalUser;

					for (int i = 0; i < loadedAchievements.Length; ++i)
					{
						currentAchievements.Add(loadedAchievements[i].GlobalIdentifier, (float)(loadedAchievements[i].PercentageCompleted / 100.0));
					}

					localUser.MergeAchievements(currentAchievements);
					UpdateAchievements(localUser.achievements);
				}
			);
		}

		/// <summary>
		/// Scores are reported only while isSigned is true; failures are only logged.
		/// </summary>
		public override void AddScore(string leaderboardId, int value)
		{
			if (isSigned)
			{
				NPBinding.GameServices.ReportScoreWithGlobalID(leaderboardId, value, (success, error) =>
				{
					if (!success)
					{
						BelderaLogger.CLogger.LogFormat("#Gameserver# cant sent score to leaderboards: {0}", error);
					}
				});
			}
		}

		public override void GetProfileImageUrl(Beldera.Gameserver.Model.User user, Action<string> onLoad)
		{
			if (user.id == GameserverManager.LocalUser.id)
			{
				NPBinding.GameServices.LocalUser.GetImageAsync((texture, error) =>
				{
					if (texture == null) return;
					Sprite sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
					var url = "gsimage://" + data.id;
					Connection.Instance.AddManuallyToCache(url, sprite);
					if (onLoad != null) onLoad(url);
				});
			}
			else
			{
				var userInternalID = user.GetUserData("google_id");
				if (!string.IsNullOrEmpty(userInternalID))
				{
					NPBinding.GameServices.LoadUsers(new string[] { userInternalID }, (users, err) =>
						{
							if (users != null && users.Length > 0)
							{
								users[0].GetImageAsync((texture, error) =>
									{
										if (texture != null)
										{
											Sprite sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
											var url = "gsimage://" + userInternalID;
											Connection.Instance.AddManuallyToCache(url, sprite);
											if (onLoad != null) onLoad(url);
										}
									}
								);
							}
						}
					);
				}
			}
		}
	}
}
