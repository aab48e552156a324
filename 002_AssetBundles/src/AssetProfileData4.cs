/*
 * ScriptableObject asset, made from the ROMANCE editor menu, that holds a list of wheel star
 * sprites.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetProfileData4", menuName = "ROMANCE/Create assetProfileData4", order = 1)]
public class AssetProfileData4 : ScriptableObject
{
    public List<Sprite> wheelStarsSprites;
}
