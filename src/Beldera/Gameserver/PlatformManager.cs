/*
 * Base types for PlayFab-backed sign-in platforms. Subclasses of the PlatformManager asset supply
 * sign-in, linking, achievements and leaderboards, while the shared handlers here process PlayFab
 * login, link and error results. A successful login or link runs the subclass's
 * LoginOrLinkOperations and then links the device ID to the PlayFab account. An already-linked
 * account asks the user how to resolve it, and a deleted account shows a notice and signs out.
 * Both success handlers and the error handler end by calling the caller's callback, if one was
 * given.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.Internal;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using BelderaLogger;
using Beldera.Gameserver.Model;

namespace Beldera.Gameserver
{
	/// <summary>
	/// Per-platform identity of a user; each subclass decides how accessToken is obtained.
	/// </summary>
	public abstract class PlatformData {
		public Platform platform;
		public string id;
		public abstract string accessToken{
			get;
		}
	}

	public abstract class PlatformManager : ScriptableObject {
		[SerializeField]
		public IdTranslation[] achievements;
		[SerializeField]
		public IdTranslation[] leaderboards;

		public abstract Platform Platform{ get; }
		public abstract bool IsSigned { get; }

		public abstract void Init();
		public abstract void SignIn (Action<string> successCallBack = null, Action<string> failCallBack = null);
		public abstract void ForceLinkAcount();
		public abstract void SignOut (Action successCallBack = null, Action<string> failCallBack = null);
		public abstract bool CanBeAuthorised ();
		public abstract bool IsUserAuthorised ();
		public abstract void CheckIfUserIsAuthorised (Action ifAuthorised, Action ifUnathorised = null);
		public abstract void UpdateAchievement (string achievementKey, float progress);
		public abstract void UpdateAchievements (Dictionary<string, float> achievements);
		public abstract void AddScore (string leaderboardId, int value);
		public abstract void GetProfileImageUrl(User user, Action<string> onLoad);
		protected abstract void LoginOrLinkOperations ();

		protected virtual void HandlePlayFabError(PlayFab.PlayFabError error, Action<string> failCallback, Action<string> callRepairCallback)
		{
			var platform = Platform;

			Debug.LogErrorFormat ("callbak end error (platform {2}): {0} - {1}", error.Error.ToString(), error.ErrorMessage, platform);
			if (error.ErrorDetails != null) {
				Debug.Log (JsonConvert.SerializeObject (error.ErrorDetails));
			}

			// The account is already linked elsewhere, so the user must choose. One callback drops
			// the PlayFab session key, signs in with this platform and force-links every other
			// registered platform to that account. The other force-links this platform to the
			// current account.
			if (error.Error == PlayFab.PlayFabErrorCode.AccountAlreadyLinked || error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed) {
				// The dialog is skipped for NoPlatform, and for a missing ConfirmationManager.
				if (platform != Beldera.Gameserver.Platform.NoPlatform) {
					if (Confirmator.ConfirmationManager.instance != null) {
						Confirmator.ConfirmationManager.instance.Confirm ("Another profile found",
							"You have already link this {0} profile to different account. Do you want to restore account?|" + platform.GetName(),
							"Keep actual", "Restore account",
							() => {
								PlayFabHttp.SetAuthKey(null);
								GameserverManager.SignIn (platform, result => {
									// Runs only after the new sign-in succeeds, so the other
									// platforms get linked to the restored account.
									foreach (var pair in GameserverManager.platform) {
										if (pair.Value.Platform != platform) {
											pair.Value.ForceLinkAcount ();
										}
									}
								});
							},
							() => {
								GameserverManager.platform[Platform].ForceLinkAcount ();
							});
					}
				}
			} else {
				if (error.Error == PlayFabErrorCode.AccountDeleted) {
					// Only logs whether the local user has data for this platform; nothing is
					// changed here.
					if (GameserverManager.LocalUser.platformData.ContainsKey(Platform)) {
						CLogger.LogFormat ("#gameservice# account id of user present for platform: {0}", Platform);
					}

					if (Confirmator.ConfirmationManager.instance != null) {
						Confirmator.ConfirmationManager.instance.Info ("Can't sign in at the moment",
							"Your {0} account is linked to recently deleted account. Please sign using different platform or try again later.|" + platform.GetName(),
							"Ok");
					}

					// After the notice, this platform is signed out so the deleted account stays
					// unused.
					SignOut ();
				}
			}

			CLogger.LogWarningFormat ("#gameserver# Playfab error: {0}", error.ErrorMessage);

			// failCallback receives the PlayFab message in every branch. Any dialog choice runs
			// later, independently of it.
			if (failCallback != null)
				failCallback (error.ErrorMessage);
		}


		protected virtual void HandlePlayFabSuccessLink(PlayFab.SharedModels.PlayFabResultCommon result, Action<string> success){

			// Subclass work runs first, and the device ID is linked only after it.
			LoginOrLinkOperations ();

			BelderaLogger.CLogger.LogFormat ("#gameserver# Playfab success: {0}", result.GetType().Name);


			LinkDeviceId ();

			if (success != null)
				success (string.Empty);
		}

		protected virtual void HandlePlayFabSuccessLogin(PlayFab.ClientModels.LoginResult result, Action<string> success){

			Debug.Log ("callbak end sucess");

			// When connected, LoginOrLinkOperations waits for API.LoadLocalUser. success is still
			// called right away in both cases, so it can run before the local user has loaded.
			if (Connection.Instance.status == Status.Connected) {
				API.LoadLocalUser (LoginOrLinkOperations);
			} else {
				LoginOrLinkOperations ();
			}

			LinkDeviceId ();

			BelderaLogger.CLogger.LogFormat ("#gameserver# Playfab success: {0}", result.GetType().Name);

			if (success != null)
				success (string.Empty);
		}

		/// <summary>
		/// Acts only with a logged-in PlayFab client, and only on Android or iOS. ForceLink moves
		/// the device ID to this account. Success sets the "deviceLinked" PlayerPrefs flag to 1,
		/// and a failure leaves it unchanged.
		/// </summary>
		protected virtual void LinkDeviceId(){
			if (PlayFabClientAPI.IsClientLoggedIn ()) {
				if (Application.platform == RuntimePlatform.Android) {
					var request = new LinkAndroidDeviceIDRequest () {
						AndroidDevice = SystemInfo.deviceModel,
						AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
						ForceLink = true,
						OS = SystemInfo.operatingSystem
					};

					PlayFabClientAPI.LinkAndroidDeviceID (request,
						result => {
							PlayerPrefs.SetInt("deviceLinked", 1);
						},
						error => {
						}
					);
				} else
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					var request = new LinkIOSDeviceIDRequest () {
						DeviceModel = SystemInfo.deviceModel,
						DeviceId = SystemInfo.deviceUniqueIdentifier,
						ForceLink = true,
						OS = SystemInfo.operatingSystem
					};

					PlayFabClientAPI.LinkIOSDeviceID (request,
						result => {
							PlayerPrefs.SetInt("deviceLinked", 1);
						},
						error => {
						}
					);
				}
			}
		}


	}
}
