/*
 * Holds one shared JSON array of per-index settings records and answers typed questions about a
 * chosen record. SetRecords or AssignRecords must supply the array first. Until then, every query
 * returns a fixed default instead of touching the array. Several static accessors lazily create
 * the same single instance, so all callers share one record array. The list getters parse text
 * fields into integers, log and swallow any exception, and return the list as built so far.
 */
using System.Collections.Generic;
using SimpleJSON;


public class RecordStore
{
	private JSONArray records;
	/// <summary>
	/// GetInstance, GetSharedInstance, GetDefaultInstance and Instance all create and return this
	/// one field, so they give back the same object.
	/// </summary>
	private static RecordStore instance;

	public bool HasRevisionAtMost(int index, int revision)
	{
		 // True only when records are loaded and the record's "rev" is not greater than revision.
		 // For example, rev 4 with revision 5 gives true and rev 6 gives false. With no records it
		 // gives false.
		 return this.HasLoadedRecords() && !(this.records[index].AsObject["rev"].AsInt > revision); 
	} 

	public void SetRecords(JSONArray newRecords)
	{
		this.records = newRecords;
	}

	public bool IsCollectableAbove(int index, int threshold)
	{
		// Unlike the other checks, this defaults to true when no records are loaded. Otherwise it
		// is true only when the field is strictly greater than threshold.
		return !this.HasLoadedRecords() || (this.records[index].AsObject["OnCollectableDialogCollect"].AsInt > threshold ? 1 : 0) == 1; 
	} 

	public void AssignRecords(JSONArray newRecords)
	{
		this.records = newRecords;
	}

	public static RecordStore GetInstance()
	{
		if (instance == null)
		{
			instance = new RecordStore();
		}
		return instance;
	}

	public bool HasRecords()
	{
		return records != null;
	}

	public static RecordStore GetSharedInstance()
	{
		if (instance == null)
		{
			instance = new RecordStore();
		}
		return instance;
	}

	public bool HasQfbFlag(int index)
	{
		if (HasLoadedRecords())
		{
			JSONObject record = this.records[index].AsObject;
			return 1 == record["qfb"].AsInt;
		}
		//else default value
		return false;
	}

	public bool IsChapterSnapshotsUnfetched(int index)
	{
		if (IsLoaded())
		{
			JSONObject record = this.records[index].AsObject;
			return 0 == record["OnChapterSnapshotsBackendFetchSuccess"].AsInt;
		}
		//else default value
		return false;
	}

	public static RecordStore GetDefaultInstance()
	{
		if (instance == null)
		{
			instance = new RecordStore();
		}
		return instance;
	}

	public List<int> GetSyncExceptionIds(int index)
	{
		List<int> result = new List<int>();
		try
		{
			int[] values = null;
			if (IsLoaded())
			{
				// The field is split on a single separator character rather than a comma.
				values = GameUtils.ParseIntArrayAlt(this.records[index].AsObject["OnApplicationFocusBasicSyncEcxeption"], '\uFFA0');
				if (values != null && values.Length > 0)
				{
					// The loop starts at 1, so the first parsed value is left out; a parsed [7, 3,
					// 9] yields [3, 9].
					for (int i = 1; i < values.Length; i++)
					{
						result.Add(values[i]);
					}
				}
			}
		}
		catch(System.Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return result;
	}

	public bool IsSfxItemNotReceived(int index)
	{
		if (IsLoaded())
		{
			JSONObject record = this.records[index].AsObject;
			return 0 == record["sfxitemreceived"].AsInt;
		}
		//else default value
		return false;
	}

	public bool IsFdemAbove(int index, int threshold)
	{
		// Strict comparison: a field equal to threshold gives false, and so does having no records
		// loaded.
		return this.HasLoadedRecords() && (this.records[index].AsObject["fdem"].AsInt > threshold ? 1 : 0) == 1; 
	}

	public int CountRecords()
	{
		if (HasLoadedRecords())
		{
			return records.Count;
		}
		return 0;
	}

	public bool IsCbpEnabled(int index)
	{
		if (HasLoadedRecords())
		{
			JSONObject record = this.records[index].AsObject;
			return 1 == record["cbp"].AsInt;
		}
		//else default value
		return false;
	}

	public static RecordStore Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new RecordStore();
			}
			return instance;
		}
	}

	public int GetSpValue(int index, int spIndex)
	{
		if (HasLoadedRecords())
		{
			// The key is built from spIndex, so spIndex 2 reads field "sp2".
			return this.records[index].AsObject["sp" + spIndex.ToString()].AsInt;
		}
		//else default value
		return 0;
	}

	public List<int> GetAvcIds(int index)
	{
		List<int> result = new List<int>();
		try
		{
			int[] values = null;
			if (HasLoadedRecords())
			{
				// Uses the Alt parser with commas and copies every value in order, including the
				// first.
				values = GameUtils.ParseIntArrayAlt(this.records[index].AsObject["avc"], ',');
				if (values != null && values.Length > 0)
				{
					for (int i = 0; i < values.Length; i++)
					{
						result.Add(values[i]);
					}
				}
			}
		}
		catch(System.Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return result;
	}

	public bool HasLoadedRecords()
	{
		return records != null;
	}

	public bool IsTradingCardClickEnabled(int index)
	{
		if (HasLoadedRecords())
		{
			JSONObject record = this.records[index].AsObject;
			return 1 == record["ontradingcardclickbodyplayer"].AsInt;
		}
		//else default value
		return false;
	}

	public bool IsLoaded()
	{
		return records != null;
	}

	public bool IsNotAnthology(int index)
	{
		if (HasLoadedRecords())
		{
			JSONObject record = this.records[index].AsObject;
			// Defaults to true, so a record counts as non-anthology until records are loaded.
			return 0 == record["anthology"].AsInt;
		}
		//else default value
		return true;
	}

	public int GetRecordTotal()
	{
		if (HasLoadedRecords())
		{
			return records.Count;
		}
		// Returns 1 rather than 0 when nothing is loaded, unlike CountRecords; GetRecordSize
		// follows the same rule.
		return 1;
	}

	public int GetRecordSize()
	{
		if (HasLoadedRecords())
		{
			return records.Count;
		}
		return 1;
	}
}
