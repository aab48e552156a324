/*
 * Keeps one story collection's save state across three wardrobes, each selected by WardrobeIndex
 * 0, 1 or 2 and holding an outfit index plus a names list paired by position with an int list.
 * Add, remove and lookup calls pick that pair from the wardrobe index, and any other index is
 * logged and usually falls back to wardrobe 0. Readiness and avatar resolution read the
 * collection's first story through AssetLookup and Account.Instance2. Slot reads fall back to
 * ActiveSaveSlot when the slot is out of range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class AnthologySave
{
	/// <summary>
	/// Only save indices 0 to 9 of the first story are checked, and missing saves are skipped. A
	/// negative first story index, or no saves at all, counts as ready.
	/// </summary>
	public bool IsAvatarReady()
	{
		StorySaveData storySave = null;
		int num = AssetLookup.GetFirstStoryIndex(this.AnthologyIndex);
		if (num >= 0)
		{
			for (int i = 0; i < 10; i++)
			{
				storySave = Account.Instance2.FindStorySave(num, i);
				if (storySave != null && !storySave.Header.IsProgressUnset())
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Any index other than 0, 1 or 2 is logged and gets the primary outfit index. For example, 5
	/// returns PrimaryIndex.
	/// </summary>
	public int GetAvatarIndex(int wardrobeIndex)
	{
		if (wardrobeIndex == 0)
		{
			return this.PrimaryIndex;
		}
		if (wardrobeIndex == 1)
		{
			return this.SecondaryIndex;
		}
		if (wardrobeIndex != 2)
		{
			GameUtils.LogDebugIfOn("AnthologySave.GetAvatarIndexWardrobe(), unsupported wardrobe index:" + wardrobeIndex.ToString());
			return this.PrimaryIndex;
		}
		return this.TertiaryIndex;
	}

	/// <summary>
	/// The default of -1 and any slot outside Progress both read the active slot. With three
	/// entries, slot 3 returns Progress[ActiveSaveSlot].
	/// </summary>
	public int GetSlotValue2(int slot = -1)
	{
		if (slot < 0 || slot > this.Progress.Length - 1)
		{
			return this.Progress[this.ActiveSaveSlot];
		}
		return this.Progress[slot];
	}

	/// <summary>
	/// Returns -1 when there is no first story or no save, or when a lookup throws. The exception
	/// is logged rather than passed on.
	/// </summary>
	public int ResolveAvatarIndex(int slot = -1)
	{
		try
		{
			int num = AssetLookup.GetFirstStoryIndex(this.AnthologyIndex);
			if (num >= 0)
			{
				StorySaveData storySave = Account.Instance2.FindStorySave2(num, slot);
				if (storySave != null)
				{
					return storySave.Body.GetWardrobeIndex(this.WardrobeIndex);
				}
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
		return -1;
	}

	/// <summary>
	/// The loops run over copies of the lists, so they cover only the entries present at the start,
	/// whatever AddWardrobeComponent does to the live lists.
	/// </summary>
	public void ReplaceComponents(string suffix)
	{
		if (this.WardrobeIndex == 0)
		{
			List<string> list = new List<string>(this.PrimaryNames);
			List<int> list2 = new List<int>(this.ComponentKeys);
			for (int i = 0; i < list.Count; i++)
			{
				string text = list[i];
				int weight = list2[i];
				string text2 = GameUtils.InsertBeforePlusOrMakeup(text, suffix);
				// Only names that the suffix insertion actually changes are added again, each with
				// the weight at the same position.
				if (!list[i].Equals(text2))
				{
					this.AddWardrobeComponent(text2, weight);
				}
			}
			return;
		}
		if (this.WardrobeIndex == 1)
		{
			List<string> list3 = new List<string>(this.SecondaryNames);
			List<int> list4 = new List<int>(this.BlockedLevels);
			for (int j = 0; j < list3.Count; j++)
			{
				string text3 = list3[j];
				int weight2 = list4[j];
				text3 = GameUtils.InsertBeforePlusOrMakeup(text3, suffix);
				if (!list3[j].Equals(text3))
				{
					this.AddWardrobeComponent(text3, weight2);
				}
			}
			return;
		}
		if (this.WardrobeIndex == 2)
		{
			List<string> list5 = new List<string>(this.TertiaryNames);
			List<int> list6 = new List<int>(this.ComponentKeysSlot2);
			for (int k = 0; k < list5.Count; k++)
			{
				string text4 = list5[k];
				int weight3 = list6[k];
				text4 = GameUtils.InsertBeforePlusOrMakeup(text4, suffix);
				if (!list5[k].Equals(text4))
				{
					this.AddWardrobeComponent(text4, weight3);
				}
			}
			return;
		}
		GameUtils.LogDebugIfOn("AnthologySave.AddAvatarComponent(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
	}

	/// <summary>
	/// If the name is in ActiveMarkers, its first match is removed from ActiveMarkers. Otherwise it
	/// goes into DisabledNames, but only once.
	/// </summary>
	public void ToggleMarkerState(string componentName)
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

	public bool HasFlag(int flag)
	{
		return GameUtils.IsBitSet(this.AindasCounter, flag);
	}

	/// <summary>
	/// Each removal drops the name and its paired int at the same index, which keeps the two lists
	/// aligned. After every removal the scan starts again from the front, so every duplicate goes.
	/// </summary>
	public void RemoveComponent(string componentName)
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
		GameUtils.LogDebugIfOn("AnthologySave.RemoveAvatarComponent(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
	}

	/// <summary>
	/// Name matching is an exact, case-sensitive Equals. An unknown wardrobe index is logged and
	/// returns false.
	/// </summary>
	public bool HasComponentInWardrobe(string componentName, int wardrobeIndex)
	{
		if (wardrobeIndex == 0)
		{
			for (int i = 0; i < this.PrimaryNames.Count; i++)
			{
				if (this.PrimaryNames[i].Equals(componentName))
				{
					return true;
				}
			}
		}
		else if (wardrobeIndex == 1)
		{
			for (int j = 0; j < this.SecondaryNames.Count; j++)
			{
				if (this.SecondaryNames[j].Equals(componentName))
				{
					return true;
				}
			}
		}
		else
		{
			if (wardrobeIndex != 2)
			{
				GameUtils.LogDebugIfOn("AnthologySave.HasAvatarComponentWardrobe(), unsupported wardrobe index:" + wardrobeIndex.ToString());
				return false;
			}
			for (int k = 0; k < this.TertiaryNames.Count; k++)
			{
				if (this.TertiaryNames[k].Equals(componentName))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The outfit chosen by the current WardrobeIndex is passed to FindOrCreateAvatarItem. An
	/// unknown index falls back to the primary outfit.
	/// </summary>
	public DialogEntry GetActiveAvatar()
	{
		if (this.WardrobeIndex == 0)
		{
			return this.FindOrCreateAvatarItem(this.PrimaryIndex);
		}
		if (this.WardrobeIndex == 1)
		{
			return this.FindOrCreateAvatarItem(this.SecondaryIndex);
		}
		if (this.WardrobeIndex != 2)
		{
			GameUtils.LogDebugIfOn("AnthologySave.GetActiveAvatar(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
			return this.FindOrCreateAvatarItem(this.PrimaryIndex);
		}
		return this.FindOrCreateAvatarItem(this.TertiaryIndex);
	}

	/// <summary>
	/// Uses the same fallback as GetSlotValue2: an out-of-range or default slot reads
	/// Progress[ActiveSaveSlot].
	/// </summary>
	public int GetDefaultSlotValue(int slot = -1)
	{
		if (slot < 0 || slot > this.Progress.Length - 1)
		{
			return this.Progress[this.ActiveSaveSlot];
		}
		return this.Progress[slot];
	}

	/// <summary>
	/// Any index other than 0, 1 or 2 is logged and returns AsIndexFirst.
	/// </summary>
	public int GetAutoSuffixIndex(int wardrobeIndex)
	{
		if (wardrobeIndex == 0)
		{
			return this.AsIndexFirst;
		}
		if (wardrobeIndex == 1)
		{
			return this.AsIndexSecond;
		}
		if (wardrobeIndex != 2)
		{
			GameUtils.LogDebugIfOn("AnthologySave.GetAvatarIndexAutoSuffix(), unsupported wardrobe index:" + wardrobeIndex.ToString());
			return this.AsIndexFirst;
		}
		return this.AsIndexThird;
	}
}
