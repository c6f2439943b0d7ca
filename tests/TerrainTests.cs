/*
 * Tests the falling-piece terrain of the game scene. Pieces spread over a ring of 30 columns fall,
 * land and raise stayTerrain, and completed floors and manual raises publish
 * TerrainFloorCompleted. Taps speed up the piece under the pointer, and a deleted piece frees its
 * column and bursts into particles. Terrain reads the live generator through Level.Instance. Many
 * tests press G first to stop random generation, so only the pieces they place with generatePart
 * are in play.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TerrainTests
    {
        static TerrainGenerator Terrain { get { return Level.Instance.terrain; } }

        /// <summary>
        /// Skips pieces that have landed (stay) or are passed. The tap and delete tests expect
        /// exactly one such piece after 62 frames.
        /// </summary>
        static PartHandler[] Falling()
        {
            return Object.FindObjectsOfType<PartHandler>().Where(h => h.initialized && !h.stay && !h.isPassed()).ToArray();
        }

        [Fact]
        public void PiecesFallLandInTheirColumnsAndCompleteAFloor()
        {
            using var game = new Game("game");
            // The runner stands in column 0: it must outlive the pieces for a whole floor.
            Level.Instance.Mc.GetComponent<LifeControl>().enabled = false;
            int landed = 0;
            var floors = new List<TerrainFloorCompleted>();
            LevelOperations.Instance.subscribe<PartFalled>(() => landed++);
            LevelOperations.Instance.subscribe<TerrainFloorCompleted>(floors.Add);
            game.Run("call FloorFollower.show");
            // Runs 10 frames at a time until the first floor completes. The loop is capped at 400
            // rounds, so a floor that never completes ends the loop and fails at floors[0].
            for (int i = 0; i < 400 && floors.Count == 0; i++) game.Run("frames 10");

            // The last hole may be filled by a piece two cells high: the floor is the lowest column.
            int floor = Terrain.stayTerrain.Min();
            Assert.True(landed > 10);
            Assert.True(floor >= 1);
            Assert.Equal(floor, floors[0].physicFloor);
            // Each landed piece's cells must sit under their column's height. For a piece at
            // position 28 that is three cells wide, columns 28, 29 and 0 are checked, because the
            // modulo wraps the ring of 30.
            foreach (var piece in Object.FindObjectsOfType<PartHandler>().Where(h => h.stay))
                for (int c = 0; c < piece.part.shapes[piece.rotation].Length; c++)
                    Assert.True(Terrain.stayTerrain[(piece.position + c) % 30] >= piece.destinationY + piece.part.heights[piece.rotation][c]);
            var next = GameObject.Find("NextLevelReached");
            // The level-reached marker is moved to the floor's height and its animation started,
            // matching the FloorFollower log line.
            Assert.Equal(floor, next.transform.position.y);
            Assert.True(next.GetComponent<Animation>().isPlaying);
            Assert.True(game.Logged("move FloorFollower to floor " + floor));
        }

        [Fact]
        public void RaisingTheTerrainLowersTheGroundAndMergesANewLine()
        {
            using var game = new Game("game");
            int raised = 0;
            var floors = new List<TerrainFloorCompleted>();
            LevelOperations.Instance.subscribe<MoveTerrainUp>(() => raised++);
            LevelOperations.Instance.subscribe<TerrainFloorCompleted>(floors.Add);
            // G stops generation so the raise runs on an empty terrain, and 150 frames let the new
            // line finish.
            game.Run("key G", "call Terrain.moveTerrainUp", "frames 150");

            Assert.Equal(1, raised);
            Assert.Equal(1, Terrain.maxFloor);
            // The ground drops one unit per raise: -1 after one raise, -3 after three.
            Assert.Equal(-1, GameObject.Find("Ground").transform.position.y, 3);
            Assert.NotNull(GameObject.Find("CompleteLinePrefab(Clone)"));
            // A raise completes a floor that is not physic, unlike the floor built by landed
            // pieces.
            Assert.Contains(floors, f => f.floor == 1 && !f.physic);

            // A second raise while its line is still growing.
            game.Run("call Terrain.moveTerrainUp", "frames 90", "call Terrain.moveTerrainUp", "frames 200");
            Assert.Equal(-3, GameObject.Find("Ground").transform.position.y, 3);
            Assert.Equal(3, Object.FindObjectsOfType<TripleSideComponent>().Count(c => c.name == "CompleteLinePrefab(Clone)"));
            Assert.False(game.Logged("Exception"));

            // Each raised line is the next floor; the sixth passes the city.
            for (int i = 0; i < 3; i++) game.Run("call Terrain.moveTerrainUp", "frames 150");
            // Three more raises make six in all, numbered 1 to 6 in order. Floor 6 passes the
            // city, which gives the single achievement and the city music.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, floors.Select(f => f.floor));
            Assert.Equal(new[] { "cityPassed" }, LevelStats.Instance.achievements);
            Assert.True(game.Logged("audio: Music plays city"));
        }

        [Fact]
        public void ALineOfWiderSegmentsCoversTheRing()
        {
            using var game = new Game("game");
            // buildPreload is non-public, so it is invoked by reflection after the segment size
            // changes. This rebuilds the pool before the raise uses it.
            LineAdder.Instance.meshSize = 3;
            typeof(LineAdder).GetMethod("buildPreload", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(LineAdder.Instance, null);
            game.Run("key G", "call Terrain.moveTerrainUp", "frames 150");

            // Thirty columns in segments of 3 give ten segments of 36°, so index 9 sits at 9 × 36
            // = 324°.
            Assert.Equal(324, LineAdder.Instance.preload[9].transform.eulerAngles.y, 3);
            Assert.NotNull(GameObject.Find("CompleteLinePrefab(Clone)"));
            Assert.False(game.Logged("Exception"));
        }

        [Fact]
        public void TapSpeedsUpThePieceUnderThePointerOnly()
        {
            using var game = new Game("game");
            int touched = 0;
            LevelOperations.Instance.subscribe<PartTouched>(() => touched++);
            game.Run("frames 62");
            PartHandler piece = Falling().Single();
            float before = piece.speedMultiplicator;
            // The touch lands on the screen point of the piece collider's centre, and then the
            // touch handler runs.
            game.Run("touch " + Game.ScreenPoint(piece.GetComponent<MeshCollider>().bounds.center), "call EnviromentTouching.touch");

            // A hit sets the speed multiplier to 10, turns on the trail and publishes PartTouched
            // once.
            Assert.Equal(10, piece.speedMultiplicator);
            Assert.True(PartTrail.Instance.enabled);
            Assert.Equal(1, touched);

            game.Run("frames 10");
            PartHandler other = Falling().Single();
            float speed = other.speedMultiplicator;
            // A touch near the screen corner hits no piece. It leaves touched false, the other
            // piece's speed unchanged and the event count at one.
            game.Run("touch 5 5", "call EnviromentTouching.touch");
            Assert.False(Object.FindObjectOfType<EnviromentTouching>().touched);
            Assert.Equal(speed, other.speedMultiplicator);
            Assert.Equal(1, touched);
        }

        [Fact]
        public void TapOnABlockOfNoPieceTriesAroundItAfterATouchedPiece()
        {
            using var game = new Game("game");
            int touched = 0;
            LevelOperations.Instance.subscribe<PartTouched>(() => touched++);
            game.Run("frames 62");
            var piece = Falling().Single().GetComponent<MeshCollider>();
            game.Run("touch " + Game.ScreenPoint(piece.bounds.center), "call EnviromentTouching.touch");

            // A small block on the pieces' layer that no piece owns, between the camera and the piece.
            var block = new GameObject("Block").AddComponent<BoxCollider>();
            block.gameObject.layer = LayerMask.NameToLayer("FallingCubes");
            // Placing the block a fifth of the way from the camera to the piece means a ray toward
            // the piece meets the block first.
            block.transform.position = Vector3.Lerp(Camera.main.transform.position, piece.bounds.center, 0.2f);
            block.size = Vector3.one * 0.1f;
            game.Run("touch " + Game.ScreenPoint(piece.bounds.center), "call EnviromentTouching.touch");
            // The second tap still reaches the piece beyond the block, which gives a second
            // PartTouched.
            Assert.Equal(2, touched);
        }

        [Fact]
        public void DeletedPieceLeavesItsColumnsAndBurstsIntoParticles()
        {
            using var game = new Game("game");
            int destroyed = 0;
            Terrain.OnCubeDestroyed.AddListener(() => destroyed++);
            game.Run("frames 62");
            PartHandler piece = Falling().Single();
            // The cell count and active cube count are read before the delete for the checks
            // below.
            int cells = piece.part.vectors[piece.rotation].Length, active = Terrain.activeCubeCount;
            game.Run("call " + piece.name + ".delete");

            Assert.False(piece.gameObject.activeSelf);
            Assert.All(Terrain.terrain, h => Assert.Equal(0, h));
            Assert.False(Terrain.activeColumns.isActive(piece.position));
            // Each cell gives three particles. The destroyed listener fires once for the deleted
            // piece, and activeCubeCount drops by one.
            Assert.Equal(cells * 3, CubeToParticles.Instance.Particles.particleCount);
            Assert.Equal(1, destroyed);
            Assert.Equal(active - 1, Terrain.activeCubeCount);

            // A second burst while the first one's particles still fly adds to them.
            game.Run("frames 70");
            piece = Falling().First();
            cells += piece.part.vectors[piece.rotation].Length;
            game.Run("call " + piece.name + ".delete");
            // Particle counts add up: for example, two pieces of four cells give (4 + 4) × 3 = 24
            // particles.
            Assert.Equal(cells * 3, CubeToParticles.Instance.Particles.particleCount);
        }

        [Fact]
        public void UpsidePieceRisesToItsDestinationAndStays()
        {
            using var game = new Game("game");
            game.Run("key G");
            // The last argument of -3 puts part 1 in column 5 below its resting height, so it
            // rises. resolveHeightAfter(0.2) predicts a height between -2.5 and -1.5.
            PartHandler piece = Terrain.generatePart(Parts.Instance.getPart(1), 0, 5, -3);
            float after = piece.resolveHeightAfter(0.2f);

            Assert.Equal(Level.Instance.blockDrag, piece.drag);
            Assert.InRange(after, -2.5f, -1.5f);
            game.Run("frames 1");
            Assert.False(piece.isPassed());
            game.Run("frames 60");
            Assert.True(piece.stay);
            // After 60 frames the piece has stopped at height 0 with stay set.
            Assert.Equal(0, piece.transform.position.y);
        }

        [Fact]
        public void GKeyTogglesGeneration()
        {
            using var game = new Game("game");
            // After 200 frames with generation off, no piece is initialised. Pressing G again
            // restarts generation, and within 70 frames exactly one piece is initialised.
            game.Run("key G", "frames 200");
            Assert.False(Terrain.generate);
            Assert.DoesNotContain(Object.FindObjectsOfType<PartHandler>(), h => h.initialized);
            game.Run("key G", "frames 70");
            Assert.True(Terrain.generate);
            Assert.Single(Object.FindObjectsOfType<PartHandler>(), h => h.initialized);
        }

        [Fact]
        public void PieceBehindADeletedOneStillLandsOnItsColumn()
        {
            using var game = new Game("game");
            game.Run("key G");
            // Two part-1 pieces go in column 5 with a part-2 piece in column 4 made between them.
            // After the middle piece is deleted, column 5 ends at height 2 and column 4 stays
            // empty.
            Terrain.generatePart(Parts.Instance.getPart(1), 0, 5);
            PartHandler deleted = Terrain.generatePart(Parts.Instance.getPart(2), 0, 4);
            Terrain.generatePart(Parts.Instance.getPart(1), 0, 5);
            deleted.delete();
            game.Run("frames 600");

            Assert.Equal(2, Terrain.stayTerrain[5]);
            Assert.Equal(0, Terrain.stayTerrain[4]);
        }

        [Fact]
        public void DeletingTheTopPieceKeepsTheLiveOneUnderADeletedOne()
        {
            using var game = new Game("game");
            game.Run("key G");
            PartHandler below = Terrain.generatePart(Parts.Instance.getPart(1), 0, 5);
            PartHandler middle = Terrain.generatePart(Parts.Instance.getPart(1), 0, 5);
            PartHandler top = Terrain.generatePart(Parts.Instance.getPart(1), 0, 5);
            middle.delete();
            top.delete();
            // Deleting middle and then top must leave below at the head of column 5's stack of
            // live handlers, not a deleted one.
            Assert.Same(below, Terrain.activeColumns.lastActiveHandlers[5].Peek());
        }

        [Fact]
        public void RandomPiecesComeFromTheWholeCatalogue()
        {
            using var game = new Game("game");
            // One hundred draws with id -1 must together cover every id in the parts catalogue.
            var ids = Enumerable.Range(0, 100).Select(i => Parts.Instance.getPart(-1).id).Distinct().OrderBy(i => i);
            Assert.Equal(Parts.Instance.parts.Keys.OrderBy(i => i), ids);
        }

        [Fact]
        public void APreloadRunAgainHandsOutOnlyItsNewPieces()
        {
            using var game = new Game("game");
            // Preload runs a second time, and after 300 frames G stops generation while 400 more
            // frames let every piece settle. Each column's live height then equals its landed
            // height, and at least one column is raised.
            game.Run("frames 2", "call Terrain.preload", "frames 300", "key G", "frames 400");
            Assert.Equal(Terrain.terrain, Terrain.stayTerrain);
            Assert.Contains(Terrain.stayTerrain, h => h > 0);
        }
    }
}
