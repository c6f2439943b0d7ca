using System;
using System.Reflection;
using Beldera;
using Beldera.Gameserver;
using Beldera.Gameserver.GameService;
using Confirmator;
using UnityEngine;

namespace GamePlayer.Scenes
{
    /// <summary>
    /// The game server objects of both scenes: the connection (kept across scenes), the dialogs, the login
    /// window with its panel, the friends popup and the analytics user. On a new start of the player the
    /// game server layer starts afresh and GameserverManager.init runs, as the scene's first reader of the
    /// local user makes it.
    /// </summary>
    public class Gameserver : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu", "game" }; } }

        /// <summary>Before the other parts, which may read the local user or the connection.</summary>
        public override int Order { get { return -10; } }

        /// <summary>This run's connection: gone after a new start of the player.</summary>
        static Connection connection;

        public override void Build()
        {
            if (connection == null)
            {
                NewRun();
                connection = UnityEngine.Object.FindObjectOfType<Connection>() ?? new GameObject("Connection").AddComponent<Connection>();
            }

            new GameObject("UserAnalytics").AddComponent<UserAnalytics>();

            var confirmation = new GameObject("Confirmation").AddComponent<ConfirmationManager>();
            confirmation.window = Child(confirmation.gameObject, "Window");

            var login = new GameObject("LoginWindow");
            login.AddComponent<GameserverConnector>();
            var window = login.AddComponent<LoginWindowManager>();
            window.window = Child(login, "Panel");
            window.spinner = Child(window.window, "Spinner");
            window.content = Child(window.window, "Content");

            var popup = new GameObject("FriendsAddedPopup").AddComponent<FriendsAddedPopup>();
            popup.singleFriendtext = "Your friend {0} plays too.";
            popup.multipleFriendtext = "{0} and {1} of your friends play too.";

            GameserverManager.init();
        }

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(false);
            return child;
        }

        /// <summary>A new process of the game: its static state as at launch (the fields' defaults, and the game
        /// service's fresh AndroidData), and the settings' platforms not yet
        /// started.</summary>
        static void NewRun()
        {
            foreach (var type in new[] { typeof(GameserverManager), typeof(API), typeof(GameServicePlatformManager) })
            {
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
            typeof(GameServicePlatformManager).GetField("data", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new AndroidData());
            foreach (var platform in SingletonScriptable<GameserverSettings>.Instance.platforms)
                for (var t = platform.GetType(); t != typeof(PlatformManager); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(SerializeField))) f.SetValue(platform, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        }
    }
}
