/*
 * Connects Facebook login to the PlayFab client and to the game's local user, as a settings asset
 * that GameserverManager registers as one of its platforms. SignIn makes sure the Facebook SDK is
 * initialised and asks for Facebook login with the configured read permissions when needed. It
 * then either links the Facebook token to an existing PlayFab session, or logs in to PlayFab with
 * the token and creates an account. LoginOrLinkOperations loads the Graph profile into the local
 * user, raises the signed-in event and pays a one-time link bonus; here it is called directly only
 * when the game server connection reports Disconnected. Most state is static and shared by every
 * instance: the init flags, the pending init callbacks, the Facebook data record and a cache of
 * profile image urls per id. Graph requests go through CallApi and HandleResult, which turn SDK
 * errors into fail callbacks, or into a thrown FacebookException when no fail callback is given.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using PlayFab.Internal;
using AdvancedInspector;
using Beldera.Gameserver.Model;

namespace Beldera.Gameserver.Facebook
{
    [CreateAssetMenu(fileName = "GAMESERVER_FACEBOOK", menuName = "Beldera/Gameserver/Facebook settings")]
    public class FacebookPlatformManager : PlatformManager
    {
        /// <summary>
        /// Read permissions passed to FB.LogInWithReadPermissions when there is no Facebook session
        /// yet.
        /// </summary>
        public string[] facebook_permissions;
        /// <summary>
        /// Persisted flag key; the value 1 marks that the one-time link bonus in
        /// LoginOrLinkOperations has been paid.
        /// </summary>
        public const string facebookBonusKey = "fbbonus";
        /// <summary>
        /// _inited means the FB.Init callback has run (SignIn also refreshes it from
        /// FB.IsInitialized). _initialising means FB.Init has started but its callback has not run
        /// yet, so calls made in between queue their callbacks instead of calling FB.Init again.
        /// </summary>
        static bool _inited = false;
        static bool _initialising = false;
        /// <summary>
        /// Multicast delegate of callbacks waiting for FB.Init to finish; it is detached before
        /// being invoked.
        /// </summary>
        static Action afterInits;
        /// <summary>
        /// These two static guards make the friend notification and the friends-count reward run at
        /// most once per app run, not once per sign-in event.
        /// </summary>
        static bool notifcationSentInThisSession = false;
        static bool friendsCountChecked = false;
        [Inspect]
        static FacebookData data = new FacebookData();

        /// <summary>
        /// Maps Facebook ids to non-silhouette picture urls; no code in the class removes entries,
        /// so a url fetched once is reused for the rest of the run.
        /// </summary>
        static readonly Dictionary<string, string> imageUrlCache = new Dictionary<string, string>();

        [Inspect]
        static object lastSerialisedResult;

        #region Platform related

        /// <summary>
        /// Set to true as soon as a Facebook token reaches SignToPlayfab, before PlayFab answers,
        /// and set to false by SignOut.
        /// </summary>
        static bool signed;
        [NonSerialized]
        private bool isUserAuthorised;

        public FacebookPlatformManager() : base()
        {
            // Each constructed instance adds its own handler, so every instance re-checks Facebook
            // authorisation whenever the user is synced.
            GameserverManager.OnUserSynced += CheckIfUserIsAuthorised;
        }

        /// <summary>
        /// Subscribes the sign-in handler and starts FB.Init only once; a second call while init is
        /// still running only logs a warning, and its afterInit callback runs when init finishes.
        /// </summary>
        private static void init(Action afterInit)
        {
            // After init has finished, later calls return here and their afterInit is never run;
            // SignIn avoids this by reading FB.IsInitialized before calling init.
            if (_inited)
            {
                return;
            }

            // The callback is queued before the branch, so both the first caller and callers that
            // arrive during init are run by the FB.Init callback.
            afterInits += afterInit;
            if (_initialising)
            {
                BelderaLogger.CLogger.LogWarning<FacebookPlatformManager>("Already initialised");
            }
            else
            {
                BelderaLogger.CLogger.Log<FacebookPlatformManager>("init start");
                _initialising = true;

                // The handler is added only on the first init. It runs on every OnSignedIn event
                // whatever the platform argument, because the argument is ignored.
                GameserverManager.OnSignedIn += ((platform) =>
                {
                    // Friends are notified at most once per run, and only when the local user
                    // already has Facebook platform data.
                    if (notifcationSentInThisSession == false && GameserverManager.LocalUser.platformData.ContainsKey(Platform.Facebook))
                    {
                        notifcationSentInThisSession = true;
                        // The check passes while the stored value is below 2 and then writes 1, so
                        // it passes again in later runs unless other code stores 2 or more.
                        if (PlayerPrefs.GetInt(GameserverManager.friendsNotifiedKey, 0) < 2)
                        {
                            PlayerPrefs.SetInt(GameserverManager.friendsNotifiedKey, 1);
                            API.NotifyFriendsAboutNewUser();
                        }
                    }

                    if (friendsCountChecked == false)
                    {
                        // Only growth in the friend count is rewarded, measured against the
                        // persisted count. Example: stored 3, now 5 friends, rewardPerFriend 100
                        // gives diff 2, pays 200 coins and stores 5. A drop to 4 pays nothing and
                        // keeps 5.
                        API.GetFriends((result) =>
                        {
                            int cachedCount = Singleton<Persist.PersistData>.Instance.Get("friendsCountReward", 0);
                            int diff = result.Friends.Count - cachedCount;
                            if (diff > 0)
                            {
                                Persist.PersistData.Instance.Set("friendsCountReward", result.Friends.Count);
                                // The lambda is inside a static method and has no instance, so
                                // rewardPerFriend is read from the Facebook manager registered in
                                // GameserverManager.
                                FacebookPlatformManager facebookManager = (FacebookPlatformManager)GameserverManager.platform[Platform.Facebook];
                                Money.MoneyManager.addCoins(facebookManager.rewardPerFriend * diff, true);
                                if (Confirmator.ConfirmationManager.instance != null)
                                {
                                    // The text is built as the message, a pipe, then the two
                                    // values joined by a comma. Example: diff 2 and reward 100
                                    // give "...|2,200".
                                    Confirmator.ConfirmationManager.instance.Info("Friends joined!", "{0} friend(s) joined the game. You got ^ {1} bonus!|" + diff + "," + (facebookManager.rewardPerFriend * diff).ToString(), "Close", () => { });
                                }
                            }
                        });
                        // The flag is set right after the request is sent, not in its callback, so
                        // the check is not repeated in this run even if no result ever arrives.
                        friendsCountChecked = true;
                    }
                }
                );

                FB.Init(
                    delegate ()
                    {
                        // The flags are updated before the queued callbacks run, so a callback
                        // that calls init again returns at once.
                        _inited = true;
                        _initialising = false;
                        FB.ActivateApp();
                        FB.Mobile.ShareDialogMode = ShareDialogMode.NATIVE;
                        // The queue is detached before invoking, so anything a callback adds
                        // starts a fresh queue and is not lost or run twice.
                        Action pending = afterInits;
                        afterInits = null;
                        if (pending != null)
                        {
                            pending?.Invoke();
                        }
                    }
                );
            }
        }

        public override bool IsSigned
        {
            get
            {
                return signed;
            }
        }

        public override Platform Platform
        {
            get
            {
                return Platform.Facebook;
            }
        }

        /// <summary>
        /// Starts SDK init with no follow-up; GameserverManager.init calls it for each registered
        /// platform.
        /// </summary>
        public override void Init()
        {
              init(null);              
        }

        /// <summary>
        /// There are three paths. If the SDK is not ready, it runs init and retries this same call.
        /// If the user is already logged in to Facebook, it reuses the current token. Otherwise it
        /// shows the Facebook login and continues in HandleLoginResult.
        /// </summary>
        public override void SignIn(Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            // Refreshed from the SDK so that an SDK initialised by other code is seen as ready and
            // skips the init queue.
            _inited = FB.IsInitialized;

            if (!_inited)
            {
                init(
                    () =>
                    {
                        // Tries sign-in again once init has finished, also when init is already
                        // running.
                        this.SignIn(successCallBack, failCallBack);
                    }
                    );
                return;
            }


            if (FB.IsLoggedIn)
            {
                this.SignToPlayfab(AccessToken.CurrentAccessToken, successCallBack, failCallBack);
            }
            else
            {
                FB.LogInWithReadPermissions(facebook_permissions, delegate (ILoginResult result)
                {
                    this.HandleLoginResult(result, successCallBack, failCallBack);
                });
            }
        }

        /// <summary>
        /// Relinks the stored token to the current PlayFab account with ForceLink set; it needs a
        /// stored token and a PlayFab session, and passes no user callbacks to the result handlers.
        /// </summary>
        public override void ForceLinkAcount()
        {
            // can't force link when not signed
            if (string.IsNullOrEmpty(data.accessToken) || !PlayFabClientAPI.IsClientLoggedIn())
            {
                return;
            }

            // request playfab sign
            var request = new LinkFacebookAccountRequest
            {
                AccessToken = data.accessToken,
                ForceLink = true
            };

            PlayFabClientAPI.LinkFacebookAccount(request, (playFabResult) => {
                this.HandlePlayFabSuccessLink(playFabResult, null);
            }, (playFabError) => {
                this.HandlePlayFabError(playFabError, null, null);
            });
        }

        /// <summary>
        /// Reduces a Facebook login result to one message, checked in this order: null result, SDK
        /// error text, cancel, empty raw result. Only a result with no error, no cancel and a
        /// non-empty raw result goes on to SignToPlayfab. With no fail callback the message is
        /// thrown, and GameserverManager.SignIn catches it only while its own call is still on the
        /// stack.
        /// </summary>
        private void HandleLoginResult(ILoginResult result, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            string errorString;
            errorString = "Null response.";
            if (result != null)
            {
                if (string.IsNullOrEmpty(result.Error))
                {
                    errorString = "Operation was canceled.";
                    if (!result.Cancelled)
                    {
                        if (!string.IsNullOrEmpty(result.RawResult))
                        {
                            this.SignToPlayfab(result.AccessToken, successCallBack, failCallBack);
                            return;
                        }
                        errorString = "Empty response.";
                    }
                }
                else
                {
                    errorString = result.Error;
                }
            }

            if (failCallBack != null)
            {
                failCallBack(errorString);
            }
            else
            {
                throw new FacebookException(errorString);
            }
        }

        /// <summary>
        /// signed and data.id are set before PlayFab answers, so IsSigned is already true even if
        /// the PlayFab call later fails.
        /// </summary>
        private void SignToPlayfab(AccessToken accessToken, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {
            signed = true;

            data.id = accessToken.UserId;
            BelderaLogger.CLogger.LogFormat<FacebookPlatformManager>("Facebook signed. Local id is {0}", GameserverManager.LocalUser.id);



            // An existing PlayFab session, such as one from device-id login, is kept and the
            // Facebook identity is linked to it. Without a session, LoginWithFacebook signs in and
            // creates an account if none exists.
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                // if player is signed into playfab not using facebook, link
                var request = new LinkFacebookAccountRequest
                {
                    AccessToken = accessToken.TokenString,
                    ForceLink = false
                };

                PlayFabClientAPI.LinkFacebookAccount(request, (playFabResult) => {
                    this.HandlePlayFabSuccessLink(playFabResult, successCallBack);
                }, (playFabError) => {
                    this.HandlePlayFabError(playFabError, failCallBack, successCallBack);
                });
            }
            else
            {
                // playfab not signed in, login
                var request = new LoginWithFacebookRequest
                {
                    CreateAccount = true,
                    AccessToken = accessToken.TokenString
                };
                PlayFabClientAPI.LoginWithFacebook(request, (playFabResult) => {
                    this.HandlePlayFabSuccessLogin(playFabResult, successCallBack);
                }, (playFabError) => {
                    this.HandlePlayFabError(playFabError, failCallBack, successCallBack);
                });
            }

            // When the game server connection is down, the profile load, the signed-in event and
            // the bonus run here, and success is reported at once with an empty string, without
            // waiting for either PlayFab callback.
            if (Singleton<Connection>.Instance.status == Status.Disconnected)
            {
                this.LoginOrLinkOperations();
                successCallBack?.Invoke(string.Empty);
            }
        }

        /// <summary>
        /// Example: with facebookLinkBonus 1000 and a stored flag of 0, it adds 1000 coins and
        /// stores 1. With a bonus of 0 it pays nothing and leaves the flag unset, so a later
        /// positive bonus would still be paid once.
        /// </summary>
        protected override void LoginOrLinkOperations()
        {
            GetLocalUserInfo();

            var user = GameserverManager.LocalUser;
            // GetLocalUserInfo has only sent its Graph request at this point, so the profile
            // fields in data arrive later.
            user.AddPlatformData(data);
            GameserverManager.PerformSignedIn(Platform);


            if (facebookLinkBonus > 0 && Singleton<Persist.PersistData>.Instance.Get(facebookBonusKey, 0) == 0)
            {
                Money.MoneyManager.addCoins(this.facebookLinkBonus, true);
                Singleton<Persist.PersistData>.Instance.Set(facebookBonusKey, 1);
            }
        }

        /// <summary>
        /// Shared result check for Graph calls and invites: error text is checked first, then
        /// cancel, then the raw JSON string goes to success; an empty raw result counts as a
        /// failure. Without a fail callback the message is thrown on the SDK callback's stack.
        /// </summary>
        private static void HandleResult(IResult result, Action<string> successCallBack = null, Action<string> failCallBack = null)
        {

            BelderaLogger.CLogger.LogFormat<FacebookPlatformManager>("result: {0}", result);
            BelderaLogger.CLogger.LogFormat<FacebookPlatformManager>("dictionary: {0}", result.ResultDictionary.ToString());

            string errorString;
            if (!string.IsNullOrEmpty(result.Error))
            {
                BelderaLogger.CLogger.LogWarningFormat<FacebookPlatformManager>("error: {0}", result.Error);
                errorString = result.Error;
            }
            else if (result.Cancelled)
            {
                errorString = "Operation was canceled.";
            }
            else
            {
                if (!string.IsNullOrEmpty(result.RawResult))
                {
                    if (successCallBack != null)
                    {
                        successCallBack(result.RawResult);
                    }
                    return;
                }
                errorString = "Empty response.";
            }

            if (failCallBack != null)
            {
                failCallBack(errorString);
            }
            else
            {
                throw new FacebookException(errorString);
            }
        }


        /// <summary>
        /// Clears the local flag and the SDK session, then raises OnSignedOut synchronously;
        /// failCallBack is never called.
        /// </summary>
        public override void SignOut(Action successCallBack = null, Action<string> failCallBack = null)
        {
            signed = false;
            FB.LogOut();
            GameserverManager.PerformSignedOut(Platform);
            successCallBack?.Invoke();
        }

        /// <summary>
        /// Asks for name, email and a large picture of the current Facebook user. It stores the
        /// parsed profile in data, copies the name and picture url onto the local user, and sends
        /// both through API. JsonUtility fills only the fields FBUserInfo declares, so about and
        /// birthday are dropped.
        /// </summary>
        public void GetLocalUserInfo()
        {
            CallApi("/me?fields=about,birthday,email,name,picture.type(large)", (result) =>
            {
                FBUserInfo userInfo = JsonUtility.FromJson<FBUserInfo>(result);
                data.userInfo = userInfo;

                GameserverManager.LocalUser.name = userInfo.name;
                API.UpdateName(userInfo.name);

                GameserverManager.LocalUser.icon = userInfo.picture.data.url;

                API.UpdateIcon(userInfo.picture.data.url);
                // Uses the same below-2 check as the sign-in handler, so both paths can notify
                // friends in one run.
                if (PlayerPrefs.GetInt(GameserverManager.friendsNotifiedKey, 0) < 2)
                {
                    PlayerPrefs.SetInt(GameserverManager.friendsNotifiedKey, 1);
                    API.NotifyFriendsAboutNewUser();
                }
            });
        }

        /// <summary>
        /// Link sent with app invites; it is set for each asset in the inspector.
        /// </summary>
        public string inviteLink = "https://fb.me/YOUR_APP_LINK_ID";
        /// <summary>
        /// Coins paid once on the first Facebook link; 0 or less turns the bonus off.
        /// </summary>
        public int facebookLinkBonus = 1000;
        /// <summary>
        /// Coins paid for each friend added since the last recorded friend count.
        /// </summary>
        public int rewardPerFriend = 100;

        /// <summary>
        /// Opens the mobile app invite dialog with no preview image. success receives the raw
        /// result, and errors are only logged, and only in the editor.
        /// </summary>
        public void InviteFriends(Action<string> success = null)
        {
            FB.Mobile.AppInvite(new Uri(inviteLink), null, (result) =>
            {
                HandleResult(result, success, (error) =>
                { if (UnityEngine.Application.isEditor) BelderaLogger.CLogger.LogWarningFormat<FacebookPlatformManager>("Error: {0}", error); }
                  );
            }
            );
        }

        /// <summary>
        /// Users without Facebook platform data get an empty url at once; for others the url is
        /// looked up by their Facebook id.
        /// </summary>
        public override void GetProfileImageUrl(User user, Action<string> onLoad)
        {
            if (!user.platformData.ContainsKey(this.Platform))
            {
                onLoad(string.Empty);
                return;
            }

            var fbData = user.platformData[this.Platform];

            string fbId = fbData.id;

            GetProfileImageUrl(fbId, onLoad);
        }

        /// <summary>
        /// Resolves a 150x150 picture url. An empty id gives an empty string, and a cached id
        /// answers synchronously. Otherwise the picture is requested as JSON (redirect=false).
        /// Silhouette pictures give an empty string and are not cached, so they are requested again
        /// each time.
        /// </summary>
        public static void GetProfileImageUrl(string fbId, Action<string> onLoad)
        {
            bool vaildId = string.IsNullOrEmpty(fbId) == false;
            if (vaildId == false)
            {
                onLoad(string.Empty);
                return;
            }

            if (imageUrlCache.ContainsKey(fbId))
            {
                onLoad(imageUrlCache[fbId]);
                return;
            }

            // If the request fails, onLoad is never called, because CallApi only logs errors.
            CallApi(string.Format("/{0}/picture?redirect=false&width=150&height=150", fbId), (result) =>
            {
                FBPictureData pictureData = JsonUtility.FromJson<FBPictureData>(result);

                if (pictureData.data.is_silhouette == true)
                {
                    onLoad(string.Empty);
                }
                else
                {
                    // Checked again because another request for the same id may have finished
                    // first, and Dictionary.Add throws on a duplicate key.
                    bool cache = imageUrlCache.ContainsKey(fbId) == false;
                    if (cache == true)
                    {
                        imageUrlCache.Add(fbId, pictureData.data.url);
                    }

                    onLoad(pictureData.data.url);
                }
            });
        }

        /// <summary>
        /// True whenever the local user carries Facebook platform data, whatever the state of the
        /// current SDK session.
        /// </summary>
        public override bool CanBeAuthorised()
        {
            return GameserverManager.LocalUser.platformData.ContainsKey(Platform.Facebook);
        }

        public override bool IsUserAuthorised()
        {
            return isUserAuthorised;
        }


        /// <summary>
        /// Handler for OnUserSynced; it refreshes isUserAuthorised without callbacks.
        /// </summary>
        private void CheckIfUserIsAuthorised()
        {
            CheckIfUserIsAuthorised(null);
        }
        /// <summary>
        /// Reads the stored fb_id user data; if there is none, the user is unauthorised at once.
        /// Otherwise it asks the Graph API for that id's permissions using the app client token,
        /// and any successful non-empty answer marks the user authorised. When the connection is
        /// Disconnected it reports the user as authorised at once and still sends the query, so a
        /// callback may run now and again when the answer arrives.
        /// </summary>
        public override void CheckIfUserIsAuthorised(Action ifAuthorised, Action ifUnathorised = null)
        {
            string fbId = GameserverManager.LocalUser.GetUserData("fb_id");

            if (string.IsNullOrEmpty(fbId))
            {
                isUserAuthorised = false;
                if (ifUnathorised != null) ifUnathorised();
                return;
            }

            if (Connection.Instance.status == Status.Disconnected)
            {
                isUserAuthorised = true;
                if (ifAuthorised != null) ifAuthorised();
            }

            FB.API("/" + fbId + "?fields=permissions&access_token=" + FB.ClientToken, HttpMethod.GET,
                result =>
                {
                    HandleResult(result, (rawResult) =>
                    {
                        isUserAuthorised = true;
                        if (ifAuthorised != null) ifAuthorised();
                    }
                    , (error) =>
                    {
                        isUserAuthorised = false;
                        if (ifUnathorised != null) ifUnathorised();
                    });
                });
        }

        #endregion

        #region Facebook callbacks

        #endregion

        #region Graph stuff


        /// <summary>
        /// Every Graph GET goes through here. success receives the raw JSON string. On failure the
        /// callback is never called and the error is logged only in the editor, so callers must
        /// cope with getting no answer.
        /// </summary>
        public static void CallApi(string request, Action<string> callback)
        {
            BelderaLogger.CLogger.LogFormat<FacebookPlatformManager>("Facebook api request: {0}", request);
            FB.API(request, HttpMethod.GET,
                result =>
                {
                    HandleResult(result, callback, (error) =>
                    { if (UnityEngine.Application.isEditor) BelderaLogger.CLogger.LogWarningFormat<FacebookPlatformManager>("Error: {0}", error); }
                      );
                });
        }


        #endregion

        /// <summary>
        /// Empty overrides: this platform ignores achievements and scores.
        /// </summary>
        public override void UpdateAchievement(string achievement, float progress)
        {
        }

        public override void UpdateAchievements(Dictionary<string, float> achievements)
        {
        }



        public override void AddScore(string leaderboardId, int value)
        {
        }
    }

    /// <summary>
    /// Thrown by the result handlers when no fail callback is given. It derives from
    /// GameServerException, so GameserverManager.SignIn and SignOut catch it when it is thrown
    /// synchronously.
    /// </summary>
    public class FacebookException : GameServerException
    {
        public FacebookException(string message) : base(message)
        {
        }
    }
}
