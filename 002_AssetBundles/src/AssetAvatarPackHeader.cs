/*
 * Defines a ScriptableObject asset, created from an editor menu, holding one integer.
 */
using AssetBundles;
using UnityEngine;

[CreateAssetMenu(fileName = "assetAvatarPackHeader", menuName = "ROMANCE/Create assetAvatarPackHeader", order = 1)]
public class AssetAvatarPackHeader : ScriptableObject
{
    /// <summary>
    /// Serialized by Unity with the asset; defaults to zero until set.
    /// </summary>
    public int index;
}
