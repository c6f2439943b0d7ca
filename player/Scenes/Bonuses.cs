using UnityEngine;

namespace GamePlayer
{
    /// <summary>The game's time scaler (its ValAnimator comes with it).</summary>
    public class BonusesScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "game" }; } }

        public override void Build()
        {
            new GameObject("TimeScaler").AddComponent<TimeScaler>();
        }
    }
}
