/*
 * Checks the debug tool's session gate in the menu scene: the device login, the pings counted by
 * the debug server, the single debugger kept across scene changes, and the quit when the device
 * isn't admitted or no server answers. It also checks which log lines travel with a report. The
 * device id is a static value, so the test that changes it sets it back, and Dispose restores it
 * after every test in the class.
 */
using System;
using System.IO;
using Beldera.Gameserver.Debugger;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The testers' debug tool against the debug server, started here on the settings asset's address.</summary>
    public class DebuggerTests : IDisposable
    {
        public void Dispose()
        {
            // xUnit calls Dispose after each test, so the next test always starts with the
            // admitted device id.
            SystemInfo.deviceUniqueIdentifier = "device-1";
        }

        [Fact]
        public void LogsTheDeviceInAndPingsItsSessionEvery10Seconds()
        {
            using var game = new Game("menu");
            var server = game.Server;
            // One frame is enough for the login answer, which is logged with an empty error field.
            game.Run("frames 1");
            Assert.True(game.Logged("\"error\":\"\""));
            // At 590 frames no ping has arrived. By 610 the server counts one, and 600 frames
            // later it counts two, so pings come 600 frames apart.
            game.Run("frames 590");
            Assert.False(server.sessions.ContainsKey("device-1"));
            game.Run("frames 20");
            Assert.Equal(1, server.sessions["device-1"]);
            game.Run("frames 600");
            Assert.Equal(2, server.sessions["device-1"]);
            Assert.False(Application.quitRequested);
        }

        [Fact]
        public void BackInTheMenuTheKeptDebuggerIsTheOnlyOne()
        {
            using var game = new Game("menu");
            // After going to the game and back to the menu and running 620 more frames, there is
            // still one login, one ping and one Debugger object.
            game.Run("frames 5", "call MenuOperations.play", "frames 5", "scene menu", "frames 620");
            Assert.Single(game.Log, l => l.Contains("/debug/login/"));
            Assert.Equal(1, game.Server.sessions["device-1"]);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Debugger>());
        }

        [Fact]
        public void ADeviceNotAdmittedOrNoServerQuitsAfterOneSecond()
        {
            using (var game = new Game("menu"))
            {
                // The id changed after the scene started still reaches the login, which the server
                // refuses. The quit comes between frame 50 and frame 70, not at the refusal.
                SystemInfo.deviceUniqueIdentifier = "device-9";
                game.Run("frames 50");
                Assert.True(game.Logged("Error: Device device-9 is not on the testers list"));
                Assert.False(Application.quitRequested);
                game.Run("frames 20");
                Assert.True(Application.quitRequested);
            }
            SystemInfo.deviceUniqueIdentifier = "device-1";
            // Without a server the connection is refused and logged as a warning, and the game has
            // asked to quit by frame 70.
            using (var game = new Game("menu", server: false))
            {
                game.Run("frames 70");
                Assert.True(game.Logged("Warning: #Debugger# Error: Connection refused"));
                Assert.True(Application.quitRequested);
            }
        }

        [Fact]
        public void WarningsAndErrorsGoOutWithTheNextReportOnly()
        {
            using var game = new Game("menu");
            var server = game.Server;
            game.Run("frames 1");
            // A plain log, a warning and an error are sent. The error is also kept as the last
            // error.
            Debug.Log("plain line");
            Debug.LogWarning("low memory");
            Debug.LogError("missing piece");
            Assert.Equal("missing piece", Debugger.Instance.lastError.text);
            // Both reports are queued before any frame runs. Only the first carries the warning
            // and the error; the second's data is empty, and sending clears the last error.
            Debugger.Instance.SendReport("Crash", "It fell", "Tom", 1);
            Debugger.Instance.SendReport("Again", "", "Tom", 1);
            game.Run("frames 121");
            Assert.Equal(2, server.reports.Count);
            Assert.Contains("\"message\":\"low memory\"", server.reports[0].data);
            Assert.Contains("\"message\":\"missing piece\",\"trace\":\"\",\"type\":\"Error\"", server.reports[0].data);
            Assert.DoesNotContain("plain line", server.reports[0].data);
            Assert.Equal("", server.reports[1].data);
            Assert.Equal("", Debugger.Instance.lastError.text);
        }
    }
}
