/*
 * Stores and edits one player's story save state for a dressing-up game: wardrobe item lists,
 * per-wardrobe avatar loadouts, worn and hidden layers, favourites, name aliases and lobby asset
 * links. Much of the state is kept as parallel lists that must stay index-aligned, so adds and
 * removals always touch both lists together. A loadout is a DialogEntry whose six Lines hold the
 * slots body, hair, clothes, face, trinket and overlay at indices 0 to 5. WardrobeIndex picks
 * which of three loadout lists and active-avatar indices are used. Unknown wardrobe indices are
 * logged and fall back to wardrobe 0.
 */
using System;
using System.Collections.Generic;

public partial class StorySaveBody
{
	/// <summary>
	/// Removes every occurrence of itemId from the id list chosen by wardrobeIndex. After each
	/// removal it restarts the scan, because RemoveAt shifts the later indices. For example, ids
	/// [4,7,4] with itemId 4 become [7,4] and then [7]. An unsupported index only logs a message.
	/// </summary>
	public void RemoveWardrobeItem(int itemId, int wardrobeIndex)
	{
		if (wardrobeIndex == 0)
		{
			bool flag;
			do
			{
				flag = true;
				for (int i = 0; i < PackIds.Count; i++)
				{
					if (PackIds[i] == itemId)
					{
						// The name list is removed at the same index so that it stays aligned with
						// PackIds.
						PackIds.RemoveAt(i);
						PackNames.RemoveAt(i);
						flag = false;
						break;
					}
				}
			}
			while (!flag);
		}
		else if (wardrobeIndex == 1)
		{
			bool flag;
			do
			{
				flag = true;
				for (int j = 0; j < BottomIds.Count; j++)
				{
					if (BottomIds[j] == itemId)
					{
						BottomIds.RemoveAt(j);
						BottomItemPaths.RemoveAt(j);
						flag = false;
						break;
					}
				}
			}
			while (!flag);
		}
		else if (wardrobeIndex == 2)
		{
			bool flag;
			do
			{
				flag = true;
				for (int j = 0; j < ShoesItemIds.Count; j++)
				{
					if (ShoesItemIds[j] == itemId)
					{
						ShoesItemIds.RemoveAt(j);
						ShoesItemPaths.RemoveAt(j);
						flag = false;
						break;
					}
				}
			}
			while (!flag);
		}
		else
		{
			GameUtils.LogDebugIfOn("StorySaveBody.RemoveAvatarPackWardrobe(), unsupported wardrobe index:" + wardrobeIndex);
		}
	}

	public int GetAvatarIndex()
	{
		if (WardrobeIndex == 0)
		{
			return ActiveAvatarIndex0;
		}
		if (WardrobeIndex == 1)
		{
			return ActiveAvatarIndex1;
		}
		if (WardrobeIndex == 2)
		{
			return ActiveAvatarIndex2;
		}
		// After the log, an unknown wardrobe returns wardrobe 0's active avatar.
		GameUtils.LogDebugIfOn("StorySaveBody.GetAvatarIndex(), unsupported wardrobe index:" + WardrobeIndex);
		return ActiveAvatarIndex0;
	}

	public void SetActiveSlot2(int value)
	{
		ActiveSlot2 = value;
	}

