/*
 * Holds a story save's state as parallel lists keyed by wardrobe mode (pack paths and ids,
 * equipped and stored avatar entries), visible and hidden item lists, effect lists, key/value
 * settings and lookups, overlay entries and a bounded recent list. Most methods branch on
 * WardrobeIndex or a wardrobe argument. Unsupported values are either logged and ignored or routed
 * to the mode 0 collections. Paired lists such as SettingKeys/SettingValues,
 * LobbyAssetNames/LobbyAssetIds and FavoriteIds/PackSlots/OwnedIds are read and written at the
 * same index, so they must stay equal in length. Reset returns these fields to empty or default
 * values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public partial class StorySaveBody {

	/// <summary>
	/// For the current wardrobe mode, passes each pack path and each tag through
	/// GameUtils.InsertBeforePlusOrMakeup. Only strings that come back changed are applied: paths
	/// go to ApplyPackComponent with the id at the same index, and tags go to HideComponent.
	/// Strings that come back unchanged cause no call.
	/// </summary>
	public void ReplaceInWardrobe (string insertion) {
		if (WardrobeIndex == 0) {
			// Looping over copies keeps the indices stable even if the called methods change the
			// source lists.
			List<string> packNamesCopy = new List<string> (PackNames);
			// The id is read at the path's index, so the id list must be at least as long as the
			// path list.
			List<int> packIdsCopy = new List<int>(PackIds);
			for (int index = 0; index < packNamesCopy.Count; index++) {
				string attributes = packNamesCopy[index];
				int avatarIndex = packIdsCopy[index];
				attributes = GameUtils.InsertBeforePlusOrMakeup (attributes, insertion);
				if (packNamesCopy[index].Equals (attributes) == false) {
					AddAvatarComponent (attributes, avatarIndex);
				}
			}
			List<string> pinnedTagsCopy = new List<string> (PinnedTags);
			for (int index = 0; index < pinnedTagsCopy.Count; index++) {
				string coins = pinnedTagsCopy[index];
				coins = GameUtils.InsertBeforePlusOrMakeup (coins, insertion);
				if (pinnedTagsCopy[index].Equals (coins) == false) {
					HideComponent (coins);
				}
			}
		} else if (WardrobeIndex == 1) {
			List<string> bottomPathsCopy = new List<string> (BottomItemPaths);
			List<int> bottomIdsCopy = new List<int>(BottomIds);
			for (int index = 0; index < bottomPathsCopy.Count; index++) {
				string attributes = bottomPathsCopy[index];
				int outfitIndex = bottomIdsCopy[index];
				attributes = GameUtils.InsertBeforePlusOrMakeup (attributes, insertion);
				if (bottomPathsCopy[index].Equals (attributes) == false) {
					AddAvatarComponent (attributes, outfitIndex);
				}
			}
			List<string> bottomExtrasCopy = new List<string> (BottomExtraPaths);
			for (int index = 0; index < bottomExtrasCopy.Count; index++) {
				string prop = bottomExtrasCopy[index];
				prop = GameUtils.InsertBeforePlusOrMakeup (prop, insertion);
				if (bottomExtrasCopy[index].Equals (prop) == false) {
					HideComponent (prop);
				}
			}
		} else if (WardrobeIndex == 2) {
			List<string> shoesPathsCopy = new List<string> (ShoesItemPaths);
			List<int> shoesIdsCopy = new List<int>(ShoesItemIds);
			for (int index = 0; index < shoesPathsCopy.Count; index++) {
				string attributes = shoesPathsCopy[index];
				int underwearIndex = shoesIdsCopy[index];
				attributes = GameUtils.InsertBeforePlusOrMakeup (attributes, insertion);
				if (shoesPathsCopy[index].Equals (attributes) == false) {
					AddAvatarComponent (attributes, underwearIndex);
				}
			}
			List<string> lockedTagsCopy = new List<string> (LockedTags);
			for (int index = 0; index < lockedTagsCopy.Count; index++) {
				string spray = lockedTagsCopy[index];
				spray = GameUtils.InsertBeforePlusOrMakeup (spray, insertion);
				if (lockedTagsCopy[index].Equals (spray) == false) {
					HideComponent (spray);
				}
			}
		} else {
			// Any other mode only logs; no path or tag is touched.
			GameUtils.LogDebugIfOn ("StorySaveBody.AutoSyncAvatarComponents(), unsupported wardrobe index:" + WardrobeIndex.ToString ());
		}
	}

	/// <summary>
	/// Rescans from the start after every removal, so every entry equal to packId is removed. The
	/// same index is also dropped from PackSlots and OwnedIds, which keeps the three lists aligned.
	/// Example: FavoriteIds [4,7,4] with packId 4 becomes [7,4] on the first pass and [7] on the
	/// second. The third pass finds nothing, so done stays true.
	/// </summary>
	public void RemovePack (int packId) {
		bool done = false;
		while (done == false) {
			// assume that the entire operation will be successful
			done = true;
			for (int i=0; i<FavoriteIds.Count; i++) {
				if (FavoriteIds [i] == packId) {
					FavoriteIds.RemoveAt (i);
					PackSlots.RemoveAt (i);
					OwnedIds.RemoveAt (i);
					done = false;
					break;
				} // if (FavoriteIds [i] == packId)
			} // for (int i=0; i<FavoriteIds.Count; i++)
		} // while (done == false)
	} // RemovePack ()

	public int GetSelectedSlot()
	{
		return SelectedSlot;
	} // GetSelectedSlot ()

	/// <summary>
	/// True when ActiveSlot is zero or negative.
	/// </summary>
	public bool HasNoPurchases() {
		return ActiveSlot < 1;
	}

	/// <summary>
	/// Writes FallbackIndex, not SelectedSlot.
	/// </summary>
	public void SetPendingSlot(int value)
	{
		FallbackIndex = value;
	}

	/// <summary>
	/// Upsert: replaces the value at the first matching key, otherwise appends key and value
	/// together. This method therefore never creates a duplicate key.
	/// </summary>
	public void SetSetting2(string key, string value) {
		for (int i=0; i<SettingKeys.Count; i++) {
			if (SettingKeys [i].Equals(key) == true) {
				SettingValues [i] = value;
				return;
			}
		}
		SettingKeys.Add (key);
		SettingValues.Add (value);
	}
	
	/// <summary>
	/// Every list gets a new instance, so code still holding an old list keeps its old contents.
	/// </summary>
	public void Reset()
	{
		AvatarName = "";

		AvatarId = "";
		AvatarName2 = "";
		CompositeKey = "";
		AudioTrack = "";
		EyeStyle = "";
		Signature = "";
		Background = "";
		ConfirmLabel = "";
		Category = "";

		EquippedItems = new List<string>();
		GlassesItems = new List<string>();

		PackJson = new JSONObject();
		// ExtraData becomes null rather than an empty object.
		ExtraData = null;
		Generation = 0;

		AcquiredItems = new List<string>();

		ColorJson = new JSONObject();
		SettingKeys = new List<string>(); SettingValues = new List<string>();

		Gender = 0;
		Mood = 0;
		CanvasWidth = 0f;
		// The height starts at 1 while the width starts at 0.
		CanvasHeight = 1f;
		Offset = 0;
		ApiVersion = 0;
		ActiveSlot2 = 0;
		ContentTier = 0;
		SelectedSlot = 0;
		CurrentPage = 0;
		ApiLevel = 0;
		ActiveSlot3 = 0;
		Avatars = new List<DialogEntry>();
		PendingRemovals = new List<string>();
		PendingLogs = new List<string>();
		Favorites = new List<string>();
		// PendingIndex starts at -1 while the other counters start at 0.
		PendingIndex = -1;
		LayerCount = 0;
		Multiplier = 0;

		Overlays = new List<MessageLog>();
		LocaleName = "";
	}

	/// <summary>
	/// Maps wardrobe 0, 1 and 2 to ActiveAvatarIndex0, 1 and 2. Any other value is logged and gets
	/// the mode 0 index.
	/// </summary>
	public int GetWardrobeIndex(int wardrobe) {
		if (wardrobe == 0) {
			return ActiveAvatarIndex0;
		} else if (wardrobe == 1) {
			return ActiveAvatarIndex1;
		} else if (wardrobe == 2) {
			return ActiveAvatarIndex2;
		} else {
			GameUtils.LogDebugIfOn ("StorySaveBody.GetAvatarIndexWardrobe(), unsupported wardrobe index:" + wardrobe.ToString ());
			return ActiveAvatarIndex0;
		}
	} // GetWardrobeIndex ()

	/// <summary>
	/// The stat's integer value selects the Components entry, so every PlayerStat value must lie
	/// within Components' range.
	/// </summary>
	public void SetSlotItem(PlayerStat stat, int value, string label)
	{
		Components[(int)stat].AddToValueA(value);
	}

	/// <summary>
	/// Returns ExtraCount, the same value GetSaveRevision returns.
	/// </summary>
	public int GetRevision()
	{
		return ExtraCount;
	}

	public void ClearPendingRemovals () {
		PendingRemovals.Clear();
	}

	/// <summary>
	/// Find-or-create by PrimaryId in the list chosen by WardrobeIndex: modes 0, 1 and 2 each have
	/// their own list. A miss appends a new DialogEntry that has only PrimaryId set.
	/// </summary>
	public DialogEntry GetOrAddPrimaryItem(int id)
	{
		if (WardrobeIndex == 0) {
			for (int i = 0 ; i < EquippedAvatars0.Count ; i++) {
				if (EquippedAvatars0[i].PrimaryId==id) {
					return EquippedAvatars0[i];
				}
			}
			DialogEntry item = new DialogEntry ();
			item.PrimaryId=id;
			EquippedAvatars0.Add(item);
			return item;
		} else if (WardrobeIndex == 1) {
			for (int i = 0 ; i < EquippedAvatars1.Count ; i++) {
				if (EquippedAvatars1[i].PrimaryId==id) {
					return EquippedAvatars1[i];
				}
			}
			DialogEntry item = new DialogEntry ();
			item.PrimaryId=id;
			EquippedAvatars1.Add(item);
			return item;
		} else if (WardrobeIndex == 2) {
			for (int i = 0 ; i < EquippedAvatars2.Count ; i++) {
				if (EquippedAvatars2[i].PrimaryId==id) {
					return EquippedAvatars2[i];
				}
			}
			DialogEntry item = new DialogEntry ();
			item.PrimaryId=id;
			EquippedAvatars2.Add(item);
			return item;
		} else {
			// Any other mode logs, then searches and extends EquippedAvatars0 as in mode 0.
			GameUtils.LogDebugTextIfEnabled("AvatarCollectionsItem.InitializeCollections(): SceneAvatarManager is not available" + WardrobeIndex.ToString ());
			for (int i = 0 ; i < EquippedAvatars0.Count ; i++) {
				if (EquippedAvatars0[i].PrimaryId==id) {
					return EquippedAvatars0[i];
				}
			}
			DialogEntry item = new DialogEntry ();
			item.PrimaryId=id;
			EquippedAvatars0.Add(item);
			return item;
		} // if ()
	}//GetOrAddPrimaryItem ()

	/// <summary>
	/// True when packId is in the mode's id list: PackIds for 0, BottomIds for 1, ShoesItemIds for
	/// 2. Any other mode logs and returns false.
	/// </summary>
	public bool DependsOnPack(int packId, int wardrobe)
	{
		if (wardrobe == 0) {
			for (int i = 0 ; i < PackIds.Count ; i++) {
				if (PackIds[i] == packId) {
					return true;
				}
			}
		} else if (wardrobe == 1) {
			for (int i = 0 ; i < BottomIds.Count ; i++) {
				if (BottomIds[i] == packId) {
					return true;
				}
			}
		} else if (wardrobe == 2) {
			for (int i = 0 ; i < ShoesItemIds.Count ; i++) {
				if (ShoesItemIds[i] == packId) {
					return true;
				}
			}
		} else {
			GameUtils.LogDebugIfOn ("StorySaveBody.DependsOnAvatarPackWardrobe(), unsupported wardrobe index:" + wardrobe.ToString ());
		} // if ()
		return false;
	}//DependsOnPack ()

	/// <summary>
	/// List.Remove drops only the first equal entry and does nothing when the key is absent.
	/// </summary>
	public void RemoveFavorite (string key) {
		Favorites.Remove (key);
	}

	public int GetPackIndex()
	{
		return DefaultSlot;
	}

	/// <summary>
	/// Appends, in input order, each item for which HasFlag returns false.
	/// </summary>
	public void QueueAdds(List<string> items) {
		for (int j=0; j<items.Count; j++) {
			if (HasFlag (items [j]) == false) {
				CandidateItems.Add (items [j]);
			} // if ()
		} // j
	}

	/// <summary>
	/// Appends, in input order, each item for which ContainsEntry returns false.
	/// </summary>
	public void QueueRemovals(List<string> items) {
		for (int j=0; j<items.Count; j++) {
			if (ContainsEntry (items [j]) == false) {
				PendingRemovals.Add (items [j]);
			} // if ()
		} // j
	}

	/// <summary>
	/// Linear search of the name list. The id at the same index is returned; an absent name gives
	/// an empty string.
	/// </summary>
	public string LookupValue (string name) {
		for (int i=0; i<LobbyAssetNames.Count; i++) {
			if (LobbyAssetNames [i].Equals (name) == true) {
				return LobbyAssetIds [i];
			}
		}
		return "";
	}

	/// <summary>
	/// Primary: a key found in GlassesItems is removed and nothing else happens. Otherwise the key
	/// is added to EquippedItems unless it is already there. Secondary does the same with
	/// HiddenSecondaryItems and HiddenVideoLayers.
	/// </summary>
	public void ToggleEquipped(string key, bool secondary = false) {
		if (secondary == false) {
			for (int i=0; i<GlassesItems.Count; i++) {
				if (GlassesItems[i].Equals(key) == true) {
					GlassesItems.RemoveAt (i);
					return;
				}
			}
			for (int i=0; i<EquippedItems.Count; i++) {
				if (EquippedItems[i].Equals(key) == true) {
					return;
				}
			}
			EquippedItems.Add (key);
		} else {
			for (int i=0; i<HiddenSecondaryItems.Count; i++) {
				if (HiddenSecondaryItems[i].Equals(key) == true) {
					HiddenSecondaryItems.RemoveAt (i);
					return;
				}
			}
			for (int i=0; i<HiddenVideoLayers.Count; i++) {
				if (HiddenVideoLayers[i].Equals(key) == true) {
					return;
				}
			}
			HiddenVideoLayers.Add (key);
		}
	}

	/// <summary>
	/// Upsert that pairs with LookupValue: the first matching name gets the new id, otherwise name
	/// and id are appended together.
	/// </summary>
	public void SetLookup (string name, string value) {
		for (int i=0; i<LobbyAssetNames.Count; i++) {
			if (LobbyAssetNames [i].Equals (name) == true) {
				LobbyAssetIds [i] = value;
				return;
			}
		}
		LobbyAssetNames.Add (name);
		LobbyAssetIds.Add (value);
	}

	/// <summary>
	/// For the given mode, finds the pack's id and takes the path at the same index. It then scans
	/// the Lines of that mode's equipped entries and stored entries for an exact match. A match
	/// returns that branch's result at once. No match, or an unsupported mode, falls through to
	/// false.
	/// </summary>
	public bool IsItemBlocked(int packId, int wardrobe) {
		if (wardrobe == 0) {
			for (int i = 0 ; i < PackIds.Count ; i++) {
				if (PackIds[i] == packId) {
					for (int j = 0 ; j < EquippedAvatars0.Count ; j++) {
						for (int k = 0 ; k < EquippedAvatars0[j].Lines.Length ; k++) {
							// Null lines and null paths are skipped, so Equals is never called on
							// null.
							if (EquippedAvatars0 [j].Lines [k] != null) {
								if (PackNames [i] != null) {
									if (EquippedAvatars0 [j].Lines [k].Equals (PackNames [i]) == true) {
										return true;
									}
								} // if ()
							} // if ()
						}
					}
					for (int j = 0 ; j < DefaultSlotItems.Count ; j++) {
						for (int k = 0 ; k < DefaultSlotItems[j].Lines.Length ; k++) {
							if (DefaultSlotItems [j].Lines [k] != null) {
								if (PackNames [i] != null) {
									if (DefaultSlotItems [j].Lines [k].Equals (PackNames [i]) == true) {
										return false;
									}
								} // if ()
							} // if ()
						}
					}
				} // if ()
			}
		} else if (wardrobe == 1) {
			for (int i = 0 ; i < BottomIds.Count ; i++) {
				if (BottomIds[i] == packId) {
					for (int j = 0 ; j < EquippedAvatars1.Count ; j++) {
						for (int k = 0 ; k < EquippedAvatars1[j].Lines.Length ; k++) {
							if (EquippedAvatars1 [j].Lines [k] != null) {
								if (BottomItemPaths [i] != null) {
									if (EquippedAvatars1 [j].Lines [k].Equals (BottomItemPaths [i]) == true) {
										return true;
									}
								} // if ()
							} // if ()
						}
					}
					for (int j = 0 ; j < AltSlotItems.Count ; j++) {
						for (int k = 0 ; k < AltSlotItems [j].Lines.Length ; k++) {
							if (AltSlotItems [j].Lines [k] != null) {
								if (BottomItemPaths [i] != null) {
									if (AltSlotItems [j].Lines [k].Equals (BottomItemPaths [i]) == true) {
										return false;
									}
								} // if ()
							} // if ()
						}
					}
				} // if ()
			}
		} else if (wardrobe == 2) {
			for (int i = 0 ; i < ShoesItemIds.Count ; i++) {
				if (ShoesItemIds[i] == packId) {
					for (int j = 0 ; j < EquippedAvatars2.Count ; j++) {
						for (int k = 0 ; k < EquippedAvatars2[j].Lines.Length ; k++) {
							if (EquippedAvatars2 [j].Lines [k] != null) {
								if (ShoesItemPaths [i] != null) {
									if (EquippedAvatars2 [j].Lines [k].Equals (ShoesItemPaths [i]) == true) {
										return true;
									}
								} // if ()
							} // if ()
						}
					}
					for (int j = 0 ; j < StoredAvatars2.Count ; j++) {
						for (int k = 0 ; k < StoredAvatars2 [j].Lines.Length ; k++) {
							if (StoredAvatars2 [j].Lines [k] != null) {
								if (ShoesItemPaths [i] != null) {
									if (StoredAvatars2 [j].Lines [k].Equals (ShoesItemPaths [i]) == true) {
										return true;
									}
								} // if ()
							} // if ()
						}
					}
				} // if ()
			}
		} else {
			GameUtils.LogDebugMessageIfEnabled ("OnBackendGetFriendMessagingHistoryException" + wardrobe.ToString ());
		} // if ()
		return false;
	}

	/// <summary>
	/// ApiLevel 1 or higher uses ResolveAssetAlias, otherwise ResolveAlias2. Reset sets ApiLevel to
	/// 0, so a reset save takes ResolveAlias2.
	/// </summary>
	public string ResolveText(string text)
	{
		if (ApiLevel >= 1) {
			return ResolveAssetAlias (text);
		} else {
			return ResolveAlias2 (text);
		}
	}

	public int GetLayerCount() {
		return ActiveSlot3;
	}

	/// <summary>
	/// The threshold here is 8. For example, ApiLevel 7 still goes to ResolveAlias2.
	/// </summary>
	public string ResolveTextV8(string text)
	{
		if (ApiLevel >= 8) {
			return ResolveAssetAlias (text);
		} else {
			return ResolveAlias2 (text);
		}
	}

	/// <summary>
	/// When ContentTier is below 2, keys containing "layervideo" that do not end in "loop" are
	/// ignored. For example, "bg_layervideo_intro" is ignored and "bg_layervideo_loop" is
	/// processed. A processed key found in EnabledEffects is removed. Otherwise it is added to
	/// DisabledEffects unless it is already there.
	/// </summary>
	public void ToggleLayer(string key) {
		if (ContentTier < 2) {
			if (key.Contains ("layervideo")) {
				if (key.EndsWith ("loop") == false) {
					return;
				}
			}
		}
		for (int i=0; i<EnabledEffects.Count; i++) {
			if (EnabledEffects[i].Equals(key) == true) {
				EnabledEffects.RemoveAt (i);
				return;
			}
		}
		for (int i=0; i<DisabledEffects.Count; i++) {
			if (DisabledEffects[i].Equals(key) == true) {
				return;
			}
		}
		DisabledEffects.Add (key);
	}

	/// <summary>
	/// Copies only non-empty lines from the active snapshot into a new entry; empty lines keep the
	/// new entry's defaults. The new entry's Lines must be at least as long as the snapshot's.
	/// </summary>
	public DialogEntry CloneFilledItem () {
		DialogEntry snapshot = GetActiveAvatarSnapshot ();
		DialogEntry copy = new DialogEntry ();
		for (int i=0; i < snapshot.Lines.Length; i++) {
			if (snapshot.Lines [i] != null && snapshot.Lines [i].Length > 0) {
				copy.Lines [i] = snapshot.Lines [i];
			}
		}
		return copy;
	}

	/// <summary>
	/// Same find-or-create pattern as GetOrAddPrimaryItem, but over DefaultSlotItems, AltSlotItems
	/// and StoredAvatars2. Unlisted modes log and fall back to DefaultSlotItems.
	/// </summary>
	public DialogEntry GetOrAddDefaultItem(int id)
	{
		if (WardrobeIndex == 0) {
			for (int i = 0 ; i < DefaultSlotItems.Count ; i++) {
				if (DefaultSlotItems[i].PrimaryId== id) {
					return DefaultSlotItems[i];
				}
			} // for ()
			DialogEntry item = new DialogEntry ();
			item.PrimaryId=id;
			DefaultSlotItems.Add(item);
			return item;
		} else if (WardrobeIndex == 1) {
			for (int i = 0 ; i < AltSlotItems.Count ; i++) {
				if (AltSlotItems[i].PrimaryId==id) {
					return AltSlotItems[i];
				}
			} // for ()
			DialogEntry item = new DialogEntry ();
			item.PrimaryId=id;
			AltSlotItems.Add(item);
			return item;
		} else if (WardrobeIndex == 2) {
			for (int i = 0 ; i < StoredAvatars2.Count ; i++) {
				if (StoredAvatars2[i].PrimaryId==id) {
					return StoredAvatars2[i];
				}
			} // for ()
			DialogEntry item = new DialogEntry ();
			item.PrimaryId=id;
			StoredAvatars2.Add(item);
			return item;
		} // if ()
		GameUtils.LogDebugMessageIfEnabled ("Account.GetStorySaveUnsafe(), tempAnthologyAsset is null, using default slot index." + WardrobeIndex.ToString ());
		for (int i = 0 ; i < DefaultSlotItems.Count ; i++) {
			if (DefaultSlotItems[i].PrimaryId== id) {
				return DefaultSlotItems[i];
			}
		}
		DialogEntry fallback = new DialogEntry ();
		fallback.PrimaryId=id;
		DefaultSlotItems.Add(fallback);
		return fallback;
	}

	/// <summary>
	/// Searches Overlays, then SecondaryEntries, and returns a match from either list whatever the
	/// flag is. The flag only decides which list receives a newly created entry. A label created
	/// here is therefore in just one of the two lists.
	/// </summary>
	public MessageLog GetOrAddEntry(string label, bool secondary = false)
	{
		for (int i=0; i<Overlays.Count; i++) {
			if (Overlays [i].Label.Equals(label) == true) {
				return Overlays [i];
			} // if ()
		} // for ()
		for (int i=0; i<SecondaryEntries.Count; i++) {
			if (SecondaryEntries [i].Label.Equals(label) == true) {
				return SecondaryEntries [i];
			} // if ()
		} // for ()
		MessageLog entry;
		entry = new MessageLog ();
		entry.Label = label;
		if (secondary == false) {
			Overlays.Add (entry);
		} else {
			SecondaryEntries.Add (entry);
		}
		return entry;
	}

	// RecordRecent() - update recent IDs list
	public void RecordRecent (string id)
	{
		// Null or empty ids are ignored.
		if (id == null || id.Length == 0) {
			return;
		} // if ()
		if (RecentItems == null) {
			RecentItems = new List<string> ();
		} // if ()
		// Remove and re-add moves an existing id to the end, the most recent position. Example
		// with MaxEntries 3: [a,b,c] plus b gives [a,c,b]. Adding d then gives [a,c,b,d], which is
		// trimmed to [c,b,d].
		RecentItems.Remove (id);
		RecentItems.Add (id);

		// maintain length
		while (RecentItems.Count > MaxEntries) {
			// The oldest entries sit at the front, so trimming removes from index 0.
			RecentItems.RemoveAt (0);
		}
	}

	public int GetSaveRevision()
	{
		return ExtraCount;
	}

	/// <summary>
	/// Stores the value in the suffix field for the current mode 0, 1 or 2. Other modes only log.
	/// </summary>
	public void SetAutoSuffix (int value) {
		if (WardrobeIndex == 0) {
			TopAutoSuffix = value;
		} else if (WardrobeIndex == 1) {
			BottomAutoSuffix = value;
		} else if (WardrobeIndex == 2) {
			ShoesAutoSuffix = value;
		} else {
			GameUtils.LogDebugIfOn ("StorySaveBody.SetAvatarIndexAutoSuffix(), unsupported wardrobe index:" + WardrobeIndex.ToString ());
		} // if ()
	} // SetAutoSuffix ()

	/// <summary>
	/// A packId already present is ignored, so ids added through this method appear once. New
	/// values go to the same index of all three lists, which lets RemovePack drop them together.
	/// </summary>
	public void AddPack(int packId, int slot, int ownedId) {
		// find matching instance
		for (int i=0; i<FavoriteIds.Count; i++) {
			if (FavoriteIds [i] == packId) {
				return;
			}
		}
		// add new
		FavoriteIds.Add (packId);
		PackSlots.Add (slot);
		OwnedIds.Add (ownedId);
	}

	/// <summary>
	/// Returns ActiveSlot3, the same value GetLayerCount returns.
	/// </summary>
	public int GetLayerTotal() {
		return ActiveSlot3;
	} // GetLayerTotal ()

	/// <summary>
	/// Applies the same "layervideo"/"loop" filter as ToggleLayer. Primary: removes the first
	/// matching key from EquippedItems and from HiddenVideoLayers, then adds it to GlassesItems if
	/// it is absent. Secondary: removes it from both of those lists and adds it to
	/// HiddenSecondaryItems. A key set here therefore leaves the lists that ToggleEquipped adds to.
	/// </summary>
	public void SetEquipped(string key, bool secondary = false) {
		if (ContentTier < 2) {
			if (key.Contains ("layervideo")) {
				if (key.EndsWith ("loop") == false) {
					return;
				}
			}
		}
		if (secondary == false) {
			for (int i=0; i<EquippedItems.Count; i++) {
				if (EquippedItems [i].Equals (key) == true) {
					EquippedItems.RemoveAt (i);
					break;
				}
			}
			for (int i=0; i<HiddenVideoLayers.Count; i++) {
				if (HiddenVideoLayers [i].Equals (key) == true) {
					HiddenVideoLayers.RemoveAt (i);
					break;
				}
			}
			for (int i=0; i<GlassesItems.Count; i++) {
				if (GlassesItems [i].Equals (key) == true) {
					return;
				}
			}
			GlassesItems.Add (key);
		} else {
			for (int i=0; i<HiddenVideoLayers.Count; i++) {
				if (HiddenVideoLayers [i].Equals (key) == true) {
					HiddenVideoLayers.RemoveAt (i);
					break;
				}
			}
			for (int i=0; i<EquippedItems.Count; i++) {
				if (EquippedItems [i].Equals (key) == true) {
					EquippedItems.RemoveAt (i);
					break;
				}
			}
			for (int i=0; i<HiddenSecondaryItems.Count; i++) {
				if (HiddenSecondaryItems [i].Equals (key) == true) {
					return;
				}
			}
			HiddenSecondaryItems.Add (key);
		}
	}
}
