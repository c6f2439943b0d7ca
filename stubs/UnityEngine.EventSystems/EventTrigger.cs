// Stand-in for UnityEngine.EventSystems' EventTrigger: a component that UI pointer events go to (none are sent).
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
    }
}
