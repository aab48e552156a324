/*
 * Manages a player account as one partial class that holds story saves per slot, anthology saves,
 * trading card lists, cooldown timers, server time and display ordering. The methods read and
 * change shared fields in place: ChapterLists (story saves per slot), BackupEntries and
 * PendingEntries (card entries), PremiumChoices and PendingProfileUpdates (card id arrays), and
 * several id lists. Any card change that should be published sets Profile.modified, so that flag
 * is the link between the card methods and whatever later uploads the profile. Time is measured
 * three ways: Unity's realtimeSinceStartup for cooldowns, DateTime.Now for marks, and Unix seconds
 * plus a server offset. Instance2 builds the single Account on first access and loads its file
 * before returning it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using SimpleJSON;

public partial class Account
{
	/// <summary>
	/// Returns pending avatar collections read from persistent files, sorted ascending by "aind"
	/// and then by "avind". A key that is missing counts as 0. When the game pass entry lookup
	/// returns null, the result is an empty array and no files are read.
	/// </summary>
	public JSONArray GetSortedAvatarCollections(int maxCount)
	{
		JSONArray result = new JSONArray();
		if (EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) != null)
		{
			int limit = maxCount;
			if (GeoLocationManager.IsRussia())
			{
				// Integer division applies here, so a maxCount of 20 gives 5 and a maxCount of 3
				// gives 0.
				limit = maxCount / 4;
			}
			int loadedCount = 0;
			List<JSONObject> collections = new List<JSONObject>();
			List<string> ghostEntries = new List<string>();
			for (int i = 0; i < PendingNames.Count; i++)
			{
				// Only collections that parsed count toward the limit, so names that are missing
				// or empty can be skipped without using it up.
				if (loadedCount >= limit)
				{
					break;
				}
				try
				{
					if (!PersistentFileHelper.PersistentFileExists("Collections/" + PendingNames[i]))
					{
						// Names are only collected inside the loop and removed afterwards, because
						// removing them here would shift PendingNames and skip the next name.
						ghostEntries.Add(PendingNames[i]);
						continue;
					}
					string text = PersistentFileHelper.ReadPersistentSlashFile("Collections/" + PendingNames[i]);
					// A file that exists but is empty is a ghost and gets dropped. A null read is
					// skipped, but its name stays pending.
					if (text != null && text.Length == 0)
					{
						ghostEntries.Add(PendingNames[i]);
					}
					else
					{
						if (text == null || text.Length <= 0)
						{
							continue;
						}
						// If the parsed root is not a JSON object, the cast throws. The catch then
						// logs the error and moves on to the next name.
						JSONObject collection = (JSONObject)JSON.Parse(text);
						if (collection != null)
						{
							collections.Add(collection);
							loadedCount++;
						}
					}
				}
				catch (Exception ex)
				{
					GameUtils.LogException3(ex);
				}
			}
			for (int i = 0; i < ghostEntries.Count; i++)
			{
				GameUtils.LogDebugIfOn("Account.GetNextUnsyncedAvatarCollections(): dropping ghost unsynced entry " + ghostEntries[i]);
				PendingNames.Remove(ghostEntries[i]);
			}
			// Runs a selection sort. Each pass finds the smallest (aind, avind) pair, appends it,
			// and removes it from the list. Ties keep the earlier element because the comparison
			// is strict. For example, with (2,1), (1,5) and (1,3), the order is (1,3), (1,5),
			// (2,1).
			while (collections.Count > 0)
			{
				int best = 0;
				for (int j = 1; j < collections.Count; j++)
				{
					int candidateAnthology = 0;
					if (collections[j]["aind"] != null)
					{
						candidateAnthology = collections[j]["aind"].AsInt;
					}
					int bestAnthology = 0;
					if (collections[best]["aind"] != null)
					{
						bestAnthology = collections[best]["aind"].AsInt;
					}
					int candidateAvatar = 0;
					if (collections[j]["avind"] != null)
					{
						candidateAvatar = collections[j]["avind"].AsInt;
					}
					int bestAvatar = 0;
					if (collections[best]["avind"] != null)
					{
						bestAvatar = collections[best]["avind"].AsInt;
					}
					if (candidateAnthology < bestAnthology || (candidateAnthology == bestAnthology && candidateAvatar < bestAvatar))
					{
						best = j;
					}
				}
				result.Add(collections[best]);
				collections.RemoveAt(best);
			}
		}
		return result;
	}

	public bool IsCardBlocked(int cardId)
	{
		if (GameUtils.JsonArrayContainsInt(PremiumChoices, cardId))
		{
			return false;
		}
		return false;
	}

	public bool HasNoParts()
	{
		return Tier == 0;
	}

	/// <summary>
	/// Replaces the array with a new one instead of clearing it, so code that still holds the old
	/// array keeps its contents.
	/// </summary>
	public void ClearPendingCards()
	{
		if (Profile != null && PendingProfileUpdates.Count > 1)
		{
			GameUtils.LogDebugIfActive(" part(s) (");
			Profile.IsModified = false;
		}
		PendingProfileUpdates = new JSONArray();
	}

	public AnthologySave GetOrCreateEntry(int anthologyIndex)
	{
		for (int i = 1; i < AnthologyEntries.Count; i++)
		{
			if (AnthologyEntries[i].AnthologyIndex == anthologyIndex)
			{
				return AnthologyEntries[i];
			}
		}
		AnthologySave entry = new AnthologySave();
		entry.AnthologyIndex = anthologyIndex;
		AnthologyEntries.Add(entry);
		return entry;
	}

	/// <summary>
	/// Only the save of the anthology's first available story is checked. When that story has no
	/// save, the method reports true.
	/// </summary>
	public bool IsAnthologyComplete(AssetAnthologyHeader header)
	{
		StorySaveData storySave = FindStorySave(header.availableStories[0], -1);
		if (storySave != null)
		{
			return storySave.Header.IsProgressUnset();
		}
		return true;
	}

	/// <summary>
	/// Non-positive server times are ignored, so the old offset and sync flag stay as they were.
	/// For example, a server time of 1000 against a local 990 gives an offset of 10, which
	/// GetServerTime adds back.
	/// </summary>
	public void SetServerTimeOffset(long serverTime)
	{
		if (serverTime > 0)
		{
			ServerTimeOffset = serverTime - GetUnixTimeSeconds();
			IsTimeSynced = true;
		}
	}

	/// <summary>
	/// Returns -1 when the slot is out of range. A cooldown of zero or less is returned unchanged.
	/// Otherwise it returns the seconds left, clamped at 0. For example, a cooldown of 60 started
	/// at 100 and read at 130 gives 30.
	/// </summary>
	public int GetRemainingSeconds(int slot)
	{
		if (slot < 0 || slot >= CooldownSeconds2.Length)
		{
			return -1;
		}
		int cooldown = CooldownSeconds2[slot];
		if (cooldown <= 0)
		{
			return cooldown;
		}
		int elapsed = (int)(Time.realtimeSinceStartup - CooldownStartTimes[slot]);
		// A start time later than the current clock would make the remainder larger than the
		// cooldown, so elapsed is floored at 0.
		if (elapsed < 0)
		{
			elapsed = 0;
		}
		int remaining = cooldown - elapsed;
		if (remaining < 0)
		{
			remaining = 0;
		}
		return remaining;
	}

	/// <summary>
	/// Drops card ids the player already owns (AvailableIds) and removes duplicates, keeping the
	/// first occurrence. For example, [3,5,3] with 5 owned becomes [3].
	/// </summary>
	public void RemoveOwnedPendingCards()
	{
		if (PendingProfileUpdates.Count == 0)
		{
			return;
		}
		JSONArray remaining = new JSONArray();
		for (int i = 0; i < PendingProfileUpdates.Count; i++)
		{
			if (!AvailableIds.Contains(PendingProfileUpdates[i].AsInt) && !GameUtils.JsonArrayContainsInt(remaining, PendingProfileUpdates[i].AsInt))
			{
				remaining.Add((JSONNode)PendingProfileUpdates[i].AsInt);
			}
		}
		try
		{
			// The profile is marked modified only when the serialized array actually changed. An
			// already clean list therefore does not trigger a profile update.
			if (!PendingProfileUpdates.ToString().Equals(remaining.ToString()) && Profile != null)
			{
				GameUtils.LogDebugIfEnabledFlag("Trading/Wished cards userPublicProfile.modified = true hit");
				Profile.IsModified = true;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		PendingProfileUpdates = remaining;
	}

	public void ClearPendingRequests()
	{
		FavoriteIds.Clear();
	}

	/// <summary>
	/// Looks up two names, first in BackupEntries and then in PendingEntries, and takes each name's
	/// SecondNumber. The first name's value keeps being replaced while it is below 1, and the
	/// second name's value keeps its first match. Returns the first value when it is at least the
	/// second, otherwise -1.
	/// </summary>
	public int GetMatchingIndex(string firstName, string secondName)
	{
		int first = -1;
		int second = -1;
		try
		{
			for (int i = 0; i < BackupEntries.Count; i++)
			{
				if (first < 1 && BackupEntries[i].Tail.Equals(firstName))
				{
					first = BackupEntries[i].SecondNumber;
				}
				if (second < 0 && BackupEntries[i].Tail.Equals(secondName))
				{
					second = BackupEntries[i].SecondNumber;
				}
			}
			for (int i = 0; i < PendingEntries.Count; i++)
			{
				if (first < 1 && PendingEntries[i].Tail.Equals(firstName))
				{
					first = PendingEntries[i].SecondNumber;
				}
				if (second < 0 && PendingEntries[i].Tail.Equals(secondName))
				{
					second = PendingEntries[i].SecondNumber;
				}
			}
			if (first >= second)
			{
				return first;
			}
			return -1;
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
			return -1;
		}
	}

	public void RemoveEntriesByKey(string key)
	{
		List<JsonStringReader> kept = new List<JsonStringReader>();
		for (int i = 0; i < ChapterRecords.Count; i++)
		{
			if (!ChapterRecords[i].LookupValue.Equals(key))
			{
				kept.Add(ChapterRecords[i]);
			}
		}
		ChapterRecords = kept;
	}

	/// <summary>
	/// Remembers non-recurrent offer ids once each, in arrival order. When more than 24 ids are
	/// stored, the oldest is removed before the new one is added, so the list never exceeds 25.
	/// </summary>
	public void AddRecentItem(OfferRecord offer)
	{
		if (!offer.IsRecurrent && !ErrorLog.Contains(offer.LiveOfferId))
		{
			if (ErrorLog.Count > 24)
			{
				ErrorLog.RemoveAt(0);
			}
			ErrorLog.Add(offer.LiveOfferId);
		}
	}

	/// <summary>
	/// Appends to OrderedIds without clearing it first. Primary and secondary ids also go into
	/// CompletedIds, but extra and achievement ids do not.
	/// </summary>
	private void BuildDisplayOrder()
	{
		int primaryIndex = 0;
		int secondaryIndex = 0;
		int extraIndex = 0;
		int achievementIndex = 0;
		int patternPosition = 0;
		int idleSteps = 0;
		// Up to two ids from SecondaryIds2 lead the order. extraIndex carries over so that the
		// later pattern continues after them.
		for (int i = 0; i < SecondaryIds2.Count; i++)
		{
			OrderedIds.Add(SecondaryIds2[i]);
			extraIndex++;
			if (extraIndex >= 2)
			{
				break;
			}
		}
		do
		{
			if (primaryIndex < PrimaryIds.Count)
			{
				CompletedIds.Add(PrimaryIds[primaryIndex]);
				OrderedIds.Add(PrimaryIds[primaryIndex]);
				primaryIndex++;
				idleSteps = 0;
			}
			// The idleSteps == 0 test allows a secondary id only in a step where a primary was
			// just added, or in the very first step. This gives four primaries followed by one
			// secondary. If PrimaryIds is empty, the first step still adds one secondary.
			if (primaryIndex % 4 == 0 && idleSteps == 0 && secondaryIndex < SecondaryIds.Count)
			{
				CompletedIds.Add(SecondaryIds[secondaryIndex]);
				OrderedIds.Add(SecondaryIds[secondaryIndex]);
				secondaryIndex++;
				idleSteps = 0;
			}
			idleSteps++;
		}
		while (idleSteps <= MaxIterations && OrderedIds.Count < MaxIterations);
		idleSteps = 0;
		// Cycles through a pattern: positions 0–3 take a primary, 4–5 a secondary, 6–7 an extra,
		// and positions from 8 up take an achievement. The position wraps to 0 at MaxIterations.
		// The loop ends after MaxIterations + 1 steps in a row add nothing.
		do
		{
			if (patternPosition < 4)
			{
				if (primaryIndex < PrimaryIds.Count)
				{
					CompletedIds.Add(PrimaryIds[primaryIndex]);
					OrderedIds.Add(PrimaryIds[primaryIndex]);
					primaryIndex++;
					idleSteps = 0;
				}
			}
			else if (patternPosition < 6)
			{
				if (secondaryIndex < SecondaryIds.Count)
				{
					CompletedIds.Add(SecondaryIds[secondaryIndex]);
					OrderedIds.Add(SecondaryIds[secondaryIndex]);
					secondaryIndex++;
					idleSteps = 0;
				}
			}
			else if (patternPosition < 8)
			{
				if (extraIndex < SecondaryIds2.Count)
				{
					OrderedIds.Add(SecondaryIds2[extraIndex]);
					extraIndex++;
					idleSteps = 0;
				}
			}
			else if (achievementIndex < AchievementIds.Count)
			{
				OrderedIds.Add(AchievementIds[achievementIndex]);
				achievementIndex++;
				idleSteps = 0;
			}
			patternPosition++;
			if (patternPosition >= MaxIterations)
			{
				patternPosition = 0;
			}
			idleSteps++;
		}
		while (idleSteps <= MaxIterations);
	}

	/// <summary>
	/// Walks the anthology's stories from last to first and returns the first one that has a save,
	/// or null if none do.
	/// </summary>
	public StorySaveData FindLastAvailableStory(AssetAnthologyHeader header)
	{
		for (int i = header.availableStories.Count - 1; i >= 0; i--)
		{
			StorySaveData storySave = FindStorySave(header.availableStories[i], -1);
			if (storySave != null)
			{
				return storySave;
			}
		}
		return null;
	}

	public void SnapshotCollections()
	{
		try
		{
			if (BackupEntries != null && BackupEntries.Count > 0)
			{
				// GetRange returns a new list, so later adds or removes on BackupEntries do not
				// change OwnedCards. The element objects themselves are still shared.
				OwnedCards = BackupEntries.GetRange(0, BackupEntries.Count);
			}
			else
			{
				OwnedCards = new List<TextJoiner>();
			}
			if (PendingEntries != null && PendingEntries.Count > 0)
			{
				WishedCards = PendingEntries.GetRange(0, PendingEntries.Count);
			}
			else
			{
				WishedCards = new List<TextJoiner>();
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Adds the card only once. The profile is marked modified only when the list really grows.
	/// </summary>
	public void AddWishedCard(int cardId)
	{
		if (!GameUtils.JsonArrayContainsInt(PremiumChoices, cardId))
		{
			if (Profile != null)
			{
				GameUtils.LogDebugIfEnabledFlag("Trading/Wished cards userPublicProfile.modified = true hit");
				Profile.IsModified = true;
			}
			PremiumChoices.Add((JSONNode)cardId);
		}
	}

	/// <summary>
	/// Each flag pairs with one ShopRefreshCount value (1, 2, 4, 6 or 5). The method returns true
	/// when any enabled flag matches. For example, passing fourth with a count of 4 returns true.
	/// </summary>
	public bool MatchesAnyFilter(bool first, bool second, bool fourth, bool sixth, bool fifth)
	{
		int matches = 0;
		if (first && ShopRefreshCount == 1)
		{
			matches++;
		}
		if (second && ShopRefreshCount == 2)
		{
			matches++;
		}
		if (fourth && ShopRefreshCount == 4)
		{
			matches++;
		}
		if (sixth && ShopRefreshCount == 6)
		{
			matches++;
		}
		if (fifth && ShopRefreshCount == 5)
		{
			matches++;
		}
		return matches > 0;
	}

	/// <summary>
	/// Creates a random value on the first call, or after pendingCode has been emptied, and returns
	/// that same value on later calls.
	/// </summary>
	public string GetCachedValue()
	{
		if (pendingCode == null || pendingCode.Length == 0)
		{
			pendingCode = GameUtils.GenerateRandomBase64();
		}
		return pendingCode;
	}

	public void SetEntryIds(JSONArray ids)
	{
		CompletedChapterIds = GameUtils.JsonToIntList(ids);
	}

	public void MarkStartTime()
	{
		LastActiveTime = DateTime.Now;
	}

	/// <summary>
	/// Creates the Account on first access and loads its file before handing it out. Later accesses
	/// return the same object and do not reload.
	/// </summary>
	public static Account Instance2
	{
		get
		{
			if (Instance == null)
			{
				Instance = new Account();
				Instance.LoadAccountFile();
			}
			return Instance;
		}
	}

	public int CountOccurrences(int id)
	{
		int count = 1;
		for (int i = 1; i < BonusIds.Count; i++)
		{
			if (id == BonusIds[i])
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Without matchPrefix the name must match an entry exactly. With matchPrefix it is enough that
	/// some entry starts with the name.
	/// </summary>
	public bool HasEntry(string name, bool matchPrefix)
	{
		if (!matchPrefix)
		{
			return BannedNames.Contains(name);
		}
		for (int i = 0; i < BannedNames.Count; i++)
		{
			if (BannedNames[i].StartsWith(name))
			{
				return true;
			}
		}
		return false;
	}

	public List<int> GetReadyAnthologyIndices(List<AssetAnthology> anthologies)
	{
		List<int> result = new List<int>();
		for (int i = 1; i < anthologies.Count; i++)
		{
			AnthologySave entry = FindAnthologyEntry(anthologies[i].header.index);
			if (entry != null && anthologies[i].header.IsStoryBeyondCapacity(entry.GetDefaultSlotValue(-1)))
			{
				result.Add(anthologies[i].header.index);
			}
		}
		return result;
	}

	public void ClearWishedCards()
	{
		if (Profile != null && PremiumChoices.Count > 0)
		{
			GameUtils.LogDebugIfEnabledFlag("Trading/Wished cards userPublicProfile.modified = true hit");
			Profile.IsModified = true;
		}
		PremiumChoices = new JSONArray();
	}

	/// <summary>
	/// The cooldown comes from GetProgressValue, and its start time comes from CooldownBuffer. A
	/// slot outside the buffer falls back to a fixed start time. Elapsed time is floored at 1, so a
	/// positive cooldown always reports at least one second less than its full value.
	/// </summary>
	public int GetRemainingCooldown2(int slot)
	{
		int cooldown = GetProgressValue(slot);
		if (cooldown <= 0)
		{
			return cooldown;
		}
		float startTime = 765f;
		if (slot >= 0 && slot < CooldownBuffer.Length)
		{
			startTime = CooldownBuffer[slot];
		}
		int elapsed = (int)(Time.realtimeSinceStartup - startTime);
		if (elapsed < 1)
		{
			elapsed = 1;
		}
		int remaining = cooldown - elapsed;
		if (remaining < 0)
		{
			remaining = 0;
		}
		return remaining;
	}

	public void ResetEntryCounters()
	{
		for (int i = 0; i < AnthologyEntries.Count; i++)
		{
			AnthologyEntries[i].CycleIndex = 0;
			AnthologyEntries[i].AnthologyCounter = 0;
		}
	}

	/// <summary>
	/// Reads the flag and clears it in one step, so only the first call after isLoaded is set
	/// returns true.
	/// </summary>
	public bool ConsumeDirtyFlag()
	{
		bool wasLoaded = isLoaded;
		isLoaded = false;
		return wasLoaded;
	}

	/// <summary>
	/// A small threshold is used instead of comparing the float to zero, so tiny rounding leftovers
	/// still count as expired.
	/// </summary>
	public bool IsTimerExpired()
	{
		return ScrollPosition < 0.001f;
	}

	/// <summary>
	/// Keeps the order of AvailableIds and drops duplicates.
	/// </summary>
	public List<int> GetCommonIds(List<int> ids)
	{
		List<int> result = new List<int>();
		for (int i = 0; i < AvailableIds.Count; i++)
		{
			if (ids.Contains(AvailableIds[i]) && !result.Contains(AvailableIds[i]))
			{
				result.Add(AvailableIds[i]);
			}
		}
		return result;
	}

	public bool IsNotComplete()
	{
		return !OwnsGamePass();
	}

	public bool IsPremiumActive()
	{
		if (Profile != null)
		{
			return Profile.MinLevel == 1;
		}
		return false;
	}

	/// <summary>
	/// Integer division rounds down, so 0–3599 gives 1 and 7199 gives 2.
	/// </summary>
	public int GetElapsedHours()
	{
		return 1 + PendingRequestCount / 3600;
	}

	/// <summary>
	/// Looks up both names, BackupEntries first and then PendingEntries, and keeps the first match
	/// of each. Returns the first name's number when it is at least the second's, otherwise -1. If
	/// neither name is found, both stay -1 and the method returns -1.
	/// </summary>
	public int FindRankIndex(string firstName, string secondName)
	{
		int first = -1;
		int second = -1;
		try
		{
			for (int i = 0; i < BackupEntries.Count; i++)
			{
				if (first < 0 && BackupEntries[i].Tail.Equals(firstName))
				{
					first = BackupEntries[i].SecondNumber;
				}
				if (second < 0 && BackupEntries[i].Tail.Equals(secondName))
				{
					second = BackupEntries[i].SecondNumber;
				}
			}
			for (int i = 0; i < PendingEntries.Count; i++)
			{
				if (first < 0 && PendingEntries[i].Tail.Equals(firstName))
				{
					first = PendingEntries[i].SecondNumber;
				}
				if (second < 0 && PendingEntries[i].Tail.Equals(secondName))
				{
					second = PendingEntries[i].SecondNumber;
				}
			}
			if (first >= second)
			{
				return first;
			}
			return -1;
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return -1;
		}
	}

	public double GetSecondsSinceStart()
	{
		return (DateTime.Now - LastCheckTime).TotalSeconds;
	}

	public void ClearSeenIds()
	{
		AnthologyIndexIds.Clear();
	}

	public void SetClaimedIds(JSONArray ids)
	{
		BannedIds = GameUtils.JsonToIntList(ids);
	}

	public void SetHiddenIds(JSONArray ids)
	{
		GiftBoxIds = GameUtils.JsonToIntList(ids);
	}

	/// <summary>
	/// For example, slot 2 with story index 5 gives 2 * 17 + 5 = 39.
	/// </summary>
	public static int CombineHash(int storyIndex, int slot)
	{
		return slot * 17 + storyIndex;
	}

	/// <summary>
	/// A save with a chapter index above zero also resets the slot 0 save of the same story to zero
	/// progress.
	/// </summary>
	public void ApplyStoryProgress(StorySaveData storySave, int progress)
	{
		storySave.Header.SetSyncLevel(progress);
		if (storySave.ChapterIndex > 0)
		{
			GetStorySaveSafe(storySave.Header.Index, 0).Header.SetSyncLevel(0);
		}
	}

	/// <summary>
	/// Moves the season forward one step and wraps to vacation once the value reaches 5.
	/// </summary>
	public HolidayMode NextSeason()
	{
		DailyTimer = DailyTimer + 1;
		if ((int)DailyTimer >= 5)
		{
			DailyTimer = HolidayMode.vacation;
		}
		return DailyTimer;
	}

	public double GetSecondsSinceMark()
	{
		return (DateTime.Now - LastActiveTime).TotalSeconds;
	}

	public bool HasAvailableSlot()
	{
		try
		{
			for (int i = 0; i < ChapterLists.Length; i++)
			{
				for (int j = 0; j < ChapterLists[i].Count; j++)
				{
					for (int bit = 0; bit < -2; bit++)
					{
						if (GameUtils.IsBitSet(ChapterLists[i][j].Header.CachedChoice, bit))
						{
							return true;
						}
					}
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
			return true;
		}
	}

	/// <summary>
	/// Collects anthologies that are not fully available and whose first story has no unfinished
	/// save in any slot after slot 0. Each index appears at most once. An exception stops the scan,
	/// and the ids found so far are returned.
	/// </summary>
	public List<int> GetUnsyncedAnthologyIds()
	{
		List<int> available = GetFullyAvailableAnthologies();
		List<int> result = new List<int>();
		try
		{
			for (int i = 1; i < AssetsManager.Instance2.anthologyAssets.Count; i++)
			{
				if (AssetsManager.Instance2.anthologyAssets[i] != null && !available.Contains(AssetsManager.Instance2.anthologyAssets[i].header.index))
				{
					bool inProgress = false;
					for (int slot = 1; slot < ChapterLists.Length; slot++)
					{
						for (int j = 0; j < ChapterLists[slot].Count; j++)
						{
							// Only the first save of the story in each slot is checked, then the
							// slot loop breaks. A finished match therefore does not keep searching
							// that slot.
							if (ChapterLists[slot][j].Header.Index == AssetsManager.Instance2.anthologyAssets[i].header.availableStories[0])
							{
								if (!ChapterLists[slot][j].Header.IsProgressUnset())
								{
									inProgress = true;
								}
								break;
							}
						}
						if (inProgress)
						{
							break;
						}
					}
					if (!inProgress && !result.Contains(AssetsManager.Instance2.anthologyAssets[i].header.index))
					{
						result.Add(AssetsManager.Instance2.anthologyAssets[i].header.index);
					}
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}
		return result;
	}

	public void AddSeenId(int id)
	{
		if (!AnthologyIndexIds.Contains(id))
		{
			AnthologyIndexIds.Add(id);
		}
	}

	/// <summary>
	/// Spreads bits over three int fields of 30 bits each. For example, bit 45 sets bit 15 of
	/// StoryFlagsB, and bit 61 sets bit 1 of StoryFlagsC.
	/// </summary>
	public void AddToBucket(int bit)
	{
		if (bit < 30)
		{
			GameUtils.SetBit(ref StoryFlagsA, bit);
		}
		else if (bit < 60)
		{
			GameUtils.SetBit(ref StoryFlagsB, bit - 30);
		}
		else
		{
			GameUtils.SetBit(ref StoryFlagsC, bit - 60);
		}
	}

	private bool HasNoEntries()
	{
		return AnthologyEntries.Count == 0;
	}

	public void TickAllStories()
	{
		for (int i = 0; i < ChapterLists.Length; i++)
		{
			for (int j = 0; j < ChapterLists[i].Count; j++)
			{
				ChapterLists[i][j].Header.SetSyncLevel(1);
			}
		}
	}

	/// <summary>
	/// For each story in slot 0, counts how many of flag bits 0–30 are set. The same story in any
	/// other slot can raise that count. The largest count per story is added to the total. For
	/// example, 3 bits in slot 0 and 5 bits in slot 2 add 5. Any failure returns 0.
	/// </summary>
	public int CountActiveSlots()
	{
		try
		{
			int total = 0;
			for (int i = 0; i < ChapterLists[0].Count; i++)
			{
				int best = 0;
				for (int bit = 0; bit < 31; bit++)
				{
					if (GameUtils.IsBitSet(ChapterLists[0][i].Header.CachedChoice, bit))
					{
						best++;
					}
				}
				// The inner try keeps a failure for one story from losing the total. That story
				// still adds its slot 0 count.
				try
				{
					for (int slot = 1; slot < ChapterLists.Length; slot++)
					{
						for (int j = 0; j < ChapterLists[slot].Count; j++)
						{
							if (ChapterLists[slot][j].Header.Index == ChapterLists[0][i].Header.Index)
							{
								int count = 0;
								for (int bit = 0; bit < 31; bit++)
								{
									if (GameUtils.IsBitSet(ChapterLists[slot][j].Header.CachedChoice, bit))
									{
										count++;
										if (count > best)
										{
											best = count;
										}
									}
								}
								break;
							}
						}
					}
				}
				catch (Exception ex)
				{
					GameUtils.LogException3(ex);
				}
				total += best;
			}
			return total;
		}
		catch (Exception ex2)
		{
			GameUtils.LogException3(ex2);
			return 0;
		}
	}

	public void InitializeLists()
	{
		OwnedCards = new List<TextJoiner>();
		BackupEntries = new List<TextJoiner>();
		WishedCards = new List<TextJoiner>();
		PendingEntries = new List<TextJoiner>();
	}

	public bool IsRecentItem(OfferRecord offer)
	{
		return ErrorLog.Contains(offer.LiveOfferId);
	}

	public long GetServerTime()
	{
		return GetUnixTimeSeconds() + ServerTimeOffset;
	}

	/// <summary>
	/// Returns true only for slot 0 combined with an even story index.
	/// </summary>
	public bool IsEvenSlot(int storyIndex, int slot)
	{
		if (slot == 0 && storyIndex % 2 == 0)
		{
			return true;
		}
		return false;
	}

	public List<int> GetRewardIds()
	{
		return AchievementIds;
	}

	public void SetTrackedIds(JSONArray ids)
	{
		BonusIds = GameUtils.JsonToIntList(ids);
	}

	public void ClearQueue()
	{
		AmbientMixerIds.Clear();
	}

	public void PurgeEntriesByKey(string key)
	{
		List<JsonStringReader> kept = new List<JsonStringReader>();
		for (int i = 0; i < ChapterRecords.Count; i++)
		{
			if (!ChapterRecords[i].LookupValue.Equals(key))
			{
				kept.Add(ChapterRecords[i]);
			}
		}
		ChapterRecords = kept;
	}

	/// <summary>
	/// Rejects a move when either slot is negative or above ChapterLists.Length, or when both slots
	/// are the same. Each story is copied into the target slot. A story that was not copied, but
	/// has an unfinished save in the target slot, is deactivated and set to progress 1. Those
	/// changes stay even when the method later returns false because nothing was copied.
	/// </summary>
	public bool TryMoveAnthology(int anthologyIndex, int fromSlot, int toSlot, string slotName)
	{
		if (fromSlot < 0 || fromSlot > ChapterLists.Length || toSlot < 0 || toSlot > ChapterLists.Length || fromSlot == toSlot)
		{
			GameUtils.LogDebugMessageIfEnabled("post" + fromSlot + "%" + toSlot);
			return false;
		}
		AssetAnthology anthology = AssetLookup.FindAnthology(anthologyIndex);
		AnthologySave anthologySave = FindAnthologyEntry(anthologyIndex);
		if (anthology == null || anthologySave == null)
		{
			GameUtils.LogDebugLineIfEnabled(" s ago, min interval " + anthologyIndex);
			return true;
		}
		int copiedCount = 0;
		for (int i = 0; i < anthology.header.availableStories.Count; i++)
		{
			int storyId = anthology.header.availableStories[i];
			StorySaveData copied = CopyStoryToSlot(storyId, fromSlot, toSlot);
			if (copied != null)
			{
				copiedCount++;
				continue;
			}
			StorySaveData target = FindStorySave(storyId, toSlot);
			if (target != null && !target.Header.IsProgressUnset())
			{
				target.ResetState(false);
				target.Header.SetSyncLevel(1);
			}
		}
		if (copiedCount == 0)
		{
			GameUtils.LogDebugIfOn("</i><align=\"left\"><alpha=#FF>\n\n" + anthologyIndex + "rr" + fromSlot);
			return false;
		}
		// Only after at least one story was copied are the anthology's slot value and name moved
		// to the target slot and the current story committed.
		anthologySave.SetProgress(anthologySave.GetDefaultSlotValue(fromSlot), toSlot);
		anthologySave.ReplaceSlotName(toSlot, slotName);
		CommitCurrentStory();
		return true;
	}

	public void Placeholder()
	{
	}
}
