// Stand-in for the engine's UI (UnityEngine.UI): Selectable with its interactable flag, Button and
// Image. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    public class Image : MonoBehaviour
    {
    }
}
