/*
 * ScriptableObject asset, made from the ROMANCE editor menu, that holds one pack of achievement
 * icons, found by its index.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetIconsPackX", menuName = "ROMANCE/Create assetIconsPackX", order = 1)]
public class AssetIconsPack : ScriptableObject
{
    public int index;
    public List<Sprite> achievements;
}
