using UnityEngine;

namespace SkillVisualiser
{
    /// <summary>
    /// The skill view: highlights the gesture a challenge asks for and shows its trick in the
    /// trick preview.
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
