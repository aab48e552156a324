/*
 * Holds six lists of LobbyStoryData plus a list of registered headline strings. Load rebuilds them
 * from a profile JSON object, and many small helpers then read or edit them. Entries are matched
 * by their Headline string throughout, and RegisteredKeys stores headlines rather than entries.
 * Load must run first because it sets storyData, which the register and unregister methods flag
 * and several emptiness checks dereference without a null test. StagedJson is filled from outside
 * and consumed by the reload methods, which replace Active and then reset the buffer.
 */
using System.Collections.Generic;
using SimpleJSON;

public class RewardTracker
{
	public List<LobbyStoryData> Pending = new List<LobbyStoryData>();

	public List<LobbyStoryData> Active = new List<LobbyStoryData>();

	public List<LobbyStoryData> ArchivedItems = new List<LobbyStoryData>();

	public List<LobbyStoryData> Queued = new List<LobbyStoryData>();

	public List<LobbyStoryData> Completed = new List<LobbyStoryData>();

	public List<LobbyStoryData> Ready = new List<LobbyStoryData>();

	/// <summary>
	/// Registered headlines. Every add is guarded by Contains, so there are no duplicates. Load
	/// keeps only keys that match an Active headline, but the Register methods add any headline
	/// without that check.
	/// </summary>
	public List<string> RegisteredKeys = new List<string>();

	/// <summary>
	/// Set by Load: true only when the "fdiood" value reads as the integer 1, and false when the
	/// key is missing.
	/// </summary>
	public bool IsUnrestricted;

	/// <summary>
	/// The LobbyStoryData given to Load. It is passed as context to every LoadCompact and Populate
	/// call and has its flags written by the register and unregister methods. It stays null until
	/// Load runs.
	/// </summary>
	private LobbyStoryData storyData;

	/// <summary>
	/// Staging buffer of JSON objects for Active, consumed and then emptied by ReloadStaged,
	/// ReloadStagedB and ApplyStagedActiveSkipZero.
	/// </summary>
	public JSONArray StagedJson = new JSONArray();

