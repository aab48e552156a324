/*
 * Keeps one shared static list of ItemList objects, one per JSON text asset, and finds a list by
 * matching its LastValue against an id. Loading happens once: both loaders return early while the
 * list holds anything, so callers must pass reload or clear first to replace the data. The lookups
 * differ only in where the scan starts and which ItemList query they return, and each returns null
 * when nothing matches.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class SketchRegistry
{
	/// <summary>
	/// The scan starts at index 1, so the list from the first asset is never matched. The first
	/// later list whose LastValue equals id wins.
	/// </summary>
	public static List<TextEntryRecord> FindFramesFromIndexOne(int id, AnthologySave2 save = null)
	{
		for (int i = 1; i < SketchRegistry.itemLists.Count; i++)
		{
			if (SketchRegistry.itemLists[i].LastValue == id)
			{
				return SketchRegistry.itemLists[i].SelectAllItemsByKey(save);
			}
		}
		return null;
	}

	/// <summary>
	/// Scans from index 0 and returns the tag-filtered items of the first match.
	/// </summary>
	public static List<TextEntryRecord> FindAllFrames(int id, AnthologySave2 save = null)
	{
		for (int i = 0; i < SketchRegistry.itemLists.Count; i++)
		{
			if (SketchRegistry.itemLists[i].LastValue == id)
			{
				return SketchRegistry.itemLists[i].FilterAllItemsByTag(save);
			}
		}
		return null;
	}

	/// <summary>
	/// Also skips index 0, but returns the key-filtered items instead of the key-selected ones.
	/// </summary>
	public static List<TextEntryRecord> FindFramesAfterFirst(int id, AnthologySave2 save = null)
	{
		for (int i = 1; i < SketchRegistry.itemLists.Count; i++)
		{
			if (SketchRegistry.itemLists[i].LastValue == id)
			{
				return SketchRegistry.itemLists[i].FilterAllItemsByKey(save);
			}
		}
		return null;
	}

	/// <summary>
	/// These five checks are equivalent, and a list added by either loader counts.
	/// </summary>
	public static bool HasFrames()
	{
		return SketchRegistry.itemLists.Count > 0;
	}

	public static bool IsLoaded()
	{
		return SketchRegistry.itemLists.Count > 0;
	}

	public static bool HasAnyFrames()
	{
		return SketchRegistry.itemLists.Count > 0;
	}

	public static bool FramesAvailable()
	{
		return SketchRegistry.itemLists.Count > 0;
	}

	public static bool HasSidFrames()
	{
		return SketchRegistry.itemLists.Count > 0;
	}

	/// <summary>
	/// With reload false, a populated registry is left as it is and the assets are ignored. Each
	/// asset must parse to a JSON object, or the cast throws.
	/// </summary>
	public static void LoadSketchFrames(List<TextAsset> assets, bool reload = false)
	{
		if (reload)
		{
			SketchRegistry.ClearCache();
		}
		if (SketchRegistry.IsLoaded())
		{
			return;
		}
		for (int i = 0; i < assets.Count; i++)
		{
			JSONObject jsonobject = (JSONObject)JSON.Parse(assets[i].text);
			ItemList item = new ItemList();
			item.LoadAllItemsNested(jsonobject["sketchFrames"].AsArray);
			SketchRegistry.itemLists.Add(item);
		}
	}

	/// <summary>
	/// Parsing starts at asset index 1, so two assets yield one list. It reads the sid array and
	/// shares the same list and early return as LoadSketchFrames.
	/// </summary>
	public static void LoadSidFrames(List<TextAsset> assets, bool reload = false)
	{
		if (reload)
		{
			SketchRegistry.ClearSidFrames();
		}
		if (SketchRegistry.HasFrames())
		{
			return;
		}
		for (int i = 1; i < assets.Count; i++)
		{
			JSONObject jsonobject = (JSONObject)JSON.Parse(assets[i].text);
			ItemList item = new ItemList();
			item.LoadItemsSkipFirstTagged(jsonobject["sid"].AsArray);
			SketchRegistry.itemLists.Add(item);
		}
	}

	/// <summary>
	/// Every clearing method empties the same shared list, so data from both loaders goes.
	/// </summary>
	public static void ResetFrames()
	{
		SketchRegistry.itemLists.Clear();
	}

	public static void ClearSidFrames()
	{
		SketchRegistry.itemLists.Clear();
	}

	public static List<TextEntryRecord> FindFrames(int id, AnthologySave2 save = null)
	{
		for (int i = 0; i < SketchRegistry.itemLists.Count; i++)
		{
			if (SketchRegistry.itemLists[i].LastValue == id)
			{
				return SketchRegistry.itemLists[i].SelectAllItemsByKey(save);
			}
		}
		return null;
	}

	public static void ClearCache()
	{
		SketchRegistry.itemLists.Clear();
	}

	public static void FlushFrames()
	{
		SketchRegistry.itemLists.Clear();
	}

	public static void DiscardFrames()
	{
		SketchRegistry.itemLists.Clear();
	}

	public static void ClearFrames()
	{
		SketchRegistry.itemLists.Clear();
	}

	/// <summary>
	/// This list is only appended to and cleared, never replaced. Its order follows asset order,
	/// which decides what index 0 holds.
	/// </summary>
	private static List<ItemList> itemLists = new List<ItemList>();
}
