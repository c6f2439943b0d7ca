// Stand-in for the engine's UI as the visual scripts use it: RectTransform's rect,
// RectTransformUtility, ICanvasRaycastFilter, UnityEngine.UI's Image type, Button and ScrollRect (moves
// its content by its velocity each frame), and UnityEngine.EventSystems' IPointerDownHandler and
// EventSystem (pointer presses and clicks to the UI).
// Nothing is drawn: a screen point is a point in the canvas's world space.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public partial class RectTransform
    {
        /// <summary>The rectangle in local space: its size around the pivot.</summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>
    /// The pointer's way into the UI: a press goes to the topmost graphic under the pointer whose
    /// raycast filters let it through (OnPointerDown); a release over the same object clicks its
    /// Button if it is interactable.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        GameObject pressed;

        void Update()
        {
            Vector2 p = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                pressed = Hit(p);
                if (pressed != null)
                    foreach (var h in pressed.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData { position = p });
            }
            if (Input.GetMouseButtonUp(0))
            {
                var button = pressed != null && Hit(p) == pressed ? pressed.GetComponent<UI.Button>() : null;
                pressed = null;
                if (button != null && button.IsInteractable()) button.onClick.Invoke();
            }
        }

        static GameObject Hit(Vector2 p)
        {
            // A disabled graphic, or one scaled to nothing, takes no pointer.
            return FindObjectsOfType<UI.Graphic>().Where(g => g.enabled).Select(g => g.transform as RectTransform).LastOrDefault(rt => rt != null
                && rt.lossyScale.x != 0f && rt.lossyScale.y != 0f
                && rt.rect.Contains(rt.InverseTransformPoint(p))
                && rt.GetComponents<ICanvasRaycastFilter>().All(f => f.IsRaycastLocationValid(p, null)))?.gameObject;
        }
    }
}

namespace UnityEngine.UI
{
    public partial class Image
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Type type;
    }

    public partial class Selectable
    {
        public bool IsInteractable() { return interactable; }
    }

    public partial class Button
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public partial class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Vector2 velocity;
        public float verticalNormalizedPosition = 1f;

        /// <summary>Content moving up at velocity.y shows what lies below: the position (1 top, 0 bottom) goes down.</summary>
        void LateUpdate()
        {
            float scrollable = content == null ? 0f : content.sizeDelta.y - ((RectTransform)transform).sizeDelta.y;
            if (scrollable <= 0f) return;
            verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - velocity.y * Time.unscaledDeltaTime / scrollable);
        }
    }
}
