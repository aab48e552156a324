/*
 * Editor-created asset of animation settings that only holds data and plays nothing itself.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetLiveProfileThemeX", menuName = "ROMANCE/Create assetLiveProfileThemeX", order = 1)]
public class AssetLiveProfileTheme : ScriptableObject
{
	public int index;

	public List<Sprite> frames;

	public float frameChangeInterval = 0.08f;

	/// <summary>
	/// Defaults to -1, which matches no list index.
	/// </summary>
	public int pauseFrame = -1;

	public float pauseTime;

	public bool reverseDirection;
}
