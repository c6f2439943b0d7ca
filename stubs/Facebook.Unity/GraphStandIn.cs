// Stand-in for Facebook's side of the sign-in: the test user and their friends (FacebookUsers.json, embedded),
// the tokens it hands out, and the Graph API's GET answers built from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
    public static class GraphStandIn
    {
        class User { public string id, name, email, picture; public List<string> friends = new List<string>(); }
        class Users { public string clientToken, testUser; public List<User> users; }

        static readonly Users data = Load();
        static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        static readonly Dictionary<string, List<string>> granted = new Dictionary<string, List<string>>();

        static Users Load()
        {
            using (var s = typeof(GraphStandIn).Assembly.GetManifestResourceStream("Stubs.Facebook.Unity.FacebookUsers.json"))
                return JsonConvert.DeserializeObject<Users>(new StreamReader(s).ReadToEnd());
        }

        public static string ClientToken { get { return data.clientToken; } }

        /// <summary>The user at the device: FACEBOOK_TEST_USER if set, else the file's test user.</summary>
        internal static AccessToken LogIn(IEnumerable<string> permissions)
        {
            var token = new AccessToken { UserId = Environment.GetEnvironmentVariable("FACEBOOK_TEST_USER") ?? data.testUser, TokenString = "EAA" + Guid.NewGuid().ToString("N") };
            tokens[token.TokenString] = token.UserId;
            granted[token.UserId] = (permissions ?? new string[0]).ToList();
            return token;
        }

        /// <summary>The Facebook id a token was given to, or null for an unknown token (what a game server checks).</summary>
        public static string UserOfToken(string token)
        {
            string id;
            return token != null && tokens.TryGetValue(token, out id) ? id : null;
        }

        /// <summary>Ids of the user's friends.</summary>
        public static IEnumerable<string> FriendsOf(string id)
        {
            var user = Find(id);
            return user == null ? new string[0] : user.friends.ToArray();
        }

        static User Find(string id) { return data.users.FirstOrDefault(u => u.id == id); }

        static JObject Picture(User u)
        {
            return new JObject { ["data"] = new JObject { ["is_silhouette"] = string.IsNullOrEmpty(u.picture), ["url"] = u.picture ?? "" } };
        }

        /// <summary>Answers a Graph GET: /me or /{id}, or its /picture, with ?fields=.</summary>
        internal static string Get(string query, out string error)
        {
            error = null;
            string[] parts = query.Split(new[] { '?' }, 2);
            var args = (parts.Length > 1 ? parts[1] : "").Split('&').Where(a => a.Contains('='))
                .ToDictionary(a => a.Substring(0, a.IndexOf('=')), a => a.Substring(a.IndexOf('=') + 1));
            string[] path = parts[0].Trim('/').Split('/');
            string id = path[0];
            if (id == "me")
            {
                if (AccessToken.CurrentAccessToken == null) { error = "An active access token must be used to query information about the current user."; return null; }
                id = AccessToken.CurrentAccessToken.UserId;
            }
            var user = Find(id);
            if (user == null) { error = "Unsupported get request. Object with ID '" + id + "' does not exist."; return null; }
            if (path.Length > 1 && path[1] == "picture") return Picture(user).ToString(Formatting.None);

            var answer = new JObject { ["id"] = user.id };
            string fields;
            foreach (var field in (args.TryGetValue("fields", out fields) ? fields : "name").Split(','))
            {
                string name = field.Split('.')[0];
                if (name == "name") answer["name"] = user.name;
                else if (name == "email") answer["email"] = user.email;
                else if (name == "picture") answer["picture"] = Picture(user);
                else if (name == "permissions")
                {
                    // Only a user who has granted the app something has permissions to read.
                    List<string> perms;
                    if (!granted.TryGetValue(user.id, out perms)) { error = "Unsupported get request. The user has not authorised the app."; return null; }
                    answer["permissions"] = new JObject { ["data"] = new JArray(perms.Select(p => new JObject { ["permission"] = p, ["status"] = "granted" })) };
                }
            }
            return answer.ToString(Formatting.None);
        }
    }
}
