using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TerrainTests
    {
        static PartHandler[] Falling()
        {
            return Object.FindObjectsOfType<PartHandler>().Where(h => h.initialized && !h.stay && !h.isPassed()).ToArray();
        }

        /// <summary>The pointer position over a world point, for the scene's camera.</summary>
        static string ScreenPoint(Vector3 world)
        {
            Transform cam = Camera.main.transform;
            Vector3 p = Quaternion.Inverse(cam.rotation) * (world - cam.position);
            float tan = Mathf.Tan(CameraRays.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (p.x / p.z / (tan * Screen.width / Screen.height) + 1) / 2 * Screen.width;
            float y = (p.y / p.z / tan + 1) / 2 * Screen.height;
            return x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TapOnAFallingPieceSpeedsItUpWithItsTrail()
        {
            using var game = new Game("game");
            game.Run("frames 62");
            PartHandler piece = Falling().First();
            game.Run("touch " + ScreenPoint(piece.GetComponent<MeshCollider>().bounds.center), "call EnviromentTouching.touch");
            System.Console.WriteLine("layer " + piece.gameObject.layer + " pos " + piece.transform.position + " b " + piece.GetComponent<MeshCollider>().bounds + " " + ScreenPoint(piece.GetComponent<MeshCollider>().bounds.center));
            Assert.Equal(10, piece.speedMultiplicator);
        }
    }
}
