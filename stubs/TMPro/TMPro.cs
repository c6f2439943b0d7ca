// Stand-in for TextMesh Pro: a text label (TMP_Text) and a text input field (TMP_InputField)
// that keep their text; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;

        public void SetText(string text) { this.text = text; }
    }

    public class TMP_InputField : Selectable
    {
        public string text = "";

        /// <summary>What typing into the field does (the player's "call FIELD.SetTextWithoutNotify WORD").</summary>
        public void SetTextWithoutNotify(string input) { text = input; }
    }
}
