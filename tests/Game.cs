using System;
using System.Collections.Generic;
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the player on a scene with a fresh data folder and a fresh debug server (the testers' gate quits the
    /// game without one), and keeps the log lines for a test to read.
    /// </summary>
    public class Game : IDisposable
    {
        public readonly List<string> Log = new List<string>();
        public readonly DebugServer.Server Server;
        readonly Application.LogCallback listener;

        public Game(string scene = null, string dataPath = null, bool server = true)
        {
            if (server)
            {
                // A free port of this machine, so that test runs side by side don't meet.
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Beldera.Gameserver.Debugger.DebuggerSettings.Instance.serverAddress = "http://127.0.0.1:" + port;
                Server = new DebugServer.Server(Path.Combine(AppContext.BaseDirectory, "DebugServer.json"));
                Server.Start(Beldera.Gameserver.Debugger.DebuggerSettings.Instance.serverAddress);
            }
            Application.persistentDataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test").FullName;
            PlayerPrefs.Reload();
            // The same pieces whichever order the tests run in.
            UnityEngine.Random.InitState(1);
            listener = (text, trace, type) => Log.Add(type + ": " + text);
            Application.logMessageReceived += listener;
            if (scene != null) Player.Start(scene);
        }

        public string DataPath { get { return Application.persistentDataPath; } }

        public void Run(params string[] commands) { foreach (var c in commands) Player.Execute(c); }

        public bool Logged(string part) { return Log.Exists(l => l.Contains(part)); }

        /// <summary>The pointer position over a world point, for the scene's camera.</summary>
        public static string ScreenPoint(Vector3 world)
        {
            Transform cam = Camera.main.transform;
            Vector3 p = Quaternion.Inverse(cam.rotation) * (world - cam.position);
            float tan = Mathf.Tan(CameraRays.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (p.x / p.z / (tan * Screen.width / Screen.height) + 1) / 2 * Screen.width;
            float y = (p.y / p.z / tan + 1) / 2 * Screen.height;
            return x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + y.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= listener;
            Server?.Stop();
        }
    }
}
