/*
 * Editor-created ScriptableObject that holds only an index for an anthology avatar header.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "assetAnthologyXAvatarHeader", menuName = "ROMANCE/Create assetAnthologyXAvatarHeader", order = 1)]
public class AssetAnthologyAvatarHeader : ScriptableObject
{
	public int index;
}
