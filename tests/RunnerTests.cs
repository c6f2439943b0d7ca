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
            var anim = mc.GetComponent<Animator>();
            var ccc = mc.GetComponent<CornerCrashChecker>();
            game.Run("frames 40");
            mc.overrideMove = true;
            mc.overridedDeltaPosition = new Vector3(0, 0, 0.03f);
            for (int i = 0; i < 60; i++)
            {
                game.Run("frames 1");
                output.WriteLine($"{i} y={mc.transform.position.y} d={mc.distanceToGround} a={mc.positionAngle} sp={mc.stepPosition} step={mc.stepCorrected} dist={mc.terrain.distance} hand={anim.GetBoneTransform(HumanBodyBones.RightHand).position} crash={anim.GetInteger("cornerCrash")} up={ccc.stepUp} pred={string.Join(",", mc.terrain.localPredictedTerrain)}");
            }
            foreach (var l in game.Log) output.WriteLine(l);
        }
    }
}
