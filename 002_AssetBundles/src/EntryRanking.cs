/*
 * Holds one lazily created, shared set of offers; ImportEntriesEta must run before the getters,
 * rebuilding both the full list in JSON order and a ranked copy by repeated minimum selection.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;

public partial class EntryRanking
{
	private List<ProductInfo> entries;
	private List<ProductInfo> rankedEntries;
	private static EntryRanking instance;
	public static EntryRanking Instance
	{
		get{
			if(instance == null)
			{
				instance = new EntryRanking();
			}
			return instance;
		}
	}
	public EntryRanking()
	{
	}
	public void ImportEntriesEta(JSONArray entryArray)
	{
		// Null or empty input leaves earlier lists untouched.
		if (null == entryArray || entryArray.Count == 0)
		{
			return;
		}
		entries = new List<ProductInfo>();
		int[] values;
		for (int i = 0; i < entryArray.Count; i++)
		{
			ProductInfo info = new ProductInfo();
            info.ReadThirdSet(entryArray[i].AsObject);
			entries.Add(info);
		}
		values = new int[entries.Count];
		for (int i = 0; i < entries.Count; i++)
		{
			values[i] = entries[i].Tokens.Value();
		}
		rankedEntries = new List<ProductInfo>();
		// Each pass picks the smallest unused value from 0 to 10000, later index winning ties via
		// <=, then marks it -1 so it is skipped; e.g. values 3,1,1 rank indices 2,1,0.
		while (true)
		{
			int minValue = 10000;
			int bestIndex = -1;
			for (int j = 0; j < values.Length; j++)
			{
				if (values[j] <= minValue && values[j] >= 0)
				{
					minValue = values[j];
					bestIndex = j;
				}
			}
			if (bestIndex < 0)
			{
				break;
			}
			rankedEntries.Add(entries[bestIndex]);
			values[bestIndex] = -1;
		}
	}
	public List<ProductInfo> GetEntriesAlpha()
	{
		return entries;
	}
	public List<ProductInfo> GetRankedEntriesAlpha()
	{
		return rankedEntries;
	}
	public ProductInfo FindEntryByNameAlpha(string productId)
	{
		for (int i = 0; i < entries.Count; i++)
		{
			if (entries[i].ProductId.Equals(productId))
			{
				return entries[i];
			}
		}
		// Returns null when no offer's id matches.
		return null;
	}
	public bool HasEntriesAlpha()
	{
		return (null != entries && entries.Count > 0);
	}
}
