/*
 * Loads a Texture2D from Unity Resources by path, logging a warning and returning null when none
 * is found.
 */
using UnityEngine;

namespace VideoGlitches
{
	public static class TextureLoader
	{
		public static Texture2D LoadTexture(string path)
		{
			Texture2D texture2D = Resources.Load<Texture2D>(path);
			if (texture2D == null)
			{
				Debug.LogWarning(string.Format("Texture '{0}' not found in 'Resources/Textures' folder.", path));
			}
			return texture2D;
		}
	}
}
