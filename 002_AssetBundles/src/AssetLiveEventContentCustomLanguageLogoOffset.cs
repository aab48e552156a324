/*
 * Serializable logo position offsets tied to one language string.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetLiveEventContentCustomLanguageLogoOffset
{
	public int logoOffsetX;

	public int logoOffsetY;

	public string language = "";
}
