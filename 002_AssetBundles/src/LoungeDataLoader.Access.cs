/*
 * Other names the story, header and splash pieces use for LoungeDataLoader's lookups; each calls
 * the one it stands for.
 */
public partial class LoungeDataLoader
{
	// The anthology shown by the story or lounge screen (-1 elsewhere: search every group).
	public static int GetActiveAnthologyIndex() { return GetAnthologyIndexOnScreen(); }
	public static int GetDefaultHubIndex() { return GetAnthologyIndexOnScreen(); }
	public static int GetDefaultMode() { return GetAnthologyIndexOnScreen(); }
	public static int PFEKCCGOPFP() { return GetAnthologyIndexOnScreen(); }

	// The lounge of an anthology (preview) index.
	public LoungeGroup GetGroup(int previewIndex) { return GetCategoryById(previewIndex); }
	public LoungeGroup GetGroupForAnthology(int previewIndex) { return GetCategoryById(previewIndex); }
	public LoungeGroup FindLoungeGroup(int previewIndex) { return GetCategoryById(previewIndex); }

	// A character of the lounges by its name.
	public NameRegistry GetItemCharacterAssetByGuid(string name) { return FindCharacterByName(name); }

	// An offer (look mapping) by its label.
	public ShopOfferRules FindMappingSource(string label, int groupIndex = -1) { return FindEntryByName(label, groupIndex); }

	// Whether an offer may be used (its lounge is free or the offer allows it).
	public bool IsUnlockedInHub(string label, int groupIndex = -1) { return IsEntryAllowed(label, groupIndex); }
	public bool IsShopCustomItemAvailableForCurrentClientPlatform(string label, int groupIndex = -1) { return IsEntryAllowed(label, groupIndex); }
	public bool JIBOHKFFCAC(string label, int groupIndex = -1) { return IsEntryAllowed(label, groupIndex); }
}
