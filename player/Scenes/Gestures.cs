using Beldera.Terrain;
using Gesturator;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// The game scene's gesture control (in screen pixels): the runner scene's GesturatorRoot in a
    /// container scaled by the size setting, eight leaves around it (1 up, clockwise to 8), each
    /// growing three sub-leaves (1 to 3, clockwise) from one prefab; its own animator; the
    /// enabler, the replay state, a gesture playback (off until a replay), the terrain macros,
    /// the run's stats and the end-of-run hints.
    /// </summary>
    public class GesturesScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "game" }; } }

        public override int Order { get { return 2; } }

        public const float Radius = 120f, LeafSize = 80f, SubRadius = 40f, SubSize = 30f;

        public override void Build()
        {
            var gesturator = Object.FindObjectOfType<GesturatorRoot>() ?? new GameObject("Gesturator").AddComponent<GesturatorRoot>();
            var control = new GameObject("GesturatorControl");
            control.AddComponent<RectTransform>();
            control.AddComponent<GesturatorScaler>();
            gesturator.transform.SetParent(control.transform, false);
            gesturator.root = control.transform;
            gesturator.gAnimator = new GameObject("GesturatorAnimator").AddComponent<ValueAnimator.ValAnimator>();
            Object.FindObjectOfType<Level>().gesturator = gesturator;

            var prefab = new GameObject("SubleafsPrefab");
            prefab.AddComponent<RectTransform>();
            for (int n = 1; n <= 3; n++)
            {
                Leaf<GesturatorLeaf, Image>(prefab.transform, n, (n - 2) * 45f, SubRadius, SubSize, null);
            }
            var leafs = new GesturatorLeaf[8];
            for (int n = 1; n <= 8; n++)
            {
                leafs[n - 1] = Leaf<GesturatorLeaf, Image>(control.transform, n, (n - 1) * 45f, Radius, LeafSize, prefab);
            }
            gesturator.leafs = leafs;

            var playback = new GameObject("GesturatorPlayback");
            playback.SetActive(false);
            playback.AddComponent<GesturatorPlayback>().leafs = new GesturatorLeaf[0];

            new GameObject("GesturatorEnabler").AddComponent<GesturatorEnabler>();
            new GameObject("ResolveNewUnlockedGestures").AddComponent<ResolveNewUnlockedGestures>();
            new GameObject("GlobalReplay").AddComponent<GlobalReplay>();
            var macros = new GameObject("TerrainMacroManager").AddComponent<TerrainMacroManager>();
            macros.macros = new[] { new TerrainMacro("step up", "=0=1"), new TerrainMacro("wall", "=0>1") };
        }

        /// <summary>A leaf at an angle clockwise from up, turned to point outwards.</summary>
        public static TLeaf Leaf<TLeaf, TGraphic>(Transform parent, int number, float angle, float radius, float size, GameObject subleafs)
            where TLeaf : GesturatorLeaf where TGraphic : Graphic
        {
            var go = new GameObject("Leaf " + number);
            var rt = (RectTransform)go.AddComponent<RectTransform>();
            rt.sizeDelta = new Vector2(size, size);
            go.transform.SetParent(parent, false);
            go.transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
            go.transform.localPosition = go.transform.localRotation * new Vector3(0f, radius, 0f);
            go.AddComponent<TGraphic>();
            Hover<TGraphic>(go.transform);
            var leaf = go.AddComponent<TLeaf>();
            leaf._number = number;
            leaf.leafs = new GesturatorLeaf[0];
            leaf.generateLeafFromPrefab = subleafs;
            return leaf;
        }

        /// <summary>The image a leaf shows while it is in the path (its first child).</summary>
        public static void Hover<TGraphic>(Transform leaf) where TGraphic : Graphic
        {
            var hover = new GameObject("Hover");
            hover.transform.SetParent(leaf, false);
            hover.AddComponent<TGraphic>().enabled = false;
        }
    }

    /// <summary>
    /// The menu's tutorial gesture control: a tutorial root in a container with four leaves (up,
    /// right, down, left) drawn as SVG images, and the tutorial finger whose position is the
    /// tutorial's pointer. It takes no touches until it is enabled.
    /// </summary>
    public class GestureTutorialScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {
            var control = new GameObject("GesturatorTutorial");
            control.AddComponent<RectTransform>();
            var go = new GameObject("TutorialRoot");
            go.transform.SetParent(control.transform, false);
            go.AddComponent<SVGImporter.SVGImage>();
            GesturesScene.Hover<SVGImporter.SVGImage>(go.transform);
            var tutorial = go.AddComponent<GesturatorTutorialRoot>();
            tutorial.root = control.transform;
            // Off until the guide shows it, so menu touches don't draw on it.
            tutorial.gestEnabled = false;
            tutorial.gAnimator = new GameObject("TutorialAnimator").AddComponent<ValueAnimator.ValAnimator>();
            var finger = new GameObject("TutorialFinger");
            tutorial.mousePosition = (RectTransform)finger.AddComponent<RectTransform>();
            finger.AddComponent<Beldera.Gui.GuiTutorialFinger>();
            tutorial.leafs = new GesturatorLeaf[4];
            for (int i = 0; i < 4; i++)
            {
                tutorial.leafs[i] = GesturesScene.Leaf<GesturatorTutorialLeaf, SVGImporter.SVGImage>(control.transform, 1 + 2 * i, i * 90f, GesturesScene.Radius, GesturesScene.LeafSize, null);
            }
        }
    }
}
