using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BonusTests
    {
        [Fact]
        public void TimeScalerEasesGameTimeInRealTimeAndTerrainTimeAlone()
        {
            using var game = new Game("game");
            game.Run("frames 30");
            var heard = new List<string>();
            LevelOperations.Instance.subscribe<TimeScaleStart>(e => heard.Add("start " + e.endTime));
            LevelOperations.Instance.subscribe<TimeScaleEnd>(() => heard.Add("end"));
            game.Run("call TimeScaler.setTime 0.5 1 False", "frames 30");
            Assert.InRange(Time.timeScale, 0.6f, 0.9f);
            game.Run("frames 31");
            Assert.Equal(0.5f, Time.timeScale);
            Assert.Equal(Time.FrameStep * 0.5f, Time.fixedDeltaTime, 5);
            Assert.Equal(new[] { "start 0.5", "end" }, heard);

            TimeScaler.setTerrainSpeed(0);
            game.Run("frames 30");
            Assert.Equal(0f, TimeScaler.Instance.terrainTimeScale);
            Assert.Equal(0f, TimeScaler.terrainDeltaTime);
            Assert.Equal(0.5f, Time.timeScale);

            TimeScaler.resetToGameTime(0.2f);
            game.Run("frames 15");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(Time.FrameStep, Time.fixedDeltaTime, 5);
        }
    }
}
