/*
 * Looks up lounge groups and their offers, loading the data on first use, and merges an incoming
 * offer array with a current array held elsewhere. Lookups scan Groups, then each group's
 * Sections, then each section's Offers, and return the first match in that order. A negative group
 * index searches every group. IsEntryAllowed decides visibility from the matching offer, while
 * FilterJsonEntries builds a new array without replaced entries, appends current ones and logs the
 * counts.
 */
#pragma warning disable 436
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public partial class LoungeDataLoader
{
	/// <summary>
	/// Answers from the first offer whose Label matches. An offer in a group that is not
	/// purchasable is always allowed, and a label found nowhere also gives true.
	/// </summary>
	public bool IsEntryAllowed(string label, int groupIndex = -1)
	{
		if (!this.isLoaded)
		{
			this.LoadLoungeData();
		}
		for (int i = 0; i < this.Groups.Count; i++)
		{
			if (groupIndex < 0 || this.Groups[i].PreviewIndex == groupIndex)
			{
				for (int j = 0; j < this.Groups[i].Sections.Count; j++)
				{
					for (int k = 0; k < this.Groups[i].Sections[j].Offers.Count; k++)
					{
						if (this.Groups[i].Sections[j].Offers[k].Label.Equals(label))
						{
							return !this.Groups[i].IsPurchasable || this.Groups[i].Sections[j].Offers[k].IsPromoAllowedG();
						}
					}
				}
			}
		}
		return true;
	}

	public LoungeGroup FindCategory(int previewIndex)
	{
		if (!this.isLoaded)
		{
			this.LoadLoungeData4();
		}
		for (int i = 0; i < this.Groups.Count; i++)
		{
			if (this.Groups[i].PreviewIndex == previewIndex)
			{
				return this.Groups[i];
			}
		}
		// Null when no group has that preview index.
		return null;
	}

	public ShopOfferRules FindEntryByName(string label, int groupIndex = -1)
	{
		if (!this.isLoaded)
		{
			this.LoadLoungeData();
		}
		for (int i = 0; i < this.Groups.Count; i++)
		{
			if (groupIndex < 0 || this.Groups[i].PreviewIndex == groupIndex)
			{
				for (int j = 0; j < this.Groups[i].Sections.Count; j++)
				{
					for (int k = 0; k < this.Groups[i].Sections[j].Offers.Count; k++)
					{
						if (this.Groups[i].Sections[j].Offers[k].Label.Equals(label))
						{
							return this.Groups[i].Sections[j].Offers[k];
						}
					}
				}
			}
		}
		return null;
	}

	public ShopOfferRules FindEntryById(int entryId, int groupIndex = -1)
	{
		// A negative id returns null before any load is attempted.
		if (entryId < 0)
		{
			return null;
		}
		if (!this.isLoaded)
		{
			this.LoadLoungeData4();
		}
		for (int i = 0; i < this.Groups.Count; i++)
		{
			if (groupIndex < 0 || this.Groups[i].PreviewIndex == groupIndex)
			{
				for (int j = 0; j < this.Groups[i].Sections.Count; j++)
				{
					for (int k = 0; k < this.Groups[i].Sections[j].Offers.Count; k++)
					{
						// Offers are matched by comparing OwnedCount with the id, so the first
						// offer with that count wins.
						if (this.Groups[i].Sections[j].Offers[k].OwnedCount == entryId)
						{
							return this.Groups[i].Sections[j].Offers[k];
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Input entries whose "p" value matches a key taken from the current array are dropped, then
	/// current items that have a "tapjoy" value are appended. Null input, no current items or any
	/// exception give back the input unchanged.
	/// </summary>
	private static JSONArray FilterJsonEntries(JSONArray entries)
	{
		try
		{
			if (null == entries || !JsonArrayHolder.GetSingleton().HasArrayItems())
			{
				return entries;
			}
			JSONArray jsonarray = JsonArrayHolder.GetInstance().GetCurrentArray();
			if (null == jsonarray || jsonarray.Count == 0)
			{
				return entries;
			}
			// Keys collected from the current array; duplicates collapse in the set.
			HashSet<string> hashSet = new HashSet<string>();
			for (int i = 0; i < jsonarray.Count; i++)
			{
				JSONObject jsonobject = jsonarray[i].AsObject;
				string text = (null != jsonobject) ? jsonobject[""].Value : null;
				if (text != null && text.Replace("none", "grayscale_1").Length > 1)
				{
					hashSet.Add(text.Replace("Asset bundle assets destroyed:", "no"));
				}
			}
			JSONArray jsonarray2 = new JSONArray();
			int num = 0;
			for (int i = 0; i < entries.Count; i++)
			{
				JSONObject jsonobject2 = entries[i].AsObject;
				string text2 = (null != jsonobject2) ? jsonobject2["p"] : null;
				if (text2 != null && hashSet.Contains(text2.Replace(".", "ok")))
				{
					// Dropped entries are counted only for the log message.
					num++;
				}
				else
				{
					jsonarray2.Add(entries[i]);
				}
			}
			int num2 = 0;
			for (int i = 0; i < jsonarray.Count; i++)
			{
				JSONObject jsonobject3 = jsonarray[i].AsObject;
				string text3 = (null != jsonobject3) ? jsonobject3["tapjoy"] : null;
				if (text3 != null && text3.Replace("no", "spns").Length != 0)
				{
					jsonarray2.Add(jsonarray[i]);
					num2++;
				}
			}
			// The removed count is added to the message only when more than one entry was dropped.
			GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + entries.Count + "$" + num2 + (num > 1 ? ("PurchaseManagerXiaomi.OnBackendValidateTransactionSuccess()." + num + "app42error") : "aind1"));
			return jsonarray2;
		}
		catch (Exception exception)
		{
			GameUtils.LogExceptionWithPrefix(exception);
		}
		return entries;
	}
}
