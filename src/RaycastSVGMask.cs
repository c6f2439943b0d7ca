/*
 * Filters raycasts on an SVGImage by texel alpha. The hit point is moved to bottom-left rect
 * coordinates and mapped onto the texture rect, sliced or linearly by the image type. It counts as
 * a hit only where alpha is above zero.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(SVGImage))]
public class RaycastSVGMask : MonoBehaviour, ICanvasRaycastFilter
{
    private SVGImage _image;
    private Sprite _sprite;

    public Sprite sprite;

    void Start()
    {
        _image = GetComponent<SVGImage>();
        // The sprite is copied only here, so later changes to the sprite field are not seen. The
        // SVGImage's own sprite is never used.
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
        switch (_image.type)
        {
            case SVGImage.Type.Sliced:
                Vector4 border = _sprite.border;
                if (p.x < border.x)
                    x = Mathf.FloorToInt(r.x + p.x);
                else if (p.x > (r2.width - border.z))
                    x = Mathf.FloorToInt(r.x + r.width - (r2.width - p.x));
                else
                    x = Mathf.FloorToInt(r.x + border.x + ((p.x - border.x) / (r2.width - border.x - border.z) * (r.width - border.x - border.z)));

                // This mirrors the horizontal mapping. With rect height 200, a 50-high texture
                // rect and 10-texel borders, p.y 195 lies in the top border and reads row r.y +
                // 45.
                if (p.y < border.y)
                    y = Mathf.FloorToInt(r.y + p.y);
                else if (p.y > (r2.height - border.w))
                    y = Mathf.FloorToInt(r.y + r.height - (r2.height - p.y));
                else
                    y = Mathf.FloorToInt(r.y + border.y + ((p.y - border.y) / (r2.height - border.y - border.w) * (r.height - border.y - border.w)));
                break;

            case SVGImage.Type.Simple:
            default:
                // The mapping is linear: p.y 25 in a 100-high rect over a 32-high texture rect
                // reads row r.y + 8.
                x = Mathf.FloorToInt(r.x + r.width * p.x / r2.width);
                y = Mathf.FloorToInt(r.y + r.height * p.y / r2.height);
                break;
        }

        try
        {
            // An unreadable texture throws here. The filter logs the error, destroys itself and
            // returns false for this call.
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
