/*
 * An asset-menu creatable depot that adds a list of sub-depots to AssetCdnDepot.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetCdnDepot2X", menuName = "ROMANCE/Create assetCdnDepot2X", order = 1)]
public class AssetCdnDepot2 : AssetCdnDepot
{
    public List<AssetCdnSubDepot> subDepots;
}
