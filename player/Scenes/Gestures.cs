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
    /// enabler, the replay state, a gesture playback (off until a replay) and the terrain macros.
    /// </summary>
    public class GesturesScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "game" }; } }

        public override int Order { get { return 2; } }

        public const float Radius = 120f, LeafSize = 80f, SubRadius = 40f, SubSize = 30f;

        public override void Build()
        {
            var gesturator = Object.FindObjectOfType<GesturatorRoot>();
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
                Leaf(prefab.transform, n, (n - 2) * 45f, SubRadius, SubSize, null);
            }
            var leafs = new GesturatorLeaf[8];
            for (int n = 1; n <= 8; n++)
            {
                leafs[n - 1] = Leaf(control.transform, n, (n - 1) * 45f, Radius, LeafSize, prefab);
            }
            gesturator.leafs = leafs;

            var playback = new GameObject("GesturatorPlayback");
            playback.SetActive(false);
            playback.AddComponent<GesturatorPlayback>().leafs = new GesturatorLeaf[0];

            new GameObject("GesturatorEnabler").AddComponent<GesturatorEnabler>();
            new GameObject("GlobalReplay").AddComponent<GlobalReplay>();
            var macros = new GameObject("TerrainMacroManager").AddComponent<TerrainMacroManager>();
            macros.macros = new[] { new TerrainMacro("step up", "=0=1"), new TerrainMacro("wall", "=0>1") };
        }

        /// <summary>A leaf at an angle clockwise from up, turned to point outwards.</summary>
        static GesturatorLeaf Leaf(Transform parent, int number, float angle, float radius, float size, GameObject subleafs)
        {
            var go = new GameObject("Leaf " + number);
            var rt = (RectTransform)go.AddComponent<RectTransform>();
            rt.sizeDelta = new Vector2(size, size);
            go.transform.SetParent(parent, false);
            go.transform.localRotation = Quaternion.Euler(0f, 0f, -angle);
            go.transform.localPosition = go.transform.localRotation * new Vector3(0f, radius, 0f);
            go.AddComponent<Image>();
            var hover = new GameObject("Hover");
            hover.transform.SetParent(go.transform, false);
            hover.AddComponent<Image>().enabled = false;
            var leaf = go.AddComponent<GesturatorLeaf>();
            leaf._number = number;
            leaf.leafs = new GesturatorLeaf[0];
            leaf.generateLeafFromPrefab = subleafs;
            return leaf;
        }
    }
}
