/*
 * Editor-creatable asset pairing one avatar pack header with its list of avatar components.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetAvatarPackX", menuName = "ROMANCE/Create assetAvatarPackX", order = 1)]
public class AssetAvatarPack : ScriptableObject {
	public AssetAvatarPackHeader header;

    public List<AssetAvatarComponent> components;
}
