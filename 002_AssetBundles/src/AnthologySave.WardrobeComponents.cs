/*
 * Holds one anthology's wardrobe save. For each of three wardrobe slots it keeps a list of outfit
 * part names and a parallel list of integer values, where entries at the same index belong
 * together, plus pairs of toggle lists and per-slot selected indices. Methods that take a wardrobe
 * argument act on that slot, while others act on the slot in WardrobeIndex. CountAvatarVariants
 * reads the anthology's asset header to decide how many auto-suffixed variants each slot's names
 * expand to. CopyFrom overwrites every wardrobe list and index from another save but keeps this
 * save's anthology, slot names and active slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public partial class AnthologySave
{
	/// <summary>
	/// Appends decorated copies of the names to the same list it reads. It iterates over a
	/// snapshot, so names it adds are not decorated again within this call. A name is added only if
	/// InsertBeforePlusOrMakeup changed it and the result is not already present.
	/// </summary>
	public void AddSuffixedVariants(string suffix, List<string> names)
	{
		List<string> list = new List<string>(names);
		for (int i = 0; i < list.Count; i++)
		{
			string text = list[i];
			text = GameUtils.InsertBeforePlusOrMakeup(text, suffix);
			if (!list[i].Equals(text) && !names.Contains(text))
			{
				names.Add(text);
			}
		}
	}

	/// <summary>
	/// Adds the name to the chosen slot's name list and the value to that slot's parallel value
	/// list at the same index. A name that is already present is ignored, and its stored value is
	/// not updated. Wardrobe values other than 0, 1 or 2 only log.
	/// </summary>
	public void AddComponent(string componentName, int value, int wardrobe)
	{
		if (wardrobe == 0)
		{
			for (int i = 0; i < this.PrimaryNames.Count; i++)
			{
				if (this.PrimaryNames[i].Equals(componentName))
				{
					return;
				}
			}
			this.PrimaryNames.Add(componentName);
			this.ComponentKeys.Add(value);
			return;
		}
		if (wardrobe == 1)
		{
			for (int j = 0; j < this.SecondaryNames.Count; j++)
			{
				if (this.SecondaryNames[j].Equals(componentName))
				{
					return;
				}
			}
			this.SecondaryNames.Add(componentName);
			this.BlockedLevels.Add(value);
			return;
		}
		if (wardrobe == 2)
		{
			for (int k = 0; k < this.TertiaryNames.Count; k++)
			{
				if (this.TertiaryNames[k].Equals(componentName))
				{
					return;
				}
			}
			this.TertiaryNames.Add(componentName);
			this.ComponentKeysSlot2.Add(value);
			return;
		}
		GameUtils.LogDebugLineIfEnabled("congratstitle" + wardrobe.ToString());
	}

	/// <summary>
	/// The starting count is PrimaryNames.Count. That count is returned when the anthology is not
	/// found or an exception is caught before num is reset. If the exception comes during the
	/// per-wardrobe loop, the partial sum gathered so far is returned instead.
	/// </summary>
	public int CountAvatarVariants()
	{
		int num = this.PrimaryNames.Count;
		try
		{
			AssetAnthology assetAnthology = AssetLookup.FindAnthology(this.AnthologyIndex);
			if (null != assetAnthology)
			{
				// When HasCustomWardrobeSettings() is false, one header-wide setting applies to the primary
				// names only. Otherwise each entry of customWardrobeSettings governs the slot at
				// its own position.
				if (!assetAnthology.header.HasCustomWardrobeSettings())
				{
					if (assetAnthology.header.avatarCustomizationType == AvatarCustomizationMode.avatarCustomizationAutoSuffixAndSync && assetAnthology.header.autoSuffixAndSyncAvatarsCount > 0)
					{
						// Every pass decorates the list grown by the previous passes. For example,
						// with autoSuffixAndSyncAvatarsCount 3 the suffixes are "", "+1" and "+2",
						// and names added by the "" pass are also offered the "+1" and "+2"
						// suffixes.
						List<string> list = new List<string>(this.PrimaryNames);
						for (int i = 0; i < assetAnthology.header.autoSuffixAndSyncAvatarsCount; i++)
						{
							if (i == 0)
							{
								this.AddDecoratedVariants("", list);
							}
							else
							{
								this.AddDecoratedVariants("+" + i.ToString(), list);
							}
						}
						return list.Count;
					}
					return num;
				}
				else
				{
					num = 0;
					// Sums across the settings entries. Entries 0–2 add their slot's expanded or
					// plain name count, and any further entry adds nothing and only logs.
					for (int j = 0; j < assetAnthology.header.customWardrobeSettings.Count; j++)
					{
						if (assetAnthology.header.customWardrobeSettings[j].avatarCustomizationType == AvatarCustomizationMode.avatarCustomizationAutoSuffixAndSync && assetAnthology.header.customWardrobeSettings[j].autoSuffixAndSyncAvatarsCount > 0)
						{
							if (j == 0)
							{
								List<string> list2 = new List<string>(this.PrimaryNames);
								for (int k = 0; k < assetAnthology.header.customWardrobeSettings[j].autoSuffixAndSyncAvatarsCount; k++)
								{
									if (k == 0)
									{
										this.AddDecoratedVariants("", list2);
									}
									else
									{
										this.AddDecoratedVariants("+" + k.ToString(), list2);
									}
								}
								num += list2.Count;
							}
							else if (j == 1)
							{
								List<string> list3 = new List<string>(this.SecondaryNames);
								for (int l = 0; l < assetAnthology.header.customWardrobeSettings[j].autoSuffixAndSyncAvatarsCount; l++)
								{
									if (l == 0)
									{
										this.AddDecoratedVariants("", list3);
									}
									else
									{
										this.AddDecoratedVariants("+" + l.ToString(), list3);
									}
								}
								num += list3.Count;
							}
							else if (j == 2)
							{
								List<string> list4 = new List<string>(this.TertiaryNames);
								for (int m = 0; m < assetAnthology.header.customWardrobeSettings[j].autoSuffixAndSyncAvatarsCount; m++)
								{
									if (m == 0)
									{
										this.AddDecoratedVariants("", list4);
									}
									else
									{
										this.AddDecoratedVariants("+" + m.ToString(), list4);
									}
								}
								num += list4.Count;
							}
							else
							{
								GameUtils.LogDebugIfOn("Account.GetAvatarComponentsCount(), w == " + j.ToString() + " not implemented.");
							}
						}
						else if (j == 0)
						{
							num += this.PrimaryNames.Count;
						}
						else if (j == 1)
						{
							num += this.SecondaryNames.Count;
						}
						else if (j == 2)
						{
							num += this.TertiaryNames.Count;
						}
						else
						{
							GameUtils.LogDebugIfOn("Account.GetAvatarComponentsCount(), w == " + j.ToString() + " not implemented.");
						}
					}
					return num;
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		return num;
	}

	/// <summary>
	/// If the name is in ActiveMarkers, this only takes it out of that list. Otherwise it adds the
	/// name to DisabledNames unless it is already there. A name therefore should not end up in both
	/// lists through these toggles.
	/// </summary>
	public void TogglePrimaryRemoval(string componentName)
	{
		for (int i = 0; i < this.ActiveMarkers.Count; i++)
		{
			if (this.ActiveMarkers[i].Equals(componentName))
			{
				this.ActiveMarkers.RemoveAt(i);
				return;
			}
		}
		for (int j = 0; j < this.DisabledNames.Count; j++)
		{
			if (this.DisabledNames[j].Equals(componentName))
			{
				return;
			}
		}
		this.DisabledNames.Add(componentName);
	}

	/// <summary>
	/// Works like TogglePrimaryRemoval, using ActiveBadges as the add-side list and ActiveTags as
	/// the remove-side list.
	/// </summary>
	public void ToggleSecondaryRemoval(string componentName)
	{
		for (int i = 0; i < this.ActiveBadges.Count; i++)
		{
			if (this.ActiveBadges[i].Equals(componentName))
			{
				this.ActiveBadges.RemoveAt(i);
				return;
			}
		}
		for (int j = 0; j < this.ActiveTags.Count; j++)
		{
			if (this.ActiveTags[j].Equals(componentName))
			{
				return;
			}
		}
		this.ActiveTags.Add(componentName);
	}

	public string GetLocalizedName(int index = -1)
	{
		string result = "";
		// With Count 0 the upper bound is -1, so no index qualifies. The default -1 and any
		// out-of-range index fall back to ActiveSaveSlot, which is not range-checked here.
		if (index >= 0 && index <= this.SlotNames.Count - 1)
		{
			result = GameUtils.DecodeBase64Text(this.SlotNames[index]);
		}
		else
		{
			// The fallback uses DecodeBase64Utf8, while an explicit in-range index uses
			// DecodeBase64Text.
			result = GameUtils.DecodeBase64Utf8(this.SlotNames[this.ActiveSaveSlot]);
		}
		return result;
	}

	/// <summary>
	/// Same as AddComponent, but the slot comes from WardrobeIndex rather than an argument.
	/// </summary>
	public void AddWardrobeComponent(string componentName, int value)
	{
		if (this.WardrobeIndex == 0)
		{
			for (int i = 0; i < this.PrimaryNames.Count; i++)
			{
				if (this.PrimaryNames[i].Equals(componentName))
				{
					return;
				}
			}
			this.PrimaryNames.Add(componentName);
			this.ComponentKeys.Add(value);
			return;
		}
		if (this.WardrobeIndex == 1)
		{
			for (int j = 0; j < this.SecondaryNames.Count; j++)
			{
				if (this.SecondaryNames[j].Equals(componentName))
				{
					return;
				}
			}
			this.SecondaryNames.Add(componentName);
			this.BlockedLevels.Add(value);
			return;
		}
		if (this.WardrobeIndex == 2)
		{
			for (int k = 0; k < this.TertiaryNames.Count; k++)
			{
				if (this.TertiaryNames[k].Equals(componentName))
				{
					return;
				}
			}
			this.TertiaryNames.Add(componentName);
			this.ComponentKeysSlot2.Add(value);
			return;
		}
		GameUtils.LogDebugIfOn("AnthologySave.AddAvatarComponent(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
	}

	/// <summary>
	/// Writes PrimaryIndex, SecondaryIndex or TertiaryIndex. GetWardrobeValue and GetComponentValue
	/// read the AsIndex fields instead, so values set here are not returned by them.
	/// </summary>
	public void SetOffset(int offset, int wardrobe)
	{
		if (wardrobe == 0)
		{
			this.PrimaryIndex = offset;
			return;
		}
		if (wardrobe == 1)
		{
			this.SecondaryIndex = offset;
			return;
		}
		if (wardrobe == 2)
		{
			this.TertiaryIndex = offset;
			return;
		}
		GameUtils.LogDebugLineIfEnabled("" + wardrobe.ToString());
	}

	/// <summary>
	/// Any wardrobe outside 0–2 logs and returns the first slot's value.
	/// </summary>
	public int GetWardrobeValue(int wardrobe)
	{
		if (wardrobe == 0)
		{
			return this.AsIndexFirst;
		}
		if (wardrobe == 1)
		{
			return this.AsIndexSecond;
		}
		if (wardrobe == 2)
		{
			return this.AsIndexThird;
		}
		GameUtils.LogDebugIfOn("OnRewardsItemClose" + wardrobe.ToString());
		return this.AsIndexFirst;
	}

	/// <summary>
	/// Removes every occurrence of the name from the current slot, along with the value at the same
	/// index so both lists stay aligned. Each removal restarts the scan, because RemoveAt shifts
	/// later elements down. The loop ends after a full pass finds no match.
	/// </summary>
	public void RemoveComponent2(string componentName)
	{
		if (this.WardrobeIndex == 0)
		{
			bool flag;
			do
			{
				flag = true;
				for (int i = 0; i < this.PrimaryNames.Count; i++)
				{
					if (this.PrimaryNames[i].Equals(componentName))
					{
						this.PrimaryNames.RemoveAt(i);
						this.ComponentKeys.RemoveAt(i);
						flag = false;
						break;
					}
				}
			}
			while (!flag);
			return;
		}
		if (this.WardrobeIndex == 1)
		{
			bool flag2;
			do
			{
				flag2 = true;
				for (int j = 0; j < this.SecondaryNames.Count; j++)
				{
					if (this.SecondaryNames[j].Equals(componentName))
					{
						this.SecondaryNames.RemoveAt(j);
						this.BlockedLevels.RemoveAt(j);
						flag2 = false;
						break;
					}
				}
			}
			while (!flag2);
			return;
		}
		if (this.WardrobeIndex == 2)
		{
			bool flag3;
			do
			{
				flag3 = true;
				for (int k = 0; k < this.TertiaryNames.Count; k++)
				{
					if (this.TertiaryNames[k].Equals(componentName))
					{
						this.TertiaryNames.RemoveAt(k);
						this.ComponentKeysSlot2.RemoveAt(k);
						flag3 = false;
						break;
					}
				}
			}
			while (!flag3);
			return;
		}
		GameUtils.LogDebugMessageIfEnabled("SceneLobbyManager2.OnOfferwallContentDismissed() - a lost-show recovery, no rewards check" + this.WardrobeIndex.ToString());
	}

	/// <summary>
	/// Returns -1 when the anthology has no first story (negative index), when no story save is
	/// found, or when an exception is caught. The index argument is passed through to FindStorySave
	/// unchanged.
	/// </summary>
	public int GetAnthologyValue(int index = -1)
	{
		int result = -1;
		try
		{
			int num = AssetLookup.GetFirstStoryIndex(this.AnthologyIndex);
			if (num >= 0)
			{
				StorySaveData storySaveData = Account.Instance2.FindStorySave(num, index);
				if (storySaveData != null)
				{
					// The avatar index is read for the slot in WardrobeIndex, not for a slot
					// chosen by the caller.
					return storySaveData.Body.GetWardrobeIndex(this.WardrobeIndex);
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		return result;
	}

	/// <summary>
	/// Same selection rule as GetLocalizedName, but both paths decode with DecodeBase64Text.
	/// </summary>
	public string GetDisplayName(int index = -1)
	{
		string result = "";
		if (index >= 0 && index <= this.SlotNames.Count - 1)
		{
			result = GameUtils.DecodeBase64Text(this.SlotNames[index]);
		}
		else
		{
			result = GameUtils.DecodeBase64Text(this.SlotNames[this.ActiveSaveSlot]);
		}
		return result;
	}

	/// <summary>
	/// The target lists are cleared and refilled rather than reassigned, so this save keeps its own
	/// list instances. AnthologyIndex, ActiveSaveSlot and SlotNames are not copied.
	/// </summary>
	public void CopyFrom(AnthologySave other)
	{
		// Each entry list is rebuilt in two passes. The first pass creates one fresh DialogEntry
		// per source entry, so indices line up. The second pass copies into each one.
		this.PrimaryEntries.Clear();
		for (int i = 0; i < other.PrimaryEntries.Count; i++)
		{
			this.PrimaryEntries.Add(new DialogEntry());
		}
		for (int i = 0; i < other.PrimaryEntries.Count; i++)
		{
			this.PrimaryEntries[i].CopyAllOther(other.PrimaryEntries[i]);
		}
		this.SecondaryEntries.Clear();
		for (int i = 0; i < other.SecondaryEntries.Count; i++)
		{
			this.SecondaryEntries.Add(new DialogEntry());
		}
		for (int i = 0; i < other.SecondaryEntries.Count; i++)
		{
			this.SecondaryEntries[i].CopyAllOther(other.SecondaryEntries[i]);
		}
		this.TertiaryEntries.Clear();
		for (int i = 0; i < other.TertiaryEntries.Count; i++)
		{
			this.TertiaryEntries.Add(new DialogEntry());
		}
		for (int i = 0; i < other.TertiaryEntries.Count; i++)
		{
			this.TertiaryEntries[i].CopyAllOther(other.TertiaryEntries[i]);
		}
		this.PrimaryNames.Clear();
		for (int i = 0; i < other.PrimaryNames.Count; i++)
		{
			this.PrimaryNames.Add(other.PrimaryNames[i]);
		}
		this.SecondaryNames.Clear();
		for (int i = 0; i < other.SecondaryNames.Count; i++)
		{
			this.SecondaryNames.Add(other.SecondaryNames[i]);
		}
		this.TertiaryNames.Clear();
		for (int i = 0; i < other.TertiaryNames.Count; i++)
		{
			this.TertiaryNames.Add(other.TertiaryNames[i]);
		}
		this.ComponentKeys.Clear();
		for (int i = 0; i < other.ComponentKeys.Count; i++)
		{
			this.ComponentKeys.Add(other.ComponentKeys[i]);
		}
		this.BlockedLevels.Clear();
		for (int i = 0; i < other.BlockedLevels.Count; i++)
		{
			this.BlockedLevels.Add(other.BlockedLevels[i]);
		}
		this.ComponentKeysSlot2.Clear();
		for (int i = 0; i < other.ComponentKeysSlot2.Count; i++)
		{
			this.ComponentKeysSlot2.Add(other.ComponentKeysSlot2[i]);
		}
		this.AbsoluteIndices.Clear();
		for (int i = 0; i < other.AbsoluteIndices.Count; i++)
		{
			this.AbsoluteIndices.Add(other.AbsoluteIndices[i]);
		}
		this.AbTestIndices.Clear();
		for (int i = 0; i < other.AbTestIndices.Count; i++)
		{
			this.AbTestIndices.Add(other.AbTestIndices[i]);
		}
		this.AcliValuesSlot2.Clear();
		for (int i = 0; i < other.AcliValuesSlot2.Count; i++)
		{
			this.AcliValuesSlot2.Add(other.AcliValuesSlot2[i]);
		}
		this.ActiveMarkers.Clear();
		for (int i = 0; i < other.ActiveMarkers.Count; i++)
		{
			this.ActiveMarkers.Add(other.ActiveMarkers[i]);
		}
		this.DisabledNames.Clear();
		for (int i = 0; i < other.DisabledNames.Count; i++)
		{
			this.DisabledNames.Add(other.DisabledNames[i]);
		}
		this.ActiveTags.Clear();
		for (int i = 0; i < other.ActiveTags.Count; i++)
		{
			this.ActiveTags.Add(other.ActiveTags[i]);
		}
		this.ActiveBadges.Clear();
		for (int i = 0; i < other.ActiveBadges.Count; i++)
		{
			this.ActiveBadges.Add(other.ActiveBadges[i]);
		}
		// These copy both the offsets written by SetOffset and the AsIndex values read by the
		// getters, together with the current WardrobeIndex.
		this.PrimaryIndex = other.PrimaryIndex;
		this.SecondaryIndex = other.SecondaryIndex;
		this.TertiaryIndex = other.TertiaryIndex;
		this.WardrobeIndex = other.WardrobeIndex;
		this.AsIndexFirst = other.AsIndexFirst;
		this.AsIndexSecond = other.AsIndexSecond;
		this.AsIndexThird = other.AsIndexThird;
	}

	/// <summary>
	/// Returns the same fields as GetWardrobeValue and uses the same fallback to the first slot.
	/// </summary>
	public int GetComponentValue(int wardrobe)
	{
		if (wardrobe == 0)
		{
			return this.AsIndexFirst;
		}
		if (wardrobe == 1)
		{
			return this.AsIndexSecond;
		}
		if (wardrobe == 2)
		{
			return this.AsIndexThird;
		}
		GameUtils.LogDebugLineIfEnabled("" + wardrobe.ToString());
		return this.AsIndexFirst;
	}

	/// <summary>
	/// For slots 0 and 1 the flag is set to true even after a removal, so the loop ends after the
	/// first match and only one occurrence is removed. For slot 2 it keeps rescanning and removes
	/// every occurrence, like RemoveComponent2. In every slot the parallel value at the same index
	/// is removed too.
	/// </summary>
	public void RemoveComponentStrict(string componentName)
	{
		if (this.WardrobeIndex == 0)
		{
			bool flag;
			do
			{
				flag = true;
				for (int i = 0; i < this.PrimaryNames.Count; i++)
				{
					if (this.PrimaryNames[i].Equals(componentName))
					{
						this.PrimaryNames.RemoveAt(i);
						this.ComponentKeys.RemoveAt(i);
						flag = true;
						break;
					}
				}
			}
			while (!flag);
			return;
		}
		if (this.WardrobeIndex == 1)
		{
			bool flag2;
			do
			{
				flag2 = true;
				for (int j = 0; j < this.SecondaryNames.Count; j++)
				{
					if (this.SecondaryNames[j].Equals(componentName))
					{
						this.SecondaryNames.RemoveAt(j);
						this.BlockedLevels.RemoveAt(j);
						flag2 = true;
						break;
					}
				}
			}
			while (!flag2);
			return;
		}
		if (this.WardrobeIndex == 2)
		{
			bool flag3;
			do
			{
				flag3 = true;
				for (int k = 0; k < this.TertiaryNames.Count; k++)
				{
					if (this.TertiaryNames[k].Equals(componentName))
					{
						this.TertiaryNames.RemoveAt(k);
						this.ComponentKeysSlot2.RemoveAt(k);
						flag3 = false;
						break;
					}
				}
			}
			while (!flag3);
			return;
		}
		GameUtils.LogDebugLineIfEnabled("common" + this.WardrobeIndex.ToString());
	}

	/// <summary>
	/// Mirror of TogglePrimaryRemoval. A name in DisabledNames is only taken out of that list;
	/// otherwise it is added to ActiveMarkers if absent.
	/// </summary>
	public void TogglePrimaryAddition(string componentName)
	{
		for (int i = 0; i < this.DisabledNames.Count; i++)
		{
			if (this.DisabledNames[i].Equals(componentName))
			{
				this.DisabledNames.RemoveAt(i);
				return;
			}
		}
		for (int j = 0; j < this.ActiveMarkers.Count; j++)
		{
			if (this.ActiveMarkers[j].Equals(componentName))
			{
				return;
			}
		}
		this.ActiveMarkers.Add(componentName);
	}

	/// <summary>
	/// Same snapshot-and-append rule as AddSuffixedVariants, but names are decorated with
	/// InsertBeforePlusOrMakeup. CountAvatarVariants uses it on its working copies, so the save's
	/// own name lists are not changed there.
	/// </summary>
	public void AddDecoratedVariants(string suffix, List<string> names)
	{
		List<string> list = new List<string>(names);
		for (int i = 0; i < list.Count; i++)
		{
			string text = list[i];
			text = GameUtils.InsertBeforePlusOrMakeup(text, suffix);
			if (!list[i].Equals(text) && !names.Contains(text))
			{
				names.Add(text);
			}
		}
	}
}
