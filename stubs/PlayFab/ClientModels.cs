// Stand-in for the PlayFab SDK's client request and result models: the fields the game's calls set and read.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    /// <summary>
    /// Unlike the SDK's class, this one has no AuthenticationContext field. Every call therefore
    /// runs as the one session whose ticket PlayFabHttp holds.
    /// </summary>
    public class PlayFabRequestCommon { }

    public class PlayFabResultCommon
    {
        public object CustomData;
        public PlayFabRequestCommon Request;
    }
}

namespace PlayFab.ClientModels
{
    public enum UserDataPermission { Private, Public }

    public class PlayerProfileViewConstraints
    {
        public bool ShowAvatarUrl, ShowDisplayName, ShowLinkedAccounts, ShowStatistics;
    }

    public class StatisticModel { public string Name; public int Value; public int Version; }

    /// <summary>
    /// Only four fields exist here. PlayFab's profile model also carries linked accounts, creation
    /// and last-login times and more, so ShowLinkedAccounts has nothing to fill in this stub.
    /// </summary>
    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public string AvatarUrl;
        public List<StatisticModel> Statistics;
    }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName;
        public string PlayFabId;
        public int Position;
        public int StatValue;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public int? MaxResultsCount;
        public string StatisticName;
        public int StartPosition;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetFriendLeaderboardRequest : GetLeaderboardRequest { }

    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        public int? MaxResultsCount;
        public string PlayFabId;
        public string StatisticName;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetFriendLeaderboardAroundPlayerRequest : GetLeaderboardAroundPlayerRequest { }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public DateTime? NextReset;
        public int Version;
    }

    public class GetLeaderboardAroundPlayerResult : GetLeaderboardResult { }

    public class GetFriendLeaderboardAroundPlayerResult : GetLeaderboardResult { }

    public class StatisticUpdate { public string StatisticName; public int Value; public uint? Version; }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public List<StatisticUpdate> Statistics; }

    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string TitleDisplayName;
        public PlayerProfileModel Profile;
    }

    public class GetFriendsListRequest : PlayFabRequestCommon { public PlayerProfileViewConstraints ProfileConstraints; }

    public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon { public uint DataVersion; }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
        public uint DataVersion;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

    public class GetPlayerProfileRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetPlayerProfileResult : PlayFabResultCommon { public PlayerProfileModel PlayerProfile; }

    public class UpdateAvatarUrlRequest : PlayFabRequestCommon { public string ImageUrl; }

    public class EmptyResult : PlayFabResultCommon { }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public Dictionary<string, object> Body;
        public string EventName;
    }

    public class WriteEventResponse : PlayFabResultCommon { public string EventId; }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserData, GetPlayerProfile, GetPlayerStatistics, GetUserAccountInfo;
        public List<string> UserDataKeys;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class UserFacebookInfo { public string FacebookId; }
    public class UserCustomIdInfo { public string CustomId; }
    public class UserGameCenterInfo { public string GameCenterId; }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public UserFacebookInfo FacebookInfo;
        public UserCustomIdInfo CustomIdInfo;
        public UserGameCenterInfo GameCenterInfo;
    }

    public class StatisticValue { public string StatisticName; public int Value; }

    public class GetPlayerCombinedInfoResultPayload
    {
        public PlayerProfileModel PlayerProfile;
        public Dictionary<string, UserDataRecord> UserData;
        public uint UserDataVersion;
        public UserAccountInfo AccountInfo;
        public List<StatisticValue> PlayerStatistics;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    /// <summary>
    /// PlayFab's result also has Error and Logs fields and reports a script's runtime error in
    /// Error inside the success callback. This stub has neither field, so script failures can only
    /// reach the error callback.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public object FunctionResult;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDevice, AndroidDeviceId, OS;
        public bool? CreateAccount;
    }

    public class LoginWithIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public string DeviceModel, DeviceId, OS;
        public bool? CreateAccount;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? CreateAccount;
    }

    public class LoginWithGameCenterRequest : PlayFabRequestCommon
    {
        public string PlayerId;
        public bool? CreateAccount;
    }

    /// <summary>
    /// PlayFab's login result also carries an EntityToken and an InfoResultPayload. Here only the
    /// id, the session ticket and the new-account flag come back.
    /// </summary>
    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
    }

    public class LinkCustomIDRequest : PlayFabRequestCommon { public string CustomId; public bool? ForceLink; }
    public class LinkCustomIDResult : PlayFabResultCommon { }

    public class LinkGameCenterAccountRequest : PlayFabRequestCommon { public string GameCenterId; public bool? ForceLink; }
    public class LinkGameCenterAccountResult : PlayFabResultCommon { }

    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDevice, AndroidDeviceId, OS;
        public bool? ForceLink;
    }
    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }

    public class LinkIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public string DeviceModel, DeviceId, OS;
        public bool? ForceLink;
    }
    public class LinkIOSDeviceIDResult : PlayFabResultCommon { }

    public class AndroidDevicePushNotificationRegistrationRequest : PlayFabRequestCommon
    {
        public string DeviceToken, ConfirmationMessage;
        public bool? SendPushNotificationConfirmation;
    }
    public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon { }
}
