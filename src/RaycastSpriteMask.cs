/*
 * Lets raycasts hit any RectTransform only where the inspector sprite has a texel with alpha above
 * zero. The rect maps linearly onto the sprite's texture rect, without slicing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class RaycastSpriteMask : MonoBehaviour, ICanvasRaycastFilter
{
    private Sprite _sprite;

    public Sprite sprite;

    void Start()
    {
        _sprite = sprite;
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        RectTransform rectTransform = (RectTransform)transform;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out localPos);
        Vector2 p = new Vector2(localPos.x + rectTransform.pivot.x * rectTransform.rect.width,
                                localPos.y + rectTransform.pivot.y * rectTransform.rect.height);

        Rect r = _sprite.textureRect;
        Rect r2 = rectTransform.rect;
        int x = 0;
        int y = 0;
        // For example, a 200×100 rect over a 64×32 texture rect at (32, 0) maps the point (100,
        // 50) to texel (64, 16).
        x = Mathf.FloorToInt(r.x + r.width * p.x / r2.width);
        y = Mathf.FloorToInt(r.y + r.height * p.y / r2.height);

        try
        {
            // An unreadable texture throws here; the filter then logs, removes itself and reports
            // a miss.
            Color color = _sprite.texture.GetPixel(x, y);
            return color.a > 0;
        }
        catch (UnityException e)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled': " + e.ToString());
            Destroy(this);
            return false;
        }
    }
}
