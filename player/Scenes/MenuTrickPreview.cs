using Beldera.Challenges;
using SkillVisualiser;
using UnityEngine;
using ValueAnimator;

namespace GamePlayer
{
    /// <summary>
    /// The menu's trick preview: the character on its menu point, the preview rig with its cube pool
    /// and a run-up terrain for the debug preview, the skill view, the challenge, and the button that
    /// previews the challenge's trick from any view.
    /// </summary>
    public class MenuTrickPreviewScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        /// <summary>After the menu, whose operations it uses.</summary>
        public override int Order { get { return 10; } }

        public override void Build()
        {
            var rig = new GameObject("TrickPreview");
            var cube = new GameObject("PreviewCube");
            cube.SetActive(false);
            rig.AddComponent<GameObjectInstanceManager>().prefab = cube.transform;
            var preview = rig.AddComponent<TrickPreview>();
            preview.animator = rig.AddComponent<ValAnimator>();
            preview.menuPoint = new GameObject("MenuPoint").transform;
            preview.previewStartPoint = new GameObject("PreviewStartPoint").transform;
            preview.previewStartPoint.SetParent(rig.transform);
            preview.menuController = Resources.Load<RuntimeAnimatorController>("MenuController");
            preview.trickPreviewController = Resources.Load<RuntimeAnimatorController>("TrickPreviewController");

            var character = new GameObject("PreviewCharacter");
            character.transform.SetParent(preview.menuPoint);
            preview.characterAnimator = character.AddComponent<Animator>();
            // The trick clips' root motion carries the character forward; no clips here, so a
            // constant forward motion stands in for it.
            character.AddComponent<MoveLocalAxis>().moveSpeed = new Vector3(0, 0, 4);

            preview.debugTrickName = "Backflip";
            preview.debugTerrain = preview.getTerrainFromString("=1=1=2=0");
            preview.onPreviewStart.AddListener(name => Debug.Log("Trick preview " + name));
            preview.onPreviewEnd.AddListener(() => Debug.Log("Trick preview ended"));

            new GameObject("ChallengeManager").AddComponent<ChallengeManager>();
            var anywhere = new GameObject("PreviewTrickFromAnywhere").AddComponent<PreviewTrickFromAnywhere>();
            anywhere.visualiser = new GameObject("SkillVisualiser").AddComponent<UISkillVisualiser>();
            anywhere.menuOperations = Object.FindObjectOfType<MenuOperations>();
        }
    }
}
