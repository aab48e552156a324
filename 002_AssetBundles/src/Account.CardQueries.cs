/*
 * Keeps a player account's card, chapter and story-save state and answers queries about it.
 * Recently seen card ids are queued in a short JSON array that marks the public profile as
 * modified. Card versions are compared against the owned and wished lists, and invalid story saves
 * are cleared across all chapter lists. Cooldowns are measured against Unity's real-time clock,
 * and saved story snapshot files are packed into a JSON array with their resolved indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using JSONArray = SimpleJSON.JSONArray;

public partial class Account
{
	/// <summary>
	/// Duplicates are ignored, so the profile is only marked modified when a new id is added. Once
	/// a seventh id is added, the array is re-sliced starting at index 1, which drops the first
	/// entry.
	/// </summary>
	public void AddRecentCard(int cardId)
	{
		if (GameUtils.JsonArrayContainsInt(PendingProfileUpdates, cardId))
		{
			return;
		}
		PendingProfileUpdates.Add(cardId);
		if (PendingProfileUpdates.Count > 6)
		{
			PendingProfileUpdates = GameUtils.JsonSliceRange(PendingProfileUpdates, 1, 6);
		}
		if (Profile != null)
		{
			GameUtils.LogDebugIfEnabledFlag("Trading/Wished cards userPublicProfile.modified = true hit");
			Profile.IsModified = true;
		}
	}

	/// <summary>
	/// Example: prefix 3 and id 42 give 3000042.
	/// </summary>
	public static int ComposeId2(int id, int prefix)
	{
		return prefix * 1000000 + id;
	}

	/// <summary>
	/// Only the first owned entry with the same ChainText is compared, and owned entries are
	/// checked before wished ones. If nothing matches, a card with a positive SecondNumber counts
	/// as newer as long as either list is non-empty. Any exception gives 0.
	/// </summary>
	public int CompareCardOrder(TextJoiner card)
	{
		try
		{
			for (int i = 0; i < OwnedCards.Count; i++)
			{
				if (card.ChainText().Equals(OwnedCards[i].ChainText()))
				{
					if (card.SecondNumber > OwnedCards[i].SecondNumber)
					{
						return 1;
					}
					if (card.SecondNumber < OwnedCards[i].SecondNumber)
					{
						return -1;
					}
					return 0;
				}
			}
			for (int j = 0; j < WishedCards.Count; j++)
			{
				if (card.ChainText().Equals(WishedCards[j].ChainText()))
				{
					if (card.SecondNumber > WishedCards[j].SecondNumber)
					{
						return 1;
					}
					if (card.SecondNumber < WishedCards[j].SecondNumber)
					{
						return -1;
					}
					return 0;
				}
			}
			if (card.SecondNumber > 0 && (OwnedCards.Count > 0 || WishedCards.Count > 0))
			{
				return 1;
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
		return 0;
	}

	public void ResetSelection()
	{
		PendingSlot = -1;
		LastStoryIndex = -1;
	}

	/// <summary>
	/// Example: prefix 2 and id 5 give 123.
	/// </summary>
	public static int ComposeSlotKey(int id, int prefix)
	{
		return prefix * 59 + id;
	}

	/// <summary>
	/// Chapter 0 of every story whose index is a multiple of 5 always counts as started. Other
	/// chapters are looked up as keys such as "s3c2".
	/// </summary>
	public bool IsSpecialKeyStored(int storyIndex, int chapterIndex)
	{
		if (chapterIndex == 0 && storyIndex % 5 == 0)
		{
			return true;
		}
		string item = "s" + storyIndex + "c" + chapterIndex;
		for (int i = 0; i < startedChapters.Count; i++)
		{
			if (startedChapters[i].Equals(item))
			{
				return true;
			}
		}
		return false;
	}

	public bool HasSkippedIds()
	{
		return CompletedIds2.Count > 0;
	}

	public bool IsBlocked(int id)
	{
		return BlockedIds.Contains(id);
	}

	public List<int> CollectCompletedIds(List<AssetAnthology> anthologies)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < anthologies.Count; i++)
		{
			AnthologySave entry = FindAnthologyEntry(anthologies[i].header.index);
			// The slot value falls back to -1 when the save has no default slot.
			if (entry != null && anthologies[i].header.IsStoryBeyondCapacity(entry.GetDefaultSlotValue(-1)))
			{
				list.Add(anthologies[i].header.index);
			}
		}
		return list;
	}

	public int CountOccurrences2(int id)
	{
		int count = 0;
		for (int i = 0; i < BonusIds.Count; i++)
		{
			if (id == BonusIds[i])
			{
				count++;
			}
		}
		return count;
	}

	public bool IsWished(int cardId)
	{
		return SnapshotIds.Contains(cardId);
	}

	/// <summary>
	/// An exception stops the whole sweep, so the remaining lists are left unchecked.
	/// </summary>
	public void ClearInvalidStories()
	{
		try
		{
			for (int i = 0; i < ChapterLists.Length; i++)
			{
				for (int j = 0; j < ChapterLists[i].Count; j++)
				{
					if (ChapterLists[i][j].Header.IsProgressUnset())
					{
						continue;
					}
					ChapterLists[i][j].Header.SetSyncLevel(0);
					// List 0 holds the entries that the other lists point back to by
					// AnthologyIndex. An invalid entry in any later list therefore also resets
					// every list-0 entry with the same AnthologyIndex.
					if (i == 0)
					{
						continue;
					}
					for (int k = 0; k < ChapterLists[0].Count; k++)
					{
						if (ChapterLists[0][k].Header.Index == ChapterLists[i][j].Header.Index)
						{
							ChapterLists[0][k].Header.SetSyncLevel(0);
						}
					}
				}
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	public void SetUserIdentity(string referrerUrl, string campaign)
	{
		ReferrerUrl = referrerUrl;
		Campaign = campaign;
	}

	public void SetAvailableIds(JSONArray ids)
	{
		AvailableIds = GameUtils.JsonToIntList(ids);
		// This runs only after AvailableIds has been replaced with the new list.
		RemoveOwnedPendingCards();
	}

	public int GetRemainingCooldown(int slot)
	{
		int total = GetSlotAnthology(slot);
		// Zero or negative totals are returned unchanged.
		if (total <= 0)
		{
			return total;
		}
		float startTime = 0f;
		// For a slot outside the buffer, the start time stays 0, so elapsed becomes the time since
		// startup. Example: total 300, start 100, now 250 gives 150 remaining.
		if (slot >= 0 && slot < CooldownBuffer.Length)
		{
			startTime = CooldownBuffer[slot];
		}
		int elapsed = (int)(Time.realtimeSinceStartup - startTime);
		if (elapsed < 0)
		{
			elapsed = 0;
		}
		int remaining = total - elapsed;
		if (remaining < 0)
		{
			remaining = 0;
		}
		return remaining;
	}

	public List<int> FilterAvailable(List<int> ids)
	{
		// Results follow the order of AvailableIds, with each id listed once.
		List<int> list = new List<int>();
		for (int i = 0; i < AvailableIds.Count; i++)
		{
			if (ids.Contains(AvailableIds[i]) && !list.Contains(AvailableIds[i]))
			{
				list.Add(AvailableIds[i]);
			}
		}
		return list;
	}

	public void SetScrollPosition(float position)
	{
		ScrollPosition = position;
	}

	public int GetElapsedUnits()
	{
		// Counts whole 1771-second units, truncated. Example: 3600 seconds gives 2.
		return (int)((DateTime.Now - StartTime).TotalSeconds / 1771.0);
	}

	public static int WrapIndex(int id)
	{
		// In C#, the sign of the remainder follows id, so results range from -127 to 127.
		return id % -128;
	}

	public JSONArray BuildSnapshots(int limit)
	{
		JSONArray snapshots = new JSONArray();
		// Without a gamePass entry, the result is always an empty array.
		if (EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) == null)
		{
			return snapshots;
		}
		int maxCount = limit;
		if (GeoLocationManager.IsRussia())
		{
			// Example: a limit of 10 becomes 2.
			maxCount = limit / 4;
		}
		int count = 0;
		for (int i = 0; i < ExcludedKeys.Count; i++)
		{
			if (count >= maxCount)
			{
				break;
			}
			JSONObject entry = new JSONObject();
			try
			{
				if (PersistentFileHelper.PersistentFileExists("Snapshots/" + ExcludedKeys[i]))
				{
					string text = PersistentFileHelper.ReadPersistentSlashFile("Snapshots/" + ExcludedKeys[i]);
					if (text != null && text.Length > 0)
					{
						JSONObject parsed = (JSONObject)JSON.Parse(text);
						if (null != parsed)
						{
							entry.Add("name", ExcludedKeys[i]);
							entry.Add("json", parsed);
							// The slot indices are parsed from the snapshot's key name.
							int storyIndex = StorySaveData.ParseHeaderIndex(ExcludedKeys[i]);
							int chapterIndex = StorySaveData.ParseSnapshotChapter(ExcludedKeys[i]);
							int slotIndex = StorySaveData.ParseChapterIndex(ExcludedKeys[i]);
							AssetAnthology assetAnthology = AssetLookup.GetAnthologyByStoryUnsafe(storyIndex, false);
							int value = -1;
							if (null != assetAnthology)
							{
								for (int j = 0; j < assetAnthology.header.availableStories.Count; j++)
								{
									if (assetAnthology.header.availableStories[j] == storyIndex)
									{
										value = j;
										break;
									}
								}
							}
							// count rises only for entries that are actually added, so skipped or
							// failing keys do not use up the limit. ssnind is the story's position
							// within the anthology's availableStories list.
							if (null != assetAnthology && storyIndex >= 0 && chapterIndex >= 0 && slotIndex >= 0 && value >= 0)
							{
								entry.Add("aind", assetAnthology.header.index);
								entry.Add("sind", storyIndex);
								entry.Add("ssnind", value);
								entry.Add("cind", chapterIndex);
								entry.Add("sltind", slotIndex);
								snapshots.Add(entry);
								count++;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				GameUtils.LogException3(exception);
			}
		}
		return snapshots;
	}

	public bool CheckInitialized()
	{
		return HasMinimumCards;
	}
}