	/// <summary>
	/// True when Active has at most one entry or IsUnrestricted is set. For example, three entries
	/// with IsUnrestricted false give false. AllowsAdvanceOrSingle and CanSkipGateB run the same
	/// test.
	/// </summary>
	public bool CanSkipGate()
	{
		if (Active.Count <= 1 || IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only when Active holds two or more entries and IsUnrestricted is set. IsMultiUnlocked
	/// and HasMultiUnlock run the same test.
	/// </summary>
	public bool IsMultiAndUnlocked()
	{
		if (Active.Count > 1 && IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds the headline once. The storyData flags are written only when the headline was new, so a
	/// repeated call changes nothing. RegisterKeyLocked, RegisterKeyNotify, RegisterKeyB and
	/// RegisterKeyC differ only in the flag values they write.
	/// </summary>
	public void RegisterKey(LobbyStoryData entry)
	{
		if (!RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Add(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = false;
				storyData.HasFavoriteOverride = false;
			}
		}
	}

	public void RemoveEntry(LobbyStoryData entry)
	{
		// Unregistering comes first, so the registered key is dropped even when no Active entry
		// matches and nothing is removed.
		UnregisterKey(entry);
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Active[i].Headline.Length > 0)
			{
				Active.RemoveAt(i);
				break;
			}
		}
	}

	public int ReadyCount()
	{
		return Ready.Count;
	}

	public int CompletedCount()
	{
		return Completed.Count;
	}

	public int CompletedTotal()
	{
		return Completed.Count;
	}

	public void RegisterKeyLocked(LobbyStoryData entry)
	{
		if (!RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Add(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = false;
				storyData.HasFavoriteOverride = false;
			}
		}
	}

	/// <summary>
	/// Checks only RegisteredKeys, not whether the entry is still present in Active.
	/// </summary>
	public bool HasKey(LobbyStoryData entry)
	{
		return RegisteredKeys.Contains(entry.Headline);
	}

	public bool AllowsAdvanceOrSingle()
	{
		if (Active.Count <= 1 || IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	public bool IsMultiUnlocked()
	{
		if (Active.Count > 1 && IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	public int ActiveCount()
	{
		return Active.Count;
	}

	/// <summary>
	/// Returns false only when Pending, Active, Queued and Completed are all empty and storyData
	/// reports no chapter ids. Ready is not considered. It throws if called before Load, because
	/// storyData is dereferenced unchecked.
	/// </summary>
	public bool HasAnyContent()
	{
		if (Pending.Count == 0 && Active.Count == 0 && QueuedCountC() == 0 && CompletedCountF() == 0 && storyData.GetChapterIds().Count == 0)
		{
			return false;
		}
		return true;
	}

	public bool CanSkipGateB()
	{
		if (Active.Count <= 1 || IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs at least one Active entry and IsUnrestricted. HasActiveLocked runs the identical test.
	/// </summary>
	public bool HasActiveUnlocked()
	{
		if (Active.Count > 0 && IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sum of the Pending, Queued and Ready counts, for example 2 + 1 + 4 = 7. Active and Completed
	/// are not counted.
	/// </summary>
	public int TotalSlots()
	{
		return Pending.Count + QueuedCountE() + ReadyCount();
	}

	public void RemoveActiveEntry(LobbyStoryData entry)
	{
		UnregisterKeyC(entry);
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Active[i].Headline.Length > 0)
			{
				Active.RemoveAt(i);
				break;
			}
		}
	}

	public int QueuedCount()
	{
		return Queued.Count;
	}

	public int ReadyCountAlt()
	{
		return Ready.Count;
	}

	/// <summary>
	/// Exact, case-sensitive match through string.Equals. An empty id never matches because of the
	/// length test. Load uses this to keep only registered keys that name an Active entry.
	/// </summary>
	public bool ContainsActiveId(string id)
	{
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(id) && id.Length > 0 && Active[i].Headline.Length > 0)
			{
				return true;
			}
		}
		return false;
	}

	public int QueuedCountAlt()
	{
		return Queued.Count;
	}

	public int QueuedCountB()
	{
		return Queued.Count;
	}

	/// <summary>
	/// Same as RegisterKey, except that HasFavoriteOverride is set to true when the headline is
	/// new.
	/// </summary>
	public void RegisterKeyNotify(LobbyStoryData entry)
	{
		if (!RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Add(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = false;
				storyData.HasFavoriteOverride = true;
			}
		}
	}

	public int CompletedTally()
	{
		return Completed.Count;
	}

	public int QueuedTally()
	{
		return Queued.Count;
	}

	public int CompletedCountC()
	{
		return Completed.Count;
	}

	public LobbyStoryData TakeReadyAtZeroGuard()
	{
		if (Ready.Count > 1)
		{
			LobbyStoryData item = Ready[0];
			Ready.RemoveAt(0);
			return item;
		}
		return null;
	}

	public bool ActiveHasKeyLong(LobbyStoryData entry)
	{
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Active[i].Headline.Length > 1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Removes the headline if present. The storyData flags are written only when something was
	/// removed. UnregisterKeyB through UnregisterKeyF and UnregisterKeyUnlock differ only in the
	/// flag values they write.
	/// </summary>
	public void UnregisterKey(LobbyStoryData entry)
	{
		if (RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Remove(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = false;
				storyData.HasFavoriteOverride = false;
			}
		}
	}

	public int CompletedCountD()
	{
		return Completed.Count;
	}

	public int QueuedCountC()
	{
		return Queued.Count;
	}

	public void RemoveActiveEntryUnlock(LobbyStoryData entry)
	{
		UnregisterKeyF(entry);
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Active[i].Headline.Length > 0)
			{
				Active.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Builds entries with Populate instead of LoadCompact, unlike ReloadStaged.
	/// </summary>
	public void ApplyStagedActiveSkipZero()
	{
		if (null != StagedJson && StagedJson.Count > 1)
		{
			Active = new List<LobbyStoryData>();
			for (int i = 1; i < StagedJson.Count; i++)
			{
				LobbyStoryData item = new LobbyStoryData();
				item.Populate(StagedJson[i].AsObject, storyData);
				Active.Add(item);
			}
		}
		// Runs whether or not anything was applied, so staged data can be used only once.
		StagedJson = new JSONArray();
	}

	public int ActiveCountB()
	{
		return Active.Count;
	}

	public int ReadyCountB()
	{
		return Ready.Count;
	}

	public bool PendingHasKeyLen(LobbyStoryData entry)
	{
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsKeyRegistered(LobbyStoryData entry)
	{
		return RegisteredKeys.Contains(entry.Headline);
	}

	public int ActiveCountC()
	{
		return Active.Count;
	}

	public int QueuedCountD()
	{
		return Queued.Count;
	}

	public bool ContainsActiveEntry(LobbyStoryData entry)
	{
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Active[i].Headline.Length > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsKeyRegisteredB(LobbyStoryData entry)
	{
		return RegisteredKeys.Contains(entry.Headline);
	}

	/// <summary>
	/// CompletedCountH returns Ready.Count, so this sum is Pending + Queued + Ready, the same as
	/// TotalSlots.
	/// </summary>
	public int TotalSlotsB()
	{
		return Pending.Count + QueuedCountD() + CompletedCountH();
	}

	public bool IsKeyRegisteredC(LobbyStoryData entry)
	{
		return RegisteredKeys.Contains(entry.Headline);
	}

	/// <summary>
	/// Passes data to CompareWith2 on every entry of Pending, Active, Queued, Ready and Completed,
	/// in that order. RegisteredKeys is not touched.
	/// </summary>
	public void ApplyToAll(LobbyStoryData data)
	{
		for (int i = 0; i < Pending.Count; i++)
		{
			Pending[i].CompareWith2(data);
		}
		for (int i = 0; i < Active.Count; i++)
		{
			Active[i].CompareWith2(data);
		}
		for (int i = 0; i < Queued.Count; i++)
		{
			Queued[i].CompareWith2(data);
		}
		for (int i = 0; i < Ready.Count; i++)
		{
			Ready[i].CompareWith2(data);
		}
		for (int i = 0; i < Completed.Count; i++)
		{
			Completed[i].CompareWith2(data);
		}
	}

	public bool HasMultiUnlock()
	{
		if (Active.Count > 1 && IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	public int ReadyCountD()
	{
		return Ready.Count;
	}

	public int TotalSlotsC()
	{
		return Pending.Count + QueuedCountD() + ReadyCountB();
	}

	public bool HasActiveLocked()
	{
		if (Active.Count > 0 && IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	public bool ActiveNotContains(LobbyStoryData entry)
	{
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Active[i].Headline.Length > 0)
			{
				return false;
			}
		}
		return true;
	}

	public void RemovePendingUnlock(LobbyStoryData entry)
	{
		UnregisterKeyE(entry);
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				Pending.RemoveAt(i);
				break;
			}
		}
	}

	public bool ActiveIdNotPresent(string id)
	{
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(id) && id.Length > 0 && Active[i].Headline.Length > 0)
			{
				return false;
			}
		}
		return true;
	}

	public void RemovePendingEntryB(LobbyStoryData entry)
	{
		UnregisterKeyC(entry);
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				Pending.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Removes and returns the first Queued entry, or null when Queued is empty. TakeReadyFrontB
	/// and TakeReadyFrontD do the same for Ready.
	/// </summary>
	public LobbyStoryData TakeQueuedFront()
	{
		if (Queued.Count > 0)
		{
			LobbyStoryData item = Queued[0];
			Queued.RemoveAt(0);
			return item;
		}
		return null;
	}

	public int QueuedCountE()
	{
		return Queued.Count;
	}

	/// <summary>
	/// Replaces every list with a new one, so nothing from an earlier load or later edit survives a
	/// reload.
	/// </summary>
	public void Load(LobbyStoryData data, JSONObject json)
	{
		storyData = data;
		JSONArray notifications = new JSONArray();
		// When "_notif" is missing, an empty array is still passed on, so the badge loader always
		// runs.
		if (json["_notif"] != null)
		{
			notifications = json["_notif"].AsArray;
		}
		NotificationQueue2.Instance.LoadSocialBadgeMessages(notifications);
		JSONObject inboxJson = null;
		Pending = new List<LobbyStoryData>();
		Queued = new List<LobbyStoryData>();
		Ready = new List<LobbyStoryData>();
		// Pending, Queued and Ready stay empty when "bdid" is absent.
		if (json["bdid"] != null)
		{
			inboxJson = json["bdid"].AsObject;
		}
		if (null != inboxJson)
		{
			JSONArray pendingJson = inboxJson["freq"].AsArray;
			for (int i = 0; i < pendingJson.Count; i++)
			{
				LobbyStoryData item = new LobbyStoryData();
				item.LoadCompact(pendingJson[i].AsObject, storyData);
				Pending.Add(item);
			}
			JSONArray queuedJson = inboxJson["gfts"].AsArray;
			for (int i = 0; i < queuedJson.Count; i++)
			{
				LobbyStoryData item = new LobbyStoryData();
				item.LoadCompact(queuedJson[i].AsObject, storyData);
				Queued.Add(item);
			}
			JSONArray readyJson = new JSONArray();
			// "msgs" is optional. Without it, Ready stays empty while Pending and Queued are still
			// filled.
			if (inboxJson["msgs"] != null)
			{
				readyJson = inboxJson["msgs"].AsArray;
				for (int i = 0; i < readyJson.Count; i++)
				{
					LobbyStoryData item = new LobbyStoryData();
					item.LoadCompact(readyJson[i].AsObject, storyData);
					Ready.Add(item);
				}
			}
		}
		JSONObject activeGroupJson = null;
		Active = new List<LobbyStoryData>();
		// RegisteredKeys is cleared here, so after Load the keys come only from "ffav".
		RegisteredKeys = new List<string>();
		Completed = new List<LobbyStoryData>();
		// IsUnrestricted is assigned on every load, including a reset to false when the key is
		// absent.
		if (json["fdiood"] != null)
		{
			IsUnrestricted = json["fdiood"].AsInt == 1;
		}
		else
		{
			IsUnrestricted = false;
		}
		if (json["fdid"] != null)
		{
			activeGroupJson = json["fdid"].AsObject;
		}
		// Active must be filled before "ffav" is read, because the key filter below looks
		// headlines up in Active.
		if (null != activeGroupJson)
		{
			JSONArray activeJson = activeGroupJson["frds"].AsArray;
			for (int i = 0; i < activeJson.Count; i++)
			{
				LobbyStoryData item = new LobbyStoryData();
				item.LoadCompact(activeJson[i].AsObject, storyData);
				Active.Add(item);
			}
			// A string is kept only when it is non-null, not yet registered and present among the
			// Active headlines. For example, "ffav" ["a","a","z"] with Active holding only "a"
			// yields RegisteredKeys ["a"].
			JSONArray keysJson = activeGroupJson["ffav"].AsArray;
			for (int i = 0; i < keysJson.Count; i++)
			{
				string text = (string)keysJson[i];
				if (text != null && !RegisteredKeys.Contains(text) && ContainsActiveId(text))
				{
					RegisteredKeys.Add(text);
				}
			}
			// This "gfts" sits under "fdid" and fills Completed. It is separate from the "gfts"
			// under "bdid" that filled Queued.
			JSONArray completedJson = activeGroupJson["gfts"].AsArray;
			for (int i = 0; i < completedJson.Count; i++)
			{
				LobbyStoryData item = new LobbyStoryData();
				item.LoadCompact(completedJson[i].AsObject, storyData);
				Completed.Add(item);
			}
		}
	}

	public void UnregisterKeyB(LobbyStoryData entry)
	{
		if (RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Remove(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = false;
				storyData.HasFavoriteOverride = false;
			}
		}
	}

	/// <summary>
	/// Same as UnregisterKey, but both storyData flags are set to true on removal.
	/// </summary>
	public void UnregisterKeyUnlock(LobbyStoryData entry)
	{
		if (RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Remove(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = true;
				storyData.HasFavoriteOverride = true;
			}
		}
	}

	/// <summary>
	/// Same sum as TotalSlots: Pending + Queued + Ready.
	/// </summary>
	public int TotalCount()
	{
		return Pending.Count + QueuedCount() + ReadyCountD();
	}

	public void RemovePendingEntryC(LobbyStoryData entry)
	{
		UnregisterKeyC(entry);
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				Pending.RemoveAt(i);
				break;
			}
		}
	}

	public bool IsKeyRegisteredD(LobbyStoryData entry)
	{
		return RegisteredKeys.Contains(entry.Headline);
	}

	public LobbyStoryData TakeReadyFrontB()
	{
		if (Ready.Count > 0)
		{
			LobbyStoryData item = Ready[0];
			Ready.RemoveAt(0);
			return item;
		}
		return null;
	}

	/// <summary>
	/// Used by RemoveActiveEntry, RemovePendingEntryB and RemovePendingEntryC. On removal it sets
	/// both flags to true.
	/// </summary>
	public void UnregisterKeyC(LobbyStoryData entry)
	{
		if (RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Remove(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = true;
				storyData.HasFavoriteOverride = true;
			}
		}
	}

	public int CompletedCountE()
	{
		return Completed.Count;
	}

	public void RemovePendingKeyB(LobbyStoryData entry)
	{
		UnregisterKeyUnlock(entry);
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				Pending.RemoveAt(i);
				break;
			}
		}
	}

	public int CompletedCountF()
	{
		return Completed.Count;
	}

	public void RemovePendingKeyC(LobbyStoryData entry)
	{
		UnregisterKey(entry);
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				Pending.RemoveAt(i);
				break;
			}
		}
	}

	public int TotalSlotsD()
	{
		return Pending.Count + QueuedTally() + ReadyCountB();
	}

	/// <summary>
	/// Replaces Active only when staging holds at least one item. RegisteredKeys is left as it is,
	/// so keys whose headline has no entry in the new Active remain.
	/// </summary>
	public void ReloadStaged()
	{
		if (null != StagedJson && StagedJson.Count > 0)
		{
			Active = new List<LobbyStoryData>();
			for (int i = 0; i < StagedJson.Count; i++)
			{
				LobbyStoryData item = new LobbyStoryData();
				item.LoadCompact(StagedJson[i].AsObject, storyData);
				Active.Add(item);
			}
		}
		// Cleared on every call, so a second call without new staging leaves Active untouched.
		StagedJson = new JSONArray();
	}

	/// <summary>
	/// Returns true only when the headline was already found in Active, the opposite sense of
	/// TryMergeG's result.
	/// </summary>
	public bool TryMergeB(LobbyStoryData entry)
	{
		bool flag = true;
		bool flag2 = false;
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				for (int j = 0; j < Active.Count; j++)
				{
					if (Active[j].Headline.Equals(entry.Headline))
					{
						flag2 = true;
						break;
					}
				}
				if (!flag2)
				{
					Active.Add(entry);
				}
				Pending.RemoveAt(i);
				break;
			}
		}
		return flag2 == flag;
	}

	public int ActiveCountD()
	{
		return Active.Count;
	}

	public void UnregisterKeyD(LobbyStoryData entry)
	{
		if (RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Remove(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = true;
				storyData.HasFavoriteOverride = true;
			}
		}
	}

	public void RegisterKeyB(LobbyStoryData entry)
	{
		if (!RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Add(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = false;
				storyData.HasFavoriteOverride = true;
			}
		}
	}

	/// <summary>
	/// Returns false when all lists are empty and storyData reports no unique ids, and true
	/// otherwise. It uses GetUniqueIds where HasAnyContent uses GetChapterIds.
	/// </summary>
	public bool IsEmptyLoose()
	{
		if (Pending.Count == 0 && Active.Count == 0 && QueuedCount() == 0 && CompletedCountD() == 0 && storyData.GetUniqueIds().Count == 0)
		{
			return false;
		}
		return true;
	}

	public void RemoveActiveUnlockB(LobbyStoryData entry)
	{
		UnregisterKeyF(entry);
		for (int i = 0; i < Active.Count; i++)
		{
			if (Active[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Active[i].Headline.Length > 0)
			{
				Active.RemoveAt(i);
				break;
			}
		}
	}

	public void UnregisterKeyE(LobbyStoryData entry)
	{
		if (RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Remove(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = false;
				storyData.HasFavoriteOverride = false;
			}
		}
	}

	public LobbyStoryData TakeReadyFrontD()
	{
		if (Ready.Count > 0)
		{
			LobbyStoryData item = Ready[0];
			Ready.RemoveAt(0);
			return item;
		}
		return null;
	}

	public bool TryMergeE(LobbyStoryData entry)
	{
		bool flag = true;
		bool flag2 = false;
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				for (int j = 0; j < Active.Count; j++)
				{
					if (Active[j].Headline.Equals(entry.Headline))
					{
						flag2 = true;
						break;
					}
				}
				if (!flag2)
				{
					Active.Add(entry);
				}
				Pending.RemoveAt(i);
				break;
			}
		}
		return flag2 == flag;
	}

