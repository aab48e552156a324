/*
 * Asset holding one avatar extension pack: a header plus a list of extensions.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName="assetAvatarExtensionPackX", menuName="ROMANCE/Create assetAvatarExtensionPackX", order=1)]
public class AssetAvatarExtensionPack : ScriptableObject
{
	public AssetAvatarPackHeader header;
	public List<AssetAvatarExtension> extensions;
}
