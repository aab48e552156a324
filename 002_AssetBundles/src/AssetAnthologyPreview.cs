/*
 * Editor-created asset that pairs an anthology index with story thumbnail prefabs for previews.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "assetAnthologyXPreview", menuName = "ROMANCE/Create assetAnthologyXPreview", order = 1)]
public class AssetAnthologyPreview : ScriptableObject
{
	public int index;

	public GameObject[] storyThumbnailPrefabs;
}
