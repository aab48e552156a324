/*
 * Asset created from the editor's Create menu that holds serialized lists of anthologies and story
 * headers.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetHeadersPack2", menuName = "ROMANCE/Create assetHeadersPack2", order = 1)]
public class AssetHeadersPack2 : ScriptableObject
{
    public List<AssetAnthology> anthologiesList;
    public List<AssetStoryHeader> storyHeadersList;    
}
