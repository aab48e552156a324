/*
 * Creatable Unity asset that only holds the story's list of TextAssetCollection entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetTextPackX", menuName = "ROMANCE/Create assetTextPackX", order = 1)]
public class AssetTextPack : ScriptableObject
{
	public List<TextAssetCollection> textAssetsCollection;
}
