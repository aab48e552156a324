/*
 * Holds one story's save state as public fields and lists, with methods that edit them in place.
 * Many methods branch on WardrobeIndex 0, 1 or 2 to pick the top, bottom or shoes set of lists;
 * for any other index they log a debug message and leave the lists unchanged. Several lists are
 * parallel pairs (PackNames/PackIds, BottomItemPaths/BottomIds, ShoesItemPaths/ShoesItemIds,
 * BlockedNames/ColorTags, CodeNames/CodeValues) and must stay the same length and index-aligned,
 * so methods always change both members of a pair together. ApiVersion and ApiLevel choose between
 * alternative routines in ApplyItem and LookupText.
 */
using SimpleJSON;
using System.Collections.Generic;

public partial class StorySaveBody
{
	public int ApiVersion;

	public int ActiveSlot2;

	public int ContentTier;

	public int SelectedSlot;

	public int CurrentPage;

	public int ApiLevel;

	public int Mode;

	public int ActiveSlot3;
	public int DefaultSlot;
	public int ExtraCount;
	public JSONObject ExtraData;
	public int Generation;
	public JSONObject SecondaryJson;
	public int Gender;
	public int Mood;
	public float CanvasWidth;
	public int Offset;
	public int ListCursor;
	public int Multiplier;
	public SafeCounter[] Components;
	private int ActiveAvatarIndex0;
	private int ActiveAvatarIndex1;
	private int ActiveAvatarIndex2;
	public int WardrobeIndex;
	public int Kind;
	private int TopAutoSuffix;
	private int BottomAutoSuffix;
	private int ShoesAutoSuffix;
	public int LayerCount;
	public int ContentRevision;
	/// <summary>
	/// NonSerialized keeps Unity from saving this flag, so it starts false whenever the object is
	/// loaded.
	/// </summary>
	[System.NonSerialized]
	public bool IsDirty;
	public int Priority;
	public int Weight;
	public int Tick;
	public const int MaxEntries = 16;

	/// <summary>
	/// Both lists are replaced together so the key list and the value list stay equal in length, as
	/// SetSetting relies on.
	/// </summary>
	public void ClearSettings()
	{
		BlockedNames = new List<string>();
		ColorTags = new List<string>();
	}

	/// <summary>
	/// Finds the avatar entry with this title or appends a new one, then rebuilds all six Lines.
	/// Slots 1, 2, 4 and 5 take the given value when it is non-empty and otherwise copy the active
	/// avatar's slot; slots 0 and 3 always copy it. A fresh array is assigned so values left on a
	/// reused entry never survive. For example, SetWardrobeItem("a", "x") sets Lines[2] to "x" and
	/// copies every other slot. Note that value2 is the first optional parameter.
	/// </summary>
	public void SetWardrobeItem(string avatarName, string value2 = "", string value1 = "", string value4 = "", string value5 = "")
	{
		DialogEntry current = GetActiveAvatar();
		DialogEntry entry = FindAvatarByName(avatarName);
		if (entry == null)
		{
			entry = new DialogEntry();
			Avatars.Add(entry);
		}
		entry.Lines = new string[]
		{
			"",
			"",
			"",
			"",
			"",
			""
		};
		entry.Title = avatarName;
		if (value1 != null && value1.Length > 0)
		{
			entry.Lines[1] = value1;
		}
		else
		{
			entry.Lines[1] = current.Lines[1];
		}
		entry.Lines[0] = current.Lines[0];
		if (value2 != null && value2.Length > 0)
		{
			entry.Lines[2] = value2;
		}
		else
		{
			entry.Lines[2] = current.Lines[2];
		}
		entry.Lines[3] = current.Lines[3];
		if (value4 != null && value4.Length > 0)
		{
			entry.Lines[4] = value4;
		}
		else
		{
			entry.Lines[4] = current.Lines[4];
		}
		if (value5 != null && value5.Length > 0)
		{
			entry.Lines[5] = value5;
			return;
		}
		entry.Lines[5] = current.Lines[5];
	}

	/// <summary>
	/// An ApiLevel of 2 or more routes the key to ResolveAssetAlias; lower levels use
	/// ResolveAlias2.
	/// </summary>
	public string LookupText(string key)
	{
		if (ApiLevel >= 2)
		{
			return ResolveAssetAlias(key);
		}
		return ResolveAlias2(key);
	}

	public int GetProgressStage()
	{
		return ActiveSlot2;
	}

	/// <summary>
	/// ApiVersion, not ApiLevel, decides here: 2 or more calls SetEquipped, lower versions call
	/// ToggleLayer.
	/// </summary>
	public void ApplyItem(string itemName, bool secondary = false)
	{
		if (this.ApiVersion >= 2)
		{
			SetEquipped(itemName, secondary);
			return;
		}
		ToggleLayer(itemName, secondary);
	}

	public int GetFormatVersion()
	{
		return this.ApiLevel;
	}

