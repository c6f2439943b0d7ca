using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class RunnerTests
    {
        readonly ITestOutputHelper output;
        public RunnerTests(ITestOutputHelper output) { this.output = output; }

        /// <summary>The game scene on the debug terrain (placeDebug: columns 1 1 2 0 ...), the runner one block above its column.</summary>
        static Game OnDebugTerrain(out MotionControl mc)
        {
            var game = new Game("game");
            game.Run("frames 1", "call Terrain.placeDebug");
            mc = Level.Instance.Mc;
            return game;
        }

        [Fact]
        public void Debug()
        {
            using var game = OnDebugTerrain(out var mc);
            for (int i = 0; i < 40; i++)
            {
                game.Run("frames 1");
                output.WriteLine($"{i} y={mc.transform.position.y} d={mc.distanceToGround} a={mc.positionAngle} sp={mc.stepPosition} floor={mc.floor} st={string.Join("", Level.Instance.terrain.stayTerrain)}");
            }
            foreach (var l in game.Log) output.WriteLine(l);
        }
    }
}
