using UnityEngine;

namespace SkillVisualiser
{
    /// <summary>
    /// The skill view: records the gesture a challenge asks for (logged as highlighted) and the
    /// name of its trick.
    /// </summary>
    public class UISkillVisualiser : MonoBehaviour
    {
        public string trickNameInChallenge;
        public int highlightedGesture = -1;

        public void HighlightGestureForChallenge(int gesture)
        {
            highlightedGesture = gesture;
            Debug.Log("Skill view: gesture " + gesture + " highlighted");
        }
    }
}
