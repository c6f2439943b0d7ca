// Stand-in for the engine's Sprite: a sprite cut from a texture (nothing is drawn).
namespace UnityEngine
{
    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, textureRect = rect, name = texture == null ? "" : texture.name };
        }
    }
}
