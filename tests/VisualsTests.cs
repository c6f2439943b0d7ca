/*
 * Tests the game scene's visual and sound parts. It covers scene blending when a level floor is
 * passed, the sound effect player and its triggers, shader property drivers, UI helpers,
 * decorations, birds and cross-faded music. Each test drives frames and commands through game.Run.
 * It then checks material values, component state, or game.Log lines, where audio lines carry the
 * key, start, volume and pitch.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class VisualsTests
    {
        /// <summary>
        /// GameObject.Find returns only active objects, so a name that is missing or inactive fails
        /// at GetComponent.
        /// </summary>
        static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

        [Fact]
        public void PassingALevelsFloorBlendsTheSceneAndSwitchesItsPartsAndMusic()
        {
            using var game = new Game("game");
            game.Run("frames 5");
            // Sends a completed physic floor 6 straight to the bus, without any pieces landing.
            LevelOperations.Instance.call(new TerrainFloorCompleted(6, 6, true));
            game.Run("frames 2");
            // Floor 6 passes level 1 (start 5): the desert, reached from the city.
            Assert.Equal(1.2f, Level.Instance.spawnSpeed);
            Assert.Equal(1.1f, TimeScaler.Instance.terrainTimeScale);
            Assert.Equal(new[] { "cityPassed" }, LevelStats.Instance.achievements);
            Assert.True(GameObject.Find("Spawner") && GameObject.Find("SceneColorBlend"));
            Assert.True(game.Logged("audio: Music plays city"));
            var background = Get<BackgroundAnimator2>("Background");
            // During the blend the background draws with its animation material.
            Assert.Same(background.animationMaterial, background.background.sharedMaterial);

            game.Run("frames 70");
            var desert = SceneSet.Instance.scenes[1];
            // After 70 frames the blend is done. The shared cube material, the active scene's
            // fifth cube colour, the background and the global fog all carry the desert values,
            // and the background is back on its simple material.
            Assert.Equal(desert.cubeColors[0], SceneSet.Instance.defMaterial.GetColor("_Color"));
            Assert.Equal(desert.cubeColors[0], SceneSet.Instance.actualScene.cubeColors[4]);
            Assert.Same(background.simpleMaterial, background.background.sharedMaterial);
            Assert.Equal(desert.background, background.simpleMaterial.color);
            Assert.Equal(desert.fogColor, Shader.GetGlobalColor("_GlobalFogColor"));
            // A piece's material is any of the scene's five colours.
            Assert.Equal(5, Enumerable.Range(0, 200).Select(i => SceneSet.Instance.actualScene.getMaterial()).Distinct().Count());
            Assert.Equal(1f, desert.ambientParticles.amount);
            // The city's ambient particles fade to near zero while the desert's are at full.
            Assert.InRange(SceneSet.Instance.scenes[0].ambientParticles.amount, 0f, 0.05f);
        }

        [Fact]
        public void SoundEffectPlaysByKeyWithItsVolumeRulePauseAndRandomClip()
        {
            using var game = new Game("game");
            game.Run("frames 15", "call SoundEffectPlayer.play footStep 0.5", "call SoundEffectPlayer.play footStep 1",
                "call SoundEffectPlayer.play bonus 2", "call SoundEffectPlayer.play nope");
            // volumeOffset 0.2 + 0.5 * strengthScale 0.5; the second step falls inside minPause 0.2 s.
            Assert.Single(game.Log, l => l.Contains("plays step") && l.Contains("vol 0.45 pitch 1"));
            // Strength 1 would give 0.2 + 1 × 0.5 = 0.7, so the absence of that volume shows the
            // pause dropped the second step.
            Assert.DoesNotContain(game.Log, l => l.Contains("vol 0.7 pitch 1"));
            Assert.True(game.Logged("plays bonus at 0 vol 1.5 pitch 1.2"));
            Assert.True(game.Logged("Effect with key nope not found."));
            for (int i = 0; i < 8; i++) game.Run("frames 15", "call SoundEffectPlayer.play footStep");
            // Eight more steps come 15 frames apart, past the pause. The fifth space-separated
            // word of the step lines takes more than one value across them.
            Assert.True(game.Log.Where(l => l.Contains("plays step")).Select(l => l.Split(' ')[4]).Distinct().Count() > 1);
        }

        [Fact]
        public void SyncedEffectWaitsForItsBeat()
        {
            using var game = new Game("game");
            game.Run("frames 20", "call SoundEffectPlayer.play levelUp", "call SoundEffectPlayer.play drum");
            Assert.False(game.Logged("plays levelUp"));
            // 120 bpm, counted in half beats of 0.25 s: beats on odd counts, so levelUp (any beat) plays at
            // count 3 (0.75 s); drum waits for beat 1 of the 4-beat bar, at count 9 (2.25 s).
            game.Run("frames 30");
            Assert.True(game.Logged("plays levelUp"));
            Assert.False(game.Logged("plays drum"));
            game.Run("frames 90");
            // Matching on the line's start ties the drum entry to SoundEffectPlayer.
            Assert.Contains(game.Log, l => l.StartsWith("Log: audio: SoundEffectPlayer plays drum"));
        }

        [Fact]
        public void SoundTriggersPlayTheirKeys()
        {
            using var game = new Game("game");
            game.Run("frames 15");
            // onClick on an interactable button plays click. OnPointerDown after interactable is
            // turned off plays clickDisabled.
            Get<Button>("SoundButton").onClick.Invoke();
            Get<Button>("SoundButton").interactable = false;
            Get<SoundEffectButton>("SoundButton").OnPointerDown(null);
            Assert.True(game.Logged("plays click at 0 vol 1 pitch 1"));
            Assert.True(game.Logged("plays clickDisabled at 0 vol 0.8 pitch 0.8"));

            Get<Animator>("SoundHandler").SetFloat("Speed", 0.4f);
            // The three volumes fit 0.5 + 0.5 × v: an argument of 0.5 gives 0.75, the Animator's
            // Speed of 0.4 gives 0.7, and no argument gives 1.
            game.Run("call SoundHandler.Play bonus;0.5", "frames 10", "call SoundHandler.Play bonus;Speed", "frames 10",
                "call SoundHandler.Play bonus");
            Assert.True(game.Logged("plays bonus at 0 vol 0.75"));
            Assert.True(game.Logged("plays bonus at 0 vol 0.7 "));
            Assert.True(game.Logged("plays bonus at 0 vol 1 "));

            // With its renderer disabled, the handler plays nothing.
            Get<Renderer>("SoundHandler").enabled = false;
            game.Run("frames 10", "call SoundHandler.Play footStep");
            Assert.False(game.Logged("plays step"));
        }

        [Fact]
        public void ShaderDriversSetTheirPropertiesOverFrames()
        {
            using var game = new Game("game");
            game.Run("frames 30");
            Material glow = Get<PopEffect>("PopEffect").mat;
            // _GameTime is set from the real time since start-up.
            Assert.Equal(Time.realtimeSinceStartup, Shader.GetGlobalFloat("_GameTime"));
            // Half way through the 2 s black-to-white loop and the 1 s rising curve.
            Assert.Equal(0.25f, glow.GetColor("_GlowColor").r, 2);
            Assert.Equal(0.5f, glow.GetFloat("_Wave"), 2);
            // Light turned 90° about y: 10 units back along its -z is -10 on x.
            Assert.Equal(-10f, glow.GetVector("_LightSource").x, 3);
            // Near at 5 and far at 20 from the camera, less offset.x 1 and plus offset.y 2; only the Fade shader's material.
            Assert.Equal(4f, glow.GetFloat("_FadeStart"), 3);
            Assert.Equal(22f, glow.GetFloat("_FadeEnd"), 3);
            Assert.Equal(0f, Get<Renderer>("DistanceFade").sharedMaterials[1].GetFloat("_FadeStart"));

            game.Run("call PopEffect.pop", "frames 15");
            // Part way through the pop the outline is at 0.1. Once the pop ends the outline is 0
            // and the effect disables itself.
            Assert.Equal(0.1f, glow.GetFloat("_Outline"), 2);
            game.Run("frames 20");
            Assert.Equal(0f, glow.GetFloat("_Outline"));
            Assert.False(Get<PopEffect>("PopEffect").enabled);

            // Sixty UpArrow presses raise the blur size to 1.
            for (int i = 0; i < 60; i++) game.Run("key UpArrow");
            Assert.Equal(1f, Get<Renderer>("BlurControl").material.GetFloat("_blurSizeXY"), 2);
        }

        [Fact]
        public void UiHelpersHitOpaquePixelsScrollAndKeepOnePanel()
        {
            using var game = new Game("game");
            game.Run("frames 15");
            // Each button's rect spans x-50..x+50; its sprite is opaque on its left half.
            foreach (int x in new[] { 100, 300, 500 })
            {
                game.Run($"touch {x + 30} 600", "release");
                Assert.DoesNotContain(game.Log, l => l.Contains("plays click"));
                game.Run($"touch {x - 30} 600", "release", "frames 5");
                // Only the opaque half hits, giving exactly one click per button, and the log is
                // cleared between buttons.
                Assert.Single(game.Log, l => l.Contains("plays click"));
                game.Log.Clear();
            }

            var scroll = Get<ScrollRect>("ScrollView");
            float before = scroll.verticalNormalizedPosition;
            game.Run("frames 120");
            // After 120 frames the scroll moves at about 40 on y, and its normalized position has
            // dropped by 0.15 to 0.2.
            Assert.InRange(scroll.velocity.y, 39f, 40f);
            Assert.InRange(before - scroll.verticalNormalizedPosition, 0.15f, 0.2f);

            Assert.True(GameObject.Find("PanelA").activeSelf);
            // PanelB starts inactive, so Find returns null. Engine.AllGameObjects is used below to
            // reach inactive objects.
            Assert.Null(GameObject.Find("PanelB"));
            Assert.True(OnlyOneActive.IsActive("panels"));
            // An aggressive newcomer turns the holder off and takes the group.
            var b = Engine.AllGameObjects().First(g => g.name == "PanelB");
            b.GetComponent<OnlyOneActive>().agresiveMode = true;
            b.SetActive(true);
            Assert.False(Engine.AllGameObjects().First(g => g.name == "PanelA").activeSelf);
            // The group's entry now points at PanelB's component.
            Assert.Same(b.GetComponent<OnlyOneActive>(), OnlyOneActive.activeGroups["panels"]);
        }

        [Fact]
        public void ExampleLogsTheProcessorsBeats()
        {
            using var game = new Game("game");
            game.Run("frames 130");
            // The click track pulses every half second.
            Assert.Equal(5, game.Log.Count(l => l == "Log: Beat!!!"));
        }

        [Fact]
        public void DecorationsSpawnInTurnAndFadeTheirColour()
        {
            using var game = new Game("game");
            var spawner = Engine.AllGameObjects().First(g => g.name == "Spawner").GetComponent<Spawner>();
            game.Run("call Spawner.show");
            var shown = new System.Collections.Generic.HashSet<string>();
            for (int i = 0; i < 240; i++)
            {
                game.Run("frames 1");
                // Records each child seen active over 240 frames, and all three take a turn.
                foreach (var t in spawner.objects) if (t.gameObject.activeSelf) shown.Add(t.name);
            }
            Assert.Equal(3, shown.Count);
            // The ground decoration turns to the camera's y angle.
            Assert.Equal(Level.Instance.cam.transform.eulerAngles.y, GameObject.Find("GroundDecoration").transform.eulerAngles.y, 3);

            // Shown again soon after a hide: the hide's 10 s fallback leaves it on.
            game.Run("call Spawner.hide", "frames 60", "call Spawner.show", "frames 600");
            Assert.True(spawner.gameObject.activeSelf);

            game.Run("call SceneColorBlend.show", "frames 30");
            var blend = Get<SceneColorBlend>("SceneColorBlend");
            // Part way through the colour blend, blue is near 0.5. Forty more frames reach pure
            // blue, and hiding fades the colour to black and deactivates the object.
            Assert.InRange(blend.material.color.b, 0.4f, 0.6f);
            game.Run("frames 40");
            Assert.Equal(Color.blue, blend.material.color);
            game.Run("call SceneColorBlend.hide", "frames 70");
            Assert.Equal(Color.black, blend.material.color);
            Assert.False(blend.gameObject.activeSelf);
        }

        [Fact]
        public void BirdsWanderInsideTheirBoundsAndLeaveThroughTheEndArea()
        {
            using var game = new Game("game");
            game.Run("call Birds.show");
            var birds = Engine.AllGameObjects().First(g => g.name == "Birds").GetComponent<RandomMovement>();
            Vector3 start = birds.objects[0].position;
            for (int i = 0; i < 60; i++)
            {
                game.Run("frames 10");
                // Within maxDistanceFromCenter (5, 2, 5), give or take a turn.
                foreach (var t in birds.objects)
                    Assert.True(Mathf.Abs(t.position.x) < 6 && Mathf.Abs(t.position.y) < 3 && Mathf.Abs(t.position.z) < 6);
            }
            // The first bird has moved more than half a unit from where it started.
            Assert.True(Vector3.Distance(start, birds.objects[0].position) > 0.5f);
            game.Run("call Birds.hide", "frames 300");
            // On hide, every bird ends turned off above 4.5 on y, and then the flock object is
            // turned off as well.
            Assert.All(birds.objects, t => Assert.True(!t.gameObject.activeSelf && t.position.y > 4.5f));
            Assert.False(birds.gameObject.activeSelf);
        }

        [Fact]
        public void MusicCrossFadesFromTheSameTimeEasesPitchAndGoesWithAnotherScene()
        {
            using var game = new Game("game");
            var sources = Get<BlendingMusic>("Music").GetComponents<AudioSource>();
            game.Run("frames 5");
            // There are two looping sources: the first plays the game clip, and the second stays
            // disabled until a switch.
            Assert.True(sources[0].isPlaying && sources[0].loop && sources[1].loop);
            Assert.Equal("game", sources[0].clip.name);
            Assert.False(sources[1].enabled);

            game.Run("call Music.SwitchToId 1", "frames 30");
            Assert.True(sources[1].isPlaying);
            Assert.Equal("city", sources[1].clip.name);
            // The new clip starts at the old one's play time, and 30 frames into the fade its
            // volume is near half. Thirty-five more frames end the fade and disable the old
            // source.
            Assert.Equal(sources[0].time, sources[1].time, 3);
            Assert.InRange(sources[1].volume, 0.4f, 0.6f);
            game.Run("frames 35");
            Assert.False(sources[0].enabled);
            Assert.Equal(1f, sources[1].volume);

            game.Run("call Music.SetPitch 0.8", "frames 15");
            // Pitch eases toward 0.8 over the frames rather than jumping.
            Assert.InRange(sources[1].pitch, 0.85f, 0.95f);
            game.Run("frames 20");
            Assert.Equal(0.8f, sources[1].pitch, 3);

            // Loading the menu fades the music out the same way, and the music object is gone once
            // that fade ends.
            game.Run("scene menu", "frames 30");
            Assert.InRange(sources[1].volume, 0.4f, 0.6f);
            game.Run("frames 35");
            Assert.False(BlendingMusic.Instance);
        }

        [Fact]
        public void MusicOfASceneLoadedWhileTheOldFadesOutPlays()
        {
            using var game = new Game("game");
            // The menu is loaded, then the game scene again while the old music is still fading.
            // The game scene's music must still end up playing.
            game.Run("frames 5", "scene menu", "frames 30", "scene game", "frames 70");
            Assert.True(BlendingMusic.Instance && BlendingMusic.Instance.GetComponent<AudioSource>().isPlaying);
        }
    }
}
