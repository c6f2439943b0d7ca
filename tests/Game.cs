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
            listener = (text, trace, type) => Log.Add(type + ": " + text);
            Application.logMessageReceived += listener;
            if (scene != null) Player.Start(scene);
        }

        public string DataPath { get { return Application.persistentDataPath; } }

        public void Run(params string[] commands) { foreach (var c in commands) Player.Execute(c); }

        public bool Logged(string part) { return Log.Exists(l => l.Contains(part)); }

        public void Dispose()
        {
            Application.logMessageReceived -= listener;
            Server?.Stop();
        }
    }
}
