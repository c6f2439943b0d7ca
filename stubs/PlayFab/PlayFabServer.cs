// Stand-in for the PlayFab game server (the title's back end): keeps the accounts, their linked ids, statistics,
// user data, display names and avatars in memory and answers the client calls from them. Leaderboards are sorted
// from the stored statistics; the cloud scripts answer from CloudScripts.json. The accounts are also written to
// playfab-server.json in the player's data folder, so a second run of the player meets the same server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    internal static partial class PlayFabServer
    {
        internal class Failure : Exception
        {
            public readonly PlayFabError error;
            public Failure(PlayFabErrorCode code, string message) : base(message) { error = new PlayFabError { Error = code, ErrorMessage = message }; }
        }

        internal class Record { public string Value; public UserDataPermission Permission; public DateTime LastUpdated; }

        internal class Account
        {
            public string PlayFabId, DisplayName, AvatarUrl, PushToken;
            /// <summary>Linked ids by kind: AndroidDeviceId, IOSDeviceId, CustomId, GameCenterId, FacebookId.</summary>
            public Dictionary<string, string> Ids = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, Record> Data = new Dictionary<string, Record>();
            public uint DataVersion;
            public List<string> Friends = new List<string>();
            public List<string> Notifications = new List<string>();
            public List<string> Events = new List<string>();
        }

        static List<Account> accounts;
        static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playfab-server.json"); } }

        static List<Account> Accounts
        {
            get
            {
                if (accounts == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    accounts = File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(FilePath)) : new List<Account>();
                }
                return accounts;
            }
        }

        static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Accounts, Formatting.Indented)); }

        internal static void Change(Account a, Action change) { change(); Save(); }

        internal static Account Session(string ticket)
        {
            if (ticket == null || !sessions.TryGetValue(ticket, out var id)) return null;
            return Accounts.FirstOrDefault(a => a.PlayFabId == id);
        }

        internal static Account Find(string playFabId)
        {
            var account = Accounts.FirstOrDefault(a => a.PlayFabId == playFabId);
            if (account == null) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
            return account;
        }

        static Account ByLinked(string kind, string id)
        {
            return Accounts.FirstOrDefault(a => a.Ids.TryGetValue(kind, out var v) && v == id);
        }

        internal static LoginResult Login(string kind, string id, bool create)
        {
            if (string.IsNullOrEmpty(id)) throw new Failure(PlayFabErrorCode.InvalidParams, "Invalid input parameters: " + kind);
            var account = ByLinked(kind, id);
            bool created = false;
            if (account == null)
            {
                if (!create) throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
                account = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
                account.Ids[kind] = id;
                Accounts.Add(account);
                Save();
                created = true;
            }
            // PlayFab session tickets expire, but these never do. They live only in the static
            // sessions map, so a restarted player must log in again even though the accounts come
            // back from the file.
            string ticket = account.PlayFabId + "-" + Guid.NewGuid().ToString("N");
            sessions[ticket] = account.PlayFabId;
            return new LoginResult { PlayFabId = account.PlayFabId, SessionTicket = ticket, NewlyCreated = created };
        }

        /// <summary>Links an id to the account. An id held by another account is moved only with ForceLink; an account
        /// already linked to another id of that kind keeps it unless ForceLink.</summary>
        internal static R Link<R>(Account a, string kind, string id, bool force, R result)
        {
            if (string.IsNullOrEmpty(id)) throw new Failure(PlayFabErrorCode.InvalidParams, "Invalid input parameters: " + kind);
            var holder = ByLinked(kind, id);
            if (holder != null && holder != a)
            {
                if (!force) throw new Failure(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Linked account already claimed by another player");
                holder.Ids.Remove(kind);
            }
            if (holder != a && a.Ids.ContainsKey(kind) && !force)
                throw new Failure(PlayFabErrorCode.AccountAlreadyLinked, "This player is already linked to another " + kind);
            Change(a, () => a.Ids[kind] = id);
            return result;
        }

        internal static PlayerProfileModel Profile(Account a, PlayerProfileViewConstraints show)
        {
            show = show ?? new PlayerProfileViewConstraints { ShowDisplayName = true };
            return new PlayerProfileModel
            {
                PlayerId = a.PlayFabId,
                DisplayName = show.ShowDisplayName ? a.DisplayName : null,
                AvatarUrl = show.ShowAvatarUrl ? a.AvatarUrl : null,
                Statistics = show.ShowStatistics ? a.Statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value }).ToList() : null
            };
        }

        /// <summary>Players with the statistic, highest first; friends only (and the player) when friends is set.
        /// With around set, the page is centred on that player.</summary>
        internal static List<PlayerLeaderboardEntry> Leaderboard(Account a, bool friends, string statistic, int start, string around, int? max, PlayerProfileViewConstraints show)
        {
            var ranked = Accounts.Where(x => x.Statistics.ContainsKey(statistic) && (!friends || x == a || a.Friends.Contains(x.PlayFabId)))
                .OrderByDescending(x => x.Statistics[statistic]).ToList();
            // PlayFab returns 10 entries when MaxResultsCount is unset and caps the count at 100.
            // This stub returns 100 by default and applies no cap.
            int count = max ?? 100;
            if (around != null)
            {
                int index = ranked.FindIndex(x => x.PlayFabId == around);
                start = Math.Max(0, Math.Min(index - count / 2, ranked.Count - count));
            }
            return ranked.Select((x, i) => new PlayerLeaderboardEntry { PlayFabId = x.PlayFabId, DisplayName = x.DisplayName, Position = i, StatValue = x.Statistics[statistic], Profile = Profile(x, show) })
                .Skip(start).Take(count).ToList();
        }

        internal static UpdatePlayerStatisticsResult UpdateStatistics(Account a, List<StatisticUpdate> updates)
        {
            // PlayFab rejects client statistic updates unless the title allows them, and it checks
            // Version and applies each statistic's aggregation method. Here every update is
            // accepted, Version is ignored and the last value always overwrites.
            Change(a, () => { foreach (var u in updates) a.Statistics[u.StatisticName] = u.Value; });
            return new UpdatePlayerStatisticsResult();
        }

        internal static GetFriendsListResult Friends(Account a, PlayerProfileViewConstraints show)
        {
            return new GetFriendsListResult
            {
                Friends = a.Friends.Select(Find).Select(f => new FriendInfo { FriendPlayFabId = f.PlayFabId, TitleDisplayName = f.DisplayName, Profile = Profile(f, show) }).ToList()
            };
        }

        /// <summary>Sets the keys (a null value deletes one); every update is a new data version.</summary>
        internal static UpdateUserDataResult UpdateData(Account a, Dictionary<string, string> data, UserDataPermission permission)
        {
            Change(a, () =>
            {
                foreach (var item in data ?? new Dictionary<string, string>())
                {
                    if (item.Value == null) a.Data.Remove(item.Key);
                    else a.Data[item.Key] = new Record { Value = item.Value, Permission = permission, LastUpdated = DateTime.UtcNow };
                }
                a.DataVersion++;
            });
            return new UpdateUserDataResult { DataVersion = a.DataVersion };
        }

        /// <summary>The asked keys (all with none); another player's private data is not given.</summary>
        static Dictionary<string, UserDataRecord> Data(Account caller, Account owner, List<string> keys)
        {
            return owner.Data.Where(d => (keys == null || keys.Count == 0 || keys.Contains(d.Key)) && (owner == caller || d.Value.Permission == UserDataPermission.Public))
                .ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value.Value, Permission = d.Value.Permission, LastUpdated = d.Value.LastUpdated });
        }

        internal static GetUserDataResult GetData(Account a, string playFabId, List<string> keys)
        {
            var owner = string.IsNullOrEmpty(playFabId) ? a : Find(playFabId);
            return new GetUserDataResult { Data = Data(a, owner, keys), DataVersion = owner.DataVersion };
        }

        internal static GetPlayerCombinedInfoResult CombinedInfo(Account a, string playFabId, GetPlayerCombinedInfoRequestParams p)
        {
            var owner = string.IsNullOrEmpty(playFabId) ? a : Find(playFabId);
            string Id(string kind) { return owner.Ids.TryGetValue(kind, out var v) ? v : null; }
            var payload = new GetPlayerCombinedInfoResultPayload { UserDataVersion = owner.DataVersion };
            if (p.GetPlayerProfile) payload.PlayerProfile = Profile(owner, p.ProfileConstraints);
            if (p.GetUserData) payload.UserData = Data(a, owner, p.UserDataKeys);
            if (p.GetPlayerStatistics) payload.PlayerStatistics = owner.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList();
            if (p.GetUserAccountInfo)
                payload.AccountInfo = new UserAccountInfo
                {
                    PlayFabId = owner.PlayFabId,
                    FacebookInfo = Id("FacebookId") == null ? null : new UserFacebookInfo { FacebookId = Id("FacebookId") },
                    CustomIdInfo = Id("CustomId") == null ? null : new UserCustomIdInfo { CustomId = Id("CustomId") },
                    GameCenterInfo = Id("GameCenterId") == null ? null : new UserGameCenterInfo { GameCenterId = Id("GameCenterId") }
                };
            return new GetPlayerCombinedInfoResult { PlayFabId = owner.PlayFabId, InfoResultPayload = payload };
        }

        internal static WriteEventResponse WriteEvent(Account a, string name, Dictionary<string, object> body)
        {
            Change(a, () => a.Events.Add(name + " " + JsonConvert.SerializeObject(body)));
            return new WriteEventResponse { EventId = a.PlayFabId + "-" + a.Events.Count };
        }

        static JObject scripts;

        /// <summary>The title's cloud scripts; their answers come from CloudScripts.json.</summary>
        internal static JToken CloudScript(Account a, string name, object parameter)
        {
            if (scripts == null)
                using (var s = new StreamReader(typeof(PlayFabServer).Assembly.GetManifestResourceStream("PlayFab.CloudScripts.json")))
                    scripts = JObject.Parse(s.ReadToEnd());
            var args = parameter == null ? new JObject() : JObject.FromObject(parameter);
            var script = scripts[name ?? ""];
            switch (name)
            {
                case "promoCode":
                    var message = script["codes"][(string)args["code"] ?? ""];
                    return new JObject { ["status"] = message != null, ["message"] = message ?? script["unknown"] };
                case "notifyFriends":
                    foreach (var friend in a.Friends.Select(Find)) Change(friend, () => friend.Notifications.Add("New friend " + a.DisplayName));
                    return script;
                case "sendNotification":
                    var to = Find((string)args["recipient"]);
                    Change(to, () => to.Notifications.Add((string)args["subject"] + ": " + (string)args["message"]));
                    return script;
                default:
                    throw new Failure(PlayFabErrorCode.CloudScriptNotFound, "Cloud script function " + name + " not found");
            }
        }
    }
}
