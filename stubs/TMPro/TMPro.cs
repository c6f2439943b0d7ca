// Stand-in for TextMesh Pro: a text label (TMP_Text, with its font size) and a text input field
// (TMP_InputField) that keep their text; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;

        public void SetText(string text) { this.text = text; }
    }

    public partial class TMP_InputField : Selectable
    {
        public string text = "";

        /// <summary>What typing into the field does (the player's "call FIELD.SetTextWithoutNotify WORD").</summary>
        public void SetTextWithoutNotify(string input) { text = input; }
    }
}
