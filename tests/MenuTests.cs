/*
 * Drives the menu scene through Game and checks its start, a view operation, the play operation's
 * switch to the game scene, the camera's eased move and the URL linker's logged call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuStartsRunsViewOperationsAndPlayLoadsTheGame()
        {
            using var game = new Game("menu");
            var menu = Object.FindObjectOfType<MenuOperations>();
            int started = 0;
            menu.onGameStart.AddListener(() => started++);
            // The time scale is lowered before the first frame, so the check below shows the
            // menu's start setting it back to 1, along with one onGameStart call.
            Time.timeScale = 0.2f;
            game.Run("frames 1");
            Assert.Equal(1, started);
            Assert.Equal(1f, Time.timeScale);

            game.Run("call MenuOperations.InvokeOperation TricksShow");
            Assert.Equal("tricks", menu.viewName);
            Assert.False(menu.home.activeSelf);

            game.Run("call MenuOperations.play", "frames 1");
            Assert.Equal("game", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void CameraEasesToTheChosenPosition()
        {
            using var game = new Game("menu");
            var camera = GameObject.Find("MenuCamera").transform;
            game.Run("call MenuCamera.setCamera 1", "frames 10");
            float halfway = camera.position.x;
            // Ten frames after setCamera 1 the camera is partway to x = 10: it has neither stayed
            // at the start nor jumped to the end.
            Assert.InRange(halfway, 0.5f, 9.5f);
            game.Run("frames 240");
            // After 240 more frames it is within 0.05 of (10, 2, -6) and faces (10, 0, 0) to
            // within one degree.
            Assert.True(Vector3.Distance(camera.position, new Vector3(10, 2, -6)) < 0.05f);
            Assert.True(Vector3.Angle(camera.forward, new Vector3(10, 0, 0) - camera.position) < 1f);
        }

        [Fact]
        public void UrlLinkerOpensItsAddress()
        {
            using var game = new Game("menu");
            game.Run("call URLinker.openUrl http://127.0.0.1/help");
            Assert.True(game.Logged("OpenURL http://127.0.0.1/help"));
        }
    }
}
