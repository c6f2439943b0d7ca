using System.Linq;
using Beldera.JSONBase;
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
            game.Run("touch 400 300", "frames 10");
            foreach (var p in points) game.Run($"move {p.x} {p.y}", "frames 10");
            game.Run("release", "frames 2");
        }

        static Game Start()
        {
            var game = new Game("game");
            game.Run("call GesturatorControl.SetSize 1", "frames 30");
            return game;
        }

        static Gesture Code(int code) { return GesturatorRoot.gestures.First(g => g.gesture == code); }

        [Fact]
        public void DragGivesTheCodeAndTheRunnerGetsIt()
        {
            using var game = Start();
            var animator = Level.Instance.Mc.GetComponent<Animator>();
            // Leaf 1 (up), then its sub-leaf 3: gesture 13; the runner sets it with its trick slots.
            Draw(game, (400, 420), (457, 477));
            Assert.True(game.Logged("Gesturator: gesture 13"));
            Assert.Equal(13, animator.GetInteger("gesture"));
            Assert.Equal(-1, animator.GetInteger("purchase1"));
            Assert.Equal(4, animator.GetInteger("purchase2"));
            // Facing left mirrors the leaves: leaf 3 (right) is 7.
            Level.Instance.Mc.direction = MotionControl.Direction.Left;
            game.Run("frames 120");
            Draw(game, (520, 300));
            Assert.True(game.Logged("Gesturator: gesture 7"));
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
            // 72 is removed while the runner stands.
            Assert.True(Code(72).isAllowed);
            Level.Instance.Mc.GetComponent<Animator>().Play("Stand");
            game.Run("frames 5");
            Assert.Equal(Animator.StringToHash("Stand"), gesturator.checkPositions[0].stateHash);
            Assert.False(Code(72).isAllowed);
        }

        [Fact]
        public void MapperFillsTricksAndSlots()
        {
            using var game = Start();
            GestureTrickMapper.MapTricksToGestures();
            Assert.Equal(new[] { -1, 4 }, GestureTrickMapper.trickAllow[13]);
            Assert.Equal(1, GestureTrickMapper.slotForTrick[3]);
            Assert.Equal(2, GestureTrickMapper.slotForTrick[4]);
            Assert.Equal(new[] { 3, 4, 5 }, Code(13).tricks.Select(t => t.id));
            Assert.Empty(GestureTrickMapper.trickAllow[12]);
            var auto = (AutoGestureCondition)Code(11).conditions[0];
            Assert.True(auto.gesture.purchased);
        }

        [Fact]
        public void SizeSettingAndEnabler()
        {
            using var game = Start();
            game.Run("call GesturatorControl.SetSize 1.5", "frames 2");
            Assert.Equal(1.5f, BelderaDataStore.DataStore.Instance.GetFloat(GesturatorScaler.GesutatorSizeKey));
            Assert.Equal(new Vector3(1.5f, 1.5f, 1f), Level.Instance.gesturator.root.localScale);
            game.Run("call GesturatorEnabler.disable");
            Draw(game, (580, 300));
            Assert.False(game.Logged("Gesturator:"));
            game.Run("call GesturatorEnabler.enable");
            Draw(game, (580, 300));
            Assert.True(game.Logged("Gesturator: gesture"));
        }
    }
}
