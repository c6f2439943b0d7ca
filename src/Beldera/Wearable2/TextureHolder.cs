/*
 * Keeps the latest composited cloth texture in static fields, along with the local time it was
 * stored.
 */
using UnityEngine;

namespace Beldera.Wearable2
{
	public static class TextureHolder
	{
		public static System.DateTime savedTime;
		public static RenderTexture texture;

		public static void updateTexture(RenderTexture texture)
		{
			savedTime = System.DateTime.Now;
			TextureHolder.texture = texture;
		}
	}
}
