using System.Linq;
using Gesturator;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GestureTests
    {
        /// <summary>Draws from the centre (400, 300) over the given points, then releases.</summary>
        static void Draw(Game game, params (int x, int y)[] points)
        {
            // Each step is held for ten frames before the next one.
            game.Run("touch 400 300", "frames 10");
            foreach (var p in points) game.Run($"move {p.x} {p.y}", "frames 10");
            game.Run("release", "frames 2");
        }

        static Game Start()
        {
            var game = new Game("game");
            // Size 1 fixes the gesture scale that the pixel offsets in these tests are drawn for.
            game.Run("call GesturatorControl.SetSize 1", "frames 30");
            return game;
        }

        /// <summary>
        /// First throws if no gesture has this code.
        /// </summary>
        static Gesture Code(int code) { return GesturatorRoot.gestures.First(g => g.gesture == code); }

        [Fact]
        public void DragGivesTheCodeAndTheRunnerGetsIt()
        {
            using var game = Start();
            var animator = Level.Instance.Mc.GetComponent<Animator>();
            // Leaf 1 (up), then its sub-leaf 3: gesture 13; the runner sets it with its trick slots.
            Draw(game, (400, 420), (457, 477));
            // From the centre the strokes are (0, +120) and then (+57, +57).
            Assert.True(game.Logged("Gesturator: gesture 13"));
            Assert.Equal(13, animator.GetInteger("gesture"));
            Assert.Equal(-1, animator.GetInteger("purchase1"));
            Assert.Equal(4, animator.GetInteger("purchase2"));
            // Facing left mirrors the leaves: leaf 3 (right) is 7.
            Level.Instance.Mc.direction = MotionControl.Direction.Left;
            game.Run("frames 120");
            Draw(game, (520, 300));
            // The single step to (520, 300) is +120 on x. Facing right, the same stroke gives 3,
            // as the replay test records.
            Assert.True(game.Logged("Gesturator: gesture 7"));
            // A touch and release with no movement reaches no leaf.
            Draw(game);
            Assert.True(game.Logged("Gesturator: no gesture (no leaf)"));
        }

        [Fact]
        public void LockAndRulesDecideIfAllowed()
        {
            using var game = Start();
            var gesturator = Level.Instance.gesturator;
            // Gesture 12 unlocks at level 5 or with its product, and billing answers unpaid.
            Assert.True(Code(12).resolveLocked());
            Assert.False(Code(12).isAllowed);
            Assert.True(Code(13).isAllowed);
            // On the debug terrain (heights 1 1 2 going right) the runner may climb one step ahead
            // (11: "=0=1" from the ground); 5 needs more than 2 to the obstacle.
            game.Run("call Terrain.placeDebug", "frames 20");
            Assert.True(Code(11).isAllowed);
            // Climbing leaves the runner one step further on the terrain.
            Assert.Equal(1, Code(11).stepAfterState);
            Assert.False(Code(5).isAllowed);
            Level.Instance.Mc.direction = MotionControl.Direction.Left;
            game.Run("frames 2");
            // Facing left, the step is no longer ahead, so 11 is refused.
            Assert.False(Code(11).isAllowed);
            // 72 is removed while the runner stands.
            Assert.True(Code(72).isAllowed);
            Level.Instance.Mc.GetComponent<Animator>().Play("Stand");
            game.Run("frames 5");
            // checkPositions[0] follows the animator state that was just played.
            Assert.Equal(Animator.StringToHash("Stand"), gesturator.checkPositions[0].stateHash);
            Assert.False(Code(72).isAllowed);
            // An empty rule slot is skipped.
            Assert.True(new GestureCondition { rules = new Rule[] { null } }.conditionResult(gesturator, gesturator.checkPositions[0]));
        }

        [Fact]
        public void MapperFillsTricksAndSlots()
        {
            using var game = Start();
            GestureTrickMapper.MapTricksToGestures();
            // These are the same -1 and 4 that the runner writes to purchase1 and purchase2 for
            // gesture 13.
            Assert.Equal(new[] { -1, 4 }, GestureTrickMapper.trickAllow[13]);
            Assert.Equal(1, GestureTrickMapper.slotForTrick[3]);
            Assert.Equal(2, GestureTrickMapper.slotForTrick[4]);
            Assert.Equal(new[] { 3, 4, 5 }, Code(13).tricks.Select(t => t.id));
            // Gesture 12 is locked, so it gets no trick slots.
            Assert.Empty(GestureTrickMapper.trickAllow[12]);
            var auto = (AutoGestureCondition)Code(11).conditions[0];
            Assert.True(auto.gesture.purchased);
        }

        [Fact]
        public void ANewPlayersMenuStoresNoSizeSoTheGameTakesTheDrawnGesture()
        {
            using var game = new Game("menu");
            game.Run("frames 30");
            // The menu writes no size key for a new player. The game then draws with its own
            // default size, and the same strokes still give 13.
            Assert.False(PlayerPrefs.HasKey(GesturatorScaler.GesutatorSizeKey));
            game.Run("call MenuOperations.play", "frames 30");
            Draw(game, (400, 420), (457, 477));
            Assert.True(game.Logged("Gesturator: gesture 13"));
        }

        [Fact]
        public void SizeSettingAndEnabler()
        {
            using var game = Start();
            int heard = 0;
            System.Action count = () => heard++;
            GesturatorScaler.OnGesturatorScaleChange += count;
            game.Run("call GesturatorControl.SetSize 1.5", "frames 2");
            GesturatorScaler.OnGesturatorScaleChange -= count;
            // One size change raises the event exactly once.
            Assert.Equal(1, heard);
            Assert.Equal(1.5f, BelderaDataStore.DataStore.Instance.GetFloat(GesturatorScaler.GesutatorSizeKey));
            // Only x and y take the size; z stays 1.
            Assert.Equal(new Vector3(1.5f, 1.5f, 1f), Level.Instance.gesturator.root.localScale);
            // While disabled, a stroke logs nothing from the Gesturator at all.
            game.Run("call GesturatorEnabler.disable");
            Draw(game, (580, 300));
            Assert.False(game.Logged("Gesturator:"));
            game.Run("call GesturatorEnabler.enable");
            Draw(game, (580, 300));
            Assert.True(game.Logged("Gesturator: gesture"));
        }
    
        [Fact]
        public void RecordedRunReplays()
        {
            System.Collections.Generic.List<TerrainRecorder.Record> parts;
            Gesturator.Record[] gestures;
            using (var game = new Game("game"))
            {
                // Replay time and state are static, so they are reset before recording starts.
                GlobalReplay.time = 0f;
                GlobalReplay.Instance.state = GlobalReplay.State.Recording;
                GesturatorRecorder.start();
                game.Run("call GesturatorControl.SetSize 1", "frames 30");
                Draw(game, (520, 300));
                game.Run("frames 200");
                parts = TerrainRecorder.record;
                gestures = GesturatorRecorder.get();
            }
            Assert.NotEmpty(parts);
            // The recording holds exactly one gesture: the +120 x stroke, code 3.
            Assert.Equal(3, Assert.Single(gestures).gesture);

            using (var game = new Game("game"))
            {
                GlobalReplay.time = 0f;
                GlobalReplay.Instance.state = GlobalReplay.State.Recording;
                game.Run("frames 1");
                // The recorded terrain is set after the first frame. It is played back and
                // recorded again so the two can be compared below.
                TerrainRecorder.record = parts;
                TerrainRecorder.playback();
                TerrainRecorder.startRecord();
                var playback = Engine.AllGameObjects().Single(g => g.name == "GesturatorPlayback").GetComponent<GesturatorPlayback>();
                playback.gameObject.SetActive(true);
                // The runner takes its gestures from the playback instead of from touch.
                Level.Instance.Mc.gesture = playback;
                playback.setData(gestures);
                Assert.False(Level.Instance.Mc.isRunning);
                game.Run("frames 260");
                // Gesture 3 makes the standing runner run.
                Assert.True(game.Logged("G PLAYBACK:</b> gesture 3 sended"));
                Assert.True(Level.Instance.Mc.isRunning);
                // Only the first parts.Count records are compared, so the replay may add terrain
                // after them.
                Assert.Equal(parts.Select(r => (r.cubeId, r.cubeRotation, r.cubePosition)), TerrainRecorder.record.Select(r => (r.cubeId, r.cubeRotation, r.cubePosition)).Take(parts.Count));
            }
        }
    
        [Fact]
        public void TutorialLinksLeavesAndFadesItsPath()
        {
            using var game = new Game("menu");
            game.Run("frames 2");
            var tutorial = Object.FindObjectOfType<GesturatorTutorialRoot>();
            Assert.Equal(3, tutorial.leafs[1].getGesture());
            Assert.NotNull(tutorial.tutorial);
            tutorial.gestEnabled = true;
            game.Run("touch 0 0", "frames 10");
            // The pointer is moved 120 to the right of the touch point.
            tutorial.mousePosition.position = new Vector3(120f, 0f, 0f);
            game.Run("frames 5", "release", "frames 70");
            Assert.Equal(GestPhase.END, tutorial.phase);
            Assert.Same(tutorial.leafs[1], Assert.Single(tutorial.gestureLeafs));
            // Once the tutorial ends, both the chosen leaf and the root are faded to alpha 0.3,
            // compared to three decimals.
            Assert.Equal(0.3f, tutorial.leafs[1].GetComponent<SVGImporter.SVGImage>().color.a, 3);
            Assert.Equal(0.3f, tutorial.GetComponent<SVGImporter.SVGImage>().color.a, 3);
        }
    
        [Fact]
        public void EndOfRunHints()
        {
            using var game = Start();
            var messages = Levels.LevelLoader.Instance.messages;
            // Clearing the list means the checks below see only this test's messages.
            messages.Clear();
            // Trick 3 (gesture 13, price 200) is affordable with this run's trick money.
            LevelStats.Instance.trickMoney = 200;
            LevelOperations.Instance.call(EndGame.Default);
            game.Run("frames 10");
            Assert.Contains(messages, m => m.key == "TRICK_AVAILABLE" && m.value == 13 && m.priority == 3);
            // A run scoring 32000 reaches level 5, where gesture 12 unlocks.
            LevelStats.Instance.score = 32000;
            // The trick money of 200 is still set, so this call adds the unlock message alongside
            // the trick hint.
            LevelOperations.Instance.call(EndGame.Default);
            game.Run("frames 10");
            Assert.Contains(messages, m => m.key == "GESTURE_UNLOCKED" && m.value == 12 && m.priority == 5);
        }
    }
}
