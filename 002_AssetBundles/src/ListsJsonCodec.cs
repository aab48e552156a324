/*
 * Copies three string lists and three int lists into one JSON object and back.
 * SerializeListsVariant12 adds a key only for a non-empty list. ParseListsVariant13 refills each
 * list from its key, so a missing key leaves that list empty. Both methods must use the same six
 * keys.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ListsJsonCodec
{
	/// <summary>
	/// Each list has its own JSON key: the string lists use acomp, acomp1 and acomp2, and the int
	/// lists use apks, apks1 and apks2.
	/// </summary>
	public List<string> StringItemsA = new List<string>();
	public List<string> StringItemsB = new List<string>();
	public List<string> StringItemsC = new List<string>();
	public List<int> IntItemsA = new List<int>();
	public List<int> IntItemsB = new List<int>();
	public List<int> IntItemsC = new List<int>();

	public JSONObject SerializeListsVariant12()
	{
		JSONObject result = new JSONObject();
		if (StringItemsA.Count > 0)
		{
			JSONArray jSONArray = new JSONArray();
			for (int i = 0; i < StringItemsA.Count; i++)
			{
				jSONArray.Add(StringItemsA[i]);
			}
			result["acomp"] = jSONArray;
		}
		if (StringItemsB.Count > 0)
		{
			JSONArray jSONArray2 = new JSONArray();
			for (int j = 0; j < StringItemsB.Count; j++)
			{
				jSONArray2.Add(StringItemsB[j]);
			}
			result["acomp1"] = jSONArray2;
		}
		if (StringItemsC.Count > 0)
		{
			JSONArray jSONArray3 = new JSONArray();
			for (int k = 0; k < StringItemsC.Count; k++)
			{
				jSONArray3.Add(StringItemsC[k]);
			}
			result["acomp2"] = jSONArray3;
		}
		if (IntItemsA.Count > 0)
		{
			JSONArray jSONArray4 = new JSONArray();
			for (int l = 0; l < IntItemsA.Count; l++)
			{
				// Ints are written as text, so 42 becomes "42", and AsInt turns them back into
				// numbers when parsed.
				jSONArray4.Add(IntItemsA[l].ToString());
			}
			result["apks"] = jSONArray4;
		}
		if (IntItemsB.Count > 0)
		{
			JSONArray jSONArray5 = new JSONArray();
			for (int m = 0; m < IntItemsB.Count; m++)
			{
				jSONArray5.Add(IntItemsB[m].ToString());
			}
			result["apks1"] = jSONArray5;
		}
		if (IntItemsC.Count > 0)
		{
			JSONArray jSONArray6 = new JSONArray();
			for (int n = 0; n < IntItemsC.Count; n++)
			{
				jSONArray6.Add(IntItemsC[n].ToString());
			}
			result["apks2"] = jSONArray6;
		}
		return result;
	}

	public void ParseListsVariant13(JSONObject json)
	{
		try
		{
			// Each list is cleared just before its key is read. If a read throws partway through,
			// later lists keep their old contents and the failing list holds only the items added
			// so far.
			StringItemsA.Clear();
			if (json["acomp"] != null)
			{
				JSONArray asArray = json["acomp"].AsArray;
				for (int i = 0; i < asArray.Count; i++)
				{
					StringItemsA.Add(asArray[i]);
				}
			}
			StringItemsB.Clear();
			if (json["acomp1"] != null)
			{
				JSONArray asArray2 = json["acomp1"].AsArray;
				for (int j = 0; j < asArray2.Count; j++)
				{
					StringItemsB.Add(asArray2[j]);
				}
			}
			StringItemsC.Clear();
			if (json["acomp2"] != null)
			{
				JSONArray asArray3 = json["acomp2"].AsArray;
				for (int k = 0; k < asArray3.Count; k++)
				{
					StringItemsC.Add(asArray3[k]);
				}
			}
			IntItemsA.Clear();
			if (json["apks"] != null)
			{
				JSONArray asArray4 = json["apks"].AsArray;
				for (int l = 0; l < asArray4.Count; l++)
				{
					IntItemsA.Add(asArray4[l].AsInt);
				}
			}
			IntItemsB.Clear();
			if (json["apks1"] != null)
			{
				JSONArray asArray5 = json["apks1"].AsArray;
				for (int m = 0; m < asArray5.Count; m++)
				{
					IntItemsB.Add(asArray5[m].AsInt);
				}
			}
			IntItemsC.Clear();
			if (json["apks2"] != null)
			{
				JSONArray asArray6 = json["apks2"].AsArray;
				for (int n = 0; n < asArray6.Count; n++)
				{
					IntItemsC.Add(asArray6[n].AsInt);
				}
			}
		}
		catch (Exception e)
		{
			// The exception is logged and not rethrown, so callers get no sign that parsing
			// stopped early.
			GameUtils.LogException3(e);
		}
	}
}
