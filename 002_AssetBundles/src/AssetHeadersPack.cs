/*
 * Asset that lists story anthologies and story headers, and holds two text assets with
 * recommendation and search balance data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetHeadersPack", menuName = "ROMANCE/Create assetHeadersPack", order = 1)]
public class AssetHeadersPack : ScriptableObject
{
	public List<AssetAnthology> anthologiesList;

	public List<AssetStoryHeader> storyHeadersList;

	public TextAsset recommendatioAlgorithmBalance;

	public TextAsset storiesSearchBalance;
}
