/*
 * Accepts UI raycasts on an Image only over sprite texels whose alpha is above zero. The screen
 * point is turned into local rect space, moved to a bottom-left origin, mapped to a texel by image
 * type, and tested.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    private Image _image;
    private Sprite _sprite;

    public Sprite sprite;

    void Start()
    {
        _image = GetComponent<Image>();
        _sprite = sprite;
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // With no sprite assigned in the inspector, the Image's current sprite is read on each
        // call, so sprite swaps are followed.
        if (sprite == null)
            _sprite = _image.sprite;
        // A plain coloured image without a sprite is solid, so every point on it is a hit.
        if (_sprite == null)
            return true;

        RectTransform rectTransform = (RectTransform)transform;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out localPos);
        // Local points are relative to the pivot, so adding pivot × size gives a bottom-left
        // origin. In a 100-wide rect with pivot 0.5, local x -50 becomes 0.
        Vector2 p = new Vector2(localPos.x + rectTransform.pivot.x * rectTransform.rect.width,
                                localPos.y + rectTransform.pivot.y * rectTransform.rect.height);

        Rect r = _sprite.textureRect;
        Rect r2 = rectTransform.rect;
        int x = 0;
        int y = 0;
        switch (_image.type)
        {
            case Image.Type.Sliced:
                Vector4 border = _sprite.border;
                // Border points map one to one from the nearest edge, and the middle is stretched.
                // With rect width 300, a 100-wide texture rect and 20-texel side borders, p.x 160
                // maps to r.x + 20 + 140/260 × 60 ≈ r.x + 52.
                if (p.x < border.x)
                    x = Mathf.FloorToInt(r.x + p.x);
                else if (p.x > (r2.width - border.z))
                    x = Mathf.FloorToInt(r.x + r.width - (r2.width - p.x));
                else
                    x = Mathf.FloorToInt(r.x + border.x + ((p.x - border.x) / (r2.width - border.x - border.z) * (r.width - border.x - border.z)));

                if (p.y < border.y)
                    y = Mathf.FloorToInt(r.y + p.y);
                else if (p.y > (r2.height - border.w))
                    y = Mathf.FloorToInt(r.y + r.height - (r2.height - p.y));
                else
                    y = Mathf.FloorToInt(r.y + border.y + ((p.y - border.y) / (r2.height - border.y - border.w) * (r.height - border.y - border.w)));
                break;

            case Image.Type.Simple:
            default:
                // The rect scales linearly onto the texture rect: p.x 50 in a 200-wide rect over a
                // 64-wide texture rect reads column r.x + 16.
                x = Mathf.FloorToInt(r.x + r.width * p.x / r2.width);
                y = Mathf.FloorToInt(r.y + r.height * p.y / r2.height);
                break;
        }

        try
        {
            // GetPixel throws a UnityException for a texture that cannot be read from script. The
            // component then logs the error, removes itself and reports a miss.
            Color color = _sprite.texture.GetPixel(x, y);
            return color.a > 0;
        } catch (UnityException e)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled': " + e.ToString() );
            Destroy(this);
            return false;
        }
    }
}