	public void UnpinItem(string itemName)
	{
		this.Favorites.Remove(itemName);
	}

	public void SetToastAnchor(string anchor = "")
	{
		this.Signature = anchor;
	}

	public void SetHallOfFameKey(string key = "")
	{
		this.Background = key;
	}

	/// <summary>
	/// Maps WardrobeIndex 0, 1 and 2 to the top, bottom and shoes suffix; any other index is logged
	/// and falls back to the top suffix.
	/// </summary>
	public int GetSlotValue()
	{
		if (this.WardrobeIndex == 0)
		{
			return this.TopAutoSuffix;
		}
		if (this.WardrobeIndex == 1)
		{
			return this.BottomAutoSuffix;
		}
		if (this.WardrobeIndex == 2)
		{
			return this.ShoesAutoSuffix;
		}
		GameUtils.LogDebugIfOn("StorySaveBody.GetAvatarIndexAutoSuffix(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
		return this.TopAutoSuffix;
	}

	/// <summary>
	/// Removes only the first matching name from the hidden list for the current wardrobe index; an
	/// absent name changes nothing.
	/// </summary>
	public void UnhideComponent(string itemName)
	{
		if (WardrobeIndex == 0)
		{
			for (int i = 0; i < PinnedTags.Count; i++)
			{
				if (PinnedTags[i].Equals(itemName))
				{
					PinnedTags.RemoveAt(i);
					return;
				}
			}
			return;
		}
		if (WardrobeIndex == 1)
		{
			for (int i = 0; i < BottomExtraPaths.Count; i++)
			{
				if (BottomExtraPaths[i].Equals(itemName))
				{
					BottomExtraPaths.RemoveAt(i);
					return;
				}
			}
			return;
		}
		if (WardrobeIndex == 2)
		{
			for (int i = 0; i < LockedTags.Count; i++)
			{
				if (LockedTags[i].Equals(itemName))
				{
					LockedTags.RemoveAt(i);
					return;
				}
			}
			return;
		}
		GameUtils.LogDebugIfOn("StorySaveBody.UnhideAvatarComponent(), unsupported wardrobe index:" + WardrobeIndex.ToString());
	}

	public bool HasActiveSlot()
	{
		return ActiveSlot >= 0;
	}

	/// <summary>
	/// BlockedNames holds the keys and ColorTags holds the values at the same index. A null or
	/// empty value deletes an existing pair, a non-empty value overwrites it, and an unknown key is
	/// appended only when the value is non-empty.
	/// </summary>
	public void SetSetting(string key, string value)
	{
		for (int i = 0; i < BlockedNames.Count; i++)
		{
			if (BlockedNames[i].Equals(key))
			{
				if (value == null || value.Length == 0)
				{
					BlockedNames.RemoveAt(i);
					ColorTags.RemoveAt(i);
					return;
				}
				ColorTags[i] = value;
				return;
			}
		}
		if (value != null && value.Length > 0)
		{
			BlockedNames.Add(key);
			ColorTags.Add(value);
		}
	}

	/// <summary>
	/// Removes every occurrence of the name, and the id at the same index, from the current
	/// wardrobe's pair. The scan restarts after each removal because RemoveAt shifts later indices.
	/// For ["a","b","a"], pass one removes index 0, pass two removes the new index 1, and pass
	/// three finds nothing and ends the loop.
	/// </summary>
	public void RemoveComponent(string itemName)
	{
		if (this.WardrobeIndex == 0)
		{
			bool done;
			do
			{
				done = true;
				for (int i = 0; i < this.PackNames.Count; i++)
				{
					if (this.PackNames[i].Equals(itemName))
					{
						this.PackNames.RemoveAt(i);
						this.PackIds.RemoveAt(i);
						done = false;
						break;
					}
				}
			}
			while (!done);
			return;
		}
		if (this.WardrobeIndex == 1)
		{
			bool done;
			do
			{
				done = true;
				for (int i = 0; i < this.BottomItemPaths.Count; i++)
				{
					if (this.BottomItemPaths[i].Equals(itemName))
					{
						this.BottomItemPaths.RemoveAt(i);
						this.BottomIds.RemoveAt(i);
						done = false;
						break;
					}
				}
			}
			while (!done);
			return;
		}
		if (this.WardrobeIndex == 2)
		{
			bool done;
			do
			{
				done = true;
				for (int i = 0; i < this.ShoesItemPaths.Count; i++)
				{
					if (this.ShoesItemPaths[i].Equals(itemName))
					{
						this.ShoesItemPaths.RemoveAt(i);
						this.ShoesItemIds.RemoveAt(i);
						done = false;
						break;
					}
				}
			}
			while (!done);
			return;
		}
		GameUtils.LogDebugIfOn("StorySaveBody.RemoveAvatarComponent(), unsupported wardrobe index:" + this.WardrobeIndex.ToString());
	}

	/// <summary>
	/// Uses the same test on ActiveSlot as HasActiveSlot, so both always return the same result.
	/// </summary>
	public bool HasSelectedSlot()
	{
		return ActiveSlot >= 0;
	}

	/// <summary>
	/// Adds only when the name is absent, so this path never creates duplicates in Favorites.
	/// </summary>
	public void PinItem(string itemName)
	{
		for (int i = 0; i < Favorites.Count; i++)
		{
			if (Favorites[i].Equals(itemName))
			{
				return;
			}
		}
		Favorites.Add(itemName);
	}

	/// <summary>
	/// Returns true when every counter's Value() is 0; an empty array also gives true.
	/// </summary>
	private bool AreComponentsEmpty()
	{
		for (int i = 0; i < this.Components.Length; i++)
		{
			if (Components[i].Value() != 0)
			{
				return false;
			}
		}
		return true;
	}

	public void LoadComponents(int slot, List<string> names, List<int> values, string sceneName)
	{
		ActiveSlot = slot;
		// Null or mismatched code lists are reset to empty, dropping every stored code, so the
		// merge below can index both lists in step.
		if (CodeNames == null || CodeValues == null || CodeNames.Count != CodeValues.Count)
		{
			CodeNames = new List<string>();
			CodeValues = new List<int>();
		}
		if (names != null && values != null)
		{
			// Merges the given codes: an existing name has its value overwritten, and a new name
			// is appended. Pairs beyond the shorter of names and values are ignored.
			for (int i = 0; i < names.Count && i < values.Count; i++)
			{
				int index = CodeNames.IndexOf(names[i]);
				if (index >= 0)
				{
					CodeValues[index] = values[i];
					continue;
				}
				CodeNames.Add(names[i]);
				CodeValues.Add(values[i]);
			}
		}
		// A null scene name is stored as an empty string, so LastSceneName is never null after
		// this call.
		LastSceneName = ((sceneName != null) ? sceneName : "");
	}

	public void LogEvent(string message)
	{
		PendingLogs.Add(message);
	}

	/// <summary>
	/// Reads CompositeKey as '+'-separated parts: avatar name, integer gender, then audio track.
	/// For example, "Ava+1+theme" sets AvatarName2 to "Ava", Gender to 1 and AudioTrack to "theme".
	/// Missing or empty parts leave their fields unchanged.
	/// </summary>
	public void ParseAvatarData()
	{
		if (CompositeKey != null && CompositeKey.Length > 0)
		{
			string[] parts = GameUtils.SplitString(CompositeKey, '+');
			if (parts != null)
			{
				if (parts.Length != 0 && parts[0] != null && parts[0].Length > 0)
				{
					AvatarName2 = parts[0];
				}
				if (parts.Length > 1 && parts[1] != null && parts[1].Length > 0)
				{
					try
					{
						// A gender part that does not convert is logged and leaves Gender at its
						// old value.
						Gender = System.Convert.ToInt32(parts[1]);
					}
					catch (System.Exception ex)
					{
						GameUtils.LogException3(ex);
					}
				}
				if (parts.Length > 2 && parts[2] != null && parts[2].Length > 0)
				{
					AudioTrack = parts[2];
				}
			}
		}
		// The key is always cleared, even when nothing was parsed, so a second call has nothing
		// left to apply.
		CompositeKey = "";
	}

	/// <summary>
	/// With ContentTier below 2, names that contain "layervideo" but do not end in "loop" are
	/// ignored. Otherwise the name is taken out of GlassesItems, or HiddenSecondaryItems when
	/// secondary, with only the first match removed. It is then added to EquippedItems, or
	/// HiddenVideoLayers, if it is not already there. The method only adds to these two target
	/// lists and never removes from them.
	/// </summary>
	public void ToggleVideoLayer(string itemName, bool secondary = false)
	{
		if (ContentTier < 2 && itemName.Contains("layervideo") && !itemName.EndsWith("loop"))
		{
			return;
		}
		if (!secondary)
		{
			for (int i = 0; i < GlassesItems.Count; i++)
			{
				if (GlassesItems[i].Equals(itemName))
				{
					GlassesItems.RemoveAt(i);
					break;
				}
			}
			for (int i = 0; i < EquippedItems.Count; i++)
			{
				if (EquippedItems[i].Equals(itemName))
				{
					return;
				}
			}
			EquippedItems.Add(itemName);
			return;
		}
		for (int i = 0; i < HiddenSecondaryItems.Count; i++)
		{
			if (HiddenSecondaryItems[i].Equals(itemName))
			{
				HiddenSecondaryItems.RemoveAt(i);
				break;
			}
		}
		for (int i = 0; i < HiddenVideoLayers.Count; i++)
		{
			if (HiddenVideoLayers[i].Equals(itemName))
			{
				return;
			}
		}
		HiddenVideoLayers.Add(itemName);
	}
}
