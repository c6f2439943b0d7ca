/*
 * Checks a settings asset that loads by its path, and a preload pool that hands out its items in
 * turn. A lookup with no asset still yields an instance and logs an error, and an empty pool
 * returns null and logs. Each test makes its own Game and disposes it at the end.
 */
using Beldera;
using Beldera.Gameserver.Debugger;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SettingsAndPreloadTests
    {
        /// <summary>
        /// Declared only here, so the lookup of its Instance is expected to take the missing-asset
        /// path and log the error checked below.
        /// </summary>
        class MissingSettings : SingletonScriptable<MissingSettings> { }

        [Fact]
        public void SettingsAssetLoadsByItsPathAndAMissingOneIsEmpty()
        {
            using var game = new Game();
            Assert.Equal("CONFIG_DEBUGGER_SETTINGS", SingletonScriptable<DebuggerSettings>.GetPath<DebuggerSettings>());
            Assert.StartsWith("http://127.0.0.1:", DebuggerSettings.Instance.serverAddress);
            Assert.Same(DebuggerSettings.Instance, DebuggerSettings.Instance);

            Assert.NotNull(MissingSettings.Instance);
            Assert.True(game.Logged("Error: Missing Singleton scriptable object"));
        }

        [Fact]
        public void PreloadGoesRoundRobinAndComplainsWhenEmpty()
        {
            using var game = new Game();
            var empty = new Preload<string>();
            Assert.Null(empty.get());
            Assert.True(game.Logged("Preload doesn't contain any preloaded object!"));

            var items = new Preload<string> { "a", "b", "c" };
            // Three items over four calls: the fourth call wraps back to the first item.
            Assert.Equal(new[] { "a", "b", "c", "a" }, new[] { items.get(), items.get(), items.get(), items.get() });
        }
    }
}
