// Stand-in for the PlayFab client SDK's Facebook calls (LoginWithFacebook, LinkFacebookAccount): the token is
// checked with Facebook (Facebook.Unity.GraphStandIn), and, as the title's friends include Facebook friends, the
// account and the players linked to its Facebook friends become friends of each other.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public class LoginWithFacebookRequest : PlayFabRequestCommon { public string AccessToken; public bool? CreateAccount; }
    public class LinkFacebookAccountRequest : PlayFabRequestCommon { public string AccessToken; public bool? ForceLink; }
    public class LinkFacebookAccountResult : PlayFabResultCommon { }
}

namespace PlayFab
{
    public static partial class PlayFabClientAPI
    {
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(a =>
            {
                var result = PlayFabServer.Login("FacebookId", PlayFabServer.FacebookId(request.AccessToken), request.CreateAccount == true);
                // PlayFab itself leaves the friend list alone on a Facebook login or link and only
                // shows Facebook friends when GetFriendsList asks for them. This stub instead adds
                // every linked Facebook friend to the account's friends, and the account to
                // theirs, on each call.
                PlayFabServer.JoinFacebookFriends(PlayFabServer.Find(result.PlayFabId));
                return result;
            }, resultCallback, errorCallback, customData, true);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Send(a =>
            {
                var result = PlayFabServer.Link(a, "FacebookId", PlayFabServer.FacebookId(request.AccessToken), request.ForceLink == true, new LinkFacebookAccountResult());
                PlayFabServer.JoinFacebookFriends(a);
                return result;
            }, resultCallback, errorCallback, customData);
        }
    }

    internal static partial class PlayFabServer
    {
        /// <summary>The Facebook id the token belongs to, as Facebook answers it.</summary>
        internal static string FacebookId(string token)
        {
            string id = Facebook.Unity.GraphStandIn.UserOfToken(token);
            if (id == null) throw new Failure(PlayFabErrorCode.FacebookAPIError, "Invalid Facebook access token");
            return id;
        }

        internal static void JoinFacebookFriends(Account a)
        {
            foreach (var friend in Facebook.Unity.GraphStandIn.FriendsOf(a.Ids["FacebookId"]).Select(id => ByLinked("FacebookId", id)).Where(f => f != null))
            {
                if (!a.Friends.Contains(friend.PlayFabId)) Change(a, () => a.Friends.Add(friend.PlayFabId));
                if (!friend.Friends.Contains(a.PlayFabId)) Change(friend, () => friend.Friends.Add(a.PlayFabId));
            }
        }
    }
}