	/// <summary>
	/// Returns the stored lobby asset id linked to assetName, or an empty string. It returns empty
	/// when there are no links, when the lounge screen is on top, or when the balance check is off.
	/// </summary>
	private string FindLobbyAssetKey(string assetName)
	{
		if (LobbyAssetNames.Count == 0)
		{
			return "";
		}
		if (ScreenStack.PeekScreen() == UiScreenId.screenLounge)
		{
			return "";
		}
		if (!GameBalance.Instance.IsLngfeEnabled())
		{
			return "";
		}
		try
		{
			for (int i = 0; i < LobbyAssetNames.Count; i++)
			{
				// If assetName is already one of the stored ids, the result is empty rather than
				// that id.
				if (LobbyAssetIds[i].Equals(assetName))
				{
					return "";
				}
				bool flag = LobbyAssetNames[i].Equals(assetName);
				if (!flag)
				{
					// When the name does not match directly, the character registry for the
					// on-screen anthology is asked whether it knows the name; if no character is
					// found, the entry is skipped.
					NameRegistry registry = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().FindCharacter(LobbyAssetNames[i], LoungeDataLoader.GetAnthologyIndexOnScreen());
					if (registry == null)
					{
						continue;
					}
					flag = registry.ContainsName(assetName);
				}
				// A matching entry is returned only if its variant exists and is available in the
				// current anthology; otherwise the scan continues.
				if (flag && AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().FindVariantByKey(LobbyAssetIds[i], LoungeDataLoader.GetAnthologyIndexOnScreen()) != null && AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().IsLineAvailable(LobbyAssetIds[i], LoungeDataLoader.GetAnthologyIndexOnScreen()))
				{
					return LobbyAssetIds[i];
				}
			}
		}
		catch (Exception y)
		{
			GameUtils.LogException3(y);
		}
		return "";
	}

	/// <summary>
	/// Builds new lists of clones of every entry whose Label differs from key, then swaps them in.
	/// Anything still holding the old list objects keeps the removed entries.
	/// </summary>
	public void RemoveOutfitsByKey(string key)
	{
		List<MessageLog> list = new List<MessageLog>();
		List<MessageLog> list2 = new List<MessageLog>();
		for (int i = 0; i < Overlays.Count; i++)
		{
			if (!Overlays[i].Label.Equals(key))
			{
				list.Add(new MessageLog());
				list[list.Count - 1].Clone(Overlays[i]);
			}
		}
		for (int j = 0; j < SecondaryEntries.Count; j++)
		{
			if (!SecondaryEntries[j].Label.Equals(key))
			{
				list2.Add(new MessageLog());
				list2[list2.Count - 1].Clone(SecondaryEntries[j]);
			}
		}
		Overlays = list;
		SecondaryEntries = list2;
	}

	public void CopyLoadoutSlots(bool copyHair, bool copyBody, bool copyClothes, bool copyFace, bool copyTrinket, bool copyOverlay)
	{
		DialogEntry snapshot = GetActiveAvatarSnapshot();
		DialogEntry activeLoadout = GetActiveAvatar();
		// Resetting to six empty strings means any slot whose flag is false ends up empty in the
		// snapshot.
		snapshot.Lines = new string[6] { "", "", "", "", "", "" };
		if (copyHair)
		{
			snapshot.Lines[1] = activeLoadout.Lines[1];
		}
		if (copyBody)
		{
			snapshot.Lines[0] = activeLoadout.Lines[0];
		}
		if (copyClothes)
		{
			snapshot.Lines[2] = activeLoadout.Lines[2];
		}
		if (copyFace)
		{
			snapshot.Lines[3] = activeLoadout.Lines[3];
		}
		if (copyTrinket)
		{
			snapshot.Lines[4] = activeLoadout.Lines[4];
		}
		if (copyOverlay)
		{
			snapshot.Lines[5] = activeLoadout.Lines[5];
		}
	}

	public int GetDataVersion()
	{
		return ApiVersion;
	}

	/// <summary>
	/// In primary mode, an equipped name is unequipped, a name in HiddenVideoLayers is taken out of
	/// it, and a name already in GlassesItems is left as it is. Any other name is added to
	/// GlassesItems. Secondary mode checks HiddenVideoLayers first, then HiddenSecondaryItems, then
	/// EquippedItems, and adds unmatched names to HiddenSecondaryItems.
	/// </summary>
	public void ToggleLayer(string name, bool secondary = false)
	{
		if (!secondary)
		{
			for (int i = 0; i < EquippedItems.Count; i++)
			{
				if (EquippedItems[i].Equals(name))
				{
					EquippedItems.RemoveAt(i);
					return;
				}
			}
			for (int j = 0; j < GlassesItems.Count; j++)
			{
				if (GlassesItems[j].Equals(name))
				{
					return;
				}
			}
			for (int j = 0; j < HiddenVideoLayers.Count; j++)
			{
				if (HiddenVideoLayers[j].Equals(name))
				{
					HiddenVideoLayers.RemoveAt(j);
					return;
				}
			}
			GlassesItems.Add(name);
			return;
		}
		for (int j = 0; j < HiddenVideoLayers.Count; j++)
		{
			if (HiddenVideoLayers[j].Equals(name))
			{
				HiddenVideoLayers.RemoveAt(j);
				return;
			}
		}
		for (int k = 0; k < HiddenSecondaryItems.Count; k++)
		{
			if (HiddenSecondaryItems[k].Equals(name))
			{
				return;
			}
		}
		for (int l = 0; l < EquippedItems.Count; l++)
		{
			if (EquippedItems[l].Equals(name))
			{
				EquippedItems.RemoveAt(l);
				return;
			}
		}
		HiddenSecondaryItems.Add(name);
	}

