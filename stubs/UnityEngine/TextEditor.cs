// Stand-in for the engine's TextEditor as the scripts use it to copy text: Copy puts the selection on
// the system copy buffer (kept in memory).
namespace UnityEngine
{
    public class TextEditor
    {
        public static string systemCopyBuffer = "";
        public string text = "";
        bool selected;

        public void SelectAll() { selected = true; }
        public void Copy() { if (selected) systemCopyBuffer = text; }
    }
}
