// Stand-in for the PlayFab client SDK: PlayFabClientAPI (the calls the game makes), PlayFabError and its codes,
// PlayFabHttp (the session key; answers arrive on a later frame, as over the network) and Json.JsonObject.
// The calls are answered by PlayFabServer, a plain in-memory game server.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Internal;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Only these few codes are defined. PlayFab's enum has many more, so the server stub can only
    /// report these.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success = 0, InvalidParams = 1000, AccountNotFound = 1001, AccountAlreadyLinked = 1011,
        LinkedAccountAlreadyClaimed = 1012, NotAuthenticated = 1074, FacebookAPIError = 1143,
        CloudScriptNotFound = 1214, AccountDeleted = 1384
    }

    /// <summary>
    /// The SDK's error also has HttpCode, HttpStatus, CustomData and GenerateErrorReport(), and
    /// none of these exist here. ErrorDetails stays null, since Failure never fills it.
    /// </summary>
    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }

    public static partial class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() { return PlayFabServer.Session(PlayFabHttp.AuthKey) != null; }

        /// <summary>Sends a request: the server answers now, the callback runs on a later frame.</summary>
        static void Send<R>(Func<PlayFabServer.Account, R> handler, Action<R> ok, Action<PlayFabError> fail, object customData, bool login = false) where R : PlayFabResultCommon
        {
            // The handler runs and changes the in-memory server during the call itself, and only
            // the callback waits for a PlayFabHttp frame. Over the network, PlayFab changes
            // nothing until the request arrives. Every call in this stub also ignores
            // extraHeaders.
            var account = PlayFabServer.Session(PlayFabHttp.AuthKey);
            R result = null;
            PlayFabError error = null;
            // The SDK throws a PlayFabException at once when a non-login call is made while logged
            // out. This stub instead delivers NotAuthenticated to the error callback on a later
            // frame.
            if (!login && account == null) error = new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Must be logged in to call this method" };
            else
            {
                try { result = handler(account); result.CustomData = customData; }
                catch (PlayFabServer.Failure f) { error = f.error; }
            }
            PlayFabHttp.Post(() =>
            {
                if (error != null) { if (fail != null) fail(error); return; }
                if (result is LoginResult l) PlayFabHttp.SetAuthKey(l.SessionTicket);
                if (ok != null) ok(result);
            });
        }

        /// <summary>
        /// Login calls here need no title id. The SDK refuses them while PlayFabSettings.TitleId is
        /// unset.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Login("AndroidDeviceId", request.AndroidDeviceId, request.CreateAccount == true), resultCallback, errorCallback, customData, true); }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Login("IOSDeviceId", request.DeviceId, request.CreateAccount == true), resultCallback, errorCallback, customData, true); }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Login("CustomId", request.CustomId, request.CreateAccount == true), resultCallback, errorCallback, customData, true); }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Login("GameCenterId", request.PlayerId, request.CreateAccount == true), resultCallback, errorCallback, customData, true); }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Link(a, "CustomId", request.CustomId, request.ForceLink == true, new LinkCustomIDResult()), resultCallback, errorCallback, customData); }

        public static void LinkGameCenterAccount(LinkGameCenterAccountRequest request, Action<LinkGameCenterAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Link(a, "GameCenterId", request.GameCenterId, request.ForceLink == true, new LinkGameCenterAccountResult()), resultCallback, errorCallback, customData); }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Link(a, "AndroidDeviceId", request.AndroidDeviceId, request.ForceLink == true, new LinkAndroidDeviceIDResult()), resultCallback, errorCallback, customData); }

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Link(a, "IOSDeviceId", request.DeviceId, request.ForceLink == true, new LinkIOSDeviceIDResult()), resultCallback, errorCallback, customData); }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => new GetLeaderboardResult { Leaderboard = PlayFabServer.Leaderboard(a, false, request.StatisticName, request.StartPosition, null, request.MaxResultsCount, request.ProfileConstraints) }, resultCallback, errorCallback, customData); }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => new GetLeaderboardResult { Leaderboard = PlayFabServer.Leaderboard(a, true, request.StatisticName, request.StartPosition, null, request.MaxResultsCount, request.ProfileConstraints) }, resultCallback, errorCallback, customData); }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => new GetLeaderboardAroundPlayerResult { Leaderboard = PlayFabServer.Leaderboard(a, false, request.StatisticName, 0, request.PlayFabId ?? a.PlayFabId, request.MaxResultsCount, request.ProfileConstraints) }, resultCallback, errorCallback, customData); }

        public static void GetFriendLeaderboardAroundPlayer(GetFriendLeaderboardAroundPlayerRequest request, Action<GetFriendLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => new GetFriendLeaderboardAroundPlayerResult { Leaderboard = PlayFabServer.Leaderboard(a, true, request.StatisticName, 0, request.PlayFabId ?? a.PlayFabId, request.MaxResultsCount, request.ProfileConstraints) }, resultCallback, errorCallback, customData); }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.UpdateStatistics(a, request.Statistics), resultCallback, errorCallback, customData); }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.Friends(a, request.ProfileConstraints), resultCallback, errorCallback, customData); }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.UpdateData(a, request.Data, request.Permission ?? UserDataPermission.Private), resultCallback, errorCallback, customData); }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.GetData(a, request.PlayFabId, request.Keys), resultCallback, errorCallback, customData); }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => { PlayFabServer.Change(a, () => a.DisplayName = request.DisplayName); return new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName }; }, resultCallback, errorCallback, customData); }

        public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => { PlayFabServer.Change(a, () => a.AvatarUrl = request.ImageUrl); return new EmptyResult(); }, resultCallback, errorCallback, customData); }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => new GetPlayerProfileResult { PlayerProfile = PlayFabServer.Profile(PlayFabServer.Find(request.PlayFabId ?? a.PlayFabId), request.ProfileConstraints) }, resultCallback, errorCallback, customData); }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.CombinedInfo(a, request.PlayFabId, request.InfoRequestParameters), resultCallback, errorCallback, customData); }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => PlayFabServer.WriteEvent(a, request.EventName, request.Body), resultCallback, errorCallback, customData); }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => new ExecuteCloudScriptResult { FunctionName = request.FunctionName, FunctionResult = Json.JsonObject.From(PlayFabServer.CloudScript(a, request.FunctionName, request.FunctionParameter)) }, resultCallback, errorCallback, customData); }

        /// <summary>The typed form: FunctionResult is the script's answer read as a T.</summary>
        public static void ExecuteCloudScript<T>(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => new ExecuteCloudScriptResult { FunctionName = request.FunctionName, FunctionResult = PlayFabServer.CloudScript(a, request.FunctionName, request.FunctionParameter).ToObject<T>() }, resultCallback, errorCallback, customData); }

        /// <summary>
        /// SendPushNotificationConfirmation and ConfirmationMessage are ignored, so no confirmation
        /// push is sent as PlayFab would. Only the token is stored on the account.
        /// </summary>
        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Send(a => { PlayFabServer.Change(a, () => a.PushToken = request.DeviceToken); return new AndroidDevicePushNotificationRegistrationResult(); }, resultCallback, errorCallback, customData); }
    }
}

