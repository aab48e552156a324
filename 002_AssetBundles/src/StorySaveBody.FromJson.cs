/*
 * Restores a StorySaveBody from a SimpleJSON object, mapping each short save key to one field or
 * list. Nothing beyond "ind" is read unless that index is zero or more. Every later field sits in
 * its own try/catch that logs through GameUtils.LogException3 and moves on, so one bad value
 * affects only that field. Most lists are cleared or replaced before refilling, and most scalars
 * get a default before their key is checked. The fullLoad flag decides whether recent items, the
 * reward snapshot and three integer counters are read or left as they were.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public partial class StorySaveBody{
	/// <summary>
	/// With fullLoad false, the method skips RecentItems from "lsn", ExtraData, Generation,
	/// AcquiredItems, Priority, Weight and Tick, so those keep their earlier values except where
	/// ResetSceneState changes them.
	/// </summary>
	public void LoadFromJson (JSONObject json, bool fullLoad) {
		
		// A negative index skips the whole load, and every other field keeps its current value.
		// Unlike every read below, this one is not wrapped in a try/catch.
		ItemId = json["ind"].AsInt;
		if(ItemId >= 0){
            // This pattern repeats for every field. Each read has its own try block, so an
            // exception is logged and the next field still loads. A field whose read throws keeps
            // whatever it held at that moment.
            try
            {
				// A null result becomes an empty string. A present value is Base64 text and is
				// decoded before it is stored.
				AvatarName = (string) json["ink"];
				if (AvatarName == null) {
					AvatarName = "";
				}else{
					AvatarName = GameUtils.DecodeBase64Text(AvatarName);    
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try
            {
                // Unlike the name above, this string and the next four are stored exactly as read,
                // with no Base64 decoding.
                AvatarId = (string)json["pov"];
                if (AvatarId == null)
                {
                    AvatarId = "";
                }
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }

            try
            {
                AvatarName2 = (string)json["env"];
                if (AvatarName2 == null)
                {
                    AvatarName2 = "";
                }
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }

            try
            {
                // Only a null result is replaced, so an empty string from the save is stored as
                // empty.
                CompositeKey = (string)json["envs"];
                if (CompositeKey == null)
                {
                    CompositeKey = "";
                }
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }

            try
            {
                AudioTrack = (string)json["amb"];
                if (AudioTrack == null)
                {
                    AudioTrack = "";
                }
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
			
			try {
				// "mus" is read into EyeStyle as plain text, and an absent key leaves an empty
				// string.
				EyeStyle = (string) json["mus"];
				if (EyeStyle == null) {
					EyeStyle = "";
				}			
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}
			
            try
            {
				// This field and the next three are Base64 in the save and are decoded on load. An
				// absent key gives an empty string, which is not decoded.
				ConfirmLabel = (string) json["chtopn"];
				if (ConfirmLabel == null) {
					ConfirmLabel = "";
				}else{
					ConfirmLabel = GameUtils.DecodeBase64Text(ConfirmLabel);
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				Category = (string) json["chtmet"];
				if (Category == null) {
					Category = "";
				}else{
					Category = GameUtils.DecodeBase64Text(Category);
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				Signature = (string) json["cmeta"];
				if (Signature == null) {
					Signature = "";
				}else{
					Signature = GameUtils.DecodeBase64Text(Signature);
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				Background = (string) json["cmetaotm"];
				if (Background == null) {
					Background = "";
				}else{
					Background = GameUtils.DecodeBase64Text(Background);
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try
            {
				// Each string list is cleared before its key is checked. A save without the key
				// therefore yields an empty list rather than the old entries.
				Favorites.Clear();
				if (json["veff"] != null) {
					JSONArray entries = json["veff"].AsArray;
					// Elements are appended in array order, with no de-duplication and no
					// filtering of empty strings.
					for (int i = 0; i < entries.Count; i++) {
						Favorites.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try
            {
				BlockedNames.Clear();
				if (json["evar"] != null) {
					JSONArray entries = json["evar"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						BlockedNames.Add( (string) entries[i]);
					}     
				}
		} catch (Exception e) {
                GameUtils.LogException3(e);
			}         

            try
            {
				// Unlike the two lists above, each entry here is Base64-decoded before it is
				// stored.
				ColorTags.Clear();
				if (json["eval"] != null) {
					JSONArray entries = json["eval"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						ColorTags.Add(GameUtils.DecodeBase64Text( (string) entries[i]));
					}    
				}
		} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try
            {
				// RecentItems is captured before ResetSceneState. This lets a full load whose save
				// lacks "lsn" put the earlier list back in place of whatever the reset leaves.
				var previousRecent = RecentItems;
				// CodeNames, CodeValues, LastSceneIds and RecentItems are appended to below
				// without being cleared in this method. Their starting contents are whatever this
				// call leaves.
				ResetSceneState();
				// The restore applies only when fullLoad is set. A partial load keeps RecentItems
				// as the reset left it.
				if (fullLoad) {
					if (json["lsn"] == null) {
						if (previousRecent != null) {
							RecentItems = previousRecent;		
						}
					}
				}
				// ActiveSlot and LastSceneName are assigned only when their keys exist. Otherwise
				// they keep the values present after the reset.
				if (json["lsc"] != null) {
					ActiveSlot = json["lsc"].AsInt;
				}

				// Names and values are parallel arrays, walked up to the shorter length. A value
				// that does not parse as an integer drops its name too, so CodeNames and
				// CodeValues grow together. For example, names [a,b,c] with values ["1","x"] add
				// only the pair (a,1).
				if (json["lsvn"] != null) {
					if (json["lsvv"] != null) {
						JSONArray names = json["lsvn"].AsArray;
						JSONArray values = json["lsvv"].AsArray;
						for (int i = 0; (i < names.Count) && (i < values.Count); i++) {
							int value = 0;
							if (int.TryParse((string) values[i], out value)) {
								CodeNames.Add((string) names[i]);
								CodeValues.Add(value);
							}
						}
					}
				}	

				if (json["lstm"] != null) {
					LastSceneName = (string) json["lstm"];
				}

				// Ids are stored as strings and parsed. Unparseable, negative and already-present
				// ids are skipped, so ["3","-1","3","q"] adds just 3.
				if (json["lsw"] != null) {
					JSONArray sceneIds = json["lsw"].AsArray;
					for (int i = 0; i < sceneIds.Count; i++) {
						int sceneId = 0;
						if (int.TryParse((string) sceneIds[i], out sceneId)) {
							if ((sceneId >= 0) && (!LastSceneIds.Contains(sceneId))) {
								LastSceneIds.Add(sceneId);
							}
						}     
					}    
				}		

				// Recent items are read only on a full load. Items are appended to what
				// RecentItems already holds, skipping null, empty and duplicate strings.
				if (fullLoad) {		
					if (json["lsn"] != null) {
						JSONArray items = json["lsn"].AsArray;	
						for (int i = 0; i < items.Count; i++) {
							string item = (string) items[i];
							if ((item != null) && (item.Length > 0)) {
								if (!RecentItems.Contains(item)) {
									RecentItems.Add(item);
								}
							}
						}   
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// AliasFrom and AliasTo come from separate keys in separate try blocks. Their
				// lengths match only if the save wrote them equal.
				AliasFrom.Clear();
				if (json["msrc"] != null) {
					JSONArray entries = json["msrc"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						AliasFrom.Add( (string) entries[i]);
					} 
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				AliasTo.Clear();
				if (json["mdst"] != null) {
					JSONArray entries = json["mdst"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						AliasTo.Add( (string) entries[i]);
					} 
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// "smsrc" fills LobbyAssetNames on its own. The matching "smdst" list is handled
				// in the next block together with the prop and sound pairs.
				LobbyAssetNames.Clear();
				if (json["smsrc"] != null) {
					JSONArray entries = json["smsrc"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						LobbyAssetNames.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// LobbyAssetIds shares a try block with the prop/sound pairs. An exception while
				// reading "smdst" also skips PropNames and SoundNames, which then keep their
				// previous contents because their Clear calls come later.
				LobbyAssetIds.Clear();
				if (json["smdst"] != null) {
					JSONArray entries = json["smdst"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						LobbyAssetIds.Add( (string) entries[i]);
					}
				}

				// Props and sounds are paired by index and truncated to the shorter array. Both
				// "smps" and "smpd" must be present, or both lists stay empty.
				PropNames.Clear();
				SoundNames.Clear();
				if (json["smps"] != null) {
					if (json["smpd"] != null) {
						JSONArray props = json["smps"].AsArray;
						JSONArray sounds = json["smpd"].AsArray;
						for (int i = 0; (i < props.Count) && (i < sounds.Count); i++) {
							PropNames.Add((string) props[i]);	
							SoundNames.Add((string) sounds[i]);		
						}
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// The eight lists from "envls" through "envlhav" follow the same clear-then-append
				// pattern, one key per list, with no checks between them.
				EquippedItems.Clear();
				if (json["envls"] != null) {
					JSONArray entries = json["envls"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						EquippedItems.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				HiddenVideoLayers.Clear();
				if (json["envlsp"] != null) {
					JSONArray entries = json["envlsp"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						HiddenVideoLayers.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				GlassesItems.Clear();
				if (json["envlh"] != null) {
					JSONArray entries = json["envlh"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						GlassesItems.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				HiddenSecondaryItems.Clear();
				if (json["envlhp"] != null) {
					JSONArray entries = json["envlhp"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						HiddenSecondaryItems.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				EnabledVideoLayers.Clear();
				if (json["envlsrw"] != null) {
					JSONArray entries = json["envlsrw"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						EnabledVideoLayers.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				BlurredFocusItems.Clear();
				if (json["envlhrw"] != null) {
					JSONArray entries = json["envlhrw"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						BlurredFocusItems.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				DisabledEffects.Clear();
				if (json["envlsav"] != null) {
					JSONArray entries = json["envlsav"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						DisabledEffects.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				EnabledEffects.Clear();
				if (json["envlhav"] != null) {
					JSONArray entries = json["envlhav"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						EnabledEffects.Add( (string) entries[i]);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// Setting keys and values come from separate arrays and are filled independently.
				// Their lengths match only if the save wrote them equal.
				SettingKeys.Clear();
				if (json["scki2"] != null) {
					JSONArray entries = json["scki2"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						SettingKeys.Add( (string) entries[i]);
					}	
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				SettingValues.Clear();
				if (json["sckv2"] != null) {
					JSONArray entries = json["sckv2"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						SettingValues.Add( (string) entries[i]);
					}	
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				// Pending logs are stored as raw strings, with no Base64 decoding, unlike the
				// ColorTags entries.
				PendingLogs.Clear();
                if (json["cmec"] != null) {
					JSONArray entries = json["cmec"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						PendingLogs.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				// "npcp" and "npcpi" fill two independent lists, with no pairing or length check
				// between them.
				CandidateItems.Clear();
                if (json["npcp"] != null) {
					JSONArray entries = json["npcp"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						CandidateItems.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				PendingRemovals.Clear();
                if (json["npcpi"] != null) {
					JSONArray entries = json["npcpi"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						PendingRemovals.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// The six lists from "acomp" through "hacomp2" are plain string lists, each
				// cleared and refilled from its own key.
				PackNames.Clear();
                if (json["acomp"] != null) {
					JSONArray entries = json["acomp"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						PackNames.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				BottomItemPaths.Clear();
                if (json["acomp1"] != null) {
					JSONArray entries = json["acomp1"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						BottomItemPaths.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				ShoesItemPaths.Clear();
                if (json["acomp2"] != null) {
					JSONArray entries = json["acomp2"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						ShoesItemPaths.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				PinnedTags.Clear();
                if (json["hacomp"] != null) {
					JSONArray entries = json["hacomp"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						PinnedTags.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				BottomExtraPaths.Clear();
                if (json["hacomp1"] != null) {
					JSONArray entries = json["hacomp1"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						BottomExtraPaths.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				LockedTags.Clear();
                if (json["hacomp2"] != null) {
					JSONArray entries = json["hacomp2"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						LockedTags.Add( (string) entries[i]);
					}		
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				// Integer lists take AsInt of each element. The clear comes first, so a missing
				// key leaves the list empty.
				ExposedPackIds0.Clear();
				if (json["apkshe"] != null) {
					JSONArray entries = json["apkshe"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						ExposedPackIds0.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				ExposedPackIds1.Clear();
				if (json["apkshe1"] != null) {
					JSONArray entries = json["apkshe1"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						ExposedPackIds1.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				ExposedPackIds2.Clear();
				if (json["apkshe2"] != null) {
					JSONArray entries = json["apkshe2"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						ExposedPackIds2.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				PackIds.Clear();
				// PackIds, BottomIds and ShoesItemIds use keys "apks", "apks1" and "apks2". Each
				// is independent of the "apkshe" lists above.
				if (json["apks"] != null) {
					JSONArray entries = json["apks"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						PackIds.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				BottomIds.Clear();
				if (json["apks1"] != null) {
					JSONArray entries = json["apks1"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						BottomIds.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				ShoesItemIds.Clear();
				if (json["apks2"] != null) {
					JSONArray entries = json["apks2"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						ShoesItemIds.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				// TimelineIds, TimelineStarts and TimelineEnds come from three keys with no
				// cross-check, so index i lines up across them only if the save wrote equal
				// lengths.
				TimelineIds.Clear();
				if (json["acli20"] != null) {
					JSONArray entries = json["acli20"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						TimelineIds.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				TimelineStarts.Clear();
				if (json["acli21"] != null) {
					JSONArray entries = json["acli21"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						TimelineStarts.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				TimelineEnds.Clear();
				if (json["acli22"] != null) {
					JSONArray entries = json["acli22"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						TimelineEnds.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				FavoriteIds.Clear();
				// FavoriteIds, PackSlots and OwnedIds are each rebuilt from their own integer
				// array.
				if (json["aspks"] != null) {
					JSONArray entries = json["aspks"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						FavoriteIds.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				PackSlots.Clear();
				if (json["aspkss"] != null) {
					JSONArray entries = json["aspkss"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						PackSlots.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				OwnedIds.Clear();
				if (json["aspksk"] != null) {
					JSONArray entries = json["aspksk"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						OwnedIds.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            try {
				// The reward snapshot is restored only on a full load, so a partial load leaves
				// ExtraData, Generation and AcquiredItems untouched. On a full load, ExtraData
				// ends up null when "snaprew" is absent, Generation falls back to 0 and
				// AcquiredItems to an empty list.
				if (fullLoad) {
					ExtraData = null;
					if (json["snaprew"] != null) {
						ExtraData = new JSONObject();
						ExtraData = json["snaprew"].AsObject;
					}
					Generation = 0;
					if (json["trewsnap"] != null) {
						Generation = json["trewsnap"].AsInt;
					}
					AcquiredItems = new List<string>();
					if (json["lrewsnap"] != null) {
						// GameUtils.JsonToStringList builds the list from the array and replaces
						// the empty default.
						AcquiredItems = GameUtils.JsonToStringList(json["lrewsnap"].AsArray);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            //Snap.
            try {
				// Unlike ExtraData, PackJson defaults to a new empty JSONObject when "snap" is
				// missing, rather than null.
				PackJson = new JSONObject();
				if (json["snap"] != null) {
					PackJson = json["snap"].AsObject;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

            //Snap undo.
            try {
				// The undo snapshot follows the same rule as PackJson and defaults to an empty
				// object.
				ColorJson = new JSONObject();
				if (json["snapundo"] != null) {
					ColorJson = json["snapundo"].AsObject;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// Message lists are replaced with new List instances rather than cleared. A
				// reference to the old list held elsewhere keeps its old entries. Each element is
				// built by MessageLog.LoadOptions from its JSON object.
				Overlays = new List<MessageLog>();
				if (json["chtss"] != null) {
					JSONArray entries = json["chtss"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						MessageLog entry = new MessageLog();
						entry.LoadOptions(entries[i].AsObject);
						Overlays.Add(entry);
					}		
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				SecondaryEntries = new List<MessageLog>();
				if (json["chtssp"] != null) {
					JSONArray entries = json["chtssp"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						MessageLog entry = new MessageLog();
						entry.LoadOptions(entries[i].AsObject);
						SecondaryEntries.Add(entry);
					}		
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				// Each avatar entry is filled by DialogEntry.LoadFromJsonSixteenth. This list and
				// the next two keep every entry, including empty ones, so positions match the
				// save.
				EquippedAvatars0 = new List<DialogEntry>();
				if (json["avts"] != null) {
					JSONArray entries = json["avts"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						DialogEntry entry = new DialogEntry();
						entry.LoadFromJsonSixteenth(entries[i].AsObject);
						EquippedAvatars0.Add(entry);
					}
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				// Same handling as "avts", reading "avts1" into a fresh list.
				EquippedAvatars1 = new List<DialogEntry>();
				if (json["avts1"] != null) {
					JSONArray entries = json["avts1"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						DialogEntry entry = new DialogEntry();
						entry.LoadFromJsonSixteenth(entries[i].AsObject);
						EquippedAvatars1.Add(entry);
					}
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				EquippedAvatars2 = new List<DialogEntry>();
				if (json["avts2"] != null) {
					JSONArray entries = json["avts2"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						DialogEntry entry = new DialogEntry();
						entry.LoadFromJsonSixteenth(entries[i].AsObject);
						EquippedAvatars2.Add(entry);
					}
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				// The snapshot lists differ from the equipped lists above: entries for which
				// IsEmpty() is true are dropped. Indexes here can therefore be shorter than, and
				// shifted from, the array positions in the save.
				DefaultSlotItems = new List<DialogEntry>();
				if (json["avtssnap"] != null) {
					JSONArray entries = json["avtssnap"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						DialogEntry entry = new DialogEntry();
						entry.LoadFromJsonSixteenth(entries[i].AsObject);
						if (!entry.IsEmpty()) {
							DefaultSlotItems.Add(entry);
						}
					}
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				// Same filtering as DefaultSlotItems, applied to "avtssnap1".
				AltSlotItems = new List<DialogEntry>();
				if (json["avtssnap1"] != null) {
					JSONArray entries = json["avtssnap1"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						DialogEntry entry = new DialogEntry();
						entry.LoadFromJsonSixteenth(entries[i].AsObject);
						if (!entry.IsEmpty()) {
							AltSlotItems.Add(entry);
						}
					}
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				StoredAvatars2 = new List<DialogEntry>();
				if (json["avtssnap2"] != null) {
					JSONArray entries = json["avtssnap2"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						DialogEntry entry = new DialogEntry();
						entry.LoadFromJsonSixteenth(entries[i].AsObject);
						if (!entry.IsEmpty()) {
							StoredAvatars2.Add(entry);
						}
					}
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				// Avatars keeps every entry, with no IsEmpty filter, like the equipped lists.
				Avatars = new List<DialogEntry>();
				if (json["anpcs"] != null) {
					JSONArray entries = json["anpcs"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						DialogEntry entry = new DialogEntry();
						entry.LoadFromJsonSixteenth(entries[i].AsObject);
						Avatars.Add(entry);
					}
				}		
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				// Gender and Mood each default to 0 when their keys are absent.
				Gender = 0;
				if (json["epos"] != null) {
					Gender = json["epos"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}
			
			try {
				Mood = 0;
				if (json["eposv"] != null) {
					Mood = json["eposv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}
			
			try {
				// The save stores a whole percentage. Because percent is a float, the division by
				// 100 keeps the fraction, so 75 becomes 0.75 rather than 0. A missing key gives
				// 0.0.
				CanvasWidth = 0.0f;
				if (json["lcdp"] != null) {
					float percent = json["lcdp"].AsInt;
					CanvasWidth = percent / 100;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}	

			try {
				// This uses the same percent conversion as CanvasWidth, but the default is 1.0
				// when the key is absent. For example, 40 becomes 0.4.
				CanvasHeight = 1.0f;
				if (json["musvol"] != null) {
					float percent = json["musvol"].AsInt;
					CanvasHeight = percent / 100;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// Offset, ListCursor and Multiplier each reset to 0 and take the integer from
				// their key when present.
				Offset = 0;
				if (json["sia"] != null) {
					Offset = json["sia"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				ListCursor = 0;
				if (json["shnts"] != null) {
					ListCursor = json["shnts"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				Multiplier = 0;
				if (json["chata"] != null) {
					Multiplier = json["chata"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}
			
			try {
				// LocaleName defaults to empty and is stored without Base64 decoding.
				LocaleName = "";
				if (json["chass"] != null) {
					LocaleName = (string) json["chass"];
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// A missing language code falls back to "en".
				LanguageCode = (string) json["dlng"];
				if (LanguageCode == null) {
					LanguageCode = "en";
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			//Stats.
			try {
				// InitComponents runs before the array is read, so any stat slot without a save
				// entry keeps what that call set. Entry i is wrapped in a new SafeCounter and
				// written to slot i. An exception at any index is logged and ends the loop,
				// keeping slots already written.
				InitComponents();
				if (json["stats"] != null) {
					JSONArray entries = json["stats"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						Components[i] = new SafeCounter(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// QualityLevel defaults to 1, rather than 0, when "alck" is missing.
				QualityLevel = 1;
				if (json["alck"] != null) {
					QualityLevel = json["alck"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}
			
			try {
				// "aind", "aind1" and "aind2" set three independent indexes, each 0 when absent.
				ActiveAvatarIndex0 = 0;
				if (json["aind"] != null) {
					ActiveAvatarIndex0 = json["aind"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				ActiveAvatarIndex1 = 0;
				if (json["aind1"] != null) {
					ActiveAvatarIndex1 = json["aind1"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				ActiveAvatarIndex2 = 0;
				if (json["aind2"] != null) {
					ActiveAvatarIndex2 = json["aind2"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// Kind and WardrobeIndex default to 0 when their keys are missing.
				Kind = 0;
				if (json["cfind"] != null) {
					Kind = json["cfind"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				WardrobeIndex = 0;
				if (json["wind"] != null) {
					WardrobeIndex = json["wind"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// UnlockedIds follows the integer-list pattern: it is cleared, then filled from
				// "wmix".
				UnlockedIds.Clear();
				if (json["wmix"] != null) {
					JSONArray entries = json["wmix"].AsArray;
					for (int i = 0; i < entries.Count; i++) {
						UnlockedIds.Add(entries[i].AsInt);
					}
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				TopAutoSuffix = 0;
				// The three auto-suffix values default to 0 and read "aindas", "aindas1" and
				// "aindas2" respectively.
				if (json["aindas"] != null) {
					TopAutoSuffix = json["aindas"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				BottomAutoSuffix = 0;
				if (json["aindas1"] != null) {
					BottomAutoSuffix = json["aindas1"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}
			
			try {
				ShoesAutoSuffix = 0;
				if (json["aindas2"] != null) {
					ShoesAutoSuffix = json["aindas2"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// PendingIndex defaults to -1 when "rsind" is absent, unlike the neighbouring
				// fields that default to 0.
				PendingIndex = -1;
				if (json["rsind"] != null) {
					PendingIndex = json["rsind"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				LayerCount = 0;
				if (json["bver"] != null) {
					LayerCount = json["bver"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			// These three counters are read only on a full load. A partial load leaves Priority,
			// Weight and Tick untouched instead of zeroing them.
			if (fullLoad) {
				try {
					Priority = 0;
					if (json["acliffbw20"] != null) {
						Priority = json["acliffbw20"].AsInt;
					}
				} catch (Exception e) {
                    GameUtils.LogException3(e);
				}

				try {
					Weight = 0;
					if (json["acliffbw21"] != null) {
						Weight = json["acliffbw21"].AsInt;
					}
				} catch (Exception e) {
                    GameUtils.LogException3(e);
				}

				try {
					Tick = 0;
					if (json["acliffbw22"] != null) {
						Tick = json["acliffbw22"].AsInt;
					}
				} catch (Exception e) {
                    GameUtils.LogException3(e);
				}
			}

			try {
				// From here on, each integer defaults to 0 when its key is missing, except
				// FallbackIndex, which defaults to -1.
				ApiVersion = 0;
				if (json["lsv"] != null) {
					ApiVersion = json["lsv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				ActiveSlot2 = 0;
				if (json["dsv"] != null) {
					ActiveSlot2 = json["dsv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				ContentTier = 0;
				if (json["vsv"] != null) {
					ContentTier = json["vsv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				SelectedSlot = 0;
				if (json["asv"] != null) {
					SelectedSlot = json["asv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				CurrentPage = 0;
				if (json["trsv"] != null) {
					CurrentPage = json["trsv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// FallbackIndex is -1 when "locext" is absent, so 0 read from the save is
				// distinguishable from no value.
				FallbackIndex = -1;
				if (json["locext"] != null) {
					FallbackIndex = json["locext"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				DefaultSlot = 0;
				if (json["fsv"] != null) {
					DefaultSlot = json["fsv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}
			
			try {
				Mode = 0;
				if (json["esv"] != null) {
					Mode = json["esv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				ActiveSlot3 = 0;
				if (json["acsv"] != null) {
					ActiveSlot3 = json["acsv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				ExtraCount = 0;
				if (json["emsv"] != null) {
					ExtraCount = json["emsv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}

			try {
				// This is the last field read. The method returns nothing, so callers see the
				// result only through the fields set above.
				ApiLevel = 0;
				if (json["msv"] != null) {
					ApiLevel = json["msv"].AsInt;
				}
			} catch (Exception e) {
                GameUtils.LogException3(e);
			}
		}
	}
}
