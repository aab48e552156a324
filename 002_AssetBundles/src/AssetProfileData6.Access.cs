/*
 * Other names the callers use for AssetProfileData6's thumbnail index lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AssetProfileData6 : ScriptableObject
{
    public bool Contains() { return HasLiveIndexList(); }

    public bool IsOnLiveStreamingMaintenance() { return HasLiveIndexList(); }

    public bool HasEventThemes() { return HasLiveIndexList(); }

    public bool HasGamePassThemes() { return HasLiveIndexList(); }

    public bool HasLiveProfileTheme(int eid) { return HasLiveIndexEntry(eid); }

    public List<int> ReturnAll() { return GetLiveIndices(); }

    public List<int> GetEventThemeIds() { return GetLiveIndices(); }

    public List<int> GetGamePassThemeIds() { return GetLiveIndices(); }

    public List<int> GetMainetenceLiveAvatarThemes() { return GetLiveIndices(); }
}
