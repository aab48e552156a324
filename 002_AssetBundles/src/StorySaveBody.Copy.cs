public partial class StorySaveBody {
	/// <summary>
	/// Makes this record match source field by field. Each list is cleared and refilled in place
	/// rather than replaced, so this object keeps its own list instances and anything already
	/// holding a reference to one of them sees the new contents. Fields not named here, such as
	/// EquippedItems, GlassesItems, SettingKeys or the scalar fields LoadFrom resets, keep their
	/// current values.
	/// </summary>
	public void CopyFrom(StorySaveBody source, bool copySlotItems){
		this.HiddenVideoLayers.Clear();
		for (int i=0; i< source.HiddenVideoLayers.Count; ++i){
			this.HiddenVideoLayers.Add(source.HiddenVideoLayers[i]);
		}
		this.HiddenSecondaryItems.Clear();
		for (int i=0; i< source.HiddenSecondaryItems.Count; ++i){
			this.HiddenSecondaryItems.Add(source.HiddenSecondaryItems[i]);
		}
		this.EnabledVideoLayers.Clear();
		for (int i=0; i< source.EnabledVideoLayers.Count; ++i){
			this.EnabledVideoLayers.Add(source.EnabledVideoLayers[i]);
		}
		this.BlurredFocusItems.Clear();
		for (int i=0; i< source.BlurredFocusItems.Count; ++i){
			this.BlurredFocusItems.Add(source.BlurredFocusItems[i]);
		}
		this.DisabledEffects.Clear();
		for (int i=0; i< source.DisabledEffects.Count; ++i){
			this.DisabledEffects.Add(source.DisabledEffects[i]);
		}
		this.EnabledEffects.Clear();
		for (int i=0; i< source.EnabledEffects.Count; ++i){
			this.EnabledEffects.Add(source.EnabledEffects[i]);
		}
		this.AliasFrom.Clear();
		for (int i=0; i< source.AliasFrom.Count; ++i){
			this.AliasFrom.Add(source.AliasFrom[i]);
		}
		this.AliasTo.Clear();
		for (int i=0; i< source.AliasTo.Count; ++i){
			this.AliasTo.Add(source.AliasTo[i]);
		}
		this.LobbyAssetNames.Clear();
		for (int i=0; i< source.LobbyAssetNames.Count; ++i){
			this.LobbyAssetNames.Add(source.LobbyAssetNames[i]);
		}
		this.LobbyAssetIds.Clear();
		for (int i=0; i< source.LobbyAssetIds.Count; ++i){
			this.LobbyAssetIds.Add(source.LobbyAssetIds[i]);
		}
		this.CandidateItems.Clear();
		for (int i=0; i< source.CandidateItems.Count; ++i){
			this.CandidateItems.Add(source.CandidateItems[i]);
		}
		this.PackNames.Clear();
		for (int i=0; i< source.PackNames.Count; ++i){
			this.PackNames.Add(source.PackNames[i]);
		}
		this.BottomItemPaths.Clear();
		for (int i=0; i< source.BottomItemPaths.Count; ++i){
			this.BottomItemPaths.Add(source.BottomItemPaths[i]);
		}
		this.ShoesItemPaths.Clear();
		for (int i=0; i< source.ShoesItemPaths.Count; ++i){
			this.ShoesItemPaths.Add(source.ShoesItemPaths[i]);
		}
		this.PinnedTags.Clear();
		for (int i=0; i< source.PinnedTags.Count; ++i){
			this.PinnedTags.Add(source.PinnedTags[i]);
		}
		this.BottomExtraPaths.Clear();
		for (int i=0; i< source.BottomExtraPaths.Count; ++i){
			this.BottomExtraPaths.Add(source.BottomExtraPaths[i]);
		}
		this.LockedTags.Clear();
		for (int i=0; i< source.LockedTags.Count; ++i){
			this.LockedTags.Add(source.LockedTags[i]);
		}
		this.PackIds.Clear();
		for (int i=0; i< source.PackIds.Count; ++i){
			this.PackIds.Add(source.PackIds[i]);
		}
		this.BottomIds.Clear();
		for (int i=0; i< source.BottomIds.Count; ++i){
			this.BottomIds.Add(source.BottomIds[i]);
		}
		this.ShoesItemIds.Clear();
		for (int i=0; i< source.ShoesItemIds.Count; ++i){
			this.ShoesItemIds.Add(source.ShoesItemIds[i]);
		}
		this.TimelineIds.Clear();
		for (int i=0; i< source.TimelineIds.Count; ++i){
			this.TimelineIds.Add(source.TimelineIds[i]);
		}
		this.TimelineStarts.Clear();
		for (int i=0; i< source.TimelineStarts.Count; ++i){
			this.TimelineStarts.Add(source.TimelineStarts[i]);
		}
		this.TimelineEnds.Clear();
		for (int i=0; i< source.TimelineEnds.Count; ++i){
			this.TimelineEnds.Add(source.TimelineEnds[i]);
		}
		// Plain value copies. Priority, Weight and Tick are copied as is with no range checks.
		this.Priority = source.Priority;
		this.Weight = source.Weight;
		this.Tick = source.Tick;
		this.ExposedPackIds0.Clear();
		for (int i=0; i< source.ExposedPackIds0.Count; ++i){
			this.ExposedPackIds0.Add(source.ExposedPackIds0[i]);
		}
		this.ExposedPackIds1.Clear();
		for (int i=0; i< source.ExposedPackIds1.Count; ++i){
			this.ExposedPackIds1.Add(source.ExposedPackIds1[i]);
		}
		this.ExposedPackIds2.Clear();
		for (int i=0; i< source.ExposedPackIds2.Count; ++i){
			this.ExposedPackIds2.Add(source.ExposedPackIds2[i]);
		}
		this.FavoriteIds.Clear();
		for (int i=0; i< source.FavoriteIds.Count; ++i){
			this.FavoriteIds.Add(source.FavoriteIds[i]);
		}
		this.PackSlots.Clear();
		for (int i=0; i< source.PackSlots.Count; ++i){
			this.PackSlots.Add(source.PackSlots[i]);
		}
		this.OwnedIds.Clear();
		for (int i=0; i< source.OwnedIds.Count; ++i){
			this.OwnedIds.Add(source.OwnedIds[i]);
		}
		// Snapshot lists are rebuilt in two passes. The first fills the list with fresh
		// DialogEntry objects, and the second has each one take its data from the matching source
		// entry through CopyAllOther. The two records therefore never share entry objects, and
		// editing a copied avatar leaves the source's entry object alone.
		this.EquippedAvatars0.Clear();
		for (int i=0; i< source.EquippedAvatars0.Count; ++i){
			this.EquippedAvatars0.Add(new DialogEntry());
		}
		for (int i=0; i< source.EquippedAvatars0.Count; ++i){
			this.EquippedAvatars0[i].CopyAllOther(source.EquippedAvatars0[i]);
		}
		this.EquippedAvatars1.Clear();
		for (int i=0; i< source.EquippedAvatars1.Count; ++i){
			this.EquippedAvatars1.Add(new DialogEntry());
		}
		for (int i=0; i< source.EquippedAvatars1.Count; ++i){
			this.EquippedAvatars1[i].CopyAllOther(source.EquippedAvatars1[i]);
		}
		this.EquippedAvatars2.Clear();
		for (int i=0; i< source.EquippedAvatars2.Count; ++i){
			this.EquippedAvatars2.Add(new DialogEntry());
		}
		for (int i=0; i< source.EquippedAvatars2.Count; ++i){
			this.EquippedAvatars2[i].CopyAllOther(source.EquippedAvatars2[i]);
		}
		// Same two-pass pattern for MessageLog entries, with Clone copying each source entry into
		// a new instance at the same index.
		this.SecondaryEntries.Clear();
		for (int i=0; i< source.SecondaryEntries.Count; ++i){
			this.SecondaryEntries.Add(new MessageLog());
		}
		for (int i=0; i< source.SecondaryEntries.Count; ++i){
			this.SecondaryEntries[i].Clone(source.SecondaryEntries[i]);
		}
		// Copying the wardrobe index together with the three per-wardrobe active indexes keeps
		// GetOrCreateSnapshot and HideComponent pointed at the same wardrobe list as in source.
		this.ActiveAvatarIndex0 = source.ActiveAvatarIndex0;
		this.ActiveAvatarIndex1 = source.ActiveAvatarIndex1;
		this.ActiveAvatarIndex2 = source.ActiveAvatarIndex2;
		this.TopAutoSuffix = source.TopAutoSuffix;
		this.BottomAutoSuffix = source.BottomAutoSuffix;
		this.ShoesAutoSuffix = source.ShoesAutoSuffix;
		this.WardrobeIndex = source.WardrobeIndex;
		this.UnlockedIds.Clear();
		for (int i=0; i< source.UnlockedIds.Count; ++i){
			this.UnlockedIds.Add(source.UnlockedIds[i]);
		}
		this.Kind = source.Kind;
		this.ListCursor = source.ListCursor;
		this.FallbackIndex = source.FallbackIndex;
		// With copySlotItems false, the three per-wardrobe snapshot lists that GetOrCreateSnapshot
		// draws from are left exactly as they were. The rest of the state still comes from source.
		if (copySlotItems){
			this.DefaultSlotItems.Clear();
			for (int i=0; i< source.DefaultSlotItems.Count; ++i){
				this.DefaultSlotItems.Add(new DialogEntry());
			}
			for (int i=0; i< source.DefaultSlotItems.Count; ++i){
				this.DefaultSlotItems[i].CopyAllOther(source.DefaultSlotItems[i]);
			}
			this.AltSlotItems.Clear();
			for (int i=0; i< source.AltSlotItems.Count; ++i){
				this.AltSlotItems.Add(new DialogEntry());
			}
			for (int i=0; i< source.AltSlotItems.Count; ++i){
				this.AltSlotItems[i].CopyAllOther(source.AltSlotItems[i]);
			}
			this.StoredAvatars2.Clear();
			for (int i=0; i< source.StoredAvatars2.Count; ++i){
				this.StoredAvatars2.Add(new DialogEntry());
			}
			for (int i=0; i< source.StoredAvatars2.Count; ++i){
				this.StoredAvatars2[i].CopyAllOther(source.StoredAvatars2[i]);
			}
		}
	}
	/// <summary>
	/// Writes ContentTier, which LoadFrom resets to 0.
	/// </summary>
	public void SetSlotIndex(int value){
		this.ContentTier = value;
	}
	/// <summary>
	/// Looks for an exact, case-sensitive string match in the list for the given wardrobe: 0 uses
	/// PackNames, 1 uses BottomItemPaths and 2 uses ShoesItemPaths. A null or empty item is
	/// rejected before any list is read, so it always gives false.
	/// </summary>
	public bool HasWardrobeItem(string item, int wardrobeIndex) {
		if ((item == null) || (item.Length == 0)) {
			return false;
		}
		if (wardrobeIndex == 0) {
			for (int i = 0; i < this.PackNames.Count; ++i) {
				if (this.PackNames[i].Equals(item)) {
					return true;
				}
			}
		} else if (wardrobeIndex == 1) {
			for (int i = 0; i < this.BottomItemPaths.Count; ++i) {
				if (this.BottomItemPaths[i].Equals(item)) {
					return true;
				}
			}
		} else if (wardrobeIndex == 2) {
			for (int i = 0; i < this.ShoesItemPaths.Count; ++i) {
				if (this.ShoesItemPaths[i].Equals(item)) {
					return true;
				}
			}
		} else {
			// Any other index is logged and reported as not found rather than thrown. For example,
			// wardrobeIndex 3 logs and returns false.
			GameUtils.LogDebugIfOn("StorySaveBody.HasAvatarComponentWardrobe(), unsupported wardrobe index:" + wardrobeIndex);
			return false;
		}
		return false;
	}
	/// <summary>
	/// Without secondary, an item found in GlassesItems is only removed from it, and the method
	/// returns at once without touching EquippedItems. Otherwise the item is appended to
	/// EquippedItems unless it is already there, so repeated calls never duplicate it. Example:
	/// with "hat" in neither list, the first call adds it to EquippedItems and a second call
	/// changes nothing.
	/// </summary>
	public void TogglePackEntry(string item, bool secondary = false){
		if (!secondary) {
			for (int i=0; i<this.GlassesItems.Count; ++i) {
				if (this.GlassesItems[i].Equals(item)) {
					this.GlassesItems.RemoveAt(i);
					return;
				}
			}
			for (int i=0; i<this.EquippedItems.Count; ++i) {		
				if (this.EquippedItems[i].Equals(item)) {
					return;
				}
			}
			this.EquippedItems.Add(item);
		} else {
			// The secondary path follows the same scheme. A match in HiddenSecondaryItems is
			// removed and ends the call, and otherwise the item is added once to
			// HiddenVideoLayers.
			for (int i=0; i<this.HiddenSecondaryItems.Count; ++i) {
				if (this.HiddenSecondaryItems[i].Equals(item)) {
					this.HiddenSecondaryItems.RemoveAt(i);
					return;
				}
			}
			for (int i=0; i<this.HiddenVideoLayers.Count; ++i) {
				if (this.HiddenVideoLayers[i].Equals(item)) {
					return;
				}
			}
			this.HiddenVideoLayers.Add(item);
		}
	}
	/// <summary>
	/// Writes DefaultSlot. The name of the setter and the field differ, so go by the field.
	/// </summary>
	public void SetStage2(int value){
		this.DefaultSlot = value;
	}
	/// <summary>
	/// AliasFrom and AliasTo are parallel lists that must stay the same length, where AliasTo[i] is
	/// the mapping for AliasFrom[i]. Only the first matching key is considered. Example: with
	/// AliasFrom ["a"] and AliasTo ["x"], calling ("a","y") gives AliasTo ["y"], while
	/// ("a","y",true) leaves "x" in place.
	/// </summary>
	public void AddOrUpdateMapping(string from, string to, bool keepExisting = false){
		for (int i=0; i<AliasFrom.Count; ++i) {
			if (AliasFrom[i].Equals(from)) {
				if (!keepExisting) {
					AliasTo[i] = to;
				}
				return;
			}
		}
		// A new key is appended to both lists together so their indexes stay aligned.
		AliasFrom.Add(from);
		AliasTo.Add(to);
	}
	/// <summary>
	/// Resets the record to a fresh state for state.Index. Unlike CopyFrom, it assigns new list and
	/// JSON objects, so references taken earlier still point at the old contents. ExtraData is set
	/// to null rather than to an empty object.
	/// </summary>
	public void LoadFrom(SnapshotState state, bool fullReset){
		this.ItemId = state.Index;
		this.AvatarName = "";
		this.AvatarId = "";
		this.AvatarName2 = "";
		this.CompositeKey = "";
		this.AudioTrack = "";
		this.EyeStyle = "";
		this.Signature = "";
		this.Background = "";
		this.ConfirmLabel = "";
		this.Category = "";
		this.EquippedItems = new System.Collections.Generic.List<string>();
		this.GlassesItems = new System.Collections.Generic.List<string>();
		this.PackJson = new SimpleJSON.JSONObject();
		this.ExtraData = null;
		this.Generation = 0;
		this.AcquiredItems = new System.Collections.Generic.List<string>();
		this.ColorJson = new SimpleJSON.JSONObject();
		this.Gender = 0;
		this.Mood = 0;
		this.CanvasWidth = 0f;
		// Not every default is zero: CanvasHeight starts at 1, QualityLevel at 1 and LanguageCode
		// at "en".
		this.CanvasHeight = 1f;
		this.Offset = 0;
		this.QualityLevel = 1;
		this.ApiVersion = 0;
		this.ActiveSlot2 = 0;
		this.ContentTier = 0;
		this.SelectedSlot = 0;
		this.CurrentPage = 0;
		this.ApiLevel = 0;
		this.ActiveSlot3 = 0;
		this.LanguageCode = "en";
		// ResetDefaults runs after the fields above are set and before the lists below are
		// created. Any of those lists it assigns are replaced by the new empty ones that follow.
		this.ResetSceneState();
		this.SettingKeys = new System.Collections.Generic.List<string>();
		this.SettingValues = new System.Collections.Generic.List<string>();
		this.Avatars = new System.Collections.Generic.List<DialogEntry>();
		this.PendingRemovals = new System.Collections.Generic.List<string>();
		this.PendingLogs = new System.Collections.Generic.List<string>();
		this.Favorites = new System.Collections.Generic.List<string>();
		// PendingIndex uses -1 rather than 0 as its reset value.
		this.PendingIndex = -1;
		this.LayerCount = 0;
		this.Multiplier = 0;
		this.LocaleName = "";
		this.Overlays = new System.Collections.Generic.List<MessageLog>();
		// Only a full reset clears the wardrobe state: active indexes, auto suffixes, item and
		// pack lists, snapshots, alias mappings and WardrobeIndex. A partial reset keeps all of
		// these from before.
		if (fullReset) {
			// FallbackIndex is reset to -1, while ListCursor is reset to 0.
			this.FallbackIndex = -1;
			this.ListCursor = 0;
			this.ActiveAvatarIndex0 = 0;
			this.ActiveAvatarIndex1 = 0;
			this.ActiveAvatarIndex2 = 0;
			this.TopAutoSuffix = 0;
			this.BottomAutoSuffix = 0;
			this.ShoesAutoSuffix = 0;
			this.PinnedTags = new System.Collections.Generic.List<string>();
			this.BottomExtraPaths = new System.Collections.Generic.List<string>();
			this.LockedTags = new System.Collections.Generic.List<string>();
			this.PackNames = new System.Collections.Generic.List<string>();
			this.BottomItemPaths = new System.Collections.Generic.List<string>();
			this.ShoesItemPaths = new System.Collections.Generic.List<string>();
			this.PackIds = new System.Collections.Generic.List<int>();
			this.BottomIds = new System.Collections.Generic.List<int>();
			this.ShoesItemIds = new System.Collections.Generic.List<int>();
			this.TimelineIds = new System.Collections.Generic.List<int>();
			this.TimelineStarts = new System.Collections.Generic.List<int>();
			this.TimelineEnds = new System.Collections.Generic.List<int>();
			this.ExposedPackIds0 = new System.Collections.Generic.List<int>();
			this.ExposedPackIds1 = new System.Collections.Generic.List<int>();
			this.ExposedPackIds2 = new System.Collections.Generic.List<int>();
			this.FavoriteIds = new System.Collections.Generic.List<int>();
			this.PackSlots = new System.Collections.Generic.List<int>();
			this.OwnedIds = new System.Collections.Generic.List<int>();
			this.BlockedNames = new System.Collections.Generic.List<string>();
			this.ColorTags = new System.Collections.Generic.List<string>();
			this.AliasFrom = new System.Collections.Generic.List<string>();
			this.AliasTo = new System.Collections.Generic.List<string>();
			this.LobbyAssetNames = new System.Collections.Generic.List<string>();
			this.LobbyAssetIds = new System.Collections.Generic.List<string>();
			this.PropNames = new System.Collections.Generic.List<string>();
			this.SoundNames = new System.Collections.Generic.List<string>();
			// ResetSceneState runs partway through the full reset. Lists assigned after it, such
			// as CandidateItems, the snapshot lists and the effect lists, end up empty even if it
			// set them.
			this.ResetSceneState();
			this.CandidateItems = new System.Collections.Generic.List<string>();
			this.SecondaryEntries = new System.Collections.Generic.List<MessageLog>();
			this.EquippedAvatars0 = new System.Collections.Generic.List<DialogEntry>();
			this.EquippedAvatars1 = new System.Collections.Generic.List<DialogEntry>();
			this.EquippedAvatars2 = new System.Collections.Generic.List<DialogEntry>();
			this.DefaultSlotItems = new System.Collections.Generic.List<DialogEntry>();
			this.AltSlotItems = new System.Collections.Generic.List<DialogEntry>();
			this.StoredAvatars2 = new System.Collections.Generic.List<DialogEntry>();
			this.HiddenVideoLayers = new System.Collections.Generic.List<string>();
			this.HiddenSecondaryItems = new System.Collections.Generic.List<string>();
			this.EnabledVideoLayers = new System.Collections.Generic.List<string>();
			this.BlurredFocusItems = new System.Collections.Generic.List<string>();
			this.DisabledEffects = new System.Collections.Generic.List<string>();
			this.EnabledEffects = new System.Collections.Generic.List<string>();
			// Setting WardrobeIndex back to 0 makes wardrobe-dependent calls use the first
			// wardrobe's lists again.
			this.WardrobeIndex = 0;
			this.UnlockedIds = new System.Collections.Generic.List<int>();
			this.Kind = 0;
		}
	}
	/// <summary>
	/// Reads ActiveSlot2, which LoadFrom resets to 0.
	/// </summary>
	public int GetBodyIndex() {
		return this.ActiveSlot2;
	}
	/// <summary>
	/// For each pack that passes HasFlag, one pass removes at most one matching CandidateItems
	/// entry. The passes repeat until one removes nothing, which clears duplicates too. Example:
	/// with packs ["a"], CandidateItems ["a","b","a"] and HasFlag("a") true, pass 1 removes index
	/// 0, pass 2 removes the other "a", and pass 3 finds none and stops with ["b"].
	/// </summary>
	public void RestorePacks(System.Collections.Generic.List<string> packs){
		bool done;
		do {
			done = true;
			for (int i=0; i<packs.Count; ++i) {
				if (HasFlag(packs[i])) {
					for (int j=0; j<this.CandidateItems.Count; ++j) {
						if (this.CandidateItems[j].Equals(packs[i])) {
							this.CandidateItems.RemoveAt(j);
							// Breaking after the removal keeps j from running on over a list that
							// has just shifted. Clearing done makes the outer loop rescan for a
							// further copy.
							done = false;
							break;
						}
					}
				}
			}
		} while (!done);
	}
	/// <summary>
	/// The loop walks backwards so that RemoveAt does not shift entries that are still to be
	/// checked. Every matching name is removed, each together with the LobbyAssetIds entry at the
	/// same index, so the two parallel lists stay aligned.
	/// </summary>
	public void RemoveKeyedValue(string name){
		for (int i=this.LobbyAssetNames.Count-1; i>=0; --i) {
			if (this.LobbyAssetNames[i].Equals(name)) {
				this.LobbyAssetNames.RemoveAt(i);
				this.LobbyAssetIds.RemoveAt(i);
			}
		}
	}
	/// <summary>
	/// Writes ApiVersion, which LoadFrom resets to 0.
	/// </summary>
	public void SetBodyVariant(int value){
		this.ApiVersion = value;
	}
	/// <summary>
	/// Returns the value paired with the first equal key in the parallel SettingKeys/SettingValues
	/// lists. A missing key gives null, so callers must handle that. After LoadFrom both lists are
	/// empty and every lookup returns null.
	/// </summary>
	public string FindMappedValue(string key) {
		for (int i=0; i<this.SettingKeys.Count; ++i) {
			if (this.SettingKeys[i].Equals(key)) {
				return this.SettingValues[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Acts on the current WardrobeIndex, not on an argument, and adds the item to that wardrobe's
	/// list: PinnedTags for 0, BottomExtraPaths for 1 or LockedTags for 2. An item already present
	/// is not added again.
	/// </summary>
	public void HideComponent(string item){
		if (this.WardrobeIndex == 0) {
			for (int i=0; i<this.PinnedTags.Count; ++i) {
				if (this.PinnedTags[i].Equals(item)) {
					return;
				}
			}
			this.PinnedTags.Add(item);
		} else if (this.WardrobeIndex == 1) {
			for (int i=0; i<this.BottomExtraPaths.Count; ++i) {
				if (this.BottomExtraPaths[i].Equals(item)) {
					return;
				}
			}
			this.BottomExtraPaths.Add(item);
		} else if (this.WardrobeIndex == 2) {
			for (int i=0; i<this.LockedTags.Count; ++i) {
				if (this.LockedTags[i].Equals(item)) {
					return;
				}
			}
			this.LockedTags.Add(item);
		} else {
			// An unknown wardrobe index is only logged, and no list changes.
			GameUtils.LogDebugIfOn("StorySaveBody.HideAvatarComponent(), unsupported wardrobe index:" + this.WardrobeIndex);
		}
	}
	/// <summary>
	/// Reads ApiLevel, which LoadFrom resets to 0.
	/// </summary>
	public int GetFaceIndex() {
		return this.ApiLevel;
	}
	/// <summary>
	/// Checks pack membership by integer id, using ExposedPackIds0, 1 or 2 according to the given
	/// wardrobe index. An unknown index is logged and gives false.
	/// </summary>
	public bool IsPackListed(int packId, int wardrobeIndex) {
		if (wardrobeIndex == 0) {
			for (int i = 0; i < this.ExposedPackIds0.Count; ++i) {
				if (this.ExposedPackIds0[i] == packId) {
					return true;
				}
			}
		} else if (wardrobeIndex == 1) {
			for (int i = 0; i < this.ExposedPackIds1.Count; ++i) {
				if (this.ExposedPackIds1[i] == packId) {
					return true;
				}
			}
		} else if (wardrobeIndex == 2) {
			for (int i = 0; i < this.ExposedPackIds2.Count; ++i) {
				if (this.ExposedPackIds2[i] == packId) {
					return true;
				}
			}
		} else {
			GameUtils.LogDebugIfOn("StorySaveBody.AvatarPackIsAmongHiddenOrExposedPacks(), unsupported wardrobe index:" + wardrobeIndex);
		}
		return false;
	}
	/// <summary>
	/// Stores the name in Category. Called with no argument, it sets Category to the empty string,
	/// which is also LoadFrom's default.
	/// </summary>
	public void SetDisplayName(string name = ""){
		this.Category = name;
	}
	/// <summary>
	/// Returns ExtraCount as it is stored; nothing else is computed.
	/// </summary>
	public int GetPackCount() {
		return this.ExtraCount;
	}
	/// <summary>
	/// Linear, case-sensitive search of PendingRemovals. It is always false right after LoadFrom,
	/// which empties that list.
	/// </summary>
	public bool ContainsEntry(string item) {
		for (int i = 0; i < this.PendingRemovals.Count; ++i) {
			if (this.PendingRemovals[i].Equals(item)) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Passes LocaleName and false to GetOrAddEntry and returns whatever that gives back.
	/// </summary>
	public MessageLog GetActivePack() {
		return this.GetOrAddEntry(this.LocaleName, false);
	}
	/// <summary>
	/// Looks up a snapshot by PrimaryId in the current wardrobe's list: DefaultSlotItems for 0,
	/// AltSlotItems for 1 or StoredAvatars2 for 2. If none matches, a new entry with that id is
	/// appended and returned. The same id therefore yields the same instance on later calls, as
	/// long as WardrobeIndex is unchanged.
	/// </summary>
	public DialogEntry GetOrCreateSnapshot(int id) {
		if (this.WardrobeIndex == 0) {
			for (int i = 0; i < this.DefaultSlotItems.Count; i++) {
				if (this.DefaultSlotItems[i].PrimaryId == id) {
					return this.DefaultSlotItems[i];
				}
			}
			var created = new DialogEntry();
			created.PrimaryId = id;
			this.DefaultSlotItems.Add(created);
			return created;
		}
		if (this.WardrobeIndex == 1) {
			for (int i = 0; i < this.AltSlotItems.Count; i++) {
				if (this.AltSlotItems[i].PrimaryId == id) {
					return this.AltSlotItems[i];
				}
			}
			var created = new DialogEntry();
			created.PrimaryId = id;
			this.AltSlotItems.Add(created);
			return created;
		}
		if (this.WardrobeIndex == 2) {
			for (int i = 0; i < this.StoredAvatars2.Count; i++) {
				if (this.StoredAvatars2[i].PrimaryId == id) {
					return this.StoredAvatars2[i];
				}
			}
			var created = new DialogEntry();
			created.PrimaryId = id;
			this.StoredAvatars2.Add(created);
			return created;
		}
		// An unsupported WardrobeIndex is logged and then handled like wardrobe 0. For example,
		// WardrobeIndex 5 with id 7 finds or creates the entry with PrimaryId 7 in
		// DefaultSlotItems.
		GameUtils.LogDebugIfOn("StorySaveBody.GetAvatarSnapshot(), unsupported wardrobe index:" + this.WardrobeIndex);
		for (int i = 0; i < this.DefaultSlotItems.Count; i++) {
			if (this.DefaultSlotItems[i].PrimaryId == id) {
				return this.DefaultSlotItems[i];
			}
		}
		var fallback = new DialogEntry();
		fallback.PrimaryId = id;
		this.DefaultSlotItems.Add(fallback);
		return fallback;
	}
}
