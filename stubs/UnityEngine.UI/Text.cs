// Stand-in for UnityEngine.UI's Text and InputField: the text they hold (nothing is drawn).
namespace UnityEngine.UI
{
    public partial class Text : Graphic
    {
        public string text;
    }

    public partial class InputField : MonoBehaviour
    {
        public string text;
    }
}
