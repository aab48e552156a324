/*
 * Holds one story's saved progress and turns it to and from a SimpleJSON object. LoadFromJson
 * replaces every stored field, and gives each missing key a default. SerializeWithSnapshot writes
 * the fields back and leaves out the ones at their defaults, so the two methods round-trip a
 * record. Between them, callers query or change the two progress marks, step the two countdowns,
 * and set or test flags in CachedChoice through GameUtils.
 */
using System;
using SimpleJSON;

/// <summary>
/// Saved state of a story: progress, sync level, snapshots, undo data, countdowns and choice flags.
/// </summary>
public class SnapshotState
{
	public int StartDelay;
	public int SnapCount;
	public int SnapUndoCostHigh;
	public int SnapUndoCostLow;
	public JSONArray SnapUndoList;
	public int PrimaryCountdown;
	public int SecondaryCountdown;
	public int CachedChoice;
	public int OrderCount;

	/// <summary>
	/// Starts at 1, is reset to 1 by a load without "syn", and is always written on save.
	/// </summary>
	private int syncLevel = 1;
	public int Index = -1;
	/// <summary>
	/// Two marks, where -1 means unset; the load loop and the save loop index it by position.
	/// </summary>
	public int[] Progress = new int[] { -1, -1 };
	public JSONArray SnapUndoEntries = new JSONArray();
	/// <summary>
	/// -1 means no value: it is saved only when at least 0 and loads as -1 when absent.
	/// </summary>
	public int IncrementValue = -1;

	/// <summary>
	/// Sets the secondary countdown.
	/// </summary>
	public void SetSecondaryCountdown(int value)
	{
		SecondaryCountdown = value;
	}

	/// <summary>
	/// Clears the given flag in the cached choice.
	/// </summary>
	public void AddToCachedChoice(int bit)
	{
		// All the flag methods act on CachedChoice, which no reset method clears; only a load
		// replaces it.
		GameUtils.ClearBit(ref CachedChoice, bit);
	}

	/// <summary>
	/// Gets the sync level.
	/// </summary>
	public int GetSyncLevel()
	{
		return syncLevel;
	}

