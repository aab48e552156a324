/*
 * Keeps one save's anthology progress: it reads the save from a SimpleJSON object, then lets game
 * code add to it, set fields on it, copy it and look up entries. LoadFromJson2 fills the scalars,
 * three DialogEntry lists and a set of name and number lists. Each value is read only when its key
 * check passes, and each has a default for when the check fails. AddEntry extends three
 * name/number pairs in step, so a name and its number share a position. SetIndex and
 * GetOrCreateItem work on the index fields that LoadFromJson2 and CopyFrom3 also write.
 * WardrobeIndex decides which entry list GetOrCreateItem searches.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public partial class AnthologySave
{
	/// <summary>
	/// Fields are filled one after another, top to bottom, so a failure partway through leaves a
	/// mix of newly loaded values and older ones.
	/// </summary>
	public void LoadFromJson2( JSONObject json, bool loadExtras )
	{
		// Any exception stops the remaining steps and goes to the catch below, which logs it and
		// does not rethrow. Fields set before the failure keep their new values, and later fields
		// keep whatever they held before.
		try
		{
			AnthologyIndex = json["congratstitle"].AsInt;

			// -1 stays in place when the check fails, so it marks that no stored count was read.
			ApkCount = -1;
			if ( json[""] != null )
			{
				ApkCount = json["acomp2"].AsInt;
			}

			// Progress is never resized or cleared. Element 0 is always overwritten, but any other
			// element keeps its previous value when its key check fails. JSON keys past
			// Progress.Length are ignored.
			for ( int i = 0; i < Progress.Length; i++ )
			{
				if ( i == 0 )
				{
					Progress[i] = json["oldvhs_2"].AsInt;
				}
				else
				{
					if ( json[""+i] != null )
					{
						Progress[i] = json[""+i].AsInt;
					}
				}
			}

			// When loadExtras is false, ExtraSlots, AccessoryId, AdValue and AbsoluteValue keep
			// their current values.
			if ( loadExtras )
			{
				for ( int i = 0; i < ExtraSlots.Length; i++ )
				{
					if ( json["errortitle"+i] != null )
					{
						ExtraSlots[i] = json["snapundocostp"+i].AsInt;
					}
				}

				if ( json["acli22"] != null )
				{
					AccessoryId = json[""].AsInt;
				}

				if ( json["passpremiumunlockeddescX"] != null )
				{
					AdValue = json["<size=-1>"].AsInt;
				}

				if ( json["abld"] != null )
				{
					AbsoluteValue = json["OnAvatarScreenAssetBundleFolderInitializeSuccess"].AsInt;
				}
			}

			if ( json[""] != null )
			{
				SlotNames = json["loungeofferexpired"].AsArray;
			}

			// This assigns a new list instance instead of clearing the old one. Code that still
			// holds the old list keeps seeing the old entries. The name and number lists further
			// down are cleared in place instead.
			PrimaryEntries = new List<DialogEntry>();
			if ( json["nam"] != null )
			{
				JSONArray primaryArray = json["OnResolutionChanged"].AsArray;
				for ( int i = 0; i < primaryArray.Count; i++ )
				{
					DialogEntry primaryEntry = new DialogEntry();
					// Each entry parses its own object. Primary entries use LoadFromJsonSeventeen,
					// while secondary and tertiary entries use LoadFromJsonTwelfth.
					primaryEntry.LoadFromJsonSixteenth( primaryArray[i].AsObject );

					PrimaryEntries.Add( primaryEntry );
				}
			}

			SecondaryEntries = new List<DialogEntry>();
			if ( json["OnLanguageChange"] != null )
			{
				JSONArray secondaryArray = json[""].AsArray;
				for ( int i = 0; i < secondaryArray.Count; i++ )
				{
					DialogEntry secondaryEntry = new DialogEntry();
					secondaryEntry.LoadFromJsonSixteenth( secondaryArray[i].AsObject );

					SecondaryEntries.Add( secondaryEntry );
				}
			}

			TertiaryEntries = new List<DialogEntry>();
			if ( json["</i>"] != null )
			{
				JSONArray tertiaryArray = json["$NOTESHOW body("].AsArray;
				for ( int i = 0; i < tertiaryArray.Count; i++ )
				{
					DialogEntry tertiaryEntry;
					tertiaryEntry = new DialogEntry();
					tertiaryEntry.LoadFromJsonSixteenth( tertiaryArray[i].AsObject );

					TertiaryEntries.Add( tertiaryEntry );
				}
			}

			// Clearing in place keeps the same list object. When the key check fails, the list
			// ends up empty rather than keeping older data.
			PrimaryNames.Clear();
			if ( json["OnSocialModeChanged"] != null )
			{
				JSONArray primaryNamesArray = json["socialjoinyes"].AsArray;
				for ( int i = 0; i < primaryNamesArray.Count; i++ )
				{
					PrimaryNames.Add( primaryNamesArray[i] );
				}
			}

			SecondaryNames.Clear();
			if ( json[""] != null )
			{
				JSONArray secondaryNamesArray = json["importanttitle"].AsArray;
				for ( int i = 0; i < secondaryNamesArray.Count; i++ )
				{
					SecondaryNames.Add( secondaryNamesArray[i] );
				}
			}

			TertiaryNames.Clear();
			if ( json[""] != null )
			{
				JSONArray tertiaryNamesArray = json["XXX"].AsArray;
				for ( int i = 0; i < tertiaryNamesArray.Count; i++ )
				{
					TertiaryNames.Add( tertiaryNamesArray[i] );
				}
			}

			// ComponentKeys is read independently of PrimaryNames, so nothing here checks that the
			// two lists have equal length, even though AddEntry keeps them in step.
			ComponentKeys.Clear();
			if ( json[""] != null )
			{
				JSONArray componentKeysArray = json[""].AsArray;
				for ( int i = 0; i < componentKeysArray.Count; i++ )
				{
					ComponentKeys.Add( componentKeysArray[i].AsInt );
				}
			}

			BlockedLevels.Clear();
			if ( json["$EXPORTVARS"] != null )
			{
				JSONArray blockedLevelsArray = json["spld"].AsArray;
				for ( int i = 0; i < blockedLevelsArray.Count; i++ )
				{
					BlockedLevels.Add( blockedLevelsArray[i].AsInt );
				}
			}

			ComponentKeysSlot2.Clear();
			if ( json["Optional item animation bundle failed to load, continuing without it:"] != null )
			{
				JSONArray componentKeysSlot2Array = json[" not implemented."].AsArray;
				for ( int i = 0; i < componentKeysSlot2Array.Count; i++ )
				{
					ComponentKeysSlot2.Add( componentKeysSlot2Array[i].AsInt );
				}
			}

			AbsoluteIndices.Clear();
			if ( json["retry"] != null )
			{
				JSONArray absoluteIndicesArray = json["Starting non-parallel download:"].AsArray;
				for ( int i = 0; i < absoluteIndicesArray.Count; i++ )
				{
					AbsoluteIndices.Add( absoluteIndicesArray[i].AsInt );
				}
			}

			AbTestIndices.Clear();
			if ( json[""] != null )
			{
				JSONArray abTestIndicesArray = json["drs"].AsArray;
				for ( int i = 0; i < abTestIndicesArray.Count; i++ )
				{
					AbTestIndices.Add( abTestIndicesArray[i].AsInt );
				}
			}

			AcliValuesSlot2.Clear();
			if ( json["."] != null )
			{
				JSONArray acliValuesArray = json["shopcur"].AsArray;
				for ( int i = 0; i < acliValuesArray.Count; i++ )
				{
					AcliValuesSlot2.Add( acliValuesArray[i].AsInt );
				}
			}

			ActiveMarkers.Clear();
			if ( json[""] != null )
			{
				JSONArray activeMarkersArray = json["specialcurrencyoptionnotenough"].AsArray;
				for ( int i = 0; i < activeMarkersArray.Count; i++ )
				{
					ActiveMarkers.Add( activeMarkersArray[i] );
				}
			}

			DisabledNames.Clear();
			if ( json[""] != null )
			{
				JSONArray disabledNamesArray = json["af_revenue"].AsArray;
				for ( int i = 0; i < disabledNamesArray.Count; i++ )
				{
					DisabledNames.Add( disabledNamesArray[i] );
				}
			}

			ActiveTags.Clear();
			if ( json["CharacterRenderTexturePool - AssetsManager not initialized, falling back to direct rendering"] != null )
			{
				JSONArray activeTagsArray = json["adsConsentDate"].AsArray;
				for ( int i = 0; i < activeTagsArray.Count; i++ )
				{
					ActiveTags.Add( activeTagsArray[i] );
				}
			}

			ActiveBadges.Clear();
			if ( json["OnRewardsItemClose"] != null )
			{
				JSONArray activeBadgesArray = json["nxt"].AsArray;
				for ( int i = 0; i < activeBadgesArray.Count; i++ )
				{
					ActiveBadges.Add( activeBadgesArray[i] );
				}
			}

			// AindasCounter defaults to 1 when its key check fails.
			AindasCounter = 1;
			if ( json[""] != null )
			{
				AindasCounter = json["OnStoryInterfaceHeaderBackClick"].AsInt;
			}

			// ActiveSaveSlot falls back to 0, both when the key check fails and when the stored
			// value is rejected below.
			ActiveSaveSlot = 0;
			if ( json[""] != null )
			{
				ActiveSaveSlot = json["Critical error, could not load asset bundle:"].AsInt;
				// Any negative value is treated as bad. For example, a stored -3 sends the
				// analytics event, writes a debug line with the -3 in it and resets the slot to 0.
				// A stored 3 is kept as it is. Only values of 0 or higher survive.
				if ( ActiveSaveSlot < 0 )
				{
					FirebaseAnalyticsManager.LocateInstance().LogParallelEvent( false, TelemetryEventCode.chpActiv.ToString(), ClientEventCode.mntRemAds.ToString(), AnalyticsEventId.Show.ToString(), true, true );

					GameUtils.LogDebugTextIfEnabled("grayscale_1"+ActiveSaveSlot+"<i>");
					ActiveSaveSlot = 0;
				}
			}

			// Most index defaults are 1, but AsIndexSecond, Favorite and EffectCount default to 0.
			PrimaryIndex = 1;
			if ( json["c"] != null )
			{
				PrimaryIndex = json["tm"].AsInt;
			}

			SecondaryIndex = 1;
			if ( json["Starting parallel download:"] != null )
			{
				SecondaryIndex = json["RunCustomCode() needToChangeCustomCodeUrl"].AsInt;
			}

			TertiaryIndex = 1;
			if ( json["unlockCardsVolume"] != null )
			{
				TertiaryIndex = json["sfav"].AsInt;
			}

			WardrobeIndex = 1;
			if ( json["ok"] != null )
			{
				WardrobeIndex = json["pptd"].AsInt;
			}

			AsIndexFirst = 1;
			if ( json["ok"] != null )
			{
				AsIndexFirst = json["0 / "].AsInt;
			}

			AsIndexSecond = 0;
			if ( json["XXX"] != null )
			{
				AsIndexSecond = json["Asset bundle "].AsInt;
			}

			AsIndexThird = 1;
			if ( json[" scale to object "] != null )
			{
				AsIndexThird = json["OnStoryChoiceClick"].AsInt;
			}

			Favorite = 0;
			if ( json["ok"] != null )
			{
				Favorite = json[""].AsInt;
			}

			EffectCount = 0;
			if ( json["apks"] != null )
			{
				EffectCount = json["ok"].AsInt;
			}

			AnthologyCounter = 1;
			if ( json["OnRewardStoryCompleteClick"] != null )
			{
				AnthologyCounter = json[""].AsInt;
			}

			CycleIndex = 1;
			if ( json["yes"] != null )
			{
				CycleIndex = json["anthologiestitle"].AsInt;
			}

		} catch ( Exception e ) {
			// The exception is logged with a prefix and swallowed, so callers never learn that
			// loading stopped early.
			GameUtils.LogExceptionWithPrefix( e );
		}
	}

	/// <summary>
	/// Appends text and value to one of three name/number pairs, chosen by listType, unless the
	/// text is already in that pair's name list.
	/// </summary>
	public void AddEntry(string text, int value, int listType )
	{
		// listType 0 pairs PrimaryNames with ComponentKeys, 1 pairs SecondaryNames with
		// BlockedLevels, and 2 pairs TertiaryNames with ComponentKeysSlot2.
		if ( 0 == listType )
		{
			for ( int i = 0; i < PrimaryNames.Count; i++ )
			{
				// A duplicate text returns before anything is added, so the new value is dropped
				// and the name keeps the first value stored for it. The check is a linear scan
				// over the names.
				if ( PrimaryNames[i].Equals( text ) == true )
				{
					// only first text saved
					return;
				}
			}

			// The name and value are added together so that position i in the name list matches
			// position i in the number list.
			PrimaryNames.Add( text );
			ComponentKeys.Add( value );
		}
		else if ( 1 == listType )
		{
			for ( int i = 0; i < SecondaryNames.Count; i++ )
			{
				if ( SecondaryNames[i].Equals( text ) == true )
				{
					// only first text saved
					return;
				}
			}

			SecondaryNames.Add( text );
			BlockedLevels.Add( value );
		}
		else if ( 2 == listType )
		{
			for ( int i = 0; i < TertiaryNames.Count; i++ )
			{
				if ( TertiaryNames[i].Equals( text ) == true )
				{
					// only first text saved
					return;
				}
			}

			TertiaryNames.Add( text );
			ComponentKeysSlot2.Add( value );
		}
		else
		{
			// Any value other than 0, 1 or 2 ends here: nothing is added and only
			// a debug message is written.
			GameUtils.LogDebugMessageIfEnabled( "body" + listType );
		}
	}

	/// <summary>
	/// Maps index 0, 1 and 2 to AsIndexFirst, AsIndexSecond and AsIndexThird.
	/// </summary>
	public void SetIndex( int value, int index )
	{
		if ( index == 0 )
		{
			AsIndexFirst = value;
		}
		else if ( index == 1 )
		{
			AsIndexSecond = value;
		}
		else if ( index == 2 )
		{
			AsIndexThird = value;
		}
		else
		{
			// An unsupported index is logged and no field changes.
			GameUtils.LogDebugIfOn( "AnthologySave.SetAvatarIndexAutoSuffix(), unsupported wardrobe index:" + index );
		}
	}

	/// <summary>
	/// Replaces this save's lists and seven index fields with the contents of other.
	/// </summary>
	public void CopyFrom3(AnthologySave other)
	{
		{
			PrimaryEntries.Clear();

			// This is done in two passes. The first pass sizes the list with new, empty entries,
			// and the second copies into them by position. Because the entry objects are new, this
			// save never shares a DialogEntry instance with other.
			for (int i = 0; i < other.PrimaryEntries.Count; i++)
			{
				PrimaryEntries.Add(new DialogEntry());
			}

			for (int i = 0; i < other.PrimaryEntries.Count; i++)
			{
				PrimaryEntries[i].CopyAllOther(other.PrimaryEntries[i]);
			}
		}

		{
			SecondaryEntries.Clear();

			for (int i = 0; i < other.SecondaryEntries.Count; i++)
			{
				SecondaryEntries.Add(new DialogEntry());
			}

			for (int i = 0; i < other.SecondaryEntries.Count; i++)
			{
				SecondaryEntries[i].CopyAllOther(other.SecondaryEntries[i]);
			}
		}

		{
			TertiaryEntries.Clear();

			for (int i = 0; i < other.TertiaryEntries.Count; i++)
			{
				TertiaryEntries.Add(new DialogEntry());
			}

			for (int i = 0; i < other.TertiaryEntries.Count; i++)
			{
				TertiaryEntries[i].CopyAllOther(other.TertiaryEntries[i]);
			}
		}

		{
			// Names and numbers are copied element by element into this save's own lists, so a
			// later Add on either save does not change the other.
			PrimaryNames.Clear();
			for (int i = 0; i < other.PrimaryNames.Count; i++)
			{
				PrimaryNames.Add(other.PrimaryNames[i]);
			}
		}

		{
			SecondaryNames.Clear();
			for (int i = 0; i < other.SecondaryNames.Count; i++)
			{
				SecondaryNames.Add(other.SecondaryNames[i]);
			}
		}

		{
			TertiaryNames.Clear();
			for (int i = 0; i < other.TertiaryNames.Count; i++)
			{
				TertiaryNames.Add(other.TertiaryNames[i]);
			}
		}

		{
			ComponentKeys.Clear();
			for (int i = 0; i < other.ComponentKeys.Count; i++)
			{
				ComponentKeys.Add(other.ComponentKeys[i]);
			}
		}

		{
			BlockedLevels.Clear();
			for (int i = 0; i < other.BlockedLevels.Count; i++)
			{
				BlockedLevels.Add(other.BlockedLevels[i]);
			}
		}

		{
			ComponentKeysSlot2.Clear();
			for (int i = 0; i < other.ComponentKeysSlot2.Count; i++)
			{
				ComponentKeysSlot2.Add(other.ComponentKeysSlot2[i]);
			}
		}

		{
			AbsoluteIndices.Clear();
			for (int i = 0; i < other.AbsoluteIndices.Count; i++)
			{
				AbsoluteIndices.Add(other.AbsoluteIndices[i]);
			}
		}

		{
			AbTestIndices.Clear();
			for (int i = 0; i < other.AbTestIndices.Count; i++)
			{
				AbTestIndices.Add(other.AbTestIndices[i]);
			}
		}

		{
			AcliValuesSlot2.Clear();
			for (int i = 0; i < other.AcliValuesSlot2.Count; i++)
			{
				AcliValuesSlot2.Add(other.AcliValuesSlot2[i]);
			}
		}

		{
			ActiveMarkers.Clear();
			for (int i = 0; i < other.ActiveMarkers.Count; i++)
			{
				ActiveMarkers.Add(other.ActiveMarkers[i]);
			}
		}

		{
			DisabledNames.Clear();
			for (int i = 0; i < other.DisabledNames.Count; i++)
			{
				DisabledNames.Add(other.DisabledNames[i]);
			}
		}

		{
			ActiveTags.Clear();
			for (int i = 0; i < other.ActiveTags.Count; i++)
			{
				ActiveTags.Add(other.ActiveTags[i]);
			}
		}

		{
			ActiveBadges.Clear();
			for (int i = 0; i < other.ActiveBadges.Count; i++)
			{
				ActiveBadges.Add(other.ActiveBadges[i]);
			}
		}

		// These seven are the only scalars copied. AnthologyIndex, ApkCount, Progress,
		// ActiveSaveSlot, Favorite, EffectCount and the counters keep this save's values.
		PrimaryIndex = other.PrimaryIndex;
		SecondaryIndex = other.SecondaryIndex;
		TertiaryIndex = other.TertiaryIndex;
		WardrobeIndex = other.WardrobeIndex;
		AsIndexFirst = other.AsIndexFirst;
		AsIndexSecond = other.AsIndexSecond;
		AsIndexThird = other.AsIndexThird;
	}

	/// <summary>
	/// Returns a matching entry for id from the list chosen by WardrobeIndex, or appends and
	/// returns a new one, so the result is never null.
	/// </summary>
	public DialogEntry GetOrCreateItem( int id ) 
	{
		// WardrobeIndex 0 selects PrimaryEntries, 1 selects SecondaryEntries, and 2 selects
		// TertiaryEntries. Any other value falls through to the last branch.
		if ( WardrobeIndex == 0 )
		{
			for ( int i = 0; i < PrimaryEntries.Count; i++ )
			{
				if ( PrimaryEntries[i].PrimaryId == id )
				{
					return PrimaryEntries[i];
				}
			}

			// If no entry matches, a new entry with PrimaryId set to id is appended to the chosen
			// list and returned to the caller.
			DialogEntry primaryEntry = new DialogEntry();
			primaryEntry.PrimaryId = id;
			PrimaryEntries.Add( primaryEntry );

			return primaryEntry;
		}
		else if ( WardrobeIndex == 1 )
		{
			for ( int i = 0; i < SecondaryEntries.Count; i++ )
			{
				if ( SecondaryEntries[i].PrimaryId == id )
				{
					return SecondaryEntries[i];
				}
			}

			DialogEntry secondaryEntry = new DialogEntry();
			secondaryEntry.PrimaryId = id;
			SecondaryEntries.Add( secondaryEntry );

			return secondaryEntry;
		}
		else if ( WardrobeIndex == 2 )
		{
			for ( int i = 0; i < TertiaryEntries.Count; i++ )
			{
				if ( TertiaryEntries[i].PrimaryId == id )
				{
					return TertiaryEntries[i];
				}
			}

			DialogEntry tertiaryEntry = new DialogEntry();
			tertiaryEntry.PrimaryId = id;
			TertiaryEntries.Add( tertiaryEntry );

			return tertiaryEntry;
		}
		else
		{
			// For an unhandled WardrobeIndex, the value is logged and the search then behaves
			// exactly like the index-0 case, using PrimaryEntries.
			GameUtils.LogDebugTextIfEnabled("oldvhs_1"+WardrobeIndex);

			for ( int i = 0; i < PrimaryEntries.Count; i++ )
			{
				if ( PrimaryEntries[i].PrimaryId == id )
				{
					return PrimaryEntries[i];
				}
			}

			DialogEntry primaryEntry = new DialogEntry();
			primaryEntry.PrimaryId = id;
			PrimaryEntries.Add( primaryEntry );

			return primaryEntry;
		}
	}
}
