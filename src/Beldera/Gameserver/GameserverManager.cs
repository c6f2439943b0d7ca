/*
 * Static hub for the player's account state. It lazily builds the settings, the local user and a
 * table of platform managers from the settings, and restores a saved access token and user version
 * from PlayerPrefs. Sign-in and sign-out requests go to the manager registered for a platform.
 * Managers report back through the Perform methods, which raise the static events that other
 * components subscribe to. When the connection comes online it tries a silent PlayFab login with
 * the Android or iOS device id. Request sends calls through Connection once any platform or
 * PlayFab is signed in; otherwise it offers the login window only in the configured scene.
 */
using Beldera.Gameserver.Model;
using Confirmator;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Beldera.Gameserver
{
    [Serializable]
    public class IdTranslation
    {
        public string global;
        public string platform;
    }

    public static class GameserverManager
    {
        #region Profile

        public delegate void SignInAction(Platform platform);
        public delegate void SignOutAction(Platform platform);
        public delegate void NewFriendsAction(int count, List<User> friends);
        public delegate void NewAchievements(params string[] achievementsKey);

        public static event SignInAction OnSignedIn;
        public static event SignOutAction OnSignedOut;
        public static event NewFriendsAction OnFriendsAdded;
        public static event Action OnUserSynced;
        public static event NewAchievements OnAchievementsUnlocked;

        /// <summary>
        /// PlayerPrefs key that the Facebook manager compares with 2 before notifying friends, and
        /// sets to 1 after notifying.
        /// </summary>
        public const string friendsNotifiedKey = "friendsNotified";

        /// <summary>
        /// Platform used by the SignIn and SignOut overloads that take no platform.
        /// </summary>
        public static Platform defaultPlatform = Platform.GameService;

        static Beldera.Gameserver.Model.LocalUser _localUser;
        /// <summary>
        /// Reading LocalUser runs full init if needed, including each platform's Init and the
        /// connection hook.
        /// </summary>
        public static Beldera.Gameserver.Model.LocalUser LocalUser {
            get {
                if (_localUser == null) {
                    GameserverManager.init();
                }                
                return _localUser;
            }
        }        

        static string accessToken;
        static uint userVersion;
        public static bool userVersionUpdated = false;

        static GameserverSettings _setup;

        /// <summary>
        /// Cached from the PlayerPrefs key GS_LU_token; while the cache is empty, each get reads
        /// PlayerPrefs again.
        /// </summary>
        public static string AccessToken {
            get {
                if (string.IsNullOrEmpty(accessToken)) {
                    accessToken = PlayerPrefs.GetString("GS_LU_token", string.Empty);
                }
                
                return accessToken;
            }

            // The whole token is saved, and its part before the first '|' becomes the local user
            // id. Example: "abc|xyz" sets the id to "abc", and a token with no '|' makes the whole
            // token the id. A null value throws before anything is saved.
            set {
                string[] segments = value.Split(new char[]{ '|' });

                PlayerPrefs.SetString("GS_LU_token", value);
                accessToken = value;
                GameserverManager.LocalUser.id = segments[0];
            }
        }

        /// <summary>
        /// A value of 0 means not loaded, so a stored 0 is read again on each get. The setter sets
        /// userVersionUpdated and saves the value as an int; unchecked casts keep the bits, so
        /// values above int.MaxValue are stored as negative numbers and read back as the same uint.
        /// </summary>
        public static uint UserVersion {
            get {
                if (userVersion == 0) {
                    userVersion = (uint)PlayerPrefs.GetInt("GS_LU_version", 0);
                }

                return userVersion;
            }

            set {
                userVersionUpdated = true;
                PlayerPrefs.SetInt("GS_LU_version", (int)value);
                userVersion = value;
            }
        }

        /// <summary>
        /// True if any registered platform reports IsSigned, checked in dictionary order with one
        /// log line per platform; otherwise it falls back to whether PlayFab has a client session.
        /// It reads platform directly, so init must have run first.
        /// </summary>
        public static bool IsAuthenticated
        {
            get
            {
                foreach( var pair in platform)
                {
                    BelderaLogger.CLogger.LogFormat("#gameserver# Is platform {0} signed = {1}", pair.Key, pair.Value.IsSigned);
                    if (pair.Value.IsSigned == true)
                    {
                        return true;
                    }
                }

                return PlayFabClientAPI.IsClientLoggedIn();
            }
        }

        public static GameserverSettings setup
        {
            get
            {
                if (_setup == null)
                {
                    init();
                }

                return _setup;
            }
        }
        #endregion
        #region Platforms

        /// <summary>
        /// Filled by init from the settings and keyed by each manager's Platform; Dictionary.Add
        /// throws if two managers report the same platform.
        /// </summary>
        public static Dictionary<Platform, PlatformManager> platform;

        #endregion

        private static bool _inited = false;
        private static int tryCount = 0;

        /// <summary>
        /// Runs to completion once. It loads the settings, hooks device-id login to the
        /// connection's online event, creates an empty local user, reads the saved token, registers
        /// and initialises every platform manager, and loads the user from the server when a token
        /// exists. _inited is set only at the end, so an exception part way through leaves it false
        /// and the next call runs init again.
        /// </summary>
        public static void init()
        {
            if (_inited)
            {
                return;
            }
            _setup = SingletonScriptable<GameserverSettings>.Instance;

            var connection = Singleton<Connection>.Instance;
            {
                connection.onBecameOnline += TryDeviceIdLogin;
            }

            // The local user is created before the platform Init calls, so a manager that reads
            // LocalUser during Init finds it set and does not enter init again.
            _localUser = new LocalUser();
            accessToken = PlayerPrefs.GetString("GS_LU_token", string.Empty);
            platform = new System.Collections.Generic.Dictionary<Platform, PlatformManager>();
            // The loop variable platform hides the static field of the same name, which is why the
            // field is written as GameserverManager.platform inside the loop.
            foreach (var platform in _setup.platforms)
            {
                GameserverManager.platform.Add(platform.Platform, platform);
                platform.Init();
            }

            if (string.IsNullOrEmpty(accessToken) == false)
            {
                API.LoadLocalUser();
            }

            _inited = true;
        }

        /// <summary>
        /// Handler for Connection.onBecameOnline; it uses the settings' autoCreateAccount and
        /// passes no callbacks.
        /// </summary>
        public static void TryDeviceIdLogin()
        {
            TryDeviceIdLogin(null, null, setup.autoCreateAccount);
        }

        /// <summary>
        /// Calls success at once if PlayFab already has a session. On Android it logs in with the
        /// device id, and CreateAccount comes from setup.autoCreateAccount. Other runtime platforms
        /// except iPhone, the editor included, return without calling either callback.
        /// </summary>
        public static void TryDeviceIdLogin(Action success, Action fail, bool autoCreateAccount)
        {
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                if (success != null)
                {
                    success();
                }

                return;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                BelderaLogger.CLogger.LogFormat("#gameserver# Try to login using android device id...");
                PlayFabClientAPI.LoginWithAndroidDeviceID(
                    new LoginWithAndroidDeviceIDRequest {
                        AndroidDevice = SystemInfo.deviceModel,
                        AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
                        OS = SystemInfo.operatingSystem,
                        CreateAccount = setup.autoCreateAccount
                    },
                    (result) => {
                        // success runs right after LoadLocalUser is started, before the user has
                        // loaded; OnSignedIn with NoPlatform is raised from LoadLocalUser's
                        // callback.
                        API.LoadLocalUser(
                            () => {
                                GameserverManager.PerformSignedIn(Platform.NoPlatform);
                            });
                        if (success != null){
                            success();
                        }
                        ;
                    },
                    (error) => {
                        if (fail != null){
                            fail();
                        }
                    }
                    );
            } else
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // CreateAccount is false here, unlike on Android, so on iOS device-id login
                // reaches only existing accounts.
                PlayFabClientAPI.LoginWithIOSDeviceID(
                    new LoginWithIOSDeviceIDRequest
                    {
                        DeviceModel = SystemInfo.deviceModel,
                        DeviceId = SystemInfo.deviceUniqueIdentifier,
                        OS = SystemInfo.operatingSystem,
                        CreateAccount = false
                    },
                    (result) => {
                        API.LoadLocalUser(
                            () =>
                            {
                                GameserverManager.PerformSignedIn(Platform.NoPlatform);
                            });
                        if (success != null)
                        {
                            success();
                        }
                        ;
                    },
                    (error) => {
                        if (fail != null)
                        {
                            fail();
                        }
                    }
                    );
            }
        }

        /// <summary>
        /// Registers an Android push token with PlayFab. It needs a PlayFab session and a non-empty
        /// token; otherwise it returns, logging an error when offline and silently when the token
        /// is empty.
        /// </summary>
        public static void RegisterForPush(string pushToken)
        {
            tryCount++;

            if (!PlayFabClientAPI.IsClientLoggedIn())
            {
                Debug.LogError("#gameserver# Can't register for notifications. User is offline");
                return;
            }

            if (string.IsNullOrEmpty(pushToken))
            {
                return;
            }

            Debug.LogFormat("#gameserver#Registering token {0}", pushToken);

            var request = new AndroidDevicePushNotificationRegistrationRequest
            {
                DeviceToken = pushToken,
                SendPushNotificationConfirmation = true,
                ConfirmationMessage = "Push notifications registered successfully"
            };
            PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request, result => {
                BelderaLogger.CLogger.Log("#gameserver#Registration for push notifications was successfull.");
            }, error => {
                BelderaLogger.CLogger.LogError("#gameserver#Registration for push notifications failed.");
            });
        }

        public static void SignIn(Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            SignIn(defaultPlatform, successCallBack, failCallBack);
        }

        public static void SignOut(Action successCallBack = null, Action<string> failCallBack = null)
        {
            SignOut(defaultPlatform, successCallBack, failCallBack);
        }

        /// <summary>
        /// Hands the call to the first configured manager whose Platform matches; an unknown
        /// platform does nothing and calls neither callback. Only a GameServerException thrown
        /// synchronously is caught and passed to failCallBack; exceptions thrown later from
        /// asynchronous callbacks are not caught here.
        /// </summary>
        public static void SignIn(Platform platform, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            try
            {
                foreach (var manager in setup.platforms)
                {
                    if (manager.Platform == platform)
                    {
                        BelderaLogger.CLogger.LogFormat("#gameserver# Start sign in by platform {0}", platform.ToString());
                        manager.SignIn(successCallBack, failCallBack);
                        break;
                    }
                }
            }
            catch (GameServerException ex)
            {
                Debug.LogFormat("Authen failed: {0}", ex.Message);
                if (failCallBack != null)
                    failCallBack(ex.Message);
            }
        }

        /// <summary>
        /// Routes sign-out the same way SignIn routes sign-in.
        /// </summary>
        public static void SignOut(Platform platform, Action successCallBack = null, Action<string> failCallBack = null)
        {
            try
            {
                foreach (var manager in setup.platforms)
                {
                    if (manager.Platform == platform)
                    {
                        manager.SignOut(successCallBack, failCallBack);
                        break;
                    }
                }
            }
            catch (GameServerException ex)
            {
                Debug.LogFormat("Authen failed: {0}", ex.Message);
                if (failCallBack != null)
                    failCallBack(ex.Message);
            }
        }



        /// <summary>
        /// Called by platform managers after a sign-in; the Facebook manager's init handler and
        /// UserAnalytics subscribe to the event.
        /// </summary>
        public static void PerformSignedIn(Platform platform)
        {
            BelderaLogger.CLogger.LogFormat("#gameserver# perform signed in platform {0}", platform);

            if (OnSignedIn != null)
            {
                OnSignedIn(platform);
            }
        }

        public static void PerformSignedOut(Platform platform)
        {
            BelderaLogger.CLogger.LogFormat("#gameserver# perform signed out platform {0}", platform);
            if (OnSignedOut != null)
            {
                OnSignedOut(platform);
            }
        }

        /// <summary>
        /// Raises OnUserSynced, which each Facebook manager instance uses to check authorisation
        /// again.
        /// </summary>
        public static void PerformUserSynced()
        {
            BelderaLogger.CLogger.LogFormat("#gameserver# perform user synced platform {0}", platform);
            if (OnUserSynced != null)
            {
                OnUserSynced();
            }
        }

        public static void PerformFriendsAdded(int count, List<User> friends)
        {
            if (OnFriendsAdded != null)
            {
                OnFriendsAdded(count, friends);
            }
        }

        /// <summary>
        /// Appends '?' when the url has none; for example "user/get" becomes "user/get?", and
        /// "a?b=1" is left unchanged. Signed-in requests go straight to Connection. Otherwise, if
        /// the login window is shown, the same request is retried after login; if login is canceled
        /// or the window is unavailable, error receives a new T with its error text set.
        /// </summary>
        public static void Request<T>(string request, Action<T> success, Action<T> error = null, WWWForm postData = null)
                where T : Model.IAPIResult, new()
        {
            if (request.Contains("?") == false)
            {
                request = request + "?";
            }

            if (IsAuthenticated == false)
            {
                // Shows the login window only in the scene named in settings; anywhere else the
                // request is dropped and error is called.
                if (LoginWindowManager.loginInstance != null && SceneManager.GetActiveScene().name.Equals(setup.allowedSceneToLogin))
                {
                    LoginWindowManager.loginInstance.ShowLogin(
                        () =>
                        {
                            Singleton<Connection>.Instance.Request<T>(request, success, error, postData);
                        },
                        () =>
                        {
                            if (error != null)
                            {
                                // error gets a fresh T because there is no server response; the
                                // new() constraint on T makes this possible.
                                error(new T { error = "Authentification canceled." });
                            }
                            Debug.LogWarningFormat("Sign canceled.");
                        });
                }
                else
                {
                    Debug.LogWarningFormat("Not signed and login window not avaiable in scene.");
                    if (error != null)
                    {
                        error(new T { error = "Not signed and login window not avaiable in scene." });
                    }
                }
            }
            else
            {
                Singleton<Connection>.Instance.Request(request, success, error, postData);
            }
        }
    }
}
