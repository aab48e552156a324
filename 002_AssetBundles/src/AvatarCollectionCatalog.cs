/*
 * Keeps a lazily filled list of StatusFlags entries parsed from the
 * avatarCollectionsSettingsBalance text asset on AssetsManager.Instance2.lobbyDataAsset, and
 * answers lookups by each entry's Level. Every public lookup except FindEntryByIdChecked checks
 * isLoaded and, when it is false, calls one private loader; FindEntryByIdChecked always calls its
 * loader. Each loader clears the shared Entries list, parses the whole
 * asset text with SimpleJSON and turns one named array into entries. The lookup then scans Entries
 * in order, from index 0 or index 1, and returns the first entry whose Level equals the requested
 * id, or null. All loaders share Entries and isLoaded, so the loader that ran last decides what
 * every later lookup sees.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class AvatarCollectionCatalog {
	/// <summary>
	/// Shared by every lookup and rewritten in place by every loader; it is public, so outside code
	/// can read or change it between calls. Order follows the JSON rows, and lookups return the
	/// first match, so when two entries share a Level the earlier row wins.
	/// </summary>
	public List<StatusFlags> Entries = new List<StatusFlags>();
	/// <summary>
	/// Guards loading in every lookup but FindEntryByIdChecked. A loader that sets it true stops
	/// those later lookups from loading, whichever loader they would have used. A loader that
	/// leaves it false is run again
	/// on each call through a lookup that reaches it.
	/// </summary>
	bool isLoaded = false;

	/// <summary>
	/// Leaves Entries empty; nothing is parsed until the first lookup.
	/// </summary>
	public AvatarCollectionCatalog() {
	}
	/// <summary>
	/// Loads through LoadBalanceSection only while isLoaded is false, then scans every entry.
	/// Example: with Entries levels [2, 5, 5], id 5 returns the entry at index 1; an empty list or
	/// no match returns null.
	/// </summary>
	public StatusFlags FindEntryById(int id) {
		if (!isLoaded) {
			LoadBalanceSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Same scan as FindEntryById, but it loads through LoadSmsrcSection on every call, so the
	/// scanned entries always come from that section.
	/// </summary>
	public StatusFlags FindEntryByIdChecked(int id) {
		LoadSmsrcSection ();
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Starts the scan at index 1, so the first entry is never returned. Example: with levels [4,
	/// 7, 4], id 4 returns the entry at index 2; with [4, 7], id 4 gives null.
	/// </summary>
	public StatusFlags FindEntryByIdFromSecond(int id) {
		if (!isLoaded) {
			LoadSmsrcSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadNnnSection leaves isLoaded false, so until some other loader sets it, every call here
	/// clears and reparses the asset before the full scan.
	/// </summary>
	public StatusFlags FindEntryByIdScanAfterRefresh(int id) {
		if (!isLoaded) {
			LoadNnnSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadCurrencySection keeps isLoaded false, so each call reparses the whole text before
	/// scanning from index 0.
	/// </summary>
	public StatusFlags FindEntryByIdRefreshedAll(int id) {
		if (!isLoaded) {
			LoadCurrencySection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadDecimalSection builds entries from row 0 onward and keeps isLoaded false; this scan
	/// skips index 0, so the entry from the array's first row is never returned here.
	/// </summary>
	public StatusFlags FindEntryByIdFromSecondReload(int id) {
		if (!isLoaded) {
			LoadDecimalSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Shares LoadDecimalSection with FindEntryByIdFromSecondReload but scans from index 0, so the
	/// entry from the first row can match here and not there.
	/// </summary>
	public StatusFlags FindEntryByIdScanFromFirst(int id) {
		if (!isLoaded) {
			LoadDecimalSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Same path as FindEntryByIdRefreshedAll: a reload through LoadCurrencySection while isLoaded
	/// is false, then a full scan.
	/// </summary>
	public StatusFlags FindEntryByIdScanAll(int id) {
		if (!isLoaded) {
			LoadCurrencySection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadSmsrcSection starts at row 1 and this scan starts at entry 1, so the first two rows are
	/// never found. Example: rows with levels [1, 2, 3] give entries [2, 3], and only id 3 can
	/// match.
	/// </summary>
	public StatusFlags FindEntryByIdScanFromSecond(int id) {
		if (!isLoaded) {
			LoadSmsrcSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Both LoadTrSection and this scan skip their first element, so an array of n rows yields at
	/// most n - 2 findable entries, and none when n is 1 or 2.
	/// </summary>
	public StatusFlags FindEntryByIdFromSecondCached(int id) {
		if (!isLoaded) {
			LoadTrSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Same double skip with LoadCurrencyFocusSection: with three rows, rows 1 and 2 become entries
	/// 0 and 1, and only entry 1 is compared.
	/// </summary>
	public StatusFlags FindEntryByIdFromSecondPending(int id) {
		if (!isLoaded) {
			LoadCurrencyFocusSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadOkSection keeps isLoaded false and starts at row 1; the scan then skips entry 0 as well.
	/// </summary>
	public StatusFlags FindEntryByIdEnsuredFromSecondAlt(int id) {
		if (!isLoaded) {
			LoadOkSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadPlaceholderSection reads from row 1 and keeps isLoaded false, so this reloads on each
	/// call and skips both the first row and the first entry.
	/// </summary>
	public StatusFlags FindEntryByIdFromSecondCatalog(int id) {
		if (!isLoaded) {
			LoadPlaceholderSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadEnvironmentsSection sets isLoaded true, so after the first call here no lookup loads
	/// again; the scan skips entry 0.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsSecond(int id) {
		if (!isLoaded) {
			LoadEnvironmentsSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Reloads through LoadPSection while isLoaded is false, then compares every entry.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlots(int id) {
		if (!isLoaded) {
			LoadPSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Behaves exactly like FindEntryByIdCatalogSlots: same loader, same full scan.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsRefresh(int id) {
		if (!isLoaded) {
			LoadPSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadSketchViewSection sets isLoaded true, so its entries stay for all later lookups; this
	/// scan includes index 0.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsPending(int id) {
		if (!isLoaded) {
			LoadSketchViewSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadWshcdsSection keeps isLoaded false and starts at row 1, then the full scan runs over
	/// what it built.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogAll(int id) {
		if (!isLoaded) {
			LoadWshcdsSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadBalanceSection sets isLoaded true, so whichever lookup calls it first fixes Entries for
	/// all others.
	/// </summary>
	public StatusFlags FindEntryByIdEnsureHeader(int id) {
		if (!isLoaded) {
			LoadBalanceSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadSpacingSection sets isLoaded true and skips row 0; the full scan covers every entry it
	/// produced.
	/// </summary>
	public StatusFlags FindEntryByIdPendingAll(int id) {
		if (!isLoaded) {
			LoadSpacingSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadQuotedSection keeps isLoaded false, so every call here reparses before the full scan.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsAll(int id) {
		if (!isLoaded) {
			LoadQuotedSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Reloads through LoadDecimalSection and scans from index 1, the same as
	/// FindEntryByIdFromSecondReload.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsFromSecond(int id) {
		if (!isLoaded) {
			LoadDecimalSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadUnnamedSection builds from row 0 and keeps isLoaded false; this scan skips entry 0.
	/// </summary>
	public StatusFlags FindEntryByIdRefreshedFromSecond(int id) {
		if (!isLoaded) {
			LoadUnnamedSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadSmallItemsSection sets isLoaded true and skips row 0; the scan skips entry 0 too, so
	/// with four rows only two entries are compared.
	/// </summary>
	public StatusFlags FindEntryByIdEnsuredFromSecond(int id) {
		if (!isLoaded) {
			LoadSmallItemsSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Same loader and scan as FindEntryByIdCatalogSlotsSecond.
	/// </summary>
	public StatusFlags FindEntryByIdFromSecondLoaded(int id) {
		if (!isLoaded) {
			LoadEnvironmentsSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Loads through LoadBalanceSection when needed, then compares every entry.
	/// </summary>
	public StatusFlags FindEntryByIdEnsuredFirst(int id) {
		if (!isLoaded) {
			LoadBalanceSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Behaves like FindEntryById: LoadErrorTitleSection, then a full scan.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsStarted(int id) {
		if (!isLoaded) {
			LoadErrorTitleSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadCancelSection sets isLoaded true and builds from row 0; this scan skips entry 0, so the
	/// first row's entry is never returned.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsFinal(int id) {
		if (!isLoaded) {
			LoadCancelSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadCutSection keeps isLoaded false and builds from row 0; the scan from index 1 leaves the
	/// first row unreachable.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsFresh(int id) {
		if (!isLoaded) {
			LoadCutSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Shares LoadUnnamedSection with FindEntryByIdRefreshedFromSecond but scans from index 0, so
	/// the first row's entry can match here.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogFromSecond(int id) {
		if (!isLoaded) {
			LoadUnnamedSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Loads through LoadBalanceSection when needed, then a full scan.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogRows(int id) {
		if (!isLoaded) {
			LoadBalanceSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// LoadBlankSection starts at row 1 and keeps isLoaded false; skipping entry 0 as well means
	/// the first two rows never match.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogRowsFromSecond(int id) {
		if (!isLoaded) {
			LoadBlankSection ();
		}
		for (int i = 1; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Same path as FindEntryByIdCatalogRows.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsEager(int id) {
		if (!isLoaded) {
			LoadBalanceSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Shares LoadPlaceholderSection with FindEntryByIdFromSecondCatalog but includes entry 0 in
	/// the scan.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsLazy(int id) {
		if (!isLoaded) {
			LoadPlaceholderSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Same path as FindEntryByIdCatalogSlotsPending.
	/// </summary>
	public StatusFlags FindEntryByIdCatalogSlotsOrdered(int id) {
		if (!isLoaded) {
			LoadSketchViewSection ();
		}
		for (int i = 0; i < Entries.Count; ++i) {
			if (Entries [i].Level == id) {
				return Entries [i];
			}
		}
		return null;
	}
	/// <summary>
	/// Leaves isLoaded false, so lookups that use it reparse on every call until another loader
	/// sets the flag. It starts at row 1: an array of four rows adds three entries.
	/// </summary>
	void LoadPlaceholderSection() {
		isLoaded = false;
		// Clearing before the null check means a missing asset leaves Entries empty rather than
		// holding a previous loader's entries.
		Entries.Clear ();
		try {
			// With no asset, the load ends with an empty list, and every lookup returns null.
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			// The whole asset text is parsed on each call, though only one named array is read
			// from it.
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["XXX"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				// Level is the only field lookups compare against.
				entry.Level = row ["OnPopupStoryRestartManagerRestartChapter"].AsInt;
				entry.Active = row ["Choose a look"].AsInt == 1;
				// Enabled is assigned only when the tested key is present in the row; otherwise it
				// keeps whatever value a new StatusFlags starts with. Presence is tested on one
				// key and the value is read from another.
				if (row ["OnConsumeEnergySuccess"] != null) {
					entry.Enabled = row ["ok"].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Sets isLoaded true before parsing, so even an empty or failed load is final and later
	/// lookups scan whatever it left. Rows start at index 1.
	/// </summary>
	void LoadSmsrcSection() {
		isLoaded = true;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["smsrc"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["XXX"].AsInt;
				// Active is true when the value is 0, the reverse of loaders that compare with 1;
				// a row holding 1 gives Active false here.
				entry.Active = row ["liveeventstitles"].AsInt == 0;
				if (row ["<align=\"center\"><alpha=#88>"] != null) {
					entry.Enabled = row ["NEWSAVE: Retrieving additional "].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Reads the array stored under the same name as the asset field, from row 0, and sets isLoaded
	/// true, so after it runs no lookup loads again.
	/// </summary>
	void LoadBalanceSection() {
		isLoaded = true;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["avatarCollectionsSettingsBalance"].AsArray;
			int count = rows.Count;
			for (int i = 0; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["aind"].AsInt;
				// Both flags are true only for the value 1; 0 or any other number gives false.
				entry.Active = row ["isa"].AsInt == 1;
				// Presence and value use the same key here, so a row without it keeps Enabled's
				// starting value, and a row with it gets true only for 1.
				if (row ["isad"] != null) {
					entry.Enabled = row ["isad"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and builds from row 0. Active is true for 0 while Enabled is true for
	/// 1, so a row holding 1 in both read keys gives Active false and Enabled true.
	/// </summary>
	void LoadCurrencySection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["USD "].AsArray;
			int count = rows.Count;
			for (int i = 0; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["yes"].AsInt;
				entry.Active = row ["sfxsparklesbundles"].AsInt == 0;
				if (row ["/"] != null) {
					entry.Enabled = row ["App42Manager.UpdateUrlPingManagerState(): urlPingManager.StartPing()"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false, reads from row 0, and treats 0 as true for both flags.
	/// </summary>
	void LoadDecimalSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["0.000"].AsArray;
			int count = rows.Count;
			for (int i = 0; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["OnCutsceneViewLobbyAssetBundleFolderInitializeSuccess"].AsInt;
				entry.Active = row ["mini"].AsInt == 0;
				if (row ["OnBackendRequestCollectGiftSuccess"] != null) {
					entry.Enabled = row ["_not_found"].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Sets isLoaded true and skips row 0; both flags are true only for 1.
	/// </summary>
	void LoadSpacingSection() {
		isLoaded = true;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["<space=0.0625em>"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["Scan distort"].AsInt;
				entry.Active = row ["msrc"].AsInt == 1;
				if (row ["timeoutwarning"] != null) {
					entry.Enabled = row ["p"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and starts at row 1. Active and the Enabled presence test read the same
	/// key, and both flags are true only for 0.
	/// </summary>
	void LoadQuotedSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["XXX"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["\""].AsInt;
				entry.Active = row [""].AsInt == 0;
				if (row [""] != null) {
					entry.Enabled = row ["CoverCard"].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and starts at row 1; Active is true for 1 but Enabled for 0.
	/// </summary>
	void LoadWshcdsSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["wshcds"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["p"].AsInt;
				entry.Active = row ["coverNew"].AsInt == 1;
				if (row ["errortitle"] != null) {
					entry.Enabled = row ["false"].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and starts at row 1; Active is true for 1, Enabled for 0.
	/// </summary>
	void LoadPSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["p"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["colcds"].AsInt;
				entry.Active = row ["cdnerror"].AsInt == 1;
				if (row [""] != null) {
					entry.Enabled = row ["a_web"].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and builds from row 0, so with three rows three entries are added; both
	/// flags are true only for 1.
	/// </summary>
	void LoadCutSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["cut"].AsArray;
			int count = rows.Count;
			for (int i = 0; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["1"].AsInt;
				entry.Active = row [""].AsInt == 1;
				if (row ["{year}"] != null) {
					entry.Enabled = row ["Asset bundle assets destroyed:"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and starts at row 1; both flags are true only for 1.
	/// </summary>
	void LoadBlankSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) [""].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["ok"].AsInt;
				entry.Active = row ["CLIENT.SCREEN.REWARD."].AsInt == 1;
				if (row ["sto"] != null) {
					entry.Enabled = row ["delay"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Sets isLoaded true and builds from row 0. Active is true for 0 and Enabled for 1.
	/// </summary>
	void LoadErrorTitleSection() {
		isLoaded = true;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["errortitle"].AsArray;
			int count = rows.Count;
			for (int i = 0; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row [""].AsInt;
				entry.Active = row ["avts2"].AsInt == 0;
				if (row ["vhspause"] != null) {
					entry.Enabled = row ["AnthologySave.SetAvatarIndex(), unsupported wardrobe index:"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Sets isLoaded true and starts at row 1; Active is true for 0, Enabled for 1.
	/// </summary>
	void LoadEnvironmentsSection() {
		isLoaded = true;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["storyAssetPackManager[i].environmentsFrontList[j] is null!"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["ProfileItem2._UnloadUnusedAssetsAfterPublicProfileThemeTrim(): unloading unused assets after the theme trim"].AsInt;
				entry.Active = row ["holdontitle"].AsInt == 0;
				if (row ["NEWSAVE: Warning: Missing anthology save data, yet story save data ("] != null) {
					entry.Enabled = row ["no"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and starts at row 1; Active is true for 1, Enabled for 0.
	/// </summary>
	void LoadCurrencyFocusSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["OnApplicationFocusNeedToUpdateCurrency"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["hoursshort"].AsInt;
				entry.Active = row ["lngfe"].AsInt == 1;
				if (row ["Custom code returned an empty response array! This is not possible."] != null) {
					entry.Enabled = row [": "].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and starts at row 1; Active is true for 1, Enabled for 0.
	/// </summary>
	void LoadOkSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["ok"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["common"].AsInt;
				entry.Active = row ["MORPH_WIPE"].AsInt == 1;
				if (row [""] != null) {
					entry.Enabled = row ["Critical error, could not load asset bundle:"].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and builds from row 0; Active is true for 1, Enabled for 0.
	/// </summary>
	void LoadUnnamedSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) [""].AsArray;
			int count = rows.Count;
			for (int i = 0; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row [""].AsInt;
				entry.Active = row ["$AVATARUNLOCK"].AsInt == 1;
				if (row ["energyhinttitle"] != null) {
					entry.Enabled = row ["OnEmailSubscribeSuccess"].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Sets isLoaded true and starts at row 1; both flags are true only for 1.
	/// </summary>
	void LoadSmallItemsSection() {
		isLoaded = true;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["\nsmallItemsParents="].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["stats"].AsInt;
				entry.Active = row ["XXX"].AsInt == 1;
				if (row ["CLIENT.SCREEN.REWARD."] != null) {
					entry.Enabled = row ["OnBackendGetSketchesBalanceSuccess"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and builds from row 0; both flags are true only for 0, so a row holding
	/// 1 gives false for each.
	/// </summary>
	void LoadNnnSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["NNN"].AsArray;
			int count = rows.Count;
			for (int i = 0; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["importanttitle"].AsInt;
				entry.Active = row ["OnLoungePremiumChoiceSuccess"].AsInt == 0;
				if (row ["OnGooglePlayServicesLoginFailed"] != null) {
					entry.Enabled = row [" (lgbtq hidden)"].AsInt == 0;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogException3 (e);
		}
	}
	/// <summary>
	/// Keeps isLoaded false and starts at row 1; both flags are true only for 1.
	/// </summary>
	void LoadTrSection() {
		isLoaded = false;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["tr"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["stats"].AsInt;
				entry.Active = row ["flame"].AsInt == 1;
				if (row ["pmtfailed"] != null) {
					entry.Enabled = row ["OnBackendRequestFriendRejectSuccess"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Sets isLoaded true and starts at row 1; both flags are true only for 1.
	/// </summary>
	void LoadSketchViewSection() {
		isLoaded = true;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["OnSketchViewLeft"].AsArray;
			int count = rows.Count;
			for (int i = 1; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row [""].AsInt;
				entry.Active = row ["importanttitle"].AsInt == 1;
				if (row [""] != null) {
					entry.Enabled = row ["lobby"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
	/// <summary>
	/// Sets isLoaded true and builds from row 0; Active is true for 0, Enabled for 1.
	/// </summary>
	void LoadCancelSection() {
		isLoaded = true;
		Entries.Clear ();
		try {
			if (null == AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance) {
				return;
			}
			JSONArray rows = JSONNode.Parse (AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance.text) ["cancel"].AsArray;
			int count = rows.Count;
			for (int i = 0; i < count; ++i) {
				JSONObject row = rows [i].AsObject;
				StatusFlags entry = new StatusFlags ();
				entry.Level = row ["dceoiv"].AsInt;
				entry.Active = row [" "].AsInt == 0;
				if (row ["fdata"] != null) {
					entry.Enabled = row ["Critical error, could not load asset bundle:"].AsInt == 1;
				}
				Entries.Add (entry);
			}
		} catch (Exception e) {
			GameUtils.LogExceptionWithPrefix (e);
		}
	}
}
