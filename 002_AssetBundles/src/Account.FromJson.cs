/*
 * Rebuilds the in-memory account from a saved JSON object. It first reads a few values straight
 * from PlayerPrefs, then reads each scalar field after resetting it to a fixed default, so the
 * default stays whenever the key is absent. Card lists, id lists and log lists are cleared or
 * recreated and then refilled, so a reload never stacks on earlier data. Story saves are read per
 * chapter slot; on local loads, slot 0 copies component name lists from each story save onto the
 * matching AnthologySave, which is why the anthology array must be loaded earlier in the method. A
 * duplicate story save reports an analytics event and resets all story states, and four timestamps
 * are restored last.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Account
{
	/// <summary>
	/// A null json returns at once and leaves every field untouched. fromServer controls several
	/// branches: DailyRewardCount, ExcludedKeys and PendingNames are read only when it is true, and
	/// the story-to-anthology component copy runs only when it is false. It is also passed on to
	/// AnthologySave.LoadFromJson3 and to the StorySaveData constructor.
	/// </summary>
	private void LoadFromJson(SimpleJSON.JSONObject json, bool checkDeviceId, bool fromServer)
	{
		if (null != json)
		{
			// These five values come from PlayerPrefs, not from the JSON, and they have no
			// default. When a key is missing, the field keeps whatever value it held before this
			// call.
			if (PlayerPrefs.HasKey("svol"))
			{
				CooldownSeconds = PlayerPrefs.GetFloat("svol");
			}
			if (PlayerPrefs.HasKey("sfxvol"))
			{
				MusicVolume = PlayerPrefs.GetFloat("sfxvol");
			}
			if (PlayerPrefs.HasKey("voiceovervol"))
			{
				ScrollPosition = PlayerPrefs.GetFloat("voiceovervol");
			}
			if (PlayerPrefs.HasKey("lsc"))
			{
				CoinCount = PlayerPrefs.GetInt("lsc");
			}
			if (PlayerPrefs.HasKey("inu"))
			{
				GemCount = PlayerPrefs.GetInt("inu");
			}
			// A null result is replaced with an empty string, so later string calls on
			// ClientVersion do not meet null. DeviceId and Locale below follow the same pattern.
			ClientVersion = json["did"];
			if (ClientVersion == null)
			{
				ClientVersion = "";
			}
			if (checkDeviceId)
			{
				ClientVersion.Equals(GameUtils.GetDeviceIdOrFallback());
			}
			SessionToken = "";
			if (json["luwid"] != null)
			{
				SessionToken = json["luwid"];
			}
			// Each scalar is reset before its key is checked, so a key missing from this JSON
			// never leaves a value from an earlier load. Most counters reset to 0, but Level,
			// Revision, Tier and Multiplier reset to 1, and the slot and anthology indexes reset
			// to -1.
			Level = 1;
			if (json["not"] != null)
			{
				Level = json["not"].AsInt;
			}
			SentGiftCount = 0;
			if (json["gpsasff"] != null)
			{
				SentGiftCount = json["gpsasff"].AsInt;
			}
			ExperiencePoints = 0;
			if (json["gpsasar"] != null)
			{
				ExperiencePoints = json["gpsasar"].AsInt;
			}
			MessageCount = 0;
			if (json["gpsasli"] != null)
			{
				MessageCount = json["gpsasli"].AsInt;
			}
			ReceivedGiftCount = 0;
			if (json["gpsasst"] != null)
			{
				ReceivedGiftCount = json["gpsasst"].AsInt;
			}
			RankPoints = 0;
			if (json["gpsfhs"] != null)
			{
				RankPoints = json["gpsfhs"].AsInt;
			}
			WinCount = 0;
			if (json["gpshub"] != null)
			{
				WinCount = json["gpshub"].AsInt;
			}
			LossCount = 0;
			if (json["clth"] != null)
			{
				LossCount = json["clth"].AsInt;
			}
			DeckSlotCount = 0;
			if (json["clthc"] != null)
			{
				DeckSlotCount = json["clthc"].AsInt;
			}
			CurrentDeckIndex = 0;
			if (json["clthm"] != null)
			{
				CurrentDeckIndex = json["clthm"].AsInt;
			}
			StoryProgress = 0;
			if (json["ppthc"] != null)
			{
				StoryProgress = json["ppthc"].AsInt;
			}
			LastPlayedStage = 0;
			if (json["ppthm"] != null)
			{
				LastPlayedStage = json["ppthm"].AsInt;
			}
			// Only a server load touches DailyRewardCount. A local load neither resets it nor
			// reads it, so the current in-memory value survives.
			if (fromServer)
			{
				DailyRewardCount = 0;
				if (json["ppthu"] != null)
				{
					DailyRewardCount = json["ppthu"].AsInt;
				}
			}
			Revision = 1;
			if (json["apoth"] != null)
			{
				Revision = json["apoth"].AsInt;
			}
			CardBackIndex = 0;
			if (json["clthb"] != null)
			{
				CardBackIndex = json["clthb"].AsInt;
			}
			AvatarIndex = 0;
			if (json["clthbr"] != null)
			{
				AvatarIndex = json["clthbr"].AsInt;
			}
			FriendCount = 0;
			if (json["clthcm"] != null)
			{
				FriendCount = json["clthcm"].AsInt;
			}
			Tier = 1;
			if (json["soci"] != null)
			{
				Tier = json["soci"].AsInt;
			}
			Multiplier = 1;
			if (json["plc"] != null)
			{
				Multiplier = json["plc"].AsInt;
			}
			ShopRefreshCount = 0;
			if (json["sim"] != null)
			{
				ShopRefreshCount = json["sim"].AsInt;
			}
			// The stored int is cast straight to the enum with no range check. Because C# enums
			// accept any underlying int, an undefined number is kept as it is.
			Theme = ThemeVariant.dark;
			if (json["ltt"] != null)
			{
				Theme = (ThemeVariant)json["ltt"].AsInt;
			}
			DailyTimer = HolidayMode.vacation;
			if (json["ltwt"] != null)
			{
				DailyTimer = (HolidayMode)json["ltwt"].AsInt;
			}
			// Whatever DailyTimer ended up as, from the JSON or from the default, is written back
			// to PlayerPrefs under the same key. PlayerPrefs.Save writes it to disk now rather
			// than waiting for Unity to do so on quit.
			PlayerPrefs.SetInt("ltwt", (int)DailyTimer);
			PlayerPrefs.Save();
			TutorialStep = 0;
			if (json["fdst"] != null)
			{
				TutorialStep = json["fdst"].AsInt;
			}
			// Unlike the counters above, these two indexes default to -1 rather than 0 when their
			// keys are absent.
			LastSlotIndex = -1;
			if (json["dceoiv"] != null)
			{
				LastSlotIndex = json["dceoiv"].AsInt;
			}
			CurrentSlotIndex = -1;
			if (json["dcenv"] != null)
			{
				CurrentSlotIndex = json["dcenv"].AsInt;
			}
			SeasonPoints = 0;
			if (json["sac"] != null)
			{
				SeasonPoints = json["sac"].AsInt;
			}
			StoryFlagsA = 0;
			if (json["tbits"] != null)
			{
				StoryFlagsA = json["tbits"].AsInt;
			}
			StoryFlagsB = 0;
			if (json["tbits2"] != null)
			{
				StoryFlagsB = json["tbits2"].AsInt;
			}
			StoryFlagsC = 0;
			if (json["tbits3"] != null)
			{
				StoryFlagsC = json["tbits3"].AsInt;
			}
			// ApplySyncState is always called exactly once. It receives either the stored value
			// cast to BuildVariant or BuildVariant.full when the key is missing.
			if (json["gmmd"] != null)
			{
				ApplySyncState((BuildVariant)json["gmmd"].AsInt);
			}
			else
			{
				ApplySyncState(BuildVariant.full);
			}
			TicketCount = 0;
			if (json["hqb"] != null)
			{
				TicketCount = json["hqb"].AsInt;
			}
			SeasonRank = 0;
			if (json["iac"] != null)
			{
				SeasonRank = json["iac"].AsInt;
			}
			SeasonWins = 0;
			if (json["chs"] != null)
			{
				SeasonWins = json["chs"].AsInt;
			}
			SeasonLosses = 0;
			if (json["chc"] != null)
			{
				SeasonLosses = json["chc"].AsInt;
			}
			// AnthologyEntries is rebuilt here, before the story slots are read, because the
			// component copy further down searches this list by ApkCount and AnthologyIndex. Each
			// element is parsed by its own LoadFromJson3 call, which also receives fromServer. If
			// the array is null the list simply stays empty.
			AnthologyEntries.Clear();
			if (json["ans"] != null)
			{
				SimpleJSON.JSONArray anthologyArray = json["ans"].AsArray;
				if (null != anthologyArray)
				{
					for (int i = 0; i < anthologyArray.Count; i++)
					{
						AnthologySave anthologySave = new AnthologySave();
						anthologySave.LoadFromJson3(anthologyArray[i].AsObject, fromServer);
						AnthologyEntries.Add(anthologySave);
					}
				}
			}
			DeviceId = json["uid"];
			if (DeviceId == null)
			{
				DeviceId = "";
			}
			Locale = json["psk"];
			if (Locale == null)
			{
				Locale = "";
			}
			// All four card lists are recreated before any parsing starts. If an element throws,
			// the exception is logged and loading carries on with the next section; the lists then
			// hold only the entries parsed before the failure.
			try
			{
				OwnedCards = new List<TextJoiner>();
				WishedCards = new List<TextJoiner>();
				if (json["tmd"] != null)
				{
					SimpleJSON.JSONObject cardData = json["tmd"].AsObject;
					// Starting from an empty array lets the loop run zero times when the inner key
					// is missing. Without it, a missing key would need its own branch.
					SimpleJSON.JSONArray ownedArray = new SimpleJSON.JSONArray();
					if (cardData["tm"] != null)
					{
						ownedArray = cardData["tm"].AsArray;
					}
					for (int i = 0; i < ownedArray.Count; i++)
					{
						SimpleJSON.JSONObject ownedObject = ownedArray[i].AsObject;
						TextJoiner ownedEntry = new TextJoiner();
						// per, nam and spr are read without a presence check, while lck is
						// optional. When lck is absent, ThirdNumber keeps whatever value the new
						// TextJoiner was created with.
						ownedEntry.SecondNumber = ownedObject["per"].AsInt;
						ownedEntry.Head = ownedObject["nam"];
						ownedEntry.Tail = ownedObject["spr"];
						if (ownedObject["lck"] != null)
						{
							ownedEntry.ThirdNumber = ownedObject["lck"].AsInt;
						}
						OwnedCards.Add(ownedEntry);
					}
					SimpleJSON.JSONArray wishedArray = new SimpleJSON.JSONArray();
					if (cardData["tmo"] != null)
					{
						wishedArray = cardData["tmo"].AsArray;
					}
					for (int i = 0; i < wishedArray.Count; i++)
					{
						SimpleJSON.JSONObject wishedObject = wishedArray[i].AsObject;
						TextJoiner wishedEntry = new TextJoiner();
						wishedEntry.SecondNumber = wishedObject["per"].AsInt;
						wishedEntry.Head = wishedObject["nam"];
						wishedEntry.Tail = wishedObject["spr"];
						if (wishedObject["lck"] != null)
						{
							wishedEntry.ThirdNumber = wishedObject["lck"].AsInt;
						}
						WishedCards.Add(wishedEntry);
					}
				}
				// This block repeats the card-list parsing for the tmdp object, filling
				// BackupEntries from tmp and PendingEntries from tmop. Each entry is built with
				// the same per, nam, spr and optional lck fields.
				BackupEntries = new List<TextJoiner>();
				PendingEntries = new List<TextJoiner>();
				if (json["tmdp"] != null)
				{
					SimpleJSON.JSONObject backupData = json["tmdp"].AsObject;
					SimpleJSON.JSONArray backupArray = new SimpleJSON.JSONArray();
					if (backupData["tmp"] != null)
					{
						backupArray = backupData["tmp"].AsArray;
					}
					for (int i = 0; i < backupArray.Count; i++)
					{
						SimpleJSON.JSONObject backupObject = backupArray[i].AsObject;
						TextJoiner backupEntry = new TextJoiner();
						backupEntry.SecondNumber = backupObject["per"].AsInt;
						backupEntry.Head = backupObject["nam"];
						backupEntry.Tail = backupObject["spr"];
						if (backupObject["lck"] != null)
						{
							backupEntry.ThirdNumber = backupObject["lck"].AsInt;
						}
						BackupEntries.Add(backupEntry);
					}
					SimpleJSON.JSONArray pendingArray = new SimpleJSON.JSONArray();
					if (backupData["tmop"] != null)
					{
						pendingArray = backupData["tmop"].AsArray;
					}
					for (int i = 0; i < pendingArray.Count; i++)
					{
						SimpleJSON.JSONObject pendingObject = pendingArray[i].AsObject;
						TextJoiner pendingEntry = new TextJoiner();
						pendingEntry.SecondNumber = pendingObject["per"].AsInt;
						pendingEntry.Head = pendingObject["nam"];
						pendingEntry.Tail = pendingObject["spr"];
						if (pendingObject["lck"] != null)
						{
							pendingEntry.ThirdNumber = pendingObject["lck"].AsInt;
						}
						PendingEntries.Add(pendingEntry);
					}
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}
			// An oid that is null or has zero length falls back to GetCachedValue(). This means an
			// empty stored string never overwrites the cached value.
			pendingCode = json["oid"];
			if (pendingCode == null || pendingCode.Length == 0)
			{
				pendingCode = GetCachedValue();
			}
			// These three indexes default to -1 and are replaced only when their keys are present.
			ActiveAnthologyIndex = -1;
			if (json["acts"] != null)
			{
				ActiveAnthologyIndex = json["acts"].AsInt;
			}
			PreviousAnthologyIndex = -1;
			if (json["actant"] != null)
			{
				PreviousAnthologyIndex = json["actant"].AsInt;
			}
			CurrentStoryIndex = -1;
			if (json["actsh"] != null)
			{
				CurrentStoryIndex = json["actsh"].AsInt;
			}
			// Each id list is cleared first, then filled in array order with every element read
			// through AsInt. Duplicate ids are kept as they are.
			RecentStoryIds.Clear();
			if (json["actshl"] != null)
			{
				SimpleJSON.JSONArray recentStoryArray = json["actshl"].AsArray;
				for (int i = 0; i < recentStoryArray.Count; i++)
				{
					RecentStoryIds.Add(recentStoryArray[i].AsInt);
				}
			}
			FavoriteIds.Clear();
			if (json["actshlv2"] != null)
			{
				SimpleJSON.JSONArray favoriteArray = json["actshlv2"].AsArray;
				for (int i = 0; i < favoriteArray.Count; i++)
				{
					FavoriteIds.Add(favoriteArray[i].AsInt);
				}
			}
			AnthologyIndexIds.Clear();
			if (json["sraogv2"] != null)
			{
				SimpleJSON.JSONArray anthologyIdArray = json["sraogv2"].AsArray;
				for (int i = 0; i < anthologyIdArray.Count; i++)
				{
					AnthologyIndexIds.Add(anthologyIdArray[i].AsInt);
				}
			}
			RecentIds.Clear();
			if (json["fah"] != null)
			{
				SimpleJSON.JSONArray recentIdArray = json["fah"].AsArray;
				for (int i = 0; i < recentIdArray.Count; i++)
				{
					RecentIds.Add(recentIdArray[i].AsInt);
				}
			}
			// These lists hold strings. Each node is added through SimpleJSON's implicit string
			// conversion rather than through AsInt.
			RecentEvents.Clear();
			if (json["flehv2"] != null)
			{
				SimpleJSON.JSONArray recentEventArray = json["flehv2"].AsArray;
				for (int i = 0; i < recentEventArray.Count; i++)
				{
					RecentEvents.Add(recentEventArray[i]);
				}
			}
			ErrorLog.Clear();
			if (json["sloh"] != null)
			{
				SimpleJSON.JSONArray errorArray = json["sloh"].AsArray;
				for (int i = 0; i < errorArray.Count; i++)
				{
					ErrorLog.Add(errorArray[i]);
				}
			}
			WarningLog.Clear();
			if (json["igeh"] != null)
			{
				SimpleJSON.JSONArray itemArray = json["igeh"].AsArray;
				for (int i = 0; i < itemArray.Count; i++)
				{
					WarningLog.Add(itemArray[i]);
				}
			}
			AmbientMixerIds.Clear();
			if (json["fsharv2"] != null)
			{
				SimpleJSON.JSONArray itemArray = json["fsharv2"].AsArray;
				for (int i = 0; i < itemArray.Count; i++)
				{
					AmbientMixerIds.Add(itemArray[i].AsInt);
				}
			}
			PendingReports.Clear();
			if (json["usyncs"] != null)
			{
				SimpleJSON.JSONArray itemArray = json["usyncs"].AsArray;
				for (int i = 0; i < itemArray.Count; i++)
				{
					PendingReports.Add(itemArray[i]);
				}
			}
			// A single & evaluates both operands, but because both are bools the result matches
			// &&. On a local load both lists stay as the new empty lists created here.
			ExcludedKeys = new List<string>();
			if (json["usynsnap2"] != null & fromServer)
			{
				ExcludedKeys = GameUtils.JsonToStringList(json["usynsnap2"].AsArray);
			}
			PendingNames = new List<string>();
			if (json["usyncoll2"] != null & fromServer)
			{
				PendingNames = GameUtils.JsonToStringList(json["usyncoll2"].AsArray);
			}
			ReferrerUrl = "";
			if (json["usynach"] != null)
			{
				ReferrerUrl = json["usynach"];
			}
			Campaign = "";
			if (json["usynachtk"] != null)
			{
				Campaign = json["usynachtk"];
			}
			ShareText = "";
			if (json["lksuid"] != null)
			{
				ShareText = json["lksuid"];
			}
			CountryCode = "";
			if (json["repsuid"] != null)
			{
				CountryCode = json["repsuid"];
			}
			// Unlike the fields above, PendingProfileUpdates and PremiumChoices are not reset.
			// When their keys are absent, they keep the arrays they already held.
			if (json["wshcds"] != null)
			{
				PendingProfileUpdates = json["wshcds"].AsArray;
			}
			if (json["tdgcds"] != null)
			{
				PremiumChoices = json["tdgcds"].AsArray;
			}
			// Each chapter list i is cleared and refilled from its own key: slot 0 reads "sto",
			// and any other slot reads "sto" followed by its number, so i = 2 reads "sto2". Only
			// slot 0 is read without first checking that its key exists.
			for (int i = 0; i < ChapterLists.Length; i++)
			{
				ChapterLists[i].Clear();
				SimpleJSON.JSONArray storyArray = null;
				if (i == 0)
				{
					storyArray = json["sto"].AsArray;
				}
				else if (json["sto" + i] != null)
				{
					storyArray = json["sto" + i].AsArray;
				}
				// foundDuplicate and the two counters are per slot. They restart at their initial
				// values for every chapter list.
				bool foundDuplicate = false;
				if (null != storyArray)
				{
					int totalOffloaded = 0;
					int totalPersistentFound = 0;
					for (int j = 0; j < storyArray.Count; j++)
					{
						// A non-null result from FindStorySave for this header index and slot is
						// treated as a duplicate. That save is skipped and flagged rather than
						// added to the slot.
						StorySaveData storySave = new StorySaveData(storyArray[j].AsObject, fromServer);
						if (FindStorySave(storySave.Header.Index, i) == null)
						{
							// The component copy into anthology saves runs only for local loads
							// and only for slot 0. Server loads and the other slots just append
							// the story save to their list.
							if (!fromServer && i == 0)
							{
								// Persistent primary names count toward totalPersistentFound
								// before a target is looked for. The later comparison with
								// totalOffloaded therefore shows any names that found no anthology
								// to go into.
								if (storySave.Persistent.StringItemsA.Count > 0)
								{
									totalPersistentFound += storySave.Persistent.StringItemsA.Count;
									AnthologySave tempAnthologySave = null;
									// The first lookup matches an anthology whose ApkCount equals
									// the story header's AnthologyIndex. The mapping table is
									// consulted only when this lookup finds nothing.
									for (int k = 0; k < AnthologyEntries.Count; k++)
									{
										if (AnthologyEntries[k].ApkCount == storySave.Header.Index)
										{
											tempAnthologySave = AnthologyEntries[k];
											break;
										}
									}
									// In the fallback, the position in the shared map whose value
									// equals the header index becomes anthologyIndex. For example,
									// with a map of {0, 5, 12} and a header index of 5,
									// anthologyIndex becomes 1. An entry whose AnthologyIndex is 1
									// is then used, or GetOrCreateRecord(1) creates one.
									// newSaveSystemErrorCode1 is set to 0 when an entry is found,
									// 1 when one is created and 2 when the map is null.
									if (tempAnthologySave == null)
									{
										try
										{
											int[] firstStoryIndices = LookupTables.FirstStoryIndexShared.GetFirstStoryIndexMapShared();
											if (firstStoryIndices != null)
											{
												int anthologyIndex = -1;
												for (int mapIndex = 0; mapIndex < firstStoryIndices.Length; mapIndex++)
												{
													if (firstStoryIndices[mapIndex] == storySave.Header.Index)
													{
														anthologyIndex = mapIndex;
														for (int saveIndex = 0; saveIndex < AnthologyEntries.Count; saveIndex++)
														{
															if (AnthologyEntries[saveIndex].AnthologyIndex == mapIndex)
															{
																tempAnthologySave = AnthologyEntries[saveIndex];
																SceneLobbyManager2.newSaveSystemErrorCode1 = 0;
																break;
															}
														}
														break;
													}
												}
												// anthologyIndex stays -1 when the header index
												// appears nowhere in the map. In that case no record
												// is created, and the code falls through to the
												// error branch that sets code 3.
												if (tempAnthologySave == null && anthologyIndex >= 0)
												{
													GameUtils.LogDebugIfEnabled("NEWSAVE: Warning: Missing anthology save data, yet story save data (" + storySave.Header.Index + ") + is present, creating anthology save for anthology " + anthologyIndex);
													SceneLobbyManager2.newSaveSystemErrorCode1 = 1;
													tempAnthologySave = GetOrCreateRecord(anthologyIndex);
												}
											}
											else
											{
												GameUtils.LogDebugIfOn("NEWSAVE: Error: firstAnthologyStoryIndexCache.Instance.GetData() returned null. Retrieving persistent save data is impossible.");
												SceneLobbyManager2.newSaveSystemErrorCode1 = 2;
											}
										}
										catch (Exception ex)
										{
											GameUtils.LogException3(ex);
										}
									}
									// Persistent lists always replace the anthology's current
									// lists. They are copied into new List instances, so the story
									// save and the anthology do not share list objects afterwards.
									if (tempAnthologySave != null)
									{
										tempAnthologySave.PrimaryNames = new List<String>(storySave.Persistent.StringItemsA);
										tempAnthologySave.ComponentKeys = new List<int>(storySave.Persistent.IntItemsA);
										totalOffloaded += tempAnthologySave.PrimaryNames.Count;
									}
									else
									{
										GameUtils.LogDebugIfOn("NEWSAVE: Error: tempAnthologySave is null for story index " + storySave.Header.Index + ". Retrieving persistent save data is impossible.");
										SceneLobbyManager2.newSaveSystemErrorCode1 = 3;
									}
								}
								// Body lists use the same two-step lookup but write
								// newSaveSystemErrorCode2, with no code 0 on a successful find.
								// They also copy only when the condition below holds. This block
								// runs after the persistent copy, so it compares against counts
								// that copy may already have set.
								if (storySave.Body.PackNames.Count > 0)
								{
									try
									{
										AnthologySave tempAnthologySave = null;
										for (int k = 0; k < AnthologyEntries.Count; k++)
										{
											if (AnthologyEntries[k].ApkCount == storySave.Header.Index)
											{
												tempAnthologySave = AnthologyEntries[k];
												break;
											}
										}
										if (tempAnthologySave == null)
										{
											try
											{
												int[] firstStoryIndices = LookupTables.FirstStoryIndexShared.GetFirstStoryIndexMapShared();
												if (firstStoryIndices != null)
												{
													int anthologyIndex = -1;
													for (int mapIndex = 0; mapIndex < firstStoryIndices.Length; mapIndex++)
													{
														if (firstStoryIndices[mapIndex] == storySave.Header.Index)
														{
															anthologyIndex = mapIndex;
															for (int saveIndex = 0; saveIndex < AnthologyEntries.Count; saveIndex++)
															{
																if (AnthologyEntries[saveIndex].AnthologyIndex == mapIndex)
																{
																	tempAnthologySave = AnthologyEntries[saveIndex];
																	break;
																}
															}
															break;
														}
													}
													if (tempAnthologySave == null && anthologyIndex >= 0)
													{
														GameUtils.LogDebugIfEnabled("NEWSAVE: Warning: Missing anthology save data, yet story save data (" + storySave.Header.Index + ") + is present, creating anthology save for anthology " + anthologyIndex);
														SceneLobbyManager2.newSaveSystemErrorCode2 = 1;
														tempAnthologySave = GetOrCreateRecord(anthologyIndex);
													}
												}
												else
												{
													GameUtils.LogDebugIfOn("NEWSAVE: Error: firstAnthologyStoryIndexCache.Instance.GetData() returned null. Retrieving persistent save data is impossible.");
													SceneLobbyManager2.newSaveSystemErrorCode2 = 2;
												}
											}
											catch (Exception ex)
											{
												GameUtils.LogException3(ex);
											}
										}
										if (tempAnthologySave != null)
										{
											// A copy happens when the anthology list is empty, or
											// when the body has more than six extra names. With 10
											// names in the anthology, a body of 16 gives 16 < 16,
											// which is false, so nothing is copied. A body of 17
											// gives 16 < 17, which is true, so the body lists
											// replace the anthology's.
											if ((tempAnthologySave.PrimaryNames.Count == 0 && storySave.Body.PackNames.Count > 0) || (tempAnthologySave.PrimaryNames.Count + 6) < storySave.Body.PackNames.Count)
											{
												GameUtils.LogDebugIfEnabled("NEWSAVE: Retrieving additional " + storySave.Body.PackNames.Count + " components from body " + storySave.Header.Index + ", as anthology " + tempAnthologySave.AnthologyIndex + " has only " + tempAnthologySave.PrimaryNames.Count);
												tempAnthologySave.PrimaryNames = new List<String>(storySave.Body.PackNames);
												tempAnthologySave.ComponentKeys = new List<int>(storySave.Body.PackIds);
												totalOffloaded += tempAnthologySave.PrimaryNames.Count;
												// After a body copy, the story save is also passed
												// to ApplyStoryProgress on Instance with 0, and code
												// 2 becomes 3.
												Instance.ApplyStoryProgress(storySave, 0);
												SceneLobbyManager2.newSaveSystemErrorCode2 = 3;
											}
										}
									}
									catch (Exception ex)
									{
										GameUtils.LogException3(ex);
									}
								}
								// The secondary pass mirrors the primary one. SecondaryNames is
								// copied together with BlockedLevels, and it uses the same
								// error-code values.
								if (storySave.Persistent.StringItemsB.Count > 0)
								{
									totalPersistentFound += storySave.Persistent.StringItemsB.Count;
									AnthologySave tempAnthologySave = null;
									for (int k = 0; k < AnthologyEntries.Count; k++)
									{
										if (AnthologyEntries[k].ApkCount == storySave.Header.Index)
										{
											tempAnthologySave = AnthologyEntries[k];
											break;
										}
									}
									if (tempAnthologySave == null)
									{
										try
										{
											int[] firstStoryIndices = LookupTables.FirstStoryIndexShared.GetFirstStoryIndexMapShared();
											if (firstStoryIndices != null)
											{
												int anthologyIndex = -1;
												for (int mapIndex = 0; mapIndex < firstStoryIndices.Length; mapIndex++)
												{
													if (firstStoryIndices[mapIndex] == storySave.Header.Index)
													{
														anthologyIndex = mapIndex;
														for (int saveIndex = 0; saveIndex < AnthologyEntries.Count; saveIndex++)
														{
															if (AnthologyEntries[saveIndex].AnthologyIndex == mapIndex)
															{
																tempAnthologySave = AnthologyEntries[saveIndex];
																SceneLobbyManager2.newSaveSystemErrorCode1 = 0;
																break;
															}
														}
														break;
													}
												}
												if (tempAnthologySave == null && anthologyIndex >= 0)
												{
													GameUtils.LogDebugIfEnabled("NEWSAVE: Warning: Missing anthology save data, yet story save data (" + storySave.Header.Index + ") + is present, creating anthology save for anthology " + anthologyIndex);
													SceneLobbyManager2.newSaveSystemErrorCode1 = 1;
													tempAnthologySave = GetOrCreateRecord(anthologyIndex);
												}
											}
											else
											{
												GameUtils.LogDebugIfOn("NEWSAVE: Error: firstAnthologyStoryIndexCache.Instance.GetData() returned null. Retrieving persistent save data is impossible.");
												SceneLobbyManager2.newSaveSystemErrorCode1 = 2;
											}
										}
										catch (Exception ex)
										{
											GameUtils.LogException3(ex);
										}
									}
									if (tempAnthologySave != null)
									{
										tempAnthologySave.SecondaryNames = new List<String>(storySave.Persistent.StringItemsB);
										tempAnthologySave.BlockedLevels = new List<int>(storySave.Persistent.IntItemsB);
										totalOffloaded += tempAnthologySave.SecondaryNames.Count;
									}
									else
									{
										GameUtils.LogDebugIfOn("NEWSAVE: Error: tempAnthologySave is null for story index " + storySave.Header.Index + ". Retrieving persistent save data is impossible.");
										SceneLobbyManager2.newSaveSystemErrorCode1 = 3;
									}
								}
								// The body copy for secondary names uses the same six-name
								// threshold as the primary body copy, moving SecondaryNames
								// together with BlockedLevels.
								if (storySave.Body.BottomItemPaths.Count > 0)
								{
									try
									{
										AnthologySave tempAnthologySave = null;
										for (int k = 0; k < AnthologyEntries.Count; k++)
										{
											if (AnthologyEntries[k].ApkCount == storySave.Header.Index)
											{
												tempAnthologySave = AnthologyEntries[k];
												break;
											}
										}
										if (tempAnthologySave == null)
										{
											try
											{
												int[] firstStoryIndices = LookupTables.FirstStoryIndexShared.GetFirstStoryIndexMapShared();
												if (firstStoryIndices != null)
												{
													int anthologyIndex = -1;
													for (int mapIndex = 0; mapIndex < firstStoryIndices.Length; mapIndex++)
													{
														if (firstStoryIndices[mapIndex] == storySave.Header.Index)
														{
															anthologyIndex = mapIndex;
															for (int saveIndex = 0; saveIndex < AnthologyEntries.Count; saveIndex++)
															{
																if (AnthologyEntries[saveIndex].AnthologyIndex == mapIndex)
																{
																	tempAnthologySave = AnthologyEntries[saveIndex];
																	break;
																}
															}
															break;
														}
													}
													if (tempAnthologySave == null && anthologyIndex >= 0)
													{
														GameUtils.LogDebugIfEnabled("NEWSAVE: Warning: Missing anthology save data, yet story save data (" + storySave.Header.Index + ") + is present, creating anthology save for anthology " + anthologyIndex);
														SceneLobbyManager2.newSaveSystemErrorCode2 = 1;
														tempAnthologySave = GetOrCreateRecord(anthologyIndex);
													}
												}
												else
												{
													GameUtils.LogDebugIfOn("NEWSAVE: Error: firstAnthologyStoryIndexCache.Instance.GetData() returned null. Retrieving persistent save data is impossible.");
													SceneLobbyManager2.newSaveSystemErrorCode2 = 2;
												}
											}
											catch (Exception ex)
											{
												GameUtils.LogException3(ex);
											}
										}
										if (tempAnthologySave != null)
										{
											if ((tempAnthologySave.SecondaryNames.Count == 0 && storySave.Body.BottomItemPaths.Count > 0) || (tempAnthologySave.SecondaryNames.Count + 6) < storySave.Body.BottomItemPaths.Count)
											{
												GameUtils.LogDebugIfEnabled("NEWSAVE: Retrieving additional " + storySave.Body.BottomItemPaths.Count + " components from body " + storySave.Header.Index + ", as anthology " + tempAnthologySave.AnthologyIndex + " has only " + tempAnthologySave.SecondaryNames.Count);
												tempAnthologySave.SecondaryNames = new List<String>(storySave.Body.BottomItemPaths);
												tempAnthologySave.BlockedLevels = new List<int>(storySave.Body.BottomIds);
												totalOffloaded += tempAnthologySave.SecondaryNames.Count;
												Instance.ApplyStoryProgress(storySave, 0);
												SceneLobbyManager2.newSaveSystemErrorCode2 = 3;
											}
										}
									}
									catch (Exception ex)
									{
										GameUtils.LogException3(ex);
									}
								}
								// The tertiary pass pairs TertiaryNames with ComponentKeysSlot2.
								// It also adds to both counters exactly as the primary and
								// secondary passes do.
								if (storySave.Persistent.StringItemsC.Count > 0)
								{
									totalPersistentFound += storySave.Persistent.StringItemsC.Count;
									AnthologySave tempAnthologySave = null;
									for (int k = 0; k < AnthologyEntries.Count; k++)
									{
										if (AnthologyEntries[k].ApkCount == storySave.Header.Index)
										{
											tempAnthologySave = AnthologyEntries[k];
											break;
										}
									}
									if (tempAnthologySave == null)
									{
										try
										{
											int[] firstStoryIndices = LookupTables.FirstStoryIndexShared.GetFirstStoryIndexMapShared();
											if (firstStoryIndices != null)
											{
												int anthologyIndex = -1;
												for (int mapIndex = 0; mapIndex < firstStoryIndices.Length; mapIndex++)
												{
													if (firstStoryIndices[mapIndex] == storySave.Header.Index)
													{
														anthologyIndex = mapIndex;
														for (int saveIndex = 0; saveIndex < AnthologyEntries.Count; saveIndex++)
														{
															if (AnthologyEntries[saveIndex].AnthologyIndex == mapIndex)
															{
																tempAnthologySave = AnthologyEntries[saveIndex];
																SceneLobbyManager2.newSaveSystemErrorCode1 = 0;
																break;
															}
														}
														break;
													}
												}
												if (tempAnthologySave == null && anthologyIndex >= 0)
												{
													GameUtils.LogDebugIfEnabled("NEWSAVE: Warning: Missing anthology save data, yet story save data (" + storySave.Header.Index + ") + is present, creating anthology save for anthology " + anthologyIndex);
													SceneLobbyManager2.newSaveSystemErrorCode1 = 1;
													tempAnthologySave = GetOrCreateRecord(anthologyIndex);
												}
											}
											else
											{
												GameUtils.LogDebugIfOn("NEWSAVE: Error: firstAnthologyStoryIndexCache.Instance.GetData() returned null. Retrieving persistent save data is impossible.");
												SceneLobbyManager2.newSaveSystemErrorCode1 = 2;
											}
										}
										catch (Exception ex)
										{
											GameUtils.LogException3(ex);
										}
									}
									if (tempAnthologySave != null)
									{
										tempAnthologySave.TertiaryNames = new List<String>(storySave.Persistent.StringItemsC);
										tempAnthologySave.ComponentKeysSlot2 = new List<int>(storySave.Persistent.IntItemsC);
										totalOffloaded += tempAnthologySave.TertiaryNames.Count;
									}
									else
									{
										GameUtils.LogDebugIfOn("NEWSAVE: Error: tempAnthologySave is null for story index " + storySave.Header.Index + ". Retrieving persistent save data is impossible.");
										SceneLobbyManager2.newSaveSystemErrorCode1 = 3;
									}
								}
								// The last body check applies the same threshold to TertiaryNames
								// before copying them together with ComponentKeysSlot2.
								if (storySave.Body.ShoesItemPaths.Count > 0)
								{
									try
									{
										AnthologySave tempAnthologySave = null;
										for (int k = 0; k < AnthologyEntries.Count; k++)
										{
											if (AnthologyEntries[k].ApkCount == storySave.Header.Index)
											{
												tempAnthologySave = AnthologyEntries[k];
												break;
											}
										}
										if (tempAnthologySave == null)
										{
											try
											{
												int[] firstStoryIndices = LookupTables.FirstStoryIndexShared.GetFirstStoryIndexMapShared();
												if (firstStoryIndices != null)
												{
													int anthologyIndex = -1;
													for (int mapIndex = 0; mapIndex < firstStoryIndices.Length; mapIndex++)
													{
														if (firstStoryIndices[mapIndex] == storySave.Header.Index)
														{
															anthologyIndex = mapIndex;
															for (int saveIndex = 0; saveIndex < AnthologyEntries.Count; saveIndex++)
															{
																if (AnthologyEntries[saveIndex].AnthologyIndex == mapIndex)
																{
																	tempAnthologySave = AnthologyEntries[saveIndex];
																	break;
																}
															}
															break;
														}
													}
													if (tempAnthologySave == null && anthologyIndex >= 0)
													{
														GameUtils.LogDebugIfEnabled("NEWSAVE: Warning: Missing anthology save data, yet story save data (" + storySave.Header.Index + ") + is present, creating anthology save for anthology " + anthologyIndex);
														SceneLobbyManager2.newSaveSystemErrorCode2 = 1;
														tempAnthologySave = GetOrCreateRecord(anthologyIndex);
													}
												}
												else
												{
													GameUtils.LogDebugIfOn("NEWSAVE: Error: firstAnthologyStoryIndexCache.Instance.GetData() returned null. Retrieving persistent save data is impossible.");
													SceneLobbyManager2.newSaveSystemErrorCode2 = 2;
												}
											}
											catch (Exception ex)
											{
												GameUtils.LogException3(ex);
											}
										}
										if (tempAnthologySave != null)
										{
											if ((tempAnthologySave.TertiaryNames.Count == 0 && storySave.Body.ShoesItemPaths.Count > 0) || (tempAnthologySave.TertiaryNames.Count + 6) < storySave.Body.ShoesItemPaths.Count)
											{
												GameUtils.LogDebugIfEnabled("NEWSAVE: Retrieving additional " + storySave.Body.ShoesItemPaths.Count + " components from body " + storySave.Header.Index + ", as anthology " + tempAnthologySave.AnthologyIndex + " has only " + tempAnthologySave.TertiaryNames.Count);
												tempAnthologySave.TertiaryNames = new List<String>(storySave.Body.ShoesItemPaths);
												tempAnthologySave.ComponentKeysSlot2 = new List<int>(storySave.Body.ShoesItemIds);
												totalOffloaded += tempAnthologySave.TertiaryNames.Count;
												Instance.ApplyStoryProgress(storySave, 0);
												SceneLobbyManager2.newSaveSystemErrorCode2 = 3;
											}
										}
									}
									catch (Exception ex)
									{
										GameUtils.LogException3(ex);
									}
								}
							}
							// Every non-duplicate save is added to the slot, whether or not its
							// components found an anthology.
							ChapterLists[i].Add(storySave);
						}
						else
						{
							GameUtils.LogDebugIfEnabled("Skiped loading duplicate story save with index " + storySave.Header.Index + " and save slot " + storySave.ChapterIndex);
							foundDuplicate = true;
						}
					}
					// These summary logs appear only for local loads. Body copies also add to
					// totalOffloaded, so they can raise it even when some persistent lists found
					// no target. For example, 8 persistent names with no target and no body copy
					// give 8 > 0, and the error line is logged.
					if (!fromServer)
					{
						if (totalOffloaded == 0)
						{
							GameUtils.LogDebugIfEnabled("NEWSAVE: Using old save system.");
						}
						else
						{
							GameUtils.LogDebugIfEnabled("NEWSAVE: Using new save system.");
							GameUtils.LogDebugIfEnabled("NEWSAVE: Account.FromJSONObject(), persistent stories offloaded total components s->a:" + totalOffloaded);
						}
						if (totalPersistentFound > totalOffloaded)
						{
							GameUtils.LogDebugIfOn("NEWSAVE: Error: totalPersistentFound (" + totalPersistentFound + ") > totalOffloadedCounter (" + totalOffloaded + ")");
						}
					}
				}
				// The check runs once per slot. If several slots contain duplicates, the event is
				// sent and ResetAllStoryStates runs once for each of those slots.
				if (foundDuplicate)
				{
					FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.bugRep.ToString(), ClientEventCode.handBfix.ToString(), AnalyticsEventId.bugDupStr.ToString(), false, false);
					GameUtils.LogDebugIfEnabled("All stories will be synced with server due to duplicate save system error.");
					ResetAllStoryStates();
				}
			}
			// Each timestamp is stored as a tick count in a double and cast to long before
			// building the DateTime. Three of the timestamps fall back to DateTime.Now when
			// missing; LastSaveTime instead falls back to a fixed constant date.
			if (json["instd"] != null)
			{
				StartTime = new DateTime((long)json["instd"].AsDouble);
			}
			else
			{
				StartTime = DateTime.Now;
			}
			if (json["ratd"] != null)
			{
				LastActiveTime = new DateTime((long)json["ratd"].AsDouble);
			}
			else
			{
				LastActiveTime = DateTime.Now;
			}
			if (json["llosd"] != null)
			{
				LastSaveTime = new DateTime((long)json["llosd"].AsDouble);
			}
			else
			{
				LastSaveTime = new DateTime(2025, 1, 1);
			}
			if (json["spppd"] != null)
			{
				LastCheckTime = new DateTime((long)json["spppd"].AsDouble);
			}
			else
			{
				LastCheckTime = DateTime.Now;
			}
		}
	}
}