	/// <summary>
	/// Reads the state from its JSON form.
	/// </summary>
	public void LoadFromJson(JSONObject json)
	{
		// "ind" is read without a presence check, unlike every other key.
		Index = json["ind"].AsInt;
		// Both marks are reset first, so a missing "prgr" leaves {-1,-1} and a one-entry array
		// sets only the first mark.
		Progress = new int[] { -1, -1 };
		if (json["prgr"] != null)
		{
			JSONArray progress = json["prgr"].AsArray;
			for (int i = 0; i < progress.Count; i++)
			{
				Progress[i] = progress[i].AsInt;
			}
		}
		syncLevel = 1;
		if (json["syn"] != null)
		{
			syncLevel = json["syn"].AsInt;
		}
		StartDelay = 0;
		if (json["strtd"] != null)
		{
			StartDelay = json["strtd"].AsInt;
		}
		OrderCount = 0;
		if (json["odrci"] != null)
		{
			OrderCount = json["odrci"].AsInt;
		}
		SnapCount = 0;
		if (json["snap"] != null)
		{
			SnapCount = json["snap"].AsInt;
		}
		// If reading the undo data throws, the exception is logged and loading goes on with the
		// later keys; the fields assigned before the throw keep their values.
		try
		{
			SnapUndoEntries = new JSONArray();
			if (json["snapundo"] != null)
			{
				SnapUndoEntries = json["snapundo"].AsArray;
			}
			SnapUndoCostHigh = 0;
			if (json["snapundocosth"] != null)
			{
				SnapUndoCostHigh = json["snapundocosth"].AsInt;
			}
			SnapUndoCostLow = 0;
			if (json["snapundocostp"] != null)
			{
				SnapUndoCostLow = json["snapundocostp"].AsInt;
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		CachedChoice = 0;
		if (json["cch"] != null)
		{
			CachedChoice = json["cch"].AsInt;
		}
		IncrementValue = -1;
		if (json["inkr"] != null)
		{
			IncrementValue = json["inkr"].AsInt;
		}
		// The countdowns get the same treatment: a failure is logged and does not stop the load.
		try
		{
			PrimaryCountdown = 0;
			if (json["suttl"] != null)
			{
				PrimaryCountdown = json["suttl"].AsInt;
			}
			SecondaryCountdown = 0;
			if (json["sutta"] != null)
			{
				SecondaryCountdown = json["sutta"].AsInt;
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	/// <summary>
	/// Returns true when no progress mark is set.
	/// </summary>
	private bool IsProgressEmpty()
	{
		for (int i = 0; i < Progress.Length; i++)
		{
			// Any negative value counts as unset here, while the other progress checks compare
			// against -1 only.
			if (Progress[i] >= 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true when the progress marks differ or are set.
	/// </summary>
	public bool IsProgressDiverged()
	{
		// False only for {-1,-1}, so it always returns the opposite of IsProgressUnset.
		return Progress[0] != Progress[1] || Progress[0] != -1;
	}

	/// <summary>
	/// Gets the current progress index.
	/// </summary>
	public int GetCurrentProgressIndex()
	{
		// Equal marks give the next index: {-1,-1} gives 0 and {3,3} gives 4. Otherwise the second
		// mark is used, so {2,5} gives 5 and {2,-1} gives 0.
		if (Progress[0] == Progress[1])
		{
			return Progress[0] + 1;
		}
		if (Progress[1] < 0)
		{
			return 0;
		}
		return Progress[1];
	}

	/// <summary>
	/// Tests the given flag in the cached choice.
	/// </summary>
	public bool CachedChoiceMatches(int bit)
	{
		return GameUtils.IsBitSet(CachedChoice, bit);
	}

	/// <summary>
	/// Tests the given flag in the cached choice, with logging.
	/// </summary>
	public bool CachedChoiceDiffers(int bit)
	{
		return GameUtils.IsBitSet(CachedChoice, bit);
	}

	/// <summary>
	/// Returns true when both progress marks are unset.
	/// </summary>
	public bool IsProgressUnset()
	{
		return Progress[0] == Progress[1] && Progress[0] == -1;
	}

	/// <summary>
	/// Resets all values except the progress.
	/// </summary>
	public void ResetStateA()
	{
		// Index, syncLevel, CachedChoice and Progress are kept.
		OrderCount = 0;
		SnapCount = 0;
		SnapUndoEntries = new JSONArray();
		SnapUndoCostHigh = 0;
		SnapUndoCostLow = 0;
		PrimaryCountdown = 0;
		SecondaryCountdown = 0;
		IncrementValue = -1;
		StartDelay = 0;
	}

	/// <summary>
	/// Sets the sync level.
	/// </summary>
	public void SetSyncLevel(int value)
	{
		syncLevel = value;
	}

	/// <summary>
	/// Sets the primary countdown.
	/// </summary>
	public void SetPrimaryCountdown(int value)
	{
		PrimaryCountdown = value;
	}

	/// <summary>
	/// Gets the previous progress index.
	/// </summary>
	public int GetPreviousProgressIndex()
	{
		// Mirrors GetCurrentProgressIndex but picks the first mark when the marks differ, so {2,5}
		// gives 2 and {-1,5} gives 0.
		if (Progress[0] == Progress[1])
		{
			return Progress[0] + 1;
		}
		if (Progress[0] < 0)
		{
			return 0;
		}
		return Progress[0];
	}

	/// <summary>
	/// Sets the given flag in the cached choice.
	/// </summary>
	public void AddToCachedChoiceAlt(int bit)
	{
		GameUtils.SetBit(ref CachedChoice, bit);
	}

	/// <summary>
	/// Counts the secondary countdown down; true when it has just run out.
	/// </summary>
	public bool TickSecondaryCountdownExpired()
	{
		// Zero or below means inactive. A start value of 2 returns false, then true once as the
		// value becomes -1, then false from then on.
		if (SecondaryCountdown > 0)
		{
			SecondaryCountdown--;
			if (SecondaryCountdown == 0)
			{
				SecondaryCountdown = -1;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when both progress marks are equal and set.
	/// </summary>
	public bool IsProgressResolved()
	{
		return Progress[0] == Progress[1] && Progress[0] != -1;
	}

	/// <summary>
	/// Returns true when the progress marks differ or are unset.
	/// </summary>
	public bool IsProgressUnresolved()
	{
		// True unless IsProgressResolved is true.
		return Progress[1] != Progress[0] || Progress[1] == -1;
	}

	/// <summary>
	/// Returns true when the progress marks differ.
	/// </summary>
	public bool IsProgressChanged()
	{
		return Progress[0] != Progress[1];
	}

	/// <summary>
	/// Returns true when the progress marks are equal.
	/// </summary>
	public bool IsProgressSingle()
	{
		return Progress[0] == Progress[1];
	}

	/// <summary>
	/// Clears the given flag in the cached choice, with logging.
	/// </summary>
	public void ReduceCachedChoice(int bit)
	{
		GameUtils.ClearBit(ref CachedChoice, bit);
	}

	/// <summary>
	/// Writes the state to its JSON form.
	/// </summary>
	public JSONObject SerializeWithSnapshot(bool includeExtras)
	{
		JSONObject json = new JSONObject();
		// Most values are written as strings, while the undo costs and countdowns are written as
		// numbers.
		json["ind"] = Index.ToString();
		// The marks are written only when at least one of them is 0 or above, so an unset pair
		// loads back as {-1,-1}.
		if (!IsProgressEmpty())
		{
			JSONArray progress = new JSONArray();
			for (int i = 0; i < Progress.Length; i++)
			{
				progress.Add(Progress[i].ToString());
			}
			json["prgr"] = progress;
		}
		if (SnapCount > 0)
		{
			json["snap"] = SnapCount.ToString();
		}
		// When includeExtras is false, the undo data and countdowns are left out, so a later load
		// resets them to empty or 0.
		if (includeExtras)
		{
			try
			{
				if (SnapUndoEntries.Count > 0)
				{
					json["snapundo"] = SnapUndoEntries;
				}
				if (SnapUndoCostHigh > 0)
				{
					json["snapundocosth"] = SnapUndoCostHigh;
				}
				if (SnapUndoCostLow > 0)
				{
					json["snapundocostp"] = SnapUndoCostLow;
				}
			}
			catch (Exception e)
			{
				GameUtils.LogException3(e);
			}
		}
		if (OrderCount > 0)
		{
			json["odrci"] = OrderCount.ToString();
		}
		// syncLevel and StartDelay are always written, even at their defaults.
		json["syn"] = syncLevel.ToString();
		json["strtd"] = StartDelay.ToString();
		if (CachedChoice > 0)
		{
			json["cch"] = CachedChoice.ToString();
		}
		if (IncrementValue >= 0)
		{
			json["inkr"] = IncrementValue.ToString();
		}
		if (includeExtras)
		{
			try
			{
				// Only positive countdowns are saved, so an expired -1 loads back as 0. Both mean
				// inactive to the tick methods.
				if (PrimaryCountdown > 0)
				{
					json["suttl"] = PrimaryCountdown;
				}
				if (SecondaryCountdown > 0)
				{
					json["sutta"] = SecondaryCountdown;
				}
			}
			catch (Exception e)
			{
				GameUtils.LogException3(e);
			}
		}
		return json;
	}

	/// <summary>
	/// Counts the primary countdown down; true when it has just run out.
	/// </summary>
	public bool TickPrimaryCountdownDone()
	{
		// Works the same way as TickSecondaryCountdownExpired: the value hits 0, is set to -1, and
		// true is returned just once.
		if (PrimaryCountdown > 0)
		{
			PrimaryCountdown--;
			if (PrimaryCountdown == 0)
			{
				PrimaryCountdown = -1;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Resets all values, and the progress too when asked.
	/// </summary>
	public void ResetStateD(bool resetProgress)
	{
		// When resetProgress is false, this does exactly what ResetStateA does.
		if (resetProgress)
		{
			Progress = new int[] { -1, -1 };
		}
		OrderCount = 0;
		SnapCount = 0;
		SnapUndoEntries = new JSONArray();
		SnapUndoCostHigh = 0;
		SnapUndoCostLow = 0;
		PrimaryCountdown = 0;
		SecondaryCountdown = 0;
		IncrementValue = -1;
		StartDelay = 0;
	}

	/// <summary>
	/// Tests the given flag in the cached choice.
	/// </summary>
	public bool CachedChoiceExceeds(int bit)
	{
		// Flag changes persist only once the record is serialized, and "cch" is written only when
		// CachedChoice is above zero.
		return GameUtils.IsBitSet(CachedChoice, bit);
	}
}
