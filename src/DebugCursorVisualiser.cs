/*
 * Only stores two cursor textures, for normal and mouse-down states, and an offset.
 */
using UnityEngine;

public class DebugCursorVisualiser : MonoBehaviour
{
	public Texture2D normal;
	public Texture2D mouseDown;
	public Vector2 offset;
}
