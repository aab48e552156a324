/*
 * Builds the franchise list from a JSON balance asset and answers lobby lookups of franchise names
 * and descriptions. Loading is lazy: the first call to a lookup or to GetFranchiseEntries parses
 * the asset once into Entries, and later calls reuse that list. Every asset setter stores its
 * argument only while no asset is held, so the first non-null asset passed in is the one used. It
 * must be set before the first lookup, because loading never runs again. The name and description
 * share one localized string per franchise id, split on Separator.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class FranchiseRepository
{
	/// <summary>
	/// Keeps the first non-null asset and ignores later ones; the same rule holds for every other
	/// asset setter here.
	/// </summary>
	public void SetDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void AssignDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	/// <summary>
	/// Loads on first use, then does a linear search on SelectedIndex (the fid) and returns null
	/// when no entry matches.
	/// </summary>
	public SelectionTracker FindFranchiseEntry(int franchiseId)
	{
		if (!this.isLoaded)
		{
			this.LoadFranchises();
		}
		for (int i = 0; i < this.Entries.Count; i++)
		{
			if (this.Entries[i].SelectedIndex == franchiseId)
			{
				return this.Entries[i];
			}
		}
		return null;
	}

	public void ApplyDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void BindDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void AttachDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	/// <summary>
	/// Returns the text after the first Separator, or an empty string if the franchise is not
	/// loaded, the string is missing, or there is no separator.
	/// </summary>
	public string ResolveNameToken(int franchiseId, LanguageCode language)
	{
		try
		{
			SelectionTracker franchise = this.FindFranchiseEntry(franchiseId);
			if (franchise == null)
			{
				return "";
			}
			string text = FranchiseRepository.GetFranchiseToken(franchiseId, language, 1);
			if (text != null && text.Length > 0)
			{
				return text;
			}
			return "";
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return "";
	}

	public void UseDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void ProvideDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void ProvideFallbackAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public SelectionTracker FindFranchiseEntryAlt(int franchiseId)
	{
		if (!this.isLoaded)
		{
			this.LoadFranchises();
		}
		for (int i = 0; i < this.Entries.Count; i++)
		{
			if (this.Entries[i].SelectedIndex == franchiseId)
			{
				return this.Entries[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Splitting into at most two parts keeps any later separators in the second token, so "A|B|C"
	/// gives "A" for index 0 and "B|C" for index 1.
	/// </summary>
	private static string GetFranchiseToken(int franchiseId, LanguageCode language, int tokenIndex)
	{
		try
		{
			string text = AssetLookup.GetLocalizedString(franchiseId.ToString(), Franchises, language);
			// A null or empty result, or one ending in _not_found, counts as missing and returns
			// null.
			if (text == null || text.Length == 0 || text.EndsWith("_not_found"))
			{
				return null;
			}
			string[] array = text.Split(new char[]
			{
				Separator
			}, 2);
			if (tokenIndex < 0 || tokenIndex >= array.Length)
			{
				return null;
			}
			return array[tokenIndex].Trim();
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return null;
	}

	public void InjectDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	/// <summary>
	/// isLoaded is set before any work, so a missing asset or a parse exception leaves Entries
	/// empty or partly filled, and loading is never retried.
	/// </summary>
	private void LoadFranchises()
	{
		this.isLoaded = true;
		this.Entries.Clear();
		try
		{
			TextAsset textAsset = this.dataAsset;
			// If no asset was set, it falls back to the lobby asset's franchisesBalance.
			if (null == textAsset && null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset)
			{
				textAsset = AssetsManager.Instance2.lobbyDataAsset.franchisesBalance;
			}
			if (null == textAsset)
			{
				return;
			}
			JSONArray asArray = ((JSONObject)JSON.Parse(textAsset.text))["franchisesBalance"].AsArray;
			// Holds every anthology index already claimed by any franchise, so the earlier
			// franchise in the array keeps a shared index.
			List<int> list = new List<int>();
			for (int i = 0; i < asArray.Count; i++)
			{
				JSONObject asObject = asArray[i].AsObject;
				SelectionTracker franchise = new SelectionTracker();
				franchise.SelectedIndex = asObject["fid"].AsInt;
				string anthologyCell = (string)asObject["aind"];
				if (anthologyCell == null)
				{
					GameUtils.LogDebugIfEnabled("FranchisesHub.Populate() - fid " + franchise.SelectedIndex.ToString() + " has no aind cell, skipping");
				}
				else
				{
					// Example: fid 1 with aind "3,4" followed by fid 2 with aind "4,x,5" gives fid
					// 1 the indices [3,4] and fid 2 the index [5], because x does not parse and 4
					// is already taken.
					string[] array = anthologyCell.Split(new char[]
					{
						','
					}, StringSplitOptions.None);
					for (int j = 0; j < array.Length; j++)
					{
						int num = -1;
						if (!int.TryParse(array[j].Trim(), out num))
						{
							GameUtils.LogDebugIfEnabled("FranchisesHub.Populate() - fid " + franchise.SelectedIndex.ToString() + ": '" + array[j] + "' is not an anthology index, skipping");
						}
						else if (list.Contains(num))
						{
							GameUtils.LogDebugIfEnabled("FranchisesHub.Populate() - fid " + franchise.SelectedIndex.ToString() + ": anthology " + num.ToString() + " already listed by an earlier franchise, skipping");
						}
						else
						{
							list.Add(num);
							franchise.SelectedIndices.Add(num);
						}
					}
					// A franchise left with no anthologies is not added, so every entry in Entries
					// has at least one index.
					if (franchise.SelectedIndices.Count == 0)
					{
						GameUtils.LogDebugIfEnabled("FranchisesHub.Populate() - fid " + franchise.SelectedIndex.ToString() + " has no anthology, skipping");
					}
					else
					{
						this.Entries.Add(franchise);
					}
				}
			}
			GameUtils.LogDebugIfEnabledFlag("FranchisesHub.Populate() - " + this.Entries.Count.ToString() + " franchise(s), " + list.Count.ToString() + " anthologies");
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Returns the live list, not a copy, so changes the caller makes affect later lookups.
	/// </summary>
	public List<SelectionTracker> GetFranchiseEntries()
	{
		if (!this.isLoaded)
		{
			this.LoadFranchises();
		}
		return this.Entries;
	}

	public void SupplyDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void PassDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void AcceptDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void RegisterDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void OfferDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void SeedDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	/// <summary>
	/// Uses the text before the first Separator. If it is empty, it falls back to the title of an
	/// anthology.
	/// </summary>
	public string ResolveDetailText(int franchiseId, LanguageCode language)
	{
		try
		{
			SelectionTracker franchise = this.FindFranchiseEntry(franchiseId);
			if (null == franchise || franchise.SelectedIndices.Count == 0)
			{
				return "";
			}
			string text = FranchiseRepository.GetFranchiseToken(franchiseId, language, 0);
			if (text != null && text.Length > 0)
			{
				return text;
			}
			// Defaults to the first index. It moves to the first index that
			// AssetLookup.FindAnthology resolves only when AssetsManager.Instance2 exists.
			int num = franchise.SelectedIndices[0];
			if (null != AssetsManager.Instance2)
			{
				for (int i = 0; i < franchise.SelectedIndices.Count; i++)
				{
					if (null != AssetLookup.FindAnthology(franchise.SelectedIndices[i]))
					{
						num = franchise.SelectedIndices[i];
						break;
					}
				}
			}
			string text2 = AssetLookup.GetLocalizedString("anthology" + num.ToString(), "anthologiestitle", language);
			if (text2 == null || text2.EndsWith("_not_found"))
			{
				return "";
			}
			return text2;
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return "";
	}

	public void HandOverDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public void ReceiveDataAsset(TextAsset asset)
	{
		if (null == this.dataAsset)
		{
			this.dataAsset = asset;
		}
	}

	public const string Franchises = "franchises";

	public const char Separator = '|';

	/// <summary>
	/// True once loading has been attempted, whether or not it succeeded.
	/// </summary>
	private bool isLoaded;

	public List<SelectionTracker> Entries = new List<SelectionTracker>();

	private TextAsset dataAsset;
}