	/// <summary>
	/// Used by RemoveActiveEntryUnlock and RemoveActiveUnlockB. On removal it sets IsModified true
	/// and HasFavoriteOverride false.
	/// </summary>
	public void UnregisterKeyF(LobbyStoryData entry)
	{
		if (RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Remove(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = true;
				storyData.HasFavoriteOverride = false;
			}
		}
	}

	public int ActiveCountE()
	{
		return Active.Count;
	}

	/// <summary>
	/// Returns Ready.Count, so TotalCountC and TotalCountD both sum Pending + Queued + Ready.
	/// </summary>
	public int CompletedCountG()
	{
		return Ready.Count;
	}

	public void ReloadStagedB()
	{
		if (null != StagedJson && StagedJson.Count > 0)
		{
			Active = new List<LobbyStoryData>();
			for (int i = 0; i < StagedJson.Count; i++)
			{
				LobbyStoryData item = new LobbyStoryData();
				item.LoadCompact(StagedJson[i].AsObject, storyData);
				Active.Add(item);
			}
		}
		StagedJson = new JSONArray();
	}

	/// <summary>
	/// True only when Pending, Active, Queued and Completed are empty and storyData reports no
	/// unique ids. Like HasAnyContent, it throws if called before Load.
	/// </summary>
	public bool IsEmptyStrictB()
	{
		if (Pending.Count == 0 && Active.Count == 0 && QueuedCount() == 0 && CompletedTotal() == 0 && storyData.GetUniqueIds().Count == 0)
		{
			return true;
		}
		return false;
	}

