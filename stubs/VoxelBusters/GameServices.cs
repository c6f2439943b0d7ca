// Stand-in for VoxelBusters' native plugins game services (Google Play Games / Game Center) reached through
// NPBinding.GameServices: a local player who signs in and out, achievement progress and scores kept in memory,
// players' images. The signed-in player is this machine's user unless set (accountId, accountName).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;

public static partial class NPBinding
{
    static GameServices services;

    /// <summary>One per run of the player: a new start begins signed out.</summary>
    public static GameServices GameServices
    {
        get
        {
            if (services == null || services.host == null)
            {
                services = new GameServices();
                services.host = new GameObject("NPBinding");
                UnityEngine.Object.DontDestroyOnLoad(services.host);
            }
            return services;
        }
    }
}

namespace VoxelBusters.NativePlugins
{
    public class ExternalAuthenticationCredentials { }

    public class Achievement
    {
        public string GlobalIdentifier;
        public double PercentageCompleted;
    }

    public class User
    {
        public string Identifier { get; internal set; }
        public string Name { get; internal set; }

        /// <summary>
        /// Completes at once with a blank 64 by 64 texture named after Identifier and no error,
        /// where the plugin loads the player's actual picture.
        /// </summary>
        public void GetImageAsync(Action<Texture2D, string> onCompletion)
        {
            onCompletion(new Texture2D(64, 64) { name = Identifier }, null);
        }
    }

    public class LocalUser : User
    {
        public bool IsAuthenticated { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            if (!GameServices.signInAccepted) { onCompletion(false, "Sign in cancelled."); return; }
            Identifier = GameServices.accountId;
            Name = GameServices.accountName;
            IsAuthenticated = true;
            onCompletion(true, null);
        }

        public void SignOut(Action<bool, string> onCompletion)
        {
            IsAuthenticated = false;
            onCompletion(true, null);
        }
    }

    public class GameServices
    {
        /// <summary>The player's account on this device, and whether the player accepts the sign-in dialog.</summary>
        public static string accountId = "g" + Math.Abs(Animator.StringToHash(Environment.UserName)), accountName = Environment.UserName;
        public static bool signInAccepted = true;

        internal GameObject host;
        public LocalUser LocalUser { get; } = new LocalUser();
        public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        /// <summary>
        /// Always true here, where the plugin reports whether the platform's game service can be
        /// used.
        /// </summary>
        public bool IsAvailable() { return true; }

        string NotSigned() { return LocalUser.IsAuthenticated ? null : "User not authenticated."; }

        public void ReportProgressWithGlobalID(string globalID, double percentageCompleted, Action<bool, string> onCompletion)
        {
            string error = NotSigned();
            if (error == null) achievements[globalID] = Math.Max(percentageCompleted, achievements.TryGetValue(globalID, out var p) ? p : 0);
            if (onCompletion != null) onCompletion(error == null, error);
        }

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            string error = NotSigned();
            if (error == null) scores[globalID] = Math.Max(score, scores.TryGetValue(globalID, out var s) ? s : long.MinValue);
            if (onCompletion != null) onCompletion(error == null, error);
        }

        public void LoadAchievements(Action<Achievement[], string> onCompletion)
        {
            string error = NotSigned();
            onCompletion(error != null ? null : achievements.Select(a => new Achievement { GlobalIdentifier = a.Key, PercentageCompleted = a.Value }).ToArray(), error);
        }

        public void LoadUsers(string[] userIDs, Action<User[], string> onCompletion)
        {
            onCompletion(userIDs.Select(id => id == LocalUser.Identifier ? (User)LocalUser : new User { Identifier = id, Name = id }).ToArray(), null);
        }
    }
}
