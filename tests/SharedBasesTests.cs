/*
 * Exercises shared building blocks against a running menu scene. It covers value animation on game
 * or real time, the LevelOperations event bus with plain and owner-bound subscribers, and a slider
 * that writes to DataStore at a limited rate. It also checks PersistData surviving a restart on
 * the same data folder. Tests move time forward with game.Run frame commands and read results back
 * from scene objects and stores.
 */
using System.Collections.Generic;
using Beldera.Persist;
using BelderaDataStore;
using UnityEngine;
using ValueAnimator;
using Xunit;

namespace Tests
{
    public class SharedBasesTests
    {
        [Fact]
        public void ValueAnimationRunsToItsEndOnGameOrRealTime()
        {
            using var game = new Game("menu");
            var target = new GameObject("Animated").transform;
            int ended = 0;
            // Scale runs from 1 to 3 over 0.5 s. After 15 frames the check expects about half way,
            // near 2, and after 16 more it expects the exact end and a single callback.
            ValAnimator.GetDefault().addAnimation(target, new Scale(new Vector3(3, 3, 3)), 0.5f, () => ended++);
            game.Run("frames 15");
            Assert.InRange(target.localScale.x, 1.9f, 2.1f);
            game.Run("frames 16");
            Assert.Equal(new Vector3(3, 3, 3), target.localScale);
            Assert.Equal(1, ended);

            // With the time scale at zero, the game-time animation stays at its start while the
            // real-time one reaches zero within 20 frames.
            Time.timeScale = 0f;
            var paused = new GameObject("Paused").transform;
            var real = new GameObject("Real").transform;
            ValAnimator.GetDefault().addAnimation(paused, new Scale(Vector3.zero), 0.2f);
            ValAnimator.GetDefault().addAnimation(real, new Scale(Vector3.zero), 0.2f, null, 1f, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
            game.Run("frames 20");
            Assert.Equal(Vector3.one, paused.localScale);
            Assert.Equal(Vector3.zero, real.localScale);
        }

        class Ping : BelderaEvent<Ping> { }

        [Fact]
        public void EventReachesSubscribersUntilTheyUnsubscribe()
        {
            using var game = new Game("menu");
            var heard = new List<string>();
            System.Action<Ping> first = p => heard.Add("first");
            LevelOperations.Instance.subscribe<Ping>(first);
            // One subscriber takes no parameter, and a third is tied to an owner object, so it
            // hears only calls made with that owner.
            LevelOperations.Instance.subscribe<Ping>(() => heard.Add("second"));
            var owner = new GameObject("Owner");
            LevelOperations.Instance.subscribe<Ping>(p => heard.Add("owned"), owner);

            // Calling through the generic Singleton still reaches the subscribers registered
            // through LevelOperations.Instance.
            Singleton<LevelOperations, DestroyOnLoad>.Instance.call(Ping.Default, owner);
            LevelOperations.Unsubscribe<Ping>(first);
            LevelOperations.Instance.call(Ping.Default, new GameObject("Other"));

            // Entries follow subscription order. The last entry comes from the second call, made
            // after first was removed and with an owner no subscriber holds.
            Assert.Equal(new[] { "first", "second", "owned", "second" }, heard);
        }

        [Fact]
        public void SliderStoresAtMostEverySaveRateAndTheSetterHearsIt()
        {
            using var game = new Game("menu");
            var heard = new List<float>();
            GameObject.Find("GestureSizeValue").GetComponent<DataStoreFloatValueSetter>().onValueChanged.AddListener(heard.Add);
            // After 30 frames the first value is stored at once.
            game.Run("frames 30", "call GestureSizeSlider.SetValue 1.5");
            Assert.Equal(1.5f, DataStore.Instance.GetFloat("gesturatorSize"));
            // Two values come within the save interval, so the store keeps 1.5 for 5 frames and
            // then takes only the latest, 1.8, once the interval passes.
            game.Run("call GestureSizeSlider.SetValue 1.7", "call GestureSizeSlider.SetValue 1.8", "frames 5");
            Assert.Equal(1.5f, DataStore.Instance.GetFloat("gesturatorSize"));
            game.Run("frames 20");
            Assert.Equal(1.8f, DataStore.Instance.GetFloat("gesturatorSize"));
            // The setter hears each stored value, so its last two entries are the two stores, with
            // 1.7 never passed on.
            Assert.Equal(new[] { 1.5f, 1.8f }, heard.GetRange(heard.Count - 2, 2));
        }

        [Fact]
        public void PersistDataKeepsValuesAcrossRunsAndTellsTheSource()
        {
            string path;
            var sources = new List<Source>();
            // The first run subscribes, sets the value from the server source, and unsubscribes
            // before closing. The second run on the same folder reads the value back.
            using (var first = new Game("menu"))
            {
                path = first.DataPath;
                PersistData.Instance.Subscribe(sources.Add, "wearedId");
                PersistData.Instance.Set("wearedId", new[] { 3, 7 }, true, Source.Server, true);
                PersistData.Unsubscribe("wearedId", sources.Add);
            }
            using (var second = new Game("menu", path))
            {
                Assert.Equal(new[] { 3, 7 }, PersistData.Instance.Get<int[]>("wearedId"));
                // Get with a default returns that default for a key never set.
                Assert.Equal(5, PersistData.Instance.Get("missing", 5));
            }
            // Exactly one notification arrives, given while subscribed, and it carries the source
            // passed to Set.
            Assert.Equal(new[] { Source.Server }, sources);
        }
    }
}
