using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal ScrollRect to one of its screens: setScreen eases to it and then reports the
/// screen through onScreenChanged; setScreenImmediately jumps there.
/// </summary>
public class ScrollRectSnapHelper : MonoBehaviour
{
    [System.Serializable]
    public class ScreenEvent : UnityEvent<int> { }

    public ScrollRect ScrollRect;
    public int screens = 1;
    public float snapSpeed = 4f;
    public ScreenEvent onScreenChanged = new ScreenEvent();

    public bool Animated { get; private set; }

    private int target;

    public void setScreen(int index)
    {
        target = index;
        Animated = true;
    }

    public void setScreenImmediately(int index)
    {
        Cancel();
        ScrollRect.normalizedPosition = new Vector2(position(index), ScrollRect.normalizedPosition.y);
    }

    public void Cancel()
    {
        Animated = false;
    }

    void Update()
    {
        if (!Animated)
        {
            return;
        }
        Vector2 pos = ScrollRect.normalizedPosition;
        // Stops on the frame after the one that reached the screen, so that frame is shown too.
        if (pos.x == position(target))
        {
            Animated = false;
            onScreenChanged.Invoke(target);
            return;
        }
        pos.x = Mathf.MoveTowards(pos.x, position(target), snapSpeed * Time.unscaledDeltaTime);
        ScrollRect.normalizedPosition = pos;
    }

    float position(int index)
    {
        return screens > 1 ? (float)index / (screens - 1) : 0f;
    }
}