	public int TotalCountB()
	{
		return Pending.Count + QueuedCountC() + ReadyCountD();
	}

	public int CompletedCountH()
	{
		return Ready.Count;
	}

	/// <summary>
	/// The only register variant that sets both storyData flags to true when the headline is new.
	/// </summary>
	public void RegisterKeyC(LobbyStoryData entry)
	{
		if (!RegisteredKeys.Contains(entry.Headline))
		{
			RegisteredKeys.Add(entry.Headline);
			if (storyData != null)
			{
				storyData.IsModified = true;
				storyData.HasFavoriteOverride = true;
			}
		}
	}

	public int TotalCountC()
	{
		return Pending.Count + QueuedTally() + CompletedCountG();
	}

	/// <summary>
	/// True when Active is empty or IsUnrestricted is set. Unlike CanSkipGate, a single entry gives
	/// false when restricted. ActiveEmptyOrLockedB is identical.
	/// </summary>
	public bool IsActiveEmptyOrLocked()
	{
		if (Active.Count <= 0 || IsUnrestricted)
		{
			return true;
		}
		return false;
	}

	public LobbyStoryData TakeQueuedFrontC()
	{
		if (Queued.Count > 0)
		{
			LobbyStoryData item = Queued[0];
			Queued.RemoveAt(0);
			return item;
		}
		return null;
	}

