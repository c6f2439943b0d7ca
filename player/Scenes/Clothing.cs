using Beldera.Wearable2;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// The menu character's clothing: the wearer with its bones, the cloth setup from Resources, the
    /// character's material and the processing material, and a blank texture for each item's art.
    /// </summary>
    public class ClothingScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {
            var wearer = new GameObject("Wearer");
            var head = new GameObject("Head").transform;
            var spine = new GameObject("Spine").transform;
            var hips = new GameObject("Hips").transform;
            hips.SetParent(wearer.transform);
            spine.SetParent(hips);
            head.SetParent(spine);

            var wearable = wearer.AddComponent<WearableComponent>();
            wearable.root = wearer.transform;
            wearable.cloth = Resources.Load<ClothSetup>("ClothSetup");
            wearable.materialToOverwrite = new Material { name = "Character" };
            wearable.processingMaterial = new Material { name = "ClothProcessing" };
            foreach (Item item in wearable.cloth.items)
            {
                if (!item.hasPhysicsPart) item.texture = new Texture2D(4, 4) { name = item.name };
            }
        }
    }
}
