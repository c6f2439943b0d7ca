// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init, login and logout of the test user
// from FacebookUsers.json, Graph GET requests answered by GraphStandIn, and app invites kept in memory.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }
    public enum ShareDialogMode { NATIVE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public partial class AccessToken
    {
        public string UserId { get; set; }
    }

    class Result : ILoginResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public AccessToken AccessToken { get; set; }
        public IDictionary<string, object> ResultDictionary
        {
            get { return string.IsNullOrEmpty(RawResult) ? null : JsonConvert.DeserializeObject<Dictionary<string, object>>(RawResult); }
        }
    }

    public static class FB
    {
        /// <summary>The SDK is set up for one run of the player: a new start begins uninitialised and logged out.</summary>
        static UnityEngine.GameObject host;
        public static bool IsInitialized { get { return host != null; } }
        public static bool IsLoggedIn { get { return IsInitialized && AccessToken.CurrentAccessToken != null; } }
        public static string ClientToken { get { return GraphStandIn.ClientToken; } }
        /// <summary>Times ActivateApp was called (an app-event count the SDK would send).</summary>
        public static int activations;

        public static void Init(InitDelegate onInitComplete)
        {
            host = new UnityEngine.GameObject("FacebookSDK");
            UnityEngine.Object.DontDestroyOnLoad(host);
            AccessToken.CurrentAccessToken = null;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { activations++; }

        /// <summary>The test user accepts the dialog: a new token for them with the asked permissions.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var token = GraphStandIn.LogIn(permissions);
            AccessToken.CurrentAccessToken = token;
            callback?.Invoke(new Result { AccessToken = token, RawResult = JsonConvert.SerializeObject(new { user_id = token.UserId, access_token = token.TokenString }) });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IResult> callback)
        {
            string error;
            string raw = GraphStandIn.Get(query, out error);
            // A refused request answers with Graph's error object as its body.
            if (error != null) raw = JsonConvert.SerializeObject(new { error = new { message = error, type = "GraphMethodException", code = 100 } });
            callback?.Invoke(new Result { RawResult = raw, Error = error });
        }

        public static class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }
            /// <summary>Invites sent, by app link.</summary>
            public static readonly List<Uri> invites = new List<Uri>();

            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IResult> callback)
            {
                invites.Add(appLinkUrl);
                callback?.Invoke(new Result { RawResult = "{\"didComplete\":true}" });
            }
        }
    }
}
