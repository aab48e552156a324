/*
 * Builds a cached list of explore-hub concepts from a JSON text asset and reads localized text
 * parts for a concept key. A data asset can be set once before the first load; otherwise the load
 * falls back to the lobby data asset held by AssetsManager.Instance2. The first call to
 * GetExploreConcepts or ListExploreConcepts runs the load, and every later call returns the same
 * shared Concepts list. The text readers split a localized string on the field separator and
 * return one trimmed part, or an empty string when there is none.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Loads the hub concepts from the lobby data's exploreBalance array and builds
/// the list of Options2 shown by the explore hub. Rows without an id or with a
/// repeated id are skipped, and story indices that are not numbers are logged
/// and left out.
/// </summary>
public class ExploreConceptCatalog
{
    public const string ExploreSectionKey = "explore";
	public const char FieldSeparator = '|';

	/// <summary>
	/// Set at the start of loading, so a load that fails or finds no asset is not tried again.
	/// </summary>
	private bool isLoaded;

	public System.Collections.Generic.List<Options2> Concepts = new System.Collections.Generic.List<Options2>();

	private TextAsset dataAsset;

	/// <summary>
	/// Only the first non-null asset is kept. The other IfUnset setters below work the same way, so
	/// whichever runs first wins.
	/// </summary>
	public void SetDataAssetIfUnset(TextAsset asset)
	{
		if (null == dataAsset)
		{
			dataAsset = asset;
		}
	}

	public void AssignDataAssetIfUnset(TextAsset asset)
	{
		if (null == dataAsset)
		{
			dataAsset = asset;
		}
	}

	public void ProvideDataAssetIfUnset(TextAsset asset)
	{
		if (null == dataAsset)
		{
			dataAsset = asset;
		}
	}

	public void BindDataAssetIfUnset(TextAsset asset)
	{
		if (null == dataAsset)
		{
			dataAsset = asset;
		}
	}

	public void InitDataAssetIfUnset(TextAsset asset)
	{
		if (null == dataAsset)
		{
			dataAsset = asset;
		}
	}

	public void SeedDataAssetIfUnset(TextAsset asset)
	{
		if (null == dataAsset)
		{
			dataAsset = asset;
		}
	}

	public void PresetDataAssetIfUnset(TextAsset asset)
	{
		if (null == dataAsset)
		{
			dataAsset = asset;
		}
	}

	public void DefaultDataAssetIfUnset(TextAsset asset)
	{
		if (null == dataAsset)
		{
			dataAsset = asset;
		}
	}

	public List<Options2> GetExploreConcepts()
	{
		if ( ! isLoaded )
		{
			LoadExploreConcepts();
		}

		return Concepts;
	}

	public List<Options2> ListExploreConcepts()
	{
		if ( ! isLoaded )
		{
			LoadExploreConcepts();
		}

		return Concepts;
	}

	/// <summary>
	/// Splits into at most two parts, so "A|B|C" gives part 0 "A" and part 1 "B|C". Returns null
	/// for an empty key, missing text, text ending in "_not_found", or a part index out of range.
	/// </summary>
	private static string ReadExplorePart(string key, LanguageCode language, int partIndex)
	{
		try
		{
			if (null == key || 0 == key.Length)
				return null;
			string text = AssetLookup.GetLocalizedString(key, ExploreSectionKey, language);
			if (null == text || 0 == text.Length || text.EndsWith("_not_found"))
				return null;
			string[] parts = text.Split(new char[]{FieldSeparator}, 2);
			if (partIndex < 0 || partIndex >= parts.Length)
				return null;

			return parts[partIndex].Trim();
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
			return null;
		}		
	}

	/// <summary>
	/// Turns a null or empty part into "", so callers never get null.
	/// </summary>
	public string ReadExplorePartZero(string key, LanguageCode language)
	{
		try
		{
			string part = ReadExplorePart(key, language, 0);
			if (null != part && part.Length > 0)
			{
				return part;
			}			
				
			return "";
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
			return "";
		}			
	}

	public string ReadExplorePartOne(string key, LanguageCode language)
	{
        try
		{
			string part = ReadExplorePart(key, language, 1);
			if (null != part && part.Length > 0)
			{
				return part;
			}			
				
			return "";
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
			return "";
		}			
	}

	private void LoadExploreConcepts()
	{
		isLoaded = true;

		// Clearing first means a failed parse leaves only the rows added before the exception.
		Concepts.Clear();
		try
		{
			TextAsset asset = dataAsset;
			// An asset set through the setters takes priority over the lobby data asset.
			if (null == asset && null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset)
			{
				asset = AssetsManager.Instance2.lobbyDataAsset.exploreBalance;
			}
			if (null == asset)
				return;

            // The cast throws if the root is not an object. The catch below logs it and keeps the
            // list empty.
            JSONObject root = (JSONObject)JSONNode.Parse(asset.text);
            JSONArray rows = root["exploreBalance"].AsArray;
			List<string> seenIds = new List<string>();
			int storySlotCount = 0;

			for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
			{
				JSONObject row = rows[rowIndex].AsObject;
				Options2 concept = new Options2();

				string id = (string)row["id"];
				if (null == id || 0 == id.Trim().Length)
				{
					GameUtils.LogDebugIfEnabled("ExploreHub.Populate() - row " + rowIndex.ToString() + " has no id, skipping");
					continue;
				}

				concept.Title = id.Trim();
				// Ids are compared after trimming, so " a" and "a" count as the same id.
				if (seenIds.Contains(concept.Title))
				{
					GameUtils.LogDebugIfEnabled("ExploreHub.Populate() - concept " + concept.Title + " appears twice, keeping the first row");
					continue;
				}

				seenIds.Add(concept.Title);

				concept.Capacity = row["w"].AsInt;
				// A weight outside 1 to 9, for example 0 or 12, is replaced by 4.
				if (concept.Capacity < 1 || concept.Capacity > 9)
				{
					concept.Capacity = 4;
				}
				// Each flag is true only when its value is exactly 1, so 2 counts as false.
				concept.IsVisible = 1 == row["en"].AsInt;
				concept.IsEnabled = 1 == row["lg"].AsInt;
				concept.IsReady = 1 == row["sp"].AsInt;
				concept.RetryCount = row["grp"].AsInt;
				concept.Limit = row["ord"].AsInt;

				string indicesText = (string)row["aind"];
				if (null != indicesText && indicesText.Trim().Length > 0)
				{
					// For "3, 5,x,3" this keeps 3 and 5, logs "x" and drops the second 3.
					string[] parts = indicesText.Split(',');

					for (int partIndex = 0; partIndex < parts.Length; partIndex++)
					{
						int anthologyIndex = -1;
						if (!int.TryParse(parts[partIndex].Trim(), out anthologyIndex))
							GameUtils.LogDebugIfEnabled("ExploreHub.Populate() - concept " + concept.Title + ": '" + parts[partIndex] + "' is not an anthology index, skipping");
						else if (!concept.Values.Contains(anthologyIndex))
							concept.Values.Add(anthologyIndex);
					}
				}

				// The slot total counts story indices after duplicates are removed, summed over
				// the concepts that were kept.
				storySlotCount += concept.Values.Count;			
			
				Concepts.Add(concept);
			}
						
			GameUtils.LogDebugIfEnabledFlag("ExploreHub.Populate() - " + Concepts.Count.ToString() + " concept(s), " + storySlotCount.ToString() + " story slots");
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}		
	}
}
