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
            music.Play();
            bpm.AddComponent<BPMDetector>().music = music;

            // Music: the game's tracks, cross-faded by id.
            var musicObject = new GameObject("Music");
            musicObject.SetActive(false);
            var bm = musicObject.AddComponent<BlendingMusic>();
            bm.setup = Resources.Load<BlendingMusicList>("MusicList");
            bm.firstAudioClip = Resources.Load<AudioClip>("Music/game");
            bm.blendDuration = 1f; bm.pitchChangeDuration = 0.5f; bm.destroyFadeOutDuration = 1f;
            musicObject.SetActive(true);

            // Sound triggers: the UI buttons (below) and an animation-event handler with a renderer.
            var handler = new GameObject("SoundHandler", typeof(Renderer), typeof(Animator));
            var sh = handler.AddComponent<SoundEffectHandler>();
            sh.rendererReference = handler.GetComponent<Renderer>();
            sh.muteWhenNotRendering = true;

            // Beat-detection demo: a click track (120 bpm) heard by the listener.
            var processor = new GameObject("AudioProcessor", typeof(AudioListener), typeof(AudioProcessor));
            var track = processor.AddComponent<AudioSource>();
            track.clip = ClickTrack(); track.loop = true; track.Play();
            new GameObject("Example").AddComponent<Example>();

            // Shader drivers.
            var shader = new Shader { name = "Beldera/Fade" };
            var glow = new Material(shader) { name = "Glow" };
            new GameObject("ShaderGlobalTime").AddComponent<ShaderGlobalTime>();
            var colors = new GameObject("ShaderColorParamAnimator").AddComponent<ShaderColorParamAnimator>();
            colors.material = glow; colors.materialParram = "_GlowColor"; colors.duration = 2f;
            colors.curve.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
            var curve = new GameObject("ShaderCurveParamAnimator").AddComponent<ShaderCurveParamAnimator>();
            curve.material = glow; curve.materialParram = "_Wave"; curve.duration = 1f; curve.curve = AnimationCurve.Linear(0, 0, 1, 1);

            var light = new GameObject("Light", typeof(Light));
            light.transform.eulerAngles = new Vector3(0, 90, 0);
            var gs = new GameObject("GradientShading").AddComponent<GradientShading>();
            gs.mat = new[] { glow }; gs.lightSource = light.GetComponent<Light>(); gs.pivot = gs.transform; gs.distance = 10;
            gs.overwriteGloabalFog = true; gs.globalFog = new Color(0.2f, 0.3f, 0.4f, 1f);

            var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            cam.transform.position = new Vector3(0, 0, -10);
            var fade = new GameObject("DistanceFade", typeof(Renderer));
            fade.GetComponent<Renderer>().sharedMaterials = new[] { glow, new Material { name = "Other" } };
            var df = fade.AddComponent<DistanceFade>();
            df.applyOnShader = shader; df.offset = new Vector2(1, 2);
            df.transforms = new[] { Point("Near", new Vector3(0, 0, -5)), Point("Far", new Vector3(0, 0, 10)) };

            var pop = new GameObject("PopEffect").AddComponent<PopEffect>();
            pop.mat = glow; pop.startColor = Color.white; pop.endColor = Color.red; pop.size = 0.2f; pop.duration = 0.5f;
            var blur = new GameObject("BlurControl", typeof(Renderer));
            blur.GetComponent<Renderer>().sharedMaterial = new Material { name = "Blur" };
            blur.AddComponent<BlurControl>();

            // Decorations: a spawner of three objects.
            var spawner = new GameObject("Spawner");
            spawner.SetActive(false);
            var sp = spawner.AddComponent<Spawner>();
            sp.onSpawned = new UnityEngine.Events.UnityEvent(); sp.rate = 1; sp.hideAfter = 0.5f; sp.spawnArea = new Bounds(Vector3.zero, new Vector3(4, 0, 4));
            sp.objects = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                sp.objects[i] = Point("Spawned" + i, Vector3.zero);
                sp.objects[i].SetParent(spawner.transform, false);
                sp.objects[i].gameObject.SetActive(false);
            }

            var colorBlend = new GameObject("SceneColorBlend");
            colorBlend.SetActive(false);
            var cb = colorBlend.AddComponent<SceneColorBlend>();
            cb.material = new Material { name = "Sky" }; cb.endColor = Color.black; cb.activeColor = Color.blue; cb.blendTime = 1f;

            // UI: buttons with pixel hit tests, 100x100 rects whose sprite is opaque on its left half.
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            var sprite = HalfOpaqueSprite();
            var mask = UiButton("SoundButton", new Vector2(100, 100), typeof(Image), typeof(RaycastMask));
            mask.GetComponent<Image>().sprite = sprite;
            UiButton("SpriteMaskButton", new Vector2(300, 100), typeof(Image), typeof(RaycastSpriteMask)).GetComponent<RaycastSpriteMask>().sprite = sprite;
            UiButton("SVGMaskButton", new Vector2(500, 100), typeof(SVGImage), typeof(RaycastSVGMask)).GetComponent<RaycastSVGMask>().sprite = sprite;

            var scroll = UiRect("ScrollView", new Vector2(300, 400), new Vector2(100, 100));
            scroll.AddComponent<ScrollRect>().content = (RectTransform)UiRect("Content", Vector2.zero, new Vector2(100, 500)).transform;
            scroll.AddComponent<GuiAutoScroller>();

            foreach (string panel in new[] { "PanelA", "PanelB" })
                new GameObject(panel).AddComponent<OnlyOneActive>().groupName = "panels";
        }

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
            sb.soundKey = "button"; sb.soundKeyDisabled = "buttonDisabled";
            return go;
        }

        static GameObject UiRect(string name, Vector2 position, Vector2 size)
        {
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
            tex.Apply();
            return Sprite.Create(tex, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        }

        /// <summary>Music art: a 2 s click track, a short 200 Hz pulse every half second (120 bpm).</summary>
        static AudioClip ClickTrack()
        {
            const int rate = 44100;
            var clip = AudioClip.Create("ClickTrack", rate * 2, 1, rate, false);
            var data = new float[rate * 2];
            for (int i = 0; i < data.Length; i++)
                if (i % (rate / 2) < rate / 30) data[i] = 0.8f * Mathf.Sin(2 * Mathf.PI * 200 * i / rate);
            clip.SetData(data, 0);
            return clip;
        }
    }
}
