/*
 * Runs the game scene and checks the runner's MotionControl and the systems around it. These cover
 * landing and walking on the debug terrain, gestures turned into running, jumping or animator
 * trick values, and the terrain scanner's prediction and events. They also cover corner crash
 * setup per animator state, terrain matching, the ragdoll and hand and foot parts, deaths under a
 * falling piece or against the wall, and the collision resolver's push-out modes. OnDebugTerrain
 * and WalkToTheWall are the shared setup.
 */
using System.Collections.Generic;
using Beldera.JSONBase;
using Gesturator;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The runner in the game scene, on the terrain's debug layout: its column and the next one to
    /// the right a block high, then a wall of two (placeDebug puts the runner a block above its column).</summary>
    public class RunnerTests
    {
        /// <summary>
        /// Lays out the debug terrain one frame after the scene starts and hands back the level's
        /// MotionControl. The caller owns the returned Game and disposes it.
        /// </summary>
        static Game OnDebugTerrain(out MotionControl mc)
        {
            var game = new Game("game");
            game.Run("frames 1", "call Terrain.placeDebug");
            mc = Level.Instance.Mc;
            return game;
        }

        /// <summary>Walks right with a debug root motion, recording the corner crash values the Animator gets.</summary>
        static HashSet<int> WalkToTheWall(Game game, MotionControl mc)
        {
            var crashes = new HashSet<int>();
            // Overriding the root motion with 0.03 along z on each of 70 frames pushes the runner
            // toward the wall. The set keeps only the distinct cornerCrash values.
            mc.overrideMove = true;
            mc.overridedDeltaPosition = new Vector3(0, 0, 0.03f);
            for (int i = 0; i < 70; i++)
            {
                game.Run("frames 1");
                crashes.Add(mc.GetComponent<Animator>().GetInteger("cornerCrash"));
            }
            return crashes;
        }

        [Fact]
        public void RunnerFallsOntoItsColumnWalksToTheWallAndTurns()
        {
            using var game = OnDebugTerrain(out var mc);
            // Right after placeDebug the runner is one block above its one-high column. Forty
            // frames later it rests on top at y = 1 with no gap to the ground.
            Assert.Equal(2f, mc.transform.position.y, 3);
            game.Run("frames 40");
            Assert.Equal(1f, mc.transform.position.y, 3);
            Assert.Equal(0f, mc.distanceToGround);
            Assert.Equal(1, mc.floor);
            Assert.Equal(0.5f, mc.stepPosition, 2);

            WalkToTheWall(game, mc);
            // Steps 29 and 28 lie at 12 and 24 degrees (see the resolver test), so the runner
            // stops on step 29, at 15 to 18 degrees, short of the two-high wall at step 28.
            Assert.Equal(29, mc.stepCorrected);
            Assert.InRange(mc.positionAngle, 15f, 18f);
            Assert.True(mc.terrain.distance < 0.35f);

            // After setAngle 0 the runner faces Left and correctAngle is set.
            game.Run("call Player.setAngle 0", "frames 1");
            Assert.Equal(MotionControl.Direction.Left, mc.direction);
            Assert.True(mc.correctAngle);
        }

        [Fact]
        public void GesturesStopRunJumpOrGoToTheAnimatorAsTricks()
        {
            using var game = OnDebugTerrain(out var mc);
            var animator = mc.GetComponent<Animator>();
            var events = new List<string>();
            LevelOperations.Instance.subscribe<GestureUsed>(() => events.Add("used"));
            LevelOperations.Instance.subscribe<GestureCanceled>(() => events.Add("canceled"));
            game.Run("frames 40");
            var gesturator = Object.FindObjectOfType<GesturatorRoot>();
            // Send clears the recorded events, sets the gesture number the root reports, raises
            // Newgesture and runs one frame, so each check sees only the events of that one
            // gesture.
            void Send(int gesture)
            {
                events.Clear();
                gesturator.gestureInt = gesture;
                LevelOperations.Instance.call(Newgesture.Default);
                game.Run("frames 1");
            }

            // Gesture 3 starts running and 0 stops it, and both count as used. Gesture 1 jumps and
            // is reported as canceled.
            Send(3);
            Assert.True(mc.isRunning);
            Assert.Equal(new[] { "used" }, events);
            Send(0);
            Assert.False(mc.isRunning);
            Assert.Contains("used", events);
            Send(1);
            Assert.True(animator.GetBool("jump"));
            Assert.Equal(new[] { "canceled" }, events);

            // Giving gesture 55 an allowed-trick pair lets it reach the animator as the gesture
            // number, the newgesture flag, and the pair as purchase1 and purchase2.
            GestureTrickMapper.trickAllow[55] = new[] { 7, -1 };
            Send(55);
            Assert.Equal(55, animator.GetInteger("gesture"));
            Assert.True(animator.GetBool("newgesture"));
            Assert.Equal(7, animator.GetInteger("purchase1"));
            Assert.Equal(-1, animator.GetInteger("purchase2"));
            // The gesture stays up past 100 frames and is cleared by frame 110, when it is
            // canceled and the gesture is reset to -1.
            game.Run("frames 100");
            Assert.Empty(events);
            game.Run("frames 10");
            Assert.Equal(new[] { "canceled" }, events);
            Assert.False(animator.GetBool("newgesture"));
            Assert.Equal(-1, animator.GetInteger("gesture"));
        }

        [Fact]
        public void ScannerPredictsTheColumnsAndTellsChanges()
        {
            using var game = new Game("game");
            var heights = new List<int>();
            int changes = 0;
            // Subscribing before placeDebug also records the height and terrain events from the
            // layout and the landing.
            LevelOperations.Instance.subscribe<PlayerHeightChanged>(e => heights.Add(e.height));
            LevelOperations.Instance.subscribe<TerrainChanged>(() => changes++);
            game.Run("frames 1", "call Terrain.placeDebug", "frames 40");
            var scanner = Level.Instance.Mc.terrain;
            Assert.Equal(Level.Instance.terrain.stayTerrain, scanner.predictedTerrain);
            Assert.Equal(new[] { 0, 0, 1, -1 }, scanner.localPredictedTerrain[..4]);
            // The last two heights are 2 then 1: the runner is placed a block above its column,
            // then lands on it.
            Assert.Equal(2, heights[^2]);
            Assert.Equal(1, heights[^1]);
            Assert.True(changes > 0);
            // Ten quiet frames raise no TerrainChanged, so the event follows changes, not frames.
            int before = changes;
            game.Run("frames 10");
            Assert.Equal(before, changes);
        }

        [Fact]
        public void CornerCrashUsesTheSetupOfTheAnimatorState()
        {
            using var game = OnDebugTerrain(out var mc);
            // Asking the database for CornerCrashState by type or by that name gives the same
            // instance.
            Assert.Same(JSONBaseManager.getDatabase<CornerCrashChecker.CornerCrashState>(), JSONBaseManager.getDatabase<CornerCrashChecker.CornerCrashState>("CornerCrashState"));
            game.Run("frames 40");
            // Walking into the wall in the run state gives crash value 1 and logs the state it was
            // called up in.
            Assert.Contains(1, WalkToTheWall(game, mc));
            Assert.True(game.Logged("called up in state , WalkRun"));

            // While Roll plays, the same wall gives -1 and never 1 over 30 sampled frames, so the
            // value follows the setup of the current animator state.
            game.Run("call Player.Play Roll", "frames 20");
            var crashes = new HashSet<int>();
            for (int i = 0; i < 30; i++)
            {
                game.Run("frames 1");
                crashes.Add(mc.GetComponent<Animator>().GetInteger("cornerCrash"));
            }
            Assert.Contains(-1, crashes);
            Assert.DoesNotContain(1, crashes);
        }

        [Fact]
        public void CornerCrashOfAReloadedSceneStartsFromTheDefaultSetup()
        {
            using var game = new Game("game");
            // Loading the game scene again inside one Game checks that the new CornerCrashChecker
            // still gets a default setup.
            game.Run("frames 1", "scene game", "frames 1");
            var ccc = Level.Instance.Mc.GetComponent<CornerCrashChecker>();
            Assert.NotNull(ccc.defaultSetup);
        }

        [Fact]
        public void TerrainMatchReadsItsReferenceAlongTheGivenDirection()
        {
            using var game = OnDebugTerrain(out var mc);
            game.Run("frames 40");
            Assert.Equal(MotionControl.Direction.Right, mc.direction);
            // The matcher reads the runner's own scanner, col and MotionControl.
            var tm = new Beldera.Terrain.TerrainMatcher(mc.terrain, mc.col, mc);
            // Leftwards, against the run: the runner's column (one high), then empty ones; relative to the second they read 2 and 1.
            Assert.True(tm.testTerrain(0, 1, Beldera.Terrain.TerrainMatcher.parseTerrain("=2=1"), 1));
        }

        [Fact]
        public void RagdollStartsAnimatedAndAPartMarkedHandAndFootIsAHand()
        {
            using var game = new Game("game");
            var mc = Level.Instance.Mc;
            var ragdoll = mc.GetComponent<RagdollControl>();
            var controller = mc.GetComponent<PointCollisionController>();
            // The part is marked as a foot before the first frame runs. It ends up in both the
            // foot list and the hand list.
            controller.parts[3].foot = true;
            game.Run("frames 1");
            Assert.All(ragdoll.bones, b => Assert.True(b.isKinematic));
            Assert.Equal(2, controller.footParts.Length);
            Assert.Contains(controller.parts[3], controller.handParts);
        }

        [Fact]
        public void FallingPieceKillsTheRunnerAndTheRagdollTakesTheMove()
        {
            using var game = OnDebugTerrain(out var mc);
            int ended = 0;
            LevelOperations.Instance.subscribe<EndGame>(() => ended++);
            game.Run("frames 40");
            // forceAdd drops a piece. The runner is still alive 150 frames later and dead 30
            // frames after that, with a single EndGame.
            game.Run("call Terrain.forceAdd", "frames 150");
            Assert.False(mc.GetComponent<LifeControl>().dead);
            game.Run("frames 30");
            Assert.True(mc.GetComponent<LifeControl>().dead);
            Assert.True(game.Logged("Player died under"));
            Assert.Equal(1, ended);

            var ragdoll = mc.GetComponent<RagdollControl>();
            // Turning the ragdoll on disables MotionControl, detaches the ragdoll root and frees
            // the bones. The right hand moves at a speed from 0.5 up to maxRagdollForce, plus 0.01
            // of float slack.
            game.Run("call Player.enableRagdoll true");
            Assert.False(mc.enabled);
            Assert.Null(ragdoll.root.parent);
            var hand = System.Array.Find(ragdoll.bones, b => b.name == "RightHand");
            Assert.False(hand.isKinematic);
            Assert.InRange(hand.velocity.magnitude, 0.5f, ragdoll.maxRagdollForce + 0.01f);
        }

        [Fact]
        public void SqueezeAgainstTheWallWithNothingFallingKillsOnceInFrontOfIt()
        {
            using var game = OnDebugTerrain(out var mc);
            int ended = 0;
            LevelOperations.Instance.subscribe<EndGame>(() => ended++);
            // Forcing kinetic 1 and speed 2 after landing drives the runner into the wall. It dies
            // once, no exception is logged, and its angle stays between 0 and 18 degrees, before
            // the wall at 24.
            game.Run("frames 40", "call Player.setForceKinetic 1", "call Player.setForceSpeed 2", "frames 30");
            Assert.True(mc.GetComponent<LifeControl>().dead);
            Assert.Equal(1, ended);
            Assert.DoesNotContain(game.Log, l => l.Contains("Exception"));
            Assert.InRange(mc.positionAngle, 0f, 18f);
        }

        [Fact]
        public void ResolverPushesPointsOutOfTheColumns()
        {
            using var game = OnDebugTerrain(out var mc);
            game.Run("frames 1");
            var col = Object.FindObjectOfType<CollisionResolver>();
            // Align turns an angle and height into a world point and asks the resolver to push it
            // out, with a body direction at bodyAngle and height 1. The force argument passes a
            // mode and defaults to all.
            CollisionResolver.CorrectedData Align(float angle, float height, float bodyAngle, CollisionResolver.mode force = CollisionResolver.mode.all)
            {
                return col.alignPosition2(CollisionResolver.toWorldPos(angle, height), default,
                    new CollisionResolver.CorrectionDirection { angle = bodyAngle, height = 1 }, force);
            }

            // Step 28 (24 degrees) is two high, 29 (12 degrees) and 0 one high, 27 (36 degrees) empty.
            Assert.True(col.isOnTerrain(0, 1));
            Assert.False(col.isOnTerrain(0, 0));
            Assert.True(col.isInTerrain(28, 1));
            Assert.False(col.isInTerrain(28, 2));
            // From height 3 over step 28, whose column is two high, the vertical distance is 3 - 2
            // = 1.
            Assert.Equal(1f, col.getVDistanceFromTerrain(3, 28), 3);

            // A point at 1.8 inside the two-high column at 24 degrees, near its top, is lifted
            // vertically to 2.
            var up = Align(24, 1.8f, 36);
            Assert.Equal(CollisionResolver.mode.vertical, up.mode);
            Assert.Equal(2f, up.correctedPosition.y, 3);

            // At 1.2, lower in the same column, the point is pushed sideways onto the empty step
            // 27 and keeps its height. Forcing horizontalActive gives that mode for the 1.8 point
            // as well.
            var side = Align(24, 1.2f, 36);
            Assert.Equal(CollisionResolver.mode.horizontalActive, side.mode);
            Assert.Equal(27, side.step);
            Assert.Equal(1.2f, side.correctedPosition.y, 3);
            Assert.Equal(CollisionResolver.mode.horizontalActive, Align(24, 1.8f, 36, CollisionResolver.mode.horizontalActive).mode);

            // At 0.5, with the body at 12 degrees, the point moves diagonally onto step 29 and its
            // top at 1.
            var corner = Align(24, 0.5f, 12);
            Assert.Equal(CollisionResolver.mode.diagonal, corner.mode);
            Assert.Equal(29, corner.step);
            Assert.Equal(1f, corner.correctedPosition.y, 3);

            // At 36 degrees, over the empty step 27, nothing is corrected and the mode stays all.
            var free = Align(36, 0.5f, 12);
            Assert.False(free.corrected);
            Assert.Equal(CollisionResolver.mode.all, free.mode);
        }
    }
}
