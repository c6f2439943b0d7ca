// Stand-in for the engine's UI (UnityEngine.UI): Selectable with its interactable flag and Button. Nothing is drawn.
namespace UnityEngine.UI
{
    public partial class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public partial class Button : Selectable
    {
    }
}