	public int TotalSlotsE()
	{
		return Pending.Count + QueuedCountD() + ReadyCount();
	}

	public bool IsKeyRegisteredE(LobbyStoryData entry)
	{
		return RegisteredKeys.Contains(entry.Headline);
	}

	/// <summary>
	/// Moves a matching Pending entry into Active unless Active already has that headline. The
	/// Pending match is removed either way, and the entry passed in, not the Pending one, is what
	/// gets added. Returns false only when a duplicate was found. For example, Pending ["a"] with
	/// Active ["a"] empties Pending, leaves Active unchanged and returns false.
	/// </summary>
	public bool TryMergeG(LobbyStoryData entry)
	{
		bool flag = false;
		for (int i = 0; i < Pending.Count; i++)
		{
			if (Pending[i].Headline.Equals(entry.Headline) && entry.Headline.Length > 0 && Pending[i].Headline.Length > 0)
			{
				// Scans all of Active before deciding, so at most one copy of a headline is added
				// per call.
				for (int j = 0; j < Active.Count; j++)
				{
					if (Active[j].Headline.Equals(entry.Headline))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					Active.Add(entry);
				}
				Pending.RemoveAt(i);
				break;
			}
		}
		// Also true when no Pending entry matched, in which case neither list changes.
		return !flag;
	}

	public int TotalCountD()
	{
		return Pending.Count + QueuedCount() + CompletedCountG();
	}

	public bool IsKeyRegisteredF(LobbyStoryData entry)
	{
		return RegisteredKeys.Contains(entry.Headline);
	}

	public int ActiveCountF()
	{
		return Active.Count;
	}

	public bool ActiveEmptyOrLockedB()
	{
		if (Active.Count <= 0 || IsUnrestricted)
		{
			return true;
		}
		return false;
	}
}
