/*
 * Serializes a story save record into a SimpleJSON object under short keys, mostly leaving out any
 * field that holds its empty or default value so the output stays compact. A record whose ItemId
 * is negative produces an object holding only "ind". The fullSave flag adds extra sections:
 * RecentItems (only when the record is not dirty), ExtraData, Generation, AcquiredItems, ColorJson
 * and the three "acliffbw" values. The same flag is passed down to each overlay and secondary
 * entry through BuildArchive. Nested entries and avatar lists serialize themselves through their
 * own BuildArchive or ToJsonObject, so this method only decides which keys appear and in what form
 * each value is stored.
 */
using SimpleJSON;

public partial class StorySaveBody
{
	/// <summary>
	/// Builds and returns a new object on every call. With fullSave false, the full-save-only keys
	/// are never written, even when their fields hold data.
	/// </summary>
	public JSONObject ToJsonObject(bool fullSave)
	{
		JSONObject jSONObject = new JSONObject();
		// "ind" is always written as a string, even when ItemId is negative. In that case it is
		// the only key in the result.
		jSONObject["ind"] = ItemId.ToString();
		// A negative ItemId skips every other key below, so any other state on such a record is
		// not saved.
		if (ItemId >= 0)
		{
			// String fields are tested by Length, so they must be non-null. An empty string means
			// the key is left out, so a reader must treat a missing key as empty.
			if (AvatarName.Length > 0)
			{
				// AvatarName, ConfirmLabel, Category, Signature, Background and each ColorTags
				// entry are stored as base64 of their UTF-8 text. The other strings, such as
				// AvatarId, are stored as they are, and a reader must decode only the encoded
				// keys.
				jSONObject["ink"] = GameUtils.EncodeBase64Utf8(AvatarName);
			}
			if (AvatarId.Length > 0)
			{
				jSONObject["pov"] = AvatarId;
			}
			if (AvatarName2.Length > 0)
			{
				jSONObject["env"] = AvatarName2;
			}
			if (CompositeKey.Length > 0)
			{
				jSONObject["envs"] = CompositeKey;
			}
			if (AudioTrack.Length > 0)
			{
				jSONObject["amb"] = AudioTrack;
			}
			if (EyeStyle.Length > 0)
			{
				jSONObject["mus"] = EyeStyle;
			}
			if (ConfirmLabel.Length > 0)
			{
				jSONObject["chtopn"] = GameUtils.EncodeBase64Utf8(ConfirmLabel);
			}
			if (Category.Length > 0)
			{
				jSONObject["chtmet"] = GameUtils.EncodeBase64Utf8(Category);
			}
			if (Signature.Length > 0)
			{
				jSONObject["cmeta"] = GameUtils.EncodeBase64Utf8(Signature);
			}
			if (Background.Length > 0)
			{
				jSONObject["cmetaotm"] = GameUtils.EncodeBase64Utf8(Background);
			}
			if (Favorites.Count > 0)
			{
				// Each list is copied element by element into a new array. An empty list writes no
				// key at all rather than an empty array.
				JSONArray jSONArray = new JSONArray();
				for (int i = 0; i < Favorites.Count; i++)
				{
					jSONArray.Add(Favorites[i]);
				}
				jSONObject["veff"] = jSONArray;
			}
			if (BlockedNames.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int j = 0; j < BlockedNames.Count; j++)
				{
					jSONArray.Add(BlockedNames[j]);
				}
				jSONObject["evar"] = jSONArray;
			}
			if (ColorTags.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int k = 0; k < ColorTags.Count; k++)
				{
					// Each tag is base64-encoded on its own, so the array holds one encoded string
					// per tag.
					jSONArray.Add(GameUtils.EncodeBase64Utf8(ColorTags[k]));
				}
				jSONObject["eval"] = jSONArray;
			}
			// Code names and values and the last-scene data are saved only when ActiveSlot is zero
			// or more. A negative slot drops all of them, even if the lists hold data.
			if (ActiveSlot >= 0)
			{
				jSONObject["lsc"] = ActiveSlot.ToString();
				JSONArray jSONArray = new JSONArray();
				JSONArray jSONArray2 = new JSONArray();
				// Pairs stop at the shorter list. For example, 3 names and 2 values give 2 pairs,
				// and the third name is dropped. Once ActiveSlot is zero or more, "lsvn" and
				// "lsvv" are written even when both arrays come out empty.
				for (int l = 0; l < CodeNames.Count && l < CodeValues.Count; l++)
				{
					jSONArray.Add(CodeNames[l]);
					jSONArray2.Add(CodeValues[l].ToString());
				}
				jSONObject["lsvn"] = jSONArray;
				jSONObject["lsvv"] = jSONArray2;
				if (LastSceneName.Length > 0)
				{
					jSONObject["lstm"] = LastSceneName;
				}
				if (LastSceneIds.Count > 0)
				{
					JSONArray jSONArray3 = new JSONArray();
					for (int m = 0; m < LastSceneIds.Count; m++)
					{
						jSONArray3.Add(LastSceneIds[m].ToString());
					}
					jSONObject["lsw"] = jSONArray3;
				}
			}
			// RecentItems appears only in a full save of a record that is not dirty. It is the
			// only list here that is also checked for null.
			if (fullSave && !IsDirty && RecentItems != null && RecentItems.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int n = 0; n < RecentItems.Count; n++)
				{
					jSONArray.Add(RecentItems[n]);
				}
				jSONObject["lsn"] = jSONArray;
			}
			if (AliasFrom.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num = 0; num < AliasFrom.Count; num++)
				{
					jSONArray.Add(AliasFrom[num]);
				}
				jSONObject["msrc"] = jSONArray;
			}
			if (AliasTo.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num2 = 0; num2 < AliasTo.Count; num2++)
				{
					jSONArray.Add(AliasTo[num2]);
				}
				jSONObject["mdst"] = jSONArray;
			}
			if (LobbyAssetNames.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num3 = 0; num3 < LobbyAssetNames.Count; num3++)
				{
					jSONArray.Add(LobbyAssetNames[num3]);
				}
				jSONObject["smsrc"] = jSONArray;
			}
			if (LobbyAssetIds.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num4 = 0; num4 < LobbyAssetIds.Count; num4++)
				{
					jSONArray.Add(LobbyAssetIds[num4]);
				}
				jSONObject["smdst"] = jSONArray;
			}
			// These two lists are saved as parallel arrays only when their counts match. With 4
			// props and 3 sounds, neither "smps" nor "smpd" is written, so a mismatch silently
			// loses both.
			if (PropNames.Count > 0 && PropNames.Count == SoundNames.Count)
			{
				JSONArray jSONArray = new JSONArray();
				JSONArray jSONArray2 = new JSONArray();
				for (int num5 = 0; num5 < PropNames.Count; num5++)
				{
					jSONArray.Add(PropNames[num5]);
					jSONArray2.Add(SoundNames[num5]);
				}
				jSONObject["smps"] = jSONArray;
				jSONObject["smpd"] = jSONArray2;
			}
			if (EquippedItems.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num6 = 0; num6 < EquippedItems.Count; num6++)
				{
					jSONArray.Add(EquippedItems[num6]);
				}
				jSONObject["envls"] = jSONArray;
			}
			if (HiddenVideoLayers.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num7 = 0; num7 < HiddenVideoLayers.Count; num7++)
				{
					jSONArray.Add(HiddenVideoLayers[num7]);
				}
				jSONObject["envlsp"] = jSONArray;
			}
			if (GlassesItems.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num8 = 0; num8 < GlassesItems.Count; num8++)
				{
					jSONArray.Add(GlassesItems[num8]);
				}
				jSONObject["envlh"] = jSONArray;
			}
			if (HiddenSecondaryItems.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num9 = 0; num9 < HiddenSecondaryItems.Count; num9++)
				{
					jSONArray.Add(HiddenSecondaryItems[num9]);
				}
				jSONObject["envlhp"] = jSONArray;
			}
			if (EnabledVideoLayers.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num10 = 0; num10 < EnabledVideoLayers.Count; num10++)
				{
					jSONArray.Add(EnabledVideoLayers[num10]);
				}
				jSONObject["envlsrw"] = jSONArray;
			}
			if (BlurredFocusItems.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num11 = 0; num11 < BlurredFocusItems.Count; num11++)
				{
					jSONArray.Add(BlurredFocusItems[num11]);
				}
				jSONObject["envlhrw"] = jSONArray;
			}
			if (DisabledEffects.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num12 = 0; num12 < DisabledEffects.Count; num12++)
				{
					jSONArray.Add(DisabledEffects[num12]);
				}
				jSONObject["envlsav"] = jSONArray;
			}
			if (EnabledEffects.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num13 = 0; num13 < EnabledEffects.Count; num13++)
				{
					jSONArray.Add(EnabledEffects[num13]);
				}
				jSONObject["envlhav"] = jSONArray;
			}
			if (SettingKeys.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num14 = 0; num14 < SettingKeys.Count; num14++)
				{
					jSONArray.Add(SettingKeys[num14]);
				}
				jSONObject["scki2"] = jSONArray;
			}
			// Setting keys and values are written independently with no length check, so "scki2"
			// and "sckv2" can differ in length.
			if (SettingValues.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num15 = 0; num15 < SettingValues.Count; num15++)
				{
					jSONArray.Add(SettingValues[num15]);
				}
				jSONObject["sckv2"] = jSONArray;
			}
			if (PendingLogs.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num16 = 0; num16 < PendingLogs.Count; num16++)
				{
					jSONArray.Add(PendingLogs[num16]);
				}
				jSONObject["cmec"] = jSONArray;
			}
			if (CandidateItems.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num17 = 0; num17 < CandidateItems.Count; num17++)
				{
					jSONArray.Add(CandidateItems[num17]);
				}
				jSONObject["npcp"] = jSONArray;
			}
			if (PendingRemovals.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num18 = 0; num18 < PendingRemovals.Count; num18++)
				{
					jSONArray.Add(PendingRemovals[num18]);
				}
				jSONObject["npcpi"] = jSONArray;
			}
			if (PackNames.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num19 = 0; num19 < PackNames.Count; num19++)
				{
					jSONArray.Add(PackNames[num19]);
				}
				jSONObject["acomp"] = jSONArray;
			}
			if (BottomItemPaths.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num20 = 0; num20 < BottomItemPaths.Count; num20++)
				{
					jSONArray.Add(BottomItemPaths[num20]);
				}
				jSONObject["acomp1"] = jSONArray;
			}
			if (ShoesItemPaths.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num21 = 0; num21 < ShoesItemPaths.Count; num21++)
				{
					jSONArray.Add(ShoesItemPaths[num21]);
				}
				jSONObject["acomp2"] = jSONArray;
			}
			if (PinnedTags.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num22 = 0; num22 < PinnedTags.Count; num22++)
				{
					jSONArray.Add(PinnedTags[num22]);
				}
				jSONObject["hacomp"] = jSONArray;
			}
			if (BottomExtraPaths.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num23 = 0; num23 < BottomExtraPaths.Count; num23++)
				{
					jSONArray.Add(BottomExtraPaths[num23]);
				}
				jSONObject["hacomp1"] = jSONArray;
			}
			if (LockedTags.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num24 = 0; num24 < LockedTags.Count; num24++)
				{
					jSONArray.Add(LockedTags[num24]);
				}
				jSONObject["hacomp2"] = jSONArray;
			}
			if (ExposedPackIds0.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num25 = 0; num25 < ExposedPackIds0.Count; num25++)
				{
					// Numeric ids are turned into strings with ToString, so these arrays hold
					// strings rather than JSON numbers.
					jSONArray.Add(ExposedPackIds0[num25].ToString());
				}
				jSONObject["apkshe"] = jSONArray;
			}
			if (ExposedPackIds1.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num26 = 0; num26 < ExposedPackIds1.Count; num26++)
				{
					jSONArray.Add(ExposedPackIds1[num26].ToString());
				}
				jSONObject["apkshe1"] = jSONArray;
			}
			if (ExposedPackIds2.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num27 = 0; num27 < ExposedPackIds2.Count; num27++)
				{
					jSONArray.Add(ExposedPackIds2[num27].ToString());
				}
				jSONObject["apkshe2"] = jSONArray;
			}
			if (PackIds.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num28 = 0; num28 < PackIds.Count; num28++)
				{
					jSONArray.Add(PackIds[num28].ToString());
				}
				jSONObject["apks"] = jSONArray;
			}
			if (BottomIds.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num29 = 0; num29 < BottomIds.Count; num29++)
				{
					jSONArray.Add(BottomIds[num29].ToString());
				}
				jSONObject["apks1"] = jSONArray;
			}
			if (ShoesItemIds.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num30 = 0; num30 < ShoesItemIds.Count; num30++)
				{
					jSONArray.Add(ShoesItemIds[num30].ToString());
				}
				jSONObject["apks2"] = jSONArray;
			}
			if (TimelineIds.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num31 = 0; num31 < TimelineIds.Count; num31++)
				{
					jSONArray.Add(TimelineIds[num31].ToString());
				}
				jSONObject["acli20"] = jSONArray;
			}
			if (TimelineStarts.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num32 = 0; num32 < TimelineStarts.Count; num32++)
				{
					jSONArray.Add(TimelineStarts[num32].ToString());
				}
				jSONObject["acli21"] = jSONArray;
			}
			if (TimelineEnds.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num33 = 0; num33 < TimelineEnds.Count; num33++)
				{
					jSONArray.Add(TimelineEnds[num33].ToString());
				}
				jSONObject["acli22"] = jSONArray;
			}
			if (FavoriteIds.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num34 = 0; num34 < FavoriteIds.Count; num34++)
				{
					jSONArray.Add(FavoriteIds[num34].ToString());
				}
				jSONObject["aspks"] = jSONArray;
			}
			if (PackSlots.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num35 = 0; num35 < PackSlots.Count; num35++)
				{
					jSONArray.Add(PackSlots[num35].ToString());
				}
				jSONObject["aspkss"] = jSONArray;
			}
			if (OwnedIds.Count > 0)
			{
				JSONArray jSONArray = new JSONArray();
				for (int num36 = 0; num36 < OwnedIds.Count; num36++)
				{
					jSONArray.Add(OwnedIds[num36].ToString());
				}
				jSONObject["aspksk"] = jSONArray;
			}
			// The array is built first and attached only if it ended up non-empty. Each overlay
			// archives itself with this record's ItemId and the same fullSave flag.
			JSONArray jSONArray4 = new JSONArray();
			for (int num37 = 0; num37 < Overlays.Count; num37++)
			{
				jSONArray4.Add(Overlays[num37].BuildArchive(ItemId, fullSave));
			}
			if (jSONArray4.Count > 0)
			{
				jSONObject["chtss"] = jSONArray4;
			}
			JSONArray jSONArray5 = new JSONArray();
			for (int num38 = 0; num38 < SecondaryEntries.Count; num38++)
			{
				// Secondary entries follow the same pattern as overlays under "chtssp". A failure
				// inside BuildArchive is not caught here.
				jSONArray5.Add(SecondaryEntries[num38].BuildArchive(ItemId, fullSave));
			}
			if (jSONArray5.Count > 0)
			{
				jSONObject["chtssp"] = jSONArray5;
			}
			JSONArray jSONArray6 = new JSONArray();
			for (int num39 = 0; num39 < EquippedAvatars0.Count; num39++)
			{
				// The three equipped-avatar lists and Avatars are written without filtering, so
				// every element is serialized.
				jSONArray6.Add(EquippedAvatars0[num39].ToJsonObject());
			}
			if (jSONArray6.Count > 0)
			{
				jSONObject["avts"] = jSONArray6;
			}
			JSONArray jSONArray7 = new JSONArray();
			for (int num40 = 0; num40 < EquippedAvatars1.Count; num40++)
			{
				jSONArray7.Add(EquippedAvatars1[num40].ToJsonObject());
			}
			if (jSONArray7.Count > 0)
			{
				jSONObject["avts1"] = jSONArray7;
			}
			JSONArray jSONArray8 = new JSONArray();
			for (int num41 = 0; num41 < EquippedAvatars2.Count; num41++)
			{
				jSONArray8.Add(EquippedAvatars2[num41].ToJsonObject());
			}
			if (jSONArray8.Count > 0)
			{
				jSONObject["avts2"] = jSONArray8;
			}
			JSONArray jSONArray9 = new JSONArray();
			for (int num42 = 0; num42 < DefaultSlotItems.Count; num42++)
			{
				// Slot items whose IsEmpty returns true are skipped. A non-empty list made up only
				// of empty items therefore writes no "avtssnap" key.
				if (!DefaultSlotItems[num42].IsEmpty())
				{
					jSONArray9.Add(DefaultSlotItems[num42].ToJsonObject());
				}
			}
			if (jSONArray9.Count > 0)
			{
				jSONObject["avtssnap"] = jSONArray9;
			}
			JSONArray jSONArray10 = new JSONArray();
			for (int num43 = 0; num43 < AltSlotItems.Count; num43++)
			{
				if (!AltSlotItems[num43].IsEmpty())
				{
					jSONArray10.Add(AltSlotItems[num43].ToJsonObject());
				}
			}
			if (jSONArray10.Count > 0)
			{
				jSONObject["avtssnap1"] = jSONArray10;
			}
			JSONArray jSONArray11 = new JSONArray();
			for (int num44 = 0; num44 < StoredAvatars2.Count; num44++)
			{
				if (!StoredAvatars2[num44].IsEmpty())
				{
					jSONArray11.Add(StoredAvatars2[num44].ToJsonObject());
				}
			}
			if (jSONArray11.Count > 0)
			{
				jSONObject["avtssnap2"] = jSONArray11;
			}
			JSONArray jSONArray12 = new JSONArray();
			for (int num45 = 0; num45 < Avatars.Count; num45++)
			{
				jSONArray12.Add(Avatars[num45].ToJsonObject());
			}
			if (jSONArray12.Count > 0)
			{
				jSONObject["anpcs"] = jSONArray12;
			}
			if (PackJson.Count > 0)
			{
				// PackJson is placed under "snap" only when it has entries.
				jSONObject["snap"] = PackJson;
			}
			if (fullSave)
			{
				// Errors in the full-save extras are logged through LogException3 and swallowed.
				// Any key assigned before the exception stays in the result, and serialization
				// carries on.
				try
				{
					// ExtraData may be null, so it is checked for null before its count is read.
					if (null != ExtraData && ExtraData.Count > 0)
					{
						jSONObject["snaprew"] = ExtraData;
					}
					if (Generation > 0)
					{
						jSONObject["trewsnap"] = Generation.ToString();
					}
					if (AcquiredItems.Count > 0)
					{
						// AcquiredItems is converted to JSON by a helper rather than copied
						// element by element like the other lists.
						jSONObject["lrewsnap"] = GameUtils.ListStringsToJson(AcquiredItems, 5);
					}
				}
				catch (System.Exception ex)
				{
					GameUtils.LogException3(ex);
				}
			}
			if (fullSave)
			{
				// This is a separate try block from the one above, so a failure in the earlier
				// extras does not stop "snapundo" from being written.
				try
				{
					if (ColorJson.Count > 0)
					{
						jSONObject["snapundo"] = ColorJson;
					}
				}
				catch (System.Exception ex2)
				{
					GameUtils.LogException3(ex2);
				}
			}
			if (Gender > 0)
			{
				jSONObject["epos"] = Gender.ToString();
			}
			if (Mood > 0)
			{
				jSONObject["eposv"] = Mood.ToString();
			}
			// Width is written only when positive.
			if (CanvasWidth > 0f)
			{
				// Width is stored as a whole number of hundredths, truncated toward zero. For
				// example, 1.25 becomes 125.0 and is written as "125", and any precision finer
				// than 0.01 is lost.
				int num46 = (int)(CanvasWidth * 100f);
				jSONObject["lcdp"] = num46.ToString();
			}
			// Height is written only when below 1, so a value of 1 or more is left out and must be
			// the reader's default. For example, 0.4 is written as "40" under "musvol".
			if (CanvasHeight < 1f)
			{
				int num47 = (int)(CanvasHeight * 100f);
				jSONObject["musvol"] = num47.ToString();
			}
			if (Offset > 0)
			{
				jSONObject["sia"] = Offset.ToString();
			}
			if (ListCursor > 0)
			{
				jSONObject["shnts"] = ListCursor.ToString();
			}
			if (Multiplier > 0)
			{
				jSONObject["chata"] = Multiplier.ToString();
			}
			if (LocaleName.Length > 0)
			{
				jSONObject["chass"] = LocaleName;
			}
			// The language code is written only when it differs from "en". string.Equals here is
			// ordinal and case-sensitive, so "EN" would be written. LanguageCode must be non-null.
			if (!LanguageCode.Equals("en"))
			{
				jSONObject["dlng"] = LanguageCode;
			}
			// All of Components is written, one string per element, unless AreComponentsEmpty
			// reports it empty.
			if (!AreComponentsEmpty())
			{
				JSONArray jSONArray = new JSONArray();
				for (int num48 = 0; num48 < Components.Length; num48++)
				{
					jSONArray.Add(Components[num48].ToString());
				}
				jSONObject["stats"] = jSONArray;
			}
			// QualityLevel is written only when it is exactly zero, so "0" is the only value that
			// can appear under "alck" and any other value is omitted.
			if (QualityLevel == 0)
			{
				jSONObject["alck"] = QualityLevel.ToString();
			}
			// PendingIndex is written when it is zero or more, so 0 is kept. Most other counters
			// below need a value above zero.
			if (PendingIndex >= 0)
			{
				jSONObject["rsind"] = PendingIndex.ToString();
			}
			if (LayerCount > 0)
			{
				jSONObject["bver"] = LayerCount.ToString();
			}
			// These three values are written only in a full save, and each only when positive.
			if (fullSave)
			{
				if (Priority > 0)
				{
					jSONObject["acliffbw20"] = Priority.ToString();
				}
				if (Weight > 0)
				{
					jSONObject["acliffbw21"] = Weight.ToString();
				}
				if (Tick > 0)
				{
					jSONObject["acliffbw22"] = Tick.ToString();
				}
			}
			// An index of 0 is omitted for each of these counters, so a reader must treat a
			// missing key as 0.
			if (ActiveAvatarIndex0 > 0)
			{
				jSONObject["aind"] = ActiveAvatarIndex0.ToString();
			}
			if (ActiveAvatarIndex1 > 0)
			{
				jSONObject["aind1"] = ActiveAvatarIndex1.ToString();
			}
			if (ActiveAvatarIndex2 > 0)
			{
				jSONObject["aind2"] = ActiveAvatarIndex2.ToString();
			}
			if (WardrobeIndex > 0)
			{
				jSONObject["wind"] = WardrobeIndex.ToString();
			}
			if (UnlockedIds.Count > 0)
			{
				JSONArray jSONArray13 = new JSONArray();
				for (int num49 = 0; num49 < UnlockedIds.Count; num49++)
				{
					jSONArray13.Add(UnlockedIds[num49].ToString());
				}
				// Unlocked ids are stored as strings, like the other numeric id arrays.
				jSONObject["wmix"] = jSONArray13;
			}
			if (Kind > 0)
			{
				jSONObject["cfind"] = Kind.ToString();
			}
			if (TopAutoSuffix > 0)
			{
				jSONObject["aindas"] = TopAutoSuffix.ToString();
			}
			if (BottomAutoSuffix > 0)
			{
				jSONObject["aindas1"] = BottomAutoSuffix.ToString();
			}
			if (ShoesAutoSuffix > 0)
			{
				jSONObject["aindas2"] = ShoesAutoSuffix.ToString();
			}
			// Each of the following "sv"-style values and "locext" is written only when above
			// zero.
			if (ApiVersion > 0)
			{
				jSONObject["lsv"] = ApiVersion.ToString();
			}
			if (ActiveSlot2 > 0)
			{
				jSONObject["dsv"] = ActiveSlot2.ToString();
			}
			if (ContentTier > 0)
			{
				jSONObject["vsv"] = ContentTier.ToString();
			}
			if (SelectedSlot > 0)
			{
				jSONObject["asv"] = SelectedSlot.ToString();
			}
			if (CurrentPage > 0)
			{
				jSONObject["trsv"] = CurrentPage.ToString();
			}
			if (FallbackIndex > 0)
			{
				jSONObject["locext"] = FallbackIndex.ToString();
			}
			if (DefaultSlot > 0)
			{
				jSONObject["fsv"] = DefaultSlot.ToString();
			}
			if (Mode > 0)
			{
				jSONObject["esv"] = Mode.ToString();
			}
			if (ActiveSlot3 > 0)
			{
				jSONObject["acsv"] = ActiveSlot3.ToString();
			}
			if (ExtraCount > 0)
			{
				jSONObject["emsv"] = ExtraCount.ToString();
			}
			if (ApiLevel > 0)
			{
				jSONObject["msv"] = ApiLevel.ToString();
			}
		}
		// For a negative ItemId the object holds only "ind". Otherwise it holds "ind" plus every
		// key whose condition matched above.
		return jSONObject;
	}
}
