/*
 * Sets up sound and visuals. SoundsScene adds one sound effect player to the menu and the game.
 * VisualsScene builds the game's music, beat clock, sound handler and beat-detection demo, plus
 * shader drivers that all share one Glow material. It also adds the decorations, the SceneSet's
 * scene parts, and UI buttons that hit-test against a generated half-opaque sprite. Objects whose
 * fields must be set before they start are kept inactive until then. The SceneSet is reused when
 * one exists and is overwritten from its JSON resource before its scenes receive their parts.
 */
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>The keyed sound effects, in both scenes: one player with the sound effects asset.</summary>
    public class SoundsScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu", "game" }; } }

        public override void Build()
        {
            new GameObject("SoundEffectPlayer").AddComponent<SoundEffectPlayer>().setup = Resources.Load<SoundEffectList>("SoundEffects");
        }
    }

    /// <summary>The game scene's beat clock, sound triggers, beat-detection demo, shader drivers,
    /// decorations and UI helpers, with the references their scene holds.</summary>
    public class VisualsScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "game" }; } }

        public override void Build()
        {
            // Beat clock on its own looping music source (120 bpm).
            var bpm = new GameObject("BPMDetector");
            var music = bpm.AddComponent<AudioSource>();
            music.clip = Resources.Load<AudioClip>("Music/game");
            music.loop = true;
            // The source is already playing when BPMDetector is given it.
            music.Play();
            bpm.AddComponent<BPMDetector>().music = music;

            // Music: the game's tracks, cross-faded by id.
            var musicObject = new GameObject("Music");
            // Unity runs a component's Awake only once its object is active, so BlendingMusic
            // starts with its setup and first clip already in place when activated at the end.
            musicObject.SetActive(false);
            var bm = musicObject.AddComponent<BlendingMusic>();
            bm.setup = Resources.Load<BlendingMusicList>("MusicList");
            bm.firstAudioClip = Resources.Load<AudioClip>("Music/game");
            bm.blendDuration = 1f; bm.pitchChangeDuration = 0.5f; bm.destroyFadeOutDuration = 1f;
            musicObject.SetActive(true);

            // Sound triggers: the UI buttons (below) and an animation-event handler with a renderer.
            // The handler comes before the Animator, so "call SoundHandler.Play" reaches the handler.
            var handler = new GameObject("SoundHandler", typeof(Renderer));
            var sh = handler.AddComponent<SoundEffectHandler>();
            handler.AddComponent<Animator>();
            // rendererReference points at the renderer on the handler's own object.
            sh.rendererReference = handler.GetComponent<Renderer>();
            sh.muteWhenNotRendering = true;

            // Beat-detection demo: a click track (120 bpm) heard by the listener.
            var processor = new GameObject("AudioProcessor", typeof(AudioListener), typeof(AudioProcessor));
            var track = processor.AddComponent<AudioSource>();
            // The generated click track loops on the processor's own AudioSource, next to the
            // AudioListener.
            track.clip = ClickTrack(); track.loop = true; track.Play();
            new GameObject("Example").AddComponent<Example>();

            // Shader drivers.
            var shader = new Shader { name = "Beldera/Fade" };
            var glow = new Material(shader) { name = "Glow" };
            new GameObject("ShaderGlobalTime").AddComponent<ShaderGlobalTime>();
            var colors = new GameObject("ShaderColorParamAnimator").AddComponent<ShaderColorParamAnimator>();
            colors.material = glow; colors.materialParram = "_GlowColor"; colors.duration = 2f;
            // The colour runs from black at 0 to white at 1, with a single alpha key held at 1.
            colors.curve.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
            var curve = new GameObject("ShaderCurveParamAnimator").AddComponent<ShaderCurveParamAnimator>();
            curve.material = glow; curve.materialParram = "_Wave"; curve.duration = 1f; curve.curve = AnimationCurve.Linear(0, 0, 1, 1);

            var light = new GameObject("Light", typeof(Light));
            // A yaw of 90 turns the light's forward axis to +x.
            light.transform.eulerAngles = new Vector3(0, 90, 0);
            var gs = new GameObject("GradientShading").AddComponent<GradientShading>();
            gs.mat = new[] { glow }; gs.lightSource = light.GetComponent<Light>(); gs.pivot = gs.transform; gs.distance = 10;

            // DistanceFade measures from the scene's main camera (the ring's); its two points lie 5 and 20 from it.
            var cam = Camera.main != null ? Camera.main.gameObject : new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            var fade = new GameObject("DistanceFade", typeof(Renderer));
            // Of the renderer's two materials, only Glow uses the shader that DistanceFade
            // receives as applyOnShader.
            fade.GetComponent<Renderer>().sharedMaterials = new[] { glow, new Material { name = "Other" } };
            var df = fade.AddComponent<DistanceFade>();
            df.applyOnShader = shader; df.offset = new Vector2(1, 2);
            // With the ring's camera at (20, 8, 0), Near lies at (20, 13, 0) and Far at (20, -12,
            // 0).
            df.transforms = new[] { Point("Near", cam.transform.position + new Vector3(0, 5, 0)), Point("Far", cam.transform.position + new Vector3(0, -20, 0)) };

            var pop = new GameObject("PopEffect").AddComponent<PopEffect>();
            pop.mat = glow; pop.startColor = Color.white; pop.endColor = Color.red; pop.size = 0.2f; pop.duration = 0.5f;
            var blur = new GameObject("BlurControl", typeof(Renderer));
            blur.GetComponent<Renderer>().sharedMaterial = new Material { name = "Blur" };
            blur.AddComponent<BlurControl>();

            // Decorations: a spawner of three objects.
            var spawner = new GameObject("Spawner");
            spawner.SetActive(false);
            var sp = spawner.AddComponent<Spawner>();
            // Spawned objects come from a flat 4 by 4 area around the origin, with a height of
            // zero.
            sp.onSpawned = new UnityEngine.Events.UnityEvent(); sp.rate = 1; sp.hideAfter = 0.5f; sp.spawnArea = new Bounds(Vector3.zero, new Vector3(4, 0, 4));
            sp.objects = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                sp.objects[i] = Point("Spawned" + i, Vector3.zero);
                sp.objects[i].SetParent(spawner.transform, false);
                // Each object starts under the spawner, at local zero, and switched off.
                sp.objects[i].gameObject.SetActive(false);
            }

            var colorBlend = new GameObject("SceneColorBlend");
            colorBlend.SetActive(false);
            var cb = colorBlend.AddComponent<SceneColorBlend>();
            cb.material = new Material { name = "Sky" }; cb.endColor = Color.black; cb.activeColor = Color.blue; cb.blendTime = 1f;

            // Scene progression: the ring's SceneSet gets the game's scenes and levels, the background,
            // each scene's ambient particles and parts (the desert: the spawner and the sky colour; space:
            // the wandering birds), and the run's stats.
            var sceneSet = Object.FindObjectOfType<SceneSet>() ?? new GameObject("SceneSet").AddComponent<SceneSet>();
            // FromJsonOverwrite writes only the fields present in the JSON onto the existing
            // SceneSet, so it can replace values set before this point; defMaterial is restored if
            // it comes out null.
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("SceneSet").text, sceneSet);
            if (sceneSet.defMaterial == null) sceneSet.defMaterial = new Material { name = "cubes" };
            // This is set after the JSON load, so the JSON cannot replace it.
            sceneSet.transparentMaterial = new Material { name = "transparent" };
            new GameObject("LevelStats").AddComponent<LevelStats>();
            var background = new GameObject("Background", typeof(Renderer)).AddComponent<BackgroundAnimator2>();
            background.background = background.GetComponent<Renderer>();
            background.simpleMaterial = new Material { name = "BackgroundSimple" };
            background.animationMaterial = new Material { name = "BackgroundAnimated" };
            var birds = new GameObject("Birds");
            birds.SetActive(false);
            var rm = birds.AddComponent<RandomMovement>();
            rm.localSpeed = new Vector3(0, 0, 2); rm.rotationSpeed = 0.3f; rm.maxDistanceFromCenter = new Vector3(5, 2, 5);
            rm.spawnArea = new Bounds(Vector3.zero, new Vector3(4, 2, 4)); rm.endArea = new Bounds(new Vector3(0, 6, 0), new Vector3(40, 2, 40));
            rm.objects = new Transform[3];
            for (int i = 0; i < 3; i++) (rm.objects[i] = Point("Bird" + i, Vector3.zero)).SetParent(birds.transform, false);
            new GameObject("GroundDecoration").AddComponent<GroundRotation>();
            // The array is indexed by scene: scene 0 gets no parts, scene 1 the spawner and colour
            // blend, scene 2 the birds. The loop below therefore needs the JSON to hold no more
            // than three scenes.
            var parts = new ScenePart[][] { new ScenePart[0], new ScenePart[] { sp, cb }, new ScenePart[] { rm } };
            for (int i = 0; i < sceneSet.scenes.Length; i++)
            {
                sceneSet.scenes[i].sceneParts = parts[i];
                // Each scene also gets a new AmbientParticle object named after it, at the origin.
                sceneSet.scenes[i].ambientParticles = Point(sceneSet.scenes[i].name + "Particles", Vector3.zero).gameObject.AddComponent<AmbientParticle>();
            }

            // UI: buttons with pixel hit tests, 100x100 rects whose sprite is opaque on its left half.
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            var sprite = HalfOpaqueSprite();
            // All three buttons share one sprite: the Image carries it for RaycastMask, and the
            // other two masks take it directly.
            var mask = UiButton("SoundButton", new Vector2(100, 600), typeof(Image), typeof(RaycastMask));
            mask.GetComponent<Image>().sprite = sprite;
            UiButton("SpriteMaskButton", new Vector2(300, 600), typeof(Image), typeof(RaycastSpriteMask)).GetComponent<RaycastSpriteMask>().sprite = sprite;
            UiButton("SVGMaskButton", new Vector2(500, 600), typeof(SVGImage), typeof(RaycastSVGMask)).GetComponent<RaycastSVGMask>().sprite = sprite;

            var scroll = UiRect("ScrollView", new Vector2(300, 400), new Vector2(100, 100));
            // The 100x500 content is five times the height of the 100x100 view, leaving 400 units
            // to scroll.
            scroll.AddComponent<ScrollRect>().content = (RectTransform)UiRect("Content", Vector2.zero, new Vector2(100, 500)).transform;
            scroll.AddComponent<GuiAutoScroller>();

            foreach (string panel in new[] { "PanelA", "PanelB" })
                new GameObject(panel).AddComponent<OnlyOneActive>().groupName = "panels";
        }

        /// <summary>
        /// Makes a root object at a world position; it is used for markers, spawned objects and
        /// particle holders.
        /// </summary>
        static Transform Point(string name, Vector3 position)
        {
            var t = new GameObject(name).transform;
            t.position = position;
            return t;
        }

        static GameObject UiButton(string name, Vector2 position, System.Type graphic, System.Type mask)
        {
            var go = UiRect(name, position, new Vector2(100, 100));
            go.AddComponent(graphic);
            go.AddComponent(mask);
            var sb = go.AddComponent<SoundEffectButton>();
            // Every button gets the same two keys, button and buttonDisabled.
            sb.soundKey = "button"; sb.soundKeyDisabled = "buttonDisabled";
            return go;
        }

        static GameObject UiRect(string name, Vector2 position, Vector2 size)
        {
            // Passing RectTransform to the constructor makes the transform a RectTransform, so the
            // cast holds. With the default centred anchors, sizeDelta equals the rect's size.
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.position = position; rt.sizeDelta = size;
            return go;
        }

        /// <summary>Mask art: a readable 8x8 texture, opaque on its left half, transparent on its right.</summary>
        static Sprite HalfOpaqueSprite()
        {
            var tex = new Texture2D(8, 8) { name = "HalfMask" };
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    tex.SetPixel(x, y, x < 4 ? Color.white : new Color(1, 1, 1, 0));
            // Apply uploads the set pixels before the sprite is made from the texture.
            tex.Apply();
            return Sprite.Create(tex, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        }

        /// <summary>Music art: a 2 s click track, a short 200 Hz pulse every half second (120 bpm).</summary>
        static AudioClip ClickTrack()
        {
            const int rate = 44100;
            // Two seconds of mono audio at 44100 Hz is 88200 samples.
            var clip = AudioClip.Create("ClickTrack", rate * 2, 1, rate, false);
            var data = new float[rate * 2];
            for (int i = 0; i < data.Length; i++)
                if (i % (rate / 2) < rate / 30) data[i] = 0.8f * Mathf.Sin(2 * Mathf.PI * 200 * i / rate);
            clip.SetData(data, 0);
            return clip;
        }
    }
}