	/// <summary>
	/// Appends to the three parallel lists together so that they keep equal lengths; a favoriteId
	/// already present is ignored.
	/// </summary>
	public void AddSlot(int favoriteId, int packSlot, int ownedId)
	{
		for (int i = 0; i < FavoriteIds.Count; i++)
		{
			if (FavoriteIds[i] == favoriteId)
			{
				return;
			}
		}
		FavoriteIds.Add(favoriteId);
		PackSlots.Add(packSlot);
		OwnedIds.Add(ownedId);
	}

	public void SetPageIndex(int value)
	{
		DefaultSlot = value;
	}

	/// <summary>
	/// Maps an asset name to its resolved name. First, the fixed avatar prefixes in either word
	/// order read the matching slot of the active story's active avatar. For example, a name
	/// starting "AVATAR.CLIENT.HAIR" reads Lines[1]. Otherwise the name is looked up in the alias
	/// table, and on any exception the input is returned unchanged.
	/// </summary>
	private string ResolveAssetAlias(string assetName)
	{
		try
		{
			if (assetName.StartsWith("CLIENT.AVATAR.CLOTHES"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[2];
			}
			if (assetName.StartsWith("CLIENT.AVATAR.TRINKET"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[4];
			}
			if (assetName.StartsWith("CLIENT.AVATAR.HAIR"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[1];
			}
			if (assetName.StartsWith("CLIENT.AVATAR.FACE"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[3];
			}
			if (assetName.StartsWith("CLIENT.AVATAR.BODY"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[0];
			}
			if (assetName.StartsWith("CLIENT.AVATAR.OVERLAY"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[5];
			}
			if (assetName.StartsWith("AVATAR.CLIENT.CLOTHES"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[2];
			}
			if (assetName.StartsWith("AVATAR.CLIENT.TRINKET"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[4];
			}
			if (assetName.StartsWith("AVATAR.CLIENT.HAIR"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[1];
			}
			if (assetName.StartsWith("AVATAR.CLIENT.FACE"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[3];
			}
			if (assetName.StartsWith("AVATAR.CLIENT.BODY"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[0];
			}
			if (assetName.StartsWith("AVATAR.CLIENT.OVERLAY"))
			{
				return Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[5];
			}
			bool flag = false;
			// Each of the five passes follows at most one alias hop, so chains of up to five are
			// resolved. With AliasFrom [a,b] and AliasTo [b,c], "a" becomes "b" and then "c". A
			// cyclic chain simply stops after five hops.
			int i = 5;
			string text = assetName;
			while (i > 0)
			{
				i--;
				for (int j = 0; j < AliasFrom.Count; j++)
				{
					if (AliasFrom[j].Equals(text))
					{
						text = AliasTo[j];
						flag = true;
						break;
					}
				}
			}
			if (flag)
			{
				return text;
			}
			// If the direct lookup finds nothing, the name is retried in the form produced by
			// InsertBeforePlusOrMakeup, but only when that form differs from the input.
			string text2 = GameUtils.InsertBeforePlusOrMakeup(assetName, "");
			if (!text2.Equals(assetName))
			{
				flag = false;
				i = 5;
				text = text2;
				while (i > 0)
				{
					i--;
					for (int j = 0; j < AliasFrom.Count; j++)
					{
						if (AliasFrom[j].Equals(text))
						{
							text = AliasTo[j];
							flag = true;
							break;
						}
					}
				}
				if (flag)
				{
					return text;
				}
			}
			if (assetName.Contains("+"))
			{
				flag = false;
				i = 5;
				// As a last try, only the part before the first '+' is looked up, so "hat+red" is
				// looked up as "hat".
				text = assetName.Substring(0, assetName.IndexOf("+"));
				while (i > 0)
				{
					i--;
					for (int j = 0; j < AliasFrom.Count; j++)
					{
						if (AliasFrom[j].Equals(text))
						{
							text = AliasTo[j];
							flag = true;
							break;
						}
					}
				}
				if (flag)
				{
					return text;
				}
			}
			return assetName;
		}
		catch (Exception exc)
		{
			GameUtils.LogException3(exc);
			return assetName;
		}
	}

	/// <summary>
	/// Tries name followed by each of the first four ValueKind names against BlockedNames. On the
	/// first match, name is replaced with the full stored entry and the ColorTags value at the same
	/// index is returned; it returns null when nothing matches.
	/// </summary>
	public string FindSuffixedValue(ref string name)
	{
		for (int i = 0; i < BlockedNames.Count; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				string text = ((ValueKind)j).ToString();
				if (BlockedNames[i].Equals(name + text))
				{
					name = BlockedNames[i];
					return ColorTags[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Both loadouts are fetched or created in the current wardrobe. Empty body and face slots in
	/// the target are filled from the source. The body and face numbers in the target are then
	/// replaced with the source's numbers. For example, source "body3_a" and target "body1_b" give
	/// target "body3_b". Only digits 0 to 8 are checked, the first hit wins, and Replace changes
	/// every occurrence in the target.
	/// </summary>
	public DialogEntry MergeLoadouts(int sourceIndex, int targetIndex)
	{
		DialogEntry source = GetOrCreateLoadout(sourceIndex);
		DialogEntry target = GetOrCreateLoadout(targetIndex);
		if (target.Lines[0] == null || target.Lines[0].Length == 0)
		{
			target.Lines[0] = source.Lines[0];
		}
		if (target.Lines[3] == null || target.Lines[3].Length == 0)
		{
			target.Lines[3] = source.Lines[3];
		}
		for (int i = 0; i < 9; i++)
		{
			if (source.Lines[0].Contains("body" + i))
			{
				for (int j = 0; j < 9; j++)
				{
					if (target.Lines[0].Contains("body" + j))
					{
						target.Lines[0] = target.Lines[0].Replace("body" + j, "body" + i);
						break;
					}
				}
				break;
			}
		}
		for (int i = 0; i < 9; i++)
		{
			if (source.Lines[3].Contains("face" + i))
			{
				for (int j = 0; j < 9; j++)
				{
					if (target.Lines[3].Contains("face" + j))
					{
						target.Lines[3] = target.Lines[3].Replace("face" + j, "face" + i);
						break;
					}
				}
				break;
			}
		}
		return target;
	}

	public void SetPendingPopup(string label = "")
	{
		ConfirmLabel = label;
	}

	public void SetPendingMessage(string label = "")
	{
		ConfirmLabel = label;
	}

	public void SetSlotIndex2(int value)
	{
		SelectedSlot = value;
	}

	public void SetSubSlotIndex(int value)
	{
		Mode = value;
	}

	/// <summary>
	/// Copies only the non-empty slots of entry over the active loadout, so empty strings leave the
	/// current value in place.
	/// </summary>
	public void MergeLoadout(DialogEntry entry)
	{
		DialogEntry activeLoadout = GetActiveAvatar();
		for (int i = 0; i < entry.Lines.Length; i++)
		{
			if (entry.Lines[i].Length > 0)
			{
				activeLoadout.Lines[i] = entry.Lines[i];
			}
		}
	}

	/// <summary>
	/// Finds the loadout with PrimaryId equal to avatarIndex in the current wardrobe's list. If
	/// none exists, it creates one and appends it, so the result is always stored and later edits
	/// to it persist.
	/// </summary>
	public DialogEntry GetOrCreateLoadout(int avatarIndex)
	{
		if (WardrobeIndex == 0)
		{
			for (int i = 0; i < EquippedAvatars0.Count; i++)
			{
				if (EquippedAvatars0[i].PrimaryId == avatarIndex)
				{
					return EquippedAvatars0[i];
				}
			}
			DialogEntry loadout = new DialogEntry();
			loadout.PrimaryId = avatarIndex;
			EquippedAvatars0.Add(loadout);
			return loadout;
		}
		if (WardrobeIndex == 1)
		{
			for (int j = 0; j < EquippedAvatars1.Count; j++)
			{
				if (EquippedAvatars1[j].PrimaryId == avatarIndex)
				{
					return EquippedAvatars1[j];
				}
			}
			DialogEntry loadout2 = new DialogEntry();
			loadout2.PrimaryId = avatarIndex;
			EquippedAvatars1.Add(loadout2);
			return loadout2;
		}
		if (WardrobeIndex == 2)
		{
			for (int k = 0; k < EquippedAvatars2.Count; k++)
			{
				if (EquippedAvatars2[k].PrimaryId == avatarIndex)
				{
					return EquippedAvatars2[k];
				}
			}
			DialogEntry loadout3 = new DialogEntry();
			loadout3.PrimaryId = avatarIndex;
			EquippedAvatars2.Add(loadout3);
			return loadout3;
		}
		GameUtils.LogDebugIfOn("StorySaveBody.GetAvatar(), unsupported wardrobe index:" + WardrobeIndex);
		for (int l = 0; l < EquippedAvatars0.Count; l++)
		{
			if (EquippedAvatars0[l].PrimaryId == avatarIndex)
			{
				return EquippedAvatars0[l];
			}
		}
		DialogEntry loadout4 = new DialogEntry();
		loadout4.PrimaryId = avatarIndex;
		EquippedAvatars0.Add(loadout4);
		return loadout4;
	}

	/// <summary>
	/// Collects distinct names from both hidden-item lists that start with prefix and do not
	/// contain "layervideo". When GetDataVersion is 3 or more, names are normalised before the
	/// prefix test and the dedupe. An empty prefix gives an empty list.
	/// </summary>
	public List<string> FindNonVideoItemsByPrefix(string prefix)
	{
		List<string> list = new List<string>();
		if (prefix.Length > 0)
		{
			for (int i = 0; i < GlassesItems.Count; i++)
			{
				if (!GlassesItems[i].Contains("layervideo"))
				{
					string text = GlassesItems[i];
					if (GetDataVersion() >= 3)
					{
						text = ResolveItemAlias(GlassesItems[i]);
					}
					if (text.StartsWith(prefix) && !list.Contains(text))
					{
						list.Add(text);
					}
				}
			}
			for (int i = 0; i < HiddenSecondaryItems.Count; i++)
			{
				if (!HiddenSecondaryItems[i].Contains("layervideo"))
				{
					string text = HiddenSecondaryItems[i];
					if (GetDataVersion() >= 3)
					{
						text = ResolveItemAlias(HiddenSecondaryItems[i]);
					}
					if (text.StartsWith(prefix) && !list.Contains(text))
					{
						list.Add(text);
					}
				}
			}
		}
		return list;
	}

	private void RecordEvent(string category, string assetName, string details)
	{
	}

	/// <summary>
	/// Looks code up in the parallel name and value lists, stopping at the shorter list, and the
	/// first match wins. A null code or a missing code returns false with value 0.
	/// </summary>
	public bool TryFindCodeValue(string code, out int value)
	{
		value = 0;
		if (code == null)
		{
			return false;
		}
		for (int i = 0; i < CodeNames.Count && i < CodeValues.Count; i++)
		{
			if (code.Equals(CodeNames[i]))
			{
				value = CodeValues[i];
				return true;
			}
		}
		return false;
	}
}
