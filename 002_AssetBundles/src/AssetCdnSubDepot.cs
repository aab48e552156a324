/*
 * Serializable record pairing an AnthologyKind asset bundle folder with a CDN sub-depot id, set by
 * its constructor or by serialization.
 */
using System;
using UnityEngine.Serialization;

[Serializable]
public class AssetCdnSubDepot
{
    public AnthologyKind assetBundleFolder;
    public string subDepotId;

    public AssetCdnSubDepot(AnthologyKind assetBundleFolder,
        string subDepotId)
    {
        this.assetBundleFolder = assetBundleFolder;
        this.subDepotId = subDepotId;
    }
}