namespace PlayFab.Json
{
    /// <summary>A JSON object as the SDK hands it over: values are strings, numbers, bools, JsonObjects or lists.</summary>
    public class JsonObject : Dictionary<string, object>
    {
        internal static object From(Newtonsoft.Json.Linq.JToken token)
        {
            switch (token)
            {
                case null: return null;
                case Newtonsoft.Json.Linq.JObject o:
                    var d = new JsonObject();
                    foreach (var p in o.Properties()) d[p.Name] = From(p.Value);
                    return d;
                case Newtonsoft.Json.Linq.JArray a:
                    var list = new List<object>();
                    foreach (var item in a) list.Add(From(item));
                    return list;
                default: return ((Newtonsoft.Json.Linq.JValue)token).Value;
            }
        }
    }
}

namespace PlayFab.Internal
{
    /// <summary>The client's connection: the session key, and the answers waiting for the next frame. It lives on an
    /// object of the running player, so a new start of the player begins logged out.</summary>
    public class PlayFabHttp : MonoBehaviour
    {
        static PlayFabHttp instance;
        string authKey;
        readonly Queue<Action> answers = new Queue<Action>();

        static PlayFabHttp Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("PlayFabHttp");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<PlayFabHttp>();
                }
                return instance;
            }
        }

        internal static string AuthKey { get { return instance == null ? null : instance.authKey; } }

        public static void SetAuthKey(string authKey) { Instance.authKey = authKey; }

        internal static void Post(Action answer) { Instance.answers.Enqueue(answer); }

        public void Update()
        {
            for (int n = answers.Count; n > 0; n--)
                try { answers.Dequeue()(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
