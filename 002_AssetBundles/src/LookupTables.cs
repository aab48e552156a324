/*
 * Lazily fills a 128-slot array from a bundled JSON file, mapping collection number to first story
 * number; every getter and the shared instance return that same array.
 */
using System;
using SimpleJSON;


public class LookupTables
{
	private static LookupTables instance;

	private int[] indices;

	public int[] GetFirstStoryIndexMap()
	{
		LoadIndices();
		return indices;
	}

	public int[] GetFirstStoryIndexMapShared()
	{
		LoadIndices();
		return indices;
	}

	public int[] GetFirstStoryIndexMapLazy()
	{
		LoadIndices();
		return indices;
	}

	public LookupTables()
		: base()
	{
	}

	public static LookupTables FirstStoryIndexShared
	{
		get
		{
			if (instance == null)
			{
				instance = new LookupTables();
				instance.LoadIndices();
			}
			return instance;
		}
	}

	private void LoadIndices()
	{
		try
		{
			if (indices != null)
			{
				return;
			}
			// Assigned before parsing, so a failed load is never retried and leaves any slots not
			// yet set at -1.
			indices = new int[128];
			for (int i = 0; i < indices.Length; i++)
			{
				indices[i] = -1;
			}
			JSONArray asArray = JSONNode.Parse(PersistentFileHelper.ReadStreamingAssetFile("firstAnthologyStoryIndexCache.json"))["indices"].AsArray;
			for (int j = 0; j < asArray.Count; j++)
			{
				JSONObject asObject = asArray[j].AsObject;
				int num = asObject["a"].AsInt;
				// Entries whose "a" falls outside 0 to 127 are skipped, and a repeated "a" keeps
				// the later value.
				if (num >= 0 && num < indices.Length)
				{
					indices[num] = asObject["find"].AsInt;
				}
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}
}
