/*
 * Builds a JSON save record from the account's fields, and answers a few account queries. The
 * boolean passed to ToJsonObject picks the local copy or the server copy. Building either copy
 * also writes several values to PlayerPrefs. For the local copy, it first copies each anthology's
 * key/value lists into the save of that anthology's first story, and this changes those story
 * saves. Most fields at their default value are left out, so a missing key means 0, 1 or empty.
 * MarkAllStoriesAsSynced applies a server report: it first sets every story's sync state to 1,
 * then sets stories in reported anthologies back to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class Account
{
	// this serializer function is used to persist the current account object data onto a local save state using a json encoding scheme.
	JSONObject ToJsonObject (bool includeServerData)
	{
		// With includeServerData true, the record gains DailyRewardCount, Locale, the card
		// metadata, ExcludedKeys and PendingNames, and story saves are left alone. With false, the
		// record is the local save and the anthology data is moved into story saves.
		JSONObject returnJSON = new JSONObject ();

		// These five values are written to PlayerPrefs and flushed on every call, whichever copy
		// is built, and none of them goes into the returned record.
		PlayerPrefs.SetFloat ("svol", CooldownSeconds);
		PlayerPrefs.SetFloat ("sfxvol", MusicVolume);
		PlayerPrefs.SetFloat ("voiceovervol", ScrollPosition);
		PlayerPrefs.SetInt ("lsc", CoinCount);
		PlayerPrefs.SetInt ("inu", GemCount);
		PlayerPrefs.Save ();

        if (SessionToken.Length > 0)
        {
            returnJSON["luwid"] = SessionToken;
        }

		// Level, Revision, Multiplier and Tier are left out when they equal 1, and most counters
		// are left out at 0. Some values are stored as strings (Level, Multiplier, Tier) and
		// others as JSON numbers (SentGiftCount, Revision), so a reader must accept both forms.
		if (Level != 1)
		{
			returnJSON ["not"] = Level.ToString ();
		}
		if (SentGiftCount != 0)
		{
			returnJSON ["gpsasff"] = SentGiftCount;
		}
		if (ExperiencePoints != 0)
		{
			returnJSON ["gpsasar"] = ExperiencePoints;
		}
		if (MessageCount != 0)
		{
			returnJSON ["gpsasli"] = MessageCount;
		}
		if (ReceivedGiftCount != 0)
		{
			returnJSON ["gpsasst"] = ReceivedGiftCount;
		}
		if (RankPoints != 0)
		{
			returnJSON ["gpsfhs"] = RankPoints;
		}
		if (WinCount != 0)
		{
			returnJSON ["gpshub"] = WinCount;
		}
		if (LossCount != 0)
		{
			returnJSON ["clth"] = LossCount;
		}
		if (DeckSlotCount != 0)
		{
			returnJSON ["clthc"] = DeckSlotCount;
		}
		if (CurrentDeckIndex != 0)
		{
			returnJSON ["clthm"] = CurrentDeckIndex;
		}
		if (StoryProgress != 0)
		{
			returnJSON ["ppthc"] = StoryProgress;
		}
		if (LastPlayedStage != 0)
		{
			returnJSON ["ppthm"] = LastPlayedStage;
		}
		// DailyRewardCount only ever reaches the server copy; the local record never holds it.
		if (includeServerData && DailyRewardCount != 0)
		{
			returnJSON ["ppthu"] = DailyRewardCount;
		}
		if (Revision != 1)
		{
			returnJSON ["apoth"] = Revision;
		}
        if (CardBackIndex != 0)
        {
            returnJSON ["clthb"] = CardBackIndex;
        }
        if (AvatarIndex != 0)
        {
            returnJSON ["clthbr"] = AvatarIndex;
        }
        if (FriendCount != 0)
        {
            returnJSON ["clthcm"] = FriendCount;
        }
		if (Multiplier != 1)
		{
			returnJSON ["plc"] = Multiplier.ToString ();
		}
		if (Tier != 1)
		{
			returnJSON ["soci"] = Tier.ToString ();
		}
		if (ShopRefreshCount != 0)
		{
			returnJSON ["sim"] = ShopRefreshCount.ToString ();
		}
        // Theme and DailyTimer are always written, even at 0, as the string of their int cast.
        returnJSON["ltt"] = ((int)Theme).ToString();

        returnJSON["ltwt"] = ((int)DailyTimer).ToString();
        // DailyTimer is also mirrored into PlayerPrefs under the same key, so it is kept apart
        // from the JSON record.
        PlayerPrefs.SetInt("ltwt", (int)DailyTimer);
        PlayerPrefs.Save();

    if (TutorialStep != 0)
		{
			returnJSON ["fdst"] = TutorialStep.ToString ();
		}
		// Slot indices test >= 0 because 0 is a real slot and must be written, while any negative
		// value such as -1 leaves the key out.
		if (LastSlotIndex >= 0)
		{
			returnJSON ["dceoiv"] = LastSlotIndex.ToString ();
		}
		if (CurrentSlotIndex >= 0)
		{
			returnJSON ["dcenv"] = CurrentSlotIndex.ToString ();
		}
		if (SeasonPoints != 0)
		{
			returnJSON ["sac"] = SeasonPoints.ToString ();
		}
		if (StoryFlagsA != 0)
		{
			returnJSON ["tbits"] = StoryFlagsA.ToString ();
		}
		if (StoryFlagsB != 0)
		{
			returnJSON ["tbits2"] = StoryFlagsB.ToString ();
		}
        if (StoryFlagsC != 0)
        {
            returnJSON["tbits3"] = StoryFlagsC.ToString();
        }
        if (SeasonState != 0)
        {
            returnJSON["gmmd"] = ((int)SeasonState).ToString();
		}
        if (TicketCount != 0)
        {
            returnJSON["hqb"] = TicketCount.ToString();
        }
        if (SeasonRank != 0)
		{
			returnJSON ["iac"] = SeasonRank.ToString ();
		}
		if (SeasonWins != 0)
		{
			returnJSON ["chs"] = SeasonWins.ToString ();
		}
		if (SeasonLosses != 0)
		{
			returnJSON ["chc"] = SeasonLosses.ToString ();
		}
		// When HasNoEntries() is true, there is no "ans" array and no story save is touched.
		if (!HasNoEntries ())
        {
            // Counts keys copied into story saves that end the step unsynced; it feeds only the
            // debug log below.
            int affectedAnthologyComponents = 0;

            // Anthologies
            JSONArray anthologiesJson = new JSONArray ();
			for (int i = 0; i < AnthologyEntries.Count; i++)
            {
                // The move happens only for the local copy. Each non-empty key list is copied onto
                // the save that FindStorySave returns for the anthology's first story index, with
                // 0 as the second argument.
                if (!includeServerData)
                {
                    if (AnthologyEntries[i].PrimaryNames.Count > 0 && AssetLookup.GetFirstStoryIndex(AnthologyEntries[i].AnthologyIndex) >= 0)
                    {
                        // move the anthology's component data over to the save of its first story.
                        StorySaveData storySave = FindStorySave(AssetLookup.GetFirstStoryIndex(AnthologyEntries[i].AnthologyIndex), 0);
                        if (storySave != null)
                        {
                            // When the anthology points at a different story than the save found,
                            // it is repointed to that save and the save is marked unsynced (0).
                            // This is what brings the save into the count below.
                            if (AnthologyEntries[i].ApkCount != storySave.Header.Index)
                            {
                                AnthologyEntries[i].ApkCount = storySave.Header.Index;
                                storySave.Header.SetSyncLevel(0);
                            }

                            // Building new lists means the story save and the anthology entry do
                            // not share list instances, so later edits to one do not show in the
                            // other.
                            storySave.Persistent.StringItemsA = new List<string>(AnthologyEntries[i].PrimaryNames);
                            storySave.Persistent.IntItemsA = new List<int>(AnthologyEntries[i].ComponentKeys);

                            // The count also takes in saves that were already at 0 before this
                            // call. Example: a repointed save receiving 3 primary keys and 2
                            // secondary keys adds 5.
                            if( storySave.Header.GetSyncLevel()== 0)
                                affectedAnthologyComponents += storySave.Persistent.StringItemsA.Count;
                        }
                    }
                    // Same steps as the primary lists. Each block looks the save up again, so all
                    // three lists can land in the same save.
                    if (AnthologyEntries[i].SecondaryNames.Count > 0 && AssetLookup.GetFirstStoryIndex(AnthologyEntries[i].AnthologyIndex) >= 0)
                    {
                        StorySaveData storySave = FindStorySave(AssetLookup.GetFirstStoryIndex(AnthologyEntries[i].AnthologyIndex), 0);
                        if (storySave != null)
                        {
                            if (AnthologyEntries[i].ApkCount != storySave.Header.Index)
                            {
                                AnthologyEntries[i].ApkCount = storySave.Header.Index;
                                storySave.Header.SetSyncLevel(0);
                            }
                            storySave.Persistent.StringItemsB = new List<string>(AnthologyEntries[i].SecondaryNames);
                            storySave.Persistent.IntItemsB = new List<int>(AnthologyEntries[i].BlockedLevels);
                            if (storySave.Header.GetSyncLevel() == 0)
                                affectedAnthologyComponents += storySave.Persistent.StringItemsB.Count;
                        }
                    }
                    if (AnthologyEntries[i].TertiaryNames.Count > 0 && AssetLookup.GetFirstStoryIndex(AnthologyEntries[i].AnthologyIndex) >= 0)
                    {
                        StorySaveData storySave = FindStorySave(AssetLookup.GetFirstStoryIndex(AnthologyEntries[i].AnthologyIndex), 0);
                        if (storySave != null)
                        {
                            if (AnthologyEntries[i].ApkCount != storySave.Header.Index)
                            {
                                AnthologyEntries[i].ApkCount = storySave.Header.Index;
                                storySave.Header.SetSyncLevel(0);
                            }

                            storySave.Persistent.StringItemsC = new List<string>(AnthologyEntries[i].TertiaryNames);
                            storySave.Persistent.IntItemsC = new List<int>(AnthologyEntries[i].ComponentKeysSlot2);
                            if (storySave.Header.GetSyncLevel() == 0)
                                affectedAnthologyComponents += storySave.Persistent.StringItemsC.Count;
                        }
                    }
                }

                // The anthology is serialized after the move, so in the local copy its
                // ActiveStoryId already shows any repointing.
                anthologiesJson.Add (AnthologyEntries [i].ToJson(includeServerData));
			}
			returnJSON ["ans"] = anthologiesJson;

            if (!includeServerData)
            {
                GameUtils.LogDebugIfEnabled("NEWSAVE: Using new save system.");
                GameUtils.LogDebugIfEnabled("NEWSAVE: Account.ToJSONObject(), anthologies offloaded total components a->s:" + affectedAnthologyComponents.ToString());
            }
		}
		// DeviceId is written in both copies, unconditionally.
		returnJSON ["uid"] = DeviceId;
		if (includeServerData)
		{
			returnJSON ["psk"] = Locale;
        // If anything in the card lists throws, the exception is logged and the rest of the record
        // is still built. Depending on where it failed, "tmd" or "tmdp" or both are missing.
        try 
			{
				JSONObject cardMetadata = new JSONObject ();
				JSONArray ownedCardsJson = new JSONArray ();
				for (int i = 0; i < OwnedCards.Count; i++)
				{
					JSONObject cardJson = new JSONObject ();
					// All four card lists use the same four-field shape per card.
					cardJson.Add ("per", OwnedCards [i].SecondNumber);
					cardJson.Add ("nam", OwnedCards [i].Head);
					cardJson.Add ("lck", OwnedCards [i].ThirdNumber);
					cardJson.Add ("spr", OwnedCards [i].Tail);
					ownedCardsJson.Add (cardJson);
				}
				cardMetadata.Add("tm", ownedCardsJson);
				JSONArray wishedCardsJson = new JSONArray ();
				for (int i = 0; i < WishedCards.Count; i++)
				{
					JSONObject cardJson = new JSONObject ();
					cardJson.Add ("per", WishedCards [i].SecondNumber);
					cardJson.Add ("nam", WishedCards [i].Head);
					cardJson.Add ("lck", WishedCards [i].ThirdNumber);
					cardJson.Add ("spr", WishedCards [i].Tail);
					wishedCardsJson.Add (cardJson);
				}
				cardMetadata.Add("tmo", wishedCardsJson);
				returnJSON ["tmd"] = cardMetadata;

				JSONObject backupMetadata = new JSONObject ();
				JSONArray backupCardsJson = new JSONArray ();
				for (int i = 0; i < BackupEntries.Count; i++)
				{
					JSONObject cardJson = new JSONObject ();
					cardJson.Add ("per", BackupEntries [i].SecondNumber);
					cardJson.Add ("nam", BackupEntries [i].Head);
					cardJson.Add ("lck", BackupEntries [i].ThirdNumber);
					cardJson.Add ("spr", BackupEntries [i].Tail);
					backupCardsJson.Add (cardJson);
				}
				backupMetadata.Add("tmp", backupCardsJson);
				JSONArray pendingCardsJson = new JSONArray ();
				for (int i = 0; i < PendingEntries.Count; i++)
				{
					JSONObject cardJson = new JSONObject ();
					cardJson.Add ("per", PendingEntries [i].SecondNumber);
					cardJson.Add ("nam", PendingEntries [i].Head);
					cardJson.Add ("lck", PendingEntries [i].ThirdNumber);
					cardJson.Add ("spr", PendingEntries [i].Tail);
					pendingCardsJson.Add (cardJson);
				}
				backupMetadata.Add("tmop", pendingCardsJson);
				returnJSON ["tmdp"] = backupMetadata;  
			}
			catch(Exception e)
			{
				GameUtils.LogException3 (e);
			}
		} 

		// "did" comes from GameUtils.GetDeviceIdOrFallback and "oid" from GetCachedValue; both are
		// always written.
		returnJSON ["did"] = GameUtils.GetDeviceIdOrFallback();

		returnJSON ["oid"] = GetCachedValue ();



		// These three indices are always written as strings, negative values included.
		returnJSON ["acts"] = ActiveAnthologyIndex.ToString();
		returnJSON ["actsh"] = CurrentStoryIndex.ToString();
		returnJSON ["actant"] = PreviousAnthologyIndex.ToString ();
		// Each list below is written only when non-empty, with every element turned into a string.
		if (RecentStoryIds.Count > 0)
		{
			JSONArray recentStoriesJson = new JSONArray ();
			for (int i = 0; i < RecentStoryIds.Count; i++)
			{
				recentStoriesJson.Add (RecentStoryIds [i].ToString ());
			}
			returnJSON ["actshl"] = recentStoriesJson;
		}

        if (FavoriteIds.Count > 0)
        {
            JSONArray favoritesJson = new JSONArray();
            for (int i = 0; i < FavoriteIds.Count; i++)
            {
				favoritesJson.Add(FavoriteIds[i].ToString());
            }
            returnJSON["actshlv2"] = favoritesJson;
		}

        if (AnthologyIndexIds.Count > 0)
        {
            JSONArray anthologyIdsJson = new JSONArray();
            for (int i = 0; i < AnthologyIndexIds.Count; i++)
            {
				anthologyIdsJson.Add(AnthologyIndexIds[i].ToString());
            }
            returnJSON["sraogv2"] = anthologyIdsJson;
		}

        if (RecentIds.Count > 0)
		{
			JSONArray recentIdsJson = new JSONArray ();
			for (int i = 0; i < RecentIds.Count; i++)
			{
				recentIdsJson.Add (RecentIds[i].ToString());
			}
			returnJSON ["fah"] = recentIdsJson;
		}
		if (RecentEvents.Count> 0)
		{
			JSONArray recentEventsJson = new JSONArray ();
			for (int i = 0; i < RecentEvents.Count; i++)
			{
				recentEventsJson.Add (RecentEvents[i].ToString());
			}
			returnJSON ["flehv2"] = recentEventsJson;
		}
		if (ErrorLog.Count > 0)
		{
			JSONArray errorLogJson = new JSONArray ();
			for (int i = 0; i < ErrorLog.Count; i++)
			{
				errorLogJson.Add (ErrorLog[i].ToString());
			}
			returnJSON ["sloh"] = errorLogJson;
		}
		if (WarningLog.Count > 0)
		{
			JSONArray warningLogJson = new JSONArray ();
			for (int i = 0; i < WarningLog.Count; i++)
			{
				warningLogJson.Add (WarningLog[i].ToString());
			}
			returnJSON ["igeh"] = warningLogJson;
		}
		if (AmbientMixerIds.Count > 0)
		{
			JSONArray ambientMixerJson = new JSONArray ();
			for (int i = 0; i < AmbientMixerIds.Count; i++)
			{
				// These elements are added without ToString, unlike the neighbouring lists, so the
				// element type decides the JSON type.
				ambientMixerJson.Add (AmbientMixerIds[i]);
			}
			returnJSON ["fsharv2"] = ambientMixerJson;
		}
		if (PendingReports.Count > 0)
		{
			JSONArray pendingReportsJson = new JSONArray ();
			for (int i = 0; i < PendingReports.Count; i++)
			{
				pendingReportsJson.Add (PendingReports[i].ToString());
			}
			returnJSON ["usyncs"] = pendingReportsJson;
		}
		// Both lists go only into the server copy. GameUtils.ListStringsReverseToJson converts
		// them, with 256 and 1024 passed as the second argument.
		if (includeServerData && ExcludedKeys.Count > 0)
		{
			returnJSON.Add ("usynsnap2", GameUtils.ListStringsReverseToJson(ExcludedKeys, 256));
		}
		if (includeServerData && PendingNames.Count > 0)
		{
			returnJSON.Add ("usyncoll2", GameUtils.ListStringsReverseToJson(PendingNames, 1024));
		}
		if (ReferrerUrl.Length > 0)
		{
			returnJSON ["usynach"] = ReferrerUrl;
		}
		if (Campaign.Length > 0)
		{
			returnJSON ["usynachtk"] = Campaign;
		}
		if (ShareText.Length > 0)
		{
			returnJSON ["lksuid"] = ShareText;
		}
		if (CountryCode.Length > 0)
		{
			returnJSON ["repsuid"] = CountryCode;
		}
		// These two are assigned directly as JSON values, with no per-element conversion.
		if (PendingProfileUpdates.Count > 0)
		{
			returnJSON ["wshcds"] = PendingProfileUpdates;
		}
		if (PremiumChoices.Count > 0)
		{
			returnJSON ["tdgcds"] = PremiumChoices;
		}



		// Slot 0 is always written as "sto", even when empty. Later slots are written as "sto1",
		// "sto2" and so on, only when they hold stories. Example: slot counts 0, 2, 0 give "sto" =
		// [] and "sto1" with two entries, and no "sto2".
		for (int j = 0; j < ChapterLists.Length; j++)
		{
			JSONArray chapterJson = new JSONArray ();
			for (int i = 0; i < ChapterLists[j].Count; i++)
			{
				chapterJson.Add (ChapterLists [j][i].ToJsonObject(includeServerData));
			}
			if (j == 0)
			{
				returnJSON ["sto"] = chapterJson;
			}
			else
			{
				if (chapterJson.Count > 0)
				{
					returnJSON ["sto"+j.ToString()] = chapterJson;
				}
			}
		}
		// Times are stored as tick counts in strings; DateTime.Ticks does not carry the Kind, so
		// the Kind is not kept.
		returnJSON ["instd"] = StartTime.Ticks.ToString();
		returnJSON ["ratd"] = LastActiveTime.Ticks.ToString();
		returnJSON ["llosd"] = LastSaveTime.Ticks.ToString();
		returnJSON ["spppd"] = LastCheckTime.Ticks.ToString();
		return returnJSON;
	}
    /// <summary>
    /// Returns the field's own list instance, so callers that change it change the account.
    /// </summary>
    public List<int> GetAnthologyIndices()
    {
        return SecondaryIds2;
    }
    public ThemeVariant GetProgressLevel()
    {
        return Theme;
    }

    /// <summary>
    /// Keeps the CollectionIds entries that also appear in FindFullyReleasedIds(anthologies), in
    /// CollectionIds order and with duplicates kept. That call is outside the try, so its
    /// exceptions reach the caller. An exception inside the loop is logged, and the matches found
    /// so far are returned.
    /// </summary>
    public List<int> GetReleasedAnthologiesWithProgress(List<AssetAnthology> anthologies)
    {
        List<int> fullyReleasedIds = FindFullyReleasedIds(anthologies);
        List<int> result = new List<int>();
        try
        {
            for (int i = 0; i < CollectionIds.Count; i++)
            {
                if (fullyReleasedIds.Contains(CollectionIds[i]) == true)
                {
                    result.Add(CollectionIds[i]);
                }
            }
        } 
        catch (Exception e)
        {
			GameUtils.LogDebugIfOn("Account.SRAGetFullyReleasedAnthologiesAndNeverFinishedAndWithProgress(), exception:" + e.ToString());
        }
        return result;
    }

    /// <summary>
    /// Sets CooldownSeconds; the next ToJsonObject call writes it to PlayerPrefs under "svol".
    /// </summary>
    public void SetMasterVolume (float volume)
	{
		CooldownSeconds = volume;
	}

    // Marks all stories as synced, then flags as unsynced the stories of the anthologies the backend reported an issue for.
    public void MarkAllStoriesAsSynced (SimpleJSON.JSONArray unsyncedIds)
    {
        // Every story in every slot is set to 1 first, unconditionally, so only the stories the
        // report names end at 0.
        for (int slotIndex = 0; slotIndex < ChapterLists.Length; slotIndex++)
        {
            for (int j = 0; j < ChapterLists[slotIndex].Count; j++)
            {
                ChapterLists[slotIndex][j].Header.SetSyncLevel(1);
            }
        }

        // An exception is logged and ends processing. Earlier marks stay, and all remaining
        // stories stay at 1.
        try
        {

            AssetAnthology anthology = null;
            // A null or empty report leaves every story synced.
            if (null != unsyncedIds && unsyncedIds.Count > 0)
            {
                for (int j = 0; j < unsyncedIds.Count; j++)
                {
                    int backendId = unsyncedIds[j].AsInt;
                    // Negative ids are skipped. Each non-negative id logs an analytics event even
                    // when no local anthology or slot matches it, for example when clientId is -1.
                    if (backendId >= 0)
                    {
                        // find corresponding client anthology id
                        int clientId = GetLocalStoryId(backendId);
                        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRep.ToString(),ClientEventCode.unsyncErr.ToString(), "aind"+clientId.ToString(), false, false);
                        // find in which slot this anthology resides.
                        int slot = GetSlotFromId(backendId);
                        // The slot must be a valid index into ChapterLists and the client id
                        // non-negative; otherwise nothing is marked for this id.
                        if (clientId >= 0 && slot >= 0 && slot < ChapterLists.Length)
                        {
                            for (int j2 = 0; j2 < ChapterLists[slot].Count; j2++)
                            {
                                // Stories with a negative id are skipped. For the rest, the owning
                                // anthology is looked up and its header index compared with
                                // clientId.
                                if (ChapterLists[slot][j2].Header.Index >= 0)
                                {
                                    anthology = AssetLookup.GetAnthologyByStoryUnsafe(ChapterLists[slot][j2].Header.Index, false);
                                    if (null != anthology && anthology.header.index == clientId)
                                    {
                                        ChapterLists[slot][j2].Header.SetSyncLevel(0);
                                        GameUtils.LogDebugIfEnabled("Account.MarkAllStoriesAsSynced(): marking as unsynced backend anthology " + backendId.ToString() + ", client anthology " + clientId.ToString() + ", slot " + slot.ToString() + ", story " + ChapterLists[slot][j2].Header.Index.ToString());
                                        if (slot != 0)
                                        {
                                            // mark the same story as unsynced in slot 0 as well.
                                            for (int j3 = 0; j3 < ChapterLists[0].Count; j3++)
                                            {
                                                // Example: when story 42 in slot 2 goes to 0, every
                                                // slot-0 entry whose Id is 42 goes to 0 as well.
                                                if (ChapterLists[0][j3].Header.Index == ChapterLists[slot][j2].Header.Index)
                                                {
                                                    ChapterLists[0][j3].Header.SetSyncLevel(0);
                                                    GameUtils.LogDebugIfEnabled("Account.MarkAllStoriesAsSynced(): marking as unsynced client anthology " + clientId.ToString() + ", slot 0, story " + ChapterLists[slot][j2].Header.Index.ToString());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3 (e);
        }
    }
    /// <summary>
    /// True only when Tier is still 1 and GameBalance reports IsFdsmSet() as false.
    /// </summary>
    public bool IsSocialIntegrationPending()
	{
		return (Tier == 1 && GameBalance.Instance.IsFdsmSet() == false);
    }

    /// <summary>
    /// The result depends only on HasAnyUnlockedCard().
    /// </summary>
    public bool HasPendingSave()
    {
        return HasAnyUnlockedCard();
    }

}
