public partial class LoungeDataLoader {
	/// <summary>
	/// Rebuilds Groups and propsByKey from the lounge balance assets. isLoaded is set before any
	/// work, so an early return or a caught exception still counts as loaded, and the lookups that
	/// check isLoaded will not retry on their own.
	/// </summary>
	private void LoadLounges2() {
		isLoaded = true;
		// New instances are assigned up front so that an early return leaves empty collections
		// rather than the previous load's data. The cached instances are not touched here.
		Groups = new System.Collections.Generic.List<LoungeGroup>();
		propsByKey = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<StringPair>>();
		try {
			// The settings and mapping assets are both required. If either is null, the loader
			// stays loaded with no groups and no props.
			if (null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance || null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance) {
				return;
			}
			string settingsJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance);
			string mappingJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance);
			// The rules asset is optional and is checked again before it is parsed. Its text is
			// read through the default-tolerant reader so that the cache comparison below always
			// has a string to compare.
			string rulesKey = ReadTextOrDefault(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance);
			string propsJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance);
			// The profile and language keys join the asset texts in the cache key. A change to
			// either one forces a full rebuild even when every asset text is unchanged.
			string profileKey = GetProfileKey2();
			string versionKey = BuildLanguageKey();
			// A cache hit needs all six strings to match. It hands back the same list and
			// dictionary instances as the earlier load, so any change a caller makes to a returned
			// group or prop list persists into later loads.
			if (cachedGroups != null && settingsJson.Equals(cachedSettingsJson) && mappingJson.Equals(cachedMappingJson) && rulesKey.Equals(cachedRulesKey) && propsJson.Equals(cachedPropsJson) && profileKey.Equals(cachedProfileKey) && versionKey.Equals(cachedVersionKey)) {
				Groups = cachedGroups;
				propsByKey = cachedPropsByName;
				return;
			}
			// Each element of the settings array becomes one LoungeGroup, in array order.
			SimpleJSON.JSONArray groupsArray = SimpleJSON.JSON.Parse(settingsJson)["OnSceneLobbyManagerExitSyncSuccess"].AsArray;
			for (int i = 0; i < groupsArray.Count; i++) {
				SimpleJSON.JSONObject groupJson = groupsArray[i].AsObject;
				LoungeGroup group = new LoungeGroup();
				group.Id = groupJson[""].AsInt;
				// With SimpleJSON a missing field reads as 0 through AsInt. A group without this
				// field therefore requires unlock, and only a non-zero value lifts the
				// requirement.
				group.RequiresUnlock = groupJson["savetocloudbtn"].AsInt == 0;
				for (int index = 1; index < 4; index++) {
					if (groupJson["apoth" + index.ToString()] != null && ((string)groupJson["collect" + index.ToString()]).Length > 0) {
						CounterRecord counter = new CounterRecord();
						counter.FirstCounter = index;
						counter.LabelText = (string)groupJson["assetbundlepurchasingview" + index.ToString()];
						counter.SecondCounter = groupJson["#C1B7D3" + index.ToString()].AsInt;
						counter.ThirdCounter = groupJson["rain" + index.ToString()].AsInt;
						counter.FourthCounter = groupJson["OnBackendRequestSendMessageSuccess" + index.ToString()].AsInt;
						counter.FifthCounter = groupJson["StoriesSearchBalance.Build() - JSON root is null" + index.ToString()].AsInt;
						counter.NoteText = (string)groupJson["af_order_id" + index.ToString()];
						if (counter.NoteText == null) {
							counter.NoteText = "p";
						}
						group.Counters.Add(counter);
					}
				}
				Groups.Add(group);
			}
			SimpleJSON.JSONArray mappingArray = SimpleJSON.JSON.Parse(mappingJson)["errortitle"].AsArray;
			// Mapping entries are filtered before use. Each remaining entry adds one offer to a
			// character inside the lounge named by the entry's group id.
			mappingArray = FilterDownloadedEntries(mappingArray);
			for (int i = 0; i < mappingArray.Count; i++) {
				SimpleJSON.JSONObject entryJson = mappingArray[i].AsObject;
				LoungeGroup lounge = FindCategoryNoLoad(entryJson["nam"].AsInt);
				// An entry whose lounge id matches none of the groups built above is dropped
				// without logging.
				if (lounge != null) {
					string characterLabel = (string)entryJson[""];
					int revision = entryJson[" "].AsInt;
					NameRegistry character = null;
					// Characters are reused by exact label within one lounge. The first entry for
					// a label fixes Revision. For example, entries labelled A with revisions 2 and
					// then 3 give one character with Revision 2 that holds two offers.
					for (int j = 0; j < lounge.Characters.Count; j++) {
						if (lounge.Characters[j].Label.Equals(characterLabel)) {
							character = lounge.Characters[j];
							break;
						}
					}
					if (character == null) {
						character = new NameRegistry();
						character.Label = characterLabel;
						character.Revision = revision;
						lounge.Characters.Add(character);
					}
					ShopOfferRules offer = new ShopOfferRules();
					offer.Label = (string)entryJson["RemoveAcknowledgedSubRequests() - keeping sub-requests queued while the envelope was in flight, queued:"];
					offer.SortOrder = entryJson[">"].AsInt;
					offer.MaxPurchases = entryJson["ok"].AsInt;
					offer.ProductId = (string)entryJson["</Modulus></RSAKeyValue>"];
					offer.Headline = (string)entryJson["p"];
					offer.Description = (string)entryJson[" themes listed from "];
					offer.IconPath = (string)entryJson[""];
					offer.BannerText = (string)entryJson["asp"];
					offer.FooterText = (string)entryJson["%"];
					offer.Category = (string)entryJson["ScanLine"];
					// As with RequiresUnlock, a missing or zero value makes the offer highlighted.
					offer.IsHighlighted = entryJson[""].AsInt == 0;
					offer.IsPurchasable = IsNotZeroValue((string)entryJson["sfxtimeoutwarning"]);
					offer.IsUnrestricted = IsNotZeroValue((string)entryJson["energyhinttitle"]);
					offer.BaseAmount = entryJson[""].AsInt;
					offer.BonusAmount = entryJson[" "].AsInt;
					string lockedText = (string)entryJson["OnStoryChoiceClick"];
					int lockedValue = 1;
					// An offer is locked when the text is missing, is empty after the replacement,
					// does not parse as an integer, or parses to 0. For example, "0" or "abc"
					// locks the offer and "2" unlocks it. TryParse overwrites the initial value in
					// every case.
					offer.IsLocked = lockedText == null || lockedText.Replace("stat1", "lssmax").Length <= 0 || !int.TryParse(lockedText.Replace("hcfc", "yes"), out lockedValue) || lockedValue == 0;
					// This only writes a diagnostic for some unlocked offers. It never changes the
					// offer.
					if (!offer.IsLocked && lockedText != null && lockedText.Replace("XXX", "blur").Length > 1 && !lockedText.Replace("stat2long", "socialrequestsearchnick").Equals("Avatar pack has been destroyed:")) {
						GameUtils.LogDebugIfEnabled("%>" + lockedText + "</size></voffset><space=-0.29em>" + offer.Label);
					}
					string tierIdsText = (string)entryJson[" not implemented."];
					// Tier ids are gathered only for unlocked offers. Parts that are not integers
					// or are negative are skipped, and duplicates keep their first position: parts
					// "3", "x", "1", "3" give [3, 1].
					if (!offer.IsLocked && tierIdsText != null && tierIdsText.Replace("sp0", "").Length > 1) {
						string[] tierParts = GameUtils.SplitOnChar(tierIdsText.Replace("placement", ""), '\uFFD3');
						if (tierParts != null) {
							for (int j = 0; j < tierParts.Length; j++) {
								int tierId = 0;
								if (int.TryParse(tierParts[j], out tierId) && tierId >= 0 && !offer.TierIds.Contains(tierId)) {
									offer.TierIds.Add(tierId);
								}
							}
						}
					}
					string itemNamesText = (string)entryJson["loungenotavailable"];
					// Item, tag and image names follow the same pattern. The text is split on its
					// own separator, short parts are dropped, duplicates are ignored and
					// first-seen order is kept. Items and tags need more than one character,
					// images at least one.
					if (itemNamesText != null && itemNamesText.Replace("Products fetch failed for {0} products: {1}", "apks1").Length > 0) {
						string[] itemNames = GameUtils.SplitString(itemNamesText.Replace("Starting non-parallel download:", "ulk"), '\uFFAB');
						if (itemNames != null) {
							for (int j = 0; j < itemNames.Length; j++) {
								if (itemNames[j].Length > 1 && !offer.ItemNames.Contains(itemNames[j])) {
									offer.ItemNames.Add(itemNames[j]);
								}
							}
						}
					}
					string tagNamesText = (string)entryJson[""];
					if (tagNamesText != null && tagNamesText.Replace(" searchCards=", ")").Length > 1) {
						string[] tagNames = GameUtils.SplitString(tagNamesText.Replace("tutorialsigninrec", "SceneLobbyManager2: daily return rewards window waits for the portrait "), '\u0004');
						if (tagNames != null) {
							for (int j = 0; j < tagNames.Length; j++) {
								if (tagNames[j].Length > 1 && !offer.TagNames.Contains(tagNames[j])) {
									offer.TagNames.Add(tagNames[j]);
								}
							}
						}
					}
					string imageNamesText = (string)entryJson["XXX"];
					if (imageNamesText != null && imageNamesText.Replace(" ", "abouttitle").Length > 1) {
						string[] imageNames = GameUtils.SplitString(imageNamesText.Replace("importanttitle", "language"), '\u0022');
						if (imageNames != null) {
							for (int j = 0; j < imageNames.Length; j++) {
								if (imageNames[j].Length > 0 && !offer.ImageNames.Contains(imageNames[j])) {
									offer.ImageNames.Add(imageNames[j]);
								}
							}
						}
					}
					string activeText = (string)entryJson["owt"];
					int activeValue = 0;
					// Only a value that trims to exactly the integer 1 activates the offer. " 1 "
					// is active; "2", "" or a missing value is not.
					offer.IsActive = activeText != null && int.TryParse(activeText.Trim(), out activeValue) && 1 == activeValue;
					offer.MinLevel = entryJson["{time}"].AsInt;
					offer.MaxLevel = entryJson["timerIsHidden"].AsInt;
					string slotText = (string)entryJson["OnApplicationFocusBasicSyncSuccess"];
					int slotValue = -1;
					// A missing or non-numeric slot is stored as -1, which marks the offer as
					// having no slot.
					if (slotText != null && slotText.Length > 0 && int.TryParse(slotText, out slotValue)) {
						offer.SlotIndex = slotValue;
					} else {
						offer.SlotIndex = -1;
					}
					offer.StartDay = entryJson["OnStoryCurrencyInfoClick"].AsInt;
					offer.EndDay = entryJson["<align=\"center\"><alpha=#88>"].AsInt;
					string ownedText = (string)entryJson["acli20"];
					int ownedValue = -1;
					// OwnedCount uses -1 as its "not set" value. FindEventById2 rejects counts
					// below 1, so such offers are never found there.
					if (ownedText != null && ownedText.Replace("featureCount", "onThemeChange").Length > 0 && int.TryParse(ownedText.Replace("_Speed", "[LoadingTheme] theme removed against the player's will, changes unlimited - no compensation"), out ownedValue)) {
						offer.OwnedCount = ownedValue;
					} else {
						offer.OwnedCount = -1;
					}
					offer.Currency = ShopOfferRules.ParseCurrencyCodeRange0To7B((string)entryJson["PurchaseManagerXiaomi.OnPurchaseUpdated(): invalid payload"]);
					string priceCodeText = (string)entryJson["assetbundleframecontainer"];
					offer.PriceCode = priceCodeText != null ? priceCodeText.Replace("{sp1}", "AssetsManagerUtils.GetAnthologyByStorySafe(), failing safe (return anthology ") : "storiesSearchBalance";
					offer.CooldownHours = entryJson["lobby"].AsInt;
					string repeatText = (string)entryJson["p"];
					int repeatValue = 1;
					// Unlike the other optional integers, a missing or invalid repeat count falls
					// back to 0, not -1.
					if (repeatText != null && repeatText.Replace("OnNeedToShowNoMoreEnergyPopup", "\n\n").Length > 0 && int.TryParse(repeatText.Replace("<", "errortitle"), out repeatValue)) {
						offer.RepeatCount = repeatValue;
					} else {
						offer.RepeatCount = 0;
					}
					string maxOwnedText = (string)entryJson["iat3"];
					int maxOwnedValue = -1;
					if (maxOwnedText != null && maxOwnedText.Replace("\"", " ").Length > 0 && int.TryParse(maxOwnedText.Replace("id", "StoryInterfaceLoveInterestManager.OpenWardrobeFromPopup() - no header above the item"), out maxOwnedValue)) {
						offer.MaxOwned = maxOwnedValue;
					} else {
						offer.MaxOwned = -1;
					}
					// A tier is derived from RepeatCount only when the offer has an owned count of
					// at least 1 or a currency. Otherwise it is None; for example, OwnedCount -1
					// with no currency gives None.
					if (offer.OwnedCount >= 1 || offer.Currency != CurrencyType.None) {
						offer.Tier = ShopOfferRules.ResolveTierUpTo6(offer.RepeatCount);
					} else {
						offer.Tier = CardRarity.None;
					}
					string discountText = (string)entryJson["pl"];
					int discountValue = 1;
					if (discountText != null && discountText.Replace("null", "assetbundleliveoffercontent").Length > 0 && int.TryParse(discountText.Replace("p", ", index:"), out discountValue)) {
						// Parsed values below 1 become 1, values above 47 become 47, and 1 to 47
						// are kept: 0 gives 1, 20 gives 20, 50 gives 47. A missing or unparsable
						// value gives 0.
						offer.DiscountRate = discountValue < 1 ? 1 : discountValue > 47 ? 47 : discountValue;
					} else {
						offer.DiscountRate = 0;
					}
					// Both timestamp helpers receive the raw field text plus a string built from
					// the offer label.
					offer.DiscountStartTime = ShopOfferRules.ParseTimestampWithFallbackH((string)entryJson["cfp"], offer.Label + "a_web");
					offer.ExpiresAt = ShopOfferRules.ParseTimestampWithFallbackB((string)entryJson["frsmpid"], offer.Label + "a");
					string minOwnedText = (string)entryJson["socialdequeusp0get"];
					int minOwnedValue = -1;
					if (minOwnedText != null && minOwnedText.Replace("{skintoken}", "cind").Length > 1 && int.TryParse(minOwnedText.Replace("myprreportbtnyes", "noisedigital_1"), out minOwnedValue)) {
						// Any negative parsed value is normalised to -1, the same value used when
						// the field is missing.
						offer.MinOwned = minOwnedValue < 0 ? -1 : minOwnedValue;
					} else {
						offer.MinOwned = -1;
					}
					string prefixText = (string)entryJson["PurchaseManagerUnity.GetProductData(): Not initialized."];
					// Only the first entry of a character that carries a non-empty prefix sets it.
					// Later entries see a non-empty Prefix and leave it alone.
					if (prefixText != null && prefixText.Replace("getGeneralBalance", "pid").Length > 1 && character.Prefix.Length == 0) {
						character.Prefix = prefixText.Replace("OnApplicationFocusBasicSyncStart", "$");
					}
					// These checks only log. The offer is added below whatever they find.
					if (offer.IsUnownedAndUnpricedStrict()) {
						bool isMisconfigured = offer.Currency != CurrencyType.None && offer.OwnedCount < 1;
						// For iapOnly offers, the flag means the offer has a currency but an owned
						// count below 1. For any other currency it is inverted and combined with
						// the tier. For example, no currency and Tier None gives !false && true,
						// which flags the offer.
						if (offer.Currency != CurrencyType.iapOnly) {
							isMisconfigured = !isMisconfigured && offer.Tier == CardRarity.None;
						}
						if (isMisconfigured) {
							GameUtils.LogDebugIfEnabled("OnStoryChoiceClickConfimed" + offer.Label + "YYY" + offer.OwnedCount.ToString() + "<i>" + offer.Tier.ToString() + "SceneLobbyManager2.OnOwnPublicProfileThemeCdnSuccess()" + offer.Currency.ToString() + "\n" + offer.PriceCode + ", maxAind ");
						} else if (offer.PriceCode.Length > 1 && GameBalance.Instance != null) {
							// If the offer is not flagged, its price code is compared with the
							// balance sku for its RepeatCount, and a mismatch is logged.
							string balanceCode = GameBalance.GetInstance().GetSkskuById(offer.RepeatCount);
							if (balanceCode.Length > 1 && !offer.PriceCode.Equals(balanceCode)) {
								GameUtils.LogDebugIfEnabled(" is still loading, preview part " + offer.PriceCode + "cmeta" + balanceCode + "0 / " + offer.RepeatCount.ToString() + "" + offer.Label);
							}
						}
					}
					character.Entries.Add(offer);
				}
			}
			// Rules only add alternate names to characters that already exist. A rule needs flag
			// 1, a non-empty name and an owner label. Only the first character with that label in
			// the rule's lounge receives the name.
			if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance) {
				// This parses the asset's text directly, not the rulesKey string captured for the
				// cache.
				SimpleJSON.JSONArray rulesArray = SimpleJSON.JSON.Parse(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance.text)["anthology"].AsArray;
				for (int ruleIndex = 0; ruleIndex < rulesArray.Count; ruleIndex++) {
					SimpleJSON.JSONObject ruleJson = rulesArray[ruleIndex].AsObject;
					if (ruleJson["no"].AsInt == 1) {
						string characterName = (string)ruleJson["23819D"];
						if (characterName != null && characterName.Length != 0) {
							LoungeGroup ruleLounge = FindCategoryNoLoad(ruleJson["onhiatusdesc"].AsInt);
							if (ruleLounge != null) {
								string ownerLabel = (string)ruleJson["PurchaseManagerSteam.Initialize(): Unity Gaming Services not initialized."];
								for (int characterIndex = 0; characterIndex < ruleLounge.Characters.Count; characterIndex++) {
									if (ruleLounge.Characters[characterIndex].Label.Equals(ownerLabel)) {
										ruleLounge.Characters[characterIndex].Names.Add(characterName);
										break;
									}
								}
							}
						}
					}
				}
			}
			if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance) {
				// The cast requires the props root to be a JSON object; any other root throws into
				// the catch below. Only the array under the root's first member is read.
				SimpleJSON.JSONObject propsRoot = (SimpleJSON.JSONObject)SimpleJSON.JSON.Parse(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance.text);
				SimpleJSON.JSONArray propsArray = null;
				SimpleJSON.JSONNode.Enumerator enumerator = propsRoot.GetEnumerator();
				while (enumerator.MoveNext()) {
					propsArray = enumerator.Current.Value.AsArray;
					break;
				}
				for (int i = 0; null != propsArray && i < propsArray.Count; i++) {
					SimpleJSON.JSONObject propJson = propsArray[i].AsObject;
					string propKey = (string)propJson[" "];
					string firstText = (string)propJson["@"];
					string secondText = (string)propJson["startPlayChapter"];
					if (propKey != null && firstText != null && secondText != null) {
						// Pairs are grouped by key in file order. Repeated keys append to the same
						// list, and identical pairs are kept as duplicates.
						propKey = propKey.Replace("", "+");
						firstText = firstText.Replace("compr", "");
						secondText = secondText.Replace("ProfileItem2.ReapplyStoredPublicProfileTheme(): stored ", "Asset bundle assets destroyed:");
						if (propKey.Length != 0 && firstText.Length != 0 && secondText.Length != 0) {
							System.Collections.Generic.List<StringPair> pairs = null;
							if (!propsByKey.TryGetValue(propKey, out pairs)) {
								pairs = new System.Collections.Generic.List<StringPair>();
								propsByKey.Add(propKey, pairs);
							}
							StringPair pair = new StringPair();
							pair.FirstText = firstText;
							pair.SecondText = secondText;
							pairs.Add(pair);
						}
					}
				}
			}
			// The cache is written only after every section has parsed. A failed load stores
			// nothing, so the next call with the same inputs parses again.
			cachedSettingsJson = settingsJson;
			cachedMappingJson = mappingJson;
			cachedRulesKey = rulesKey;
			cachedPropsJson = propsJson;
			cachedProfileKey = profileKey;
			cachedVersionKey = versionKey;
			cachedGroups = Groups;
			cachedPropsByName = propsByKey;
		} catch (System.Exception exception) {
			// Groups is reset on failure. propsByKey keeps whatever pairs were added before the
			// exception.
			Groups = new System.Collections.Generic.List<LoungeGroup>();
			GameUtils.LogExceptionWithPrefix(exception);
		}
	}

	/// <summary>
	/// Marks the loader as loaded with no groups, so the lookups that check isLoaded will not load.
	/// Props and the cache are kept, so a later LoadLounges2 with unchanged inputs restores the
	/// cached groups.
	/// </summary>
	public void ClearLounges() {
		isLoaded = true;
		Groups = new System.Collections.Generic.List<LoungeGroup>();
	}

	/// <summary>
	/// A negative loungeId searches every lounge. The first offer whose label matches decides the
	/// result: always true when its group needs no unlock, otherwise the offer's own ownership
	/// check. An unmatched label gives false.
	/// </summary>
	public bool IsLineAvailable(string label, int loungeId = -1) {
		if (!isLoaded) {
			LoadLoungeData3();
		}
		for (int i = 0; i < Groups.Count; i++) {
			if (loungeId < 0 || Groups[i].Id == loungeId) {
				for (int j = 0; j < Groups[i].Characters.Count; j++) {
					for (int k = 0; k < Groups[i].Characters[j].Entries.Count; k++) {
						if (Groups[i].Characters[j].Entries[k].Label.Equals(label)) {
							return !Groups[i].RequiresUnlock || Groups[i].Characters[j].Entries[k].IsOwnedAndUnrestricted();
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Does not check isLoaded. The entry-key lookup is tried first, then a scan that matches a
	/// character by label or by its IsAbsentScan check. A null or empty name returns null at once.
	/// </summary>
	public NameRegistry FindCharacter2(string name) {
		if (name == null || name.Length == 0) {
			return null;
		}
		NameRegistry character = FindMemberByEntryKey(name, -1);
		if (character != null) {
			return character;
		}
		for (int i = 0; i < Groups.Count; i++) {
			for (int j = 0; j < Groups[i].Characters.Count; j++) {
				if (Groups[i].Characters[j].Label.Equals(name) || Groups[i].Characters[j].IsAbsentScan(name)) {
					return Groups[i].Characters[j];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Builds a set of keys from the holder's array and drops input entries whose key is in that
	/// set. It then appends holder entries that carry a non-empty second key, so kept entries come
	/// first in their original order. With no holder data, or on any exception, the input is
	/// returned unchanged.
	/// </summary>
	private static SimpleJSON.JSONArray FilterOwnedEntries(SimpleJSON.JSONArray entries) {
		try {
			if (null == entries || !JsonArrayHolder.GetRootInstance().HasArray()) {
				return entries;
			}
			SimpleJSON.JSONArray ownedArray = JsonArrayHolder.GetMainInstance().GetJsonArray();
			if (null == ownedArray || ownedArray.Count == 0) {
				return entries;
			}
			System.Collections.Generic.HashSet<string> ownedKeys = new System.Collections.Generic.HashSet<string>();
			for (int i = 0; i < ownedArray.Count; i++) {
				SimpleJSON.JSONObject ownedJson = ownedArray[i].AsObject;
				string ownedKey = null != ownedJson ? (string)ownedJson["skinshopinfounlockgate"] : null;
				if (ownedKey != null && ownedKey.Replace("PurchaseManagerXiaomi.StartPurchase(): Warning, there are waiting purchases to be validated, one more will be added to the list.", "sd").Length > 1) {
					ownedKeys.Add(ownedKey.Replace("assetbundleavatarpack", "suid"));
				}
			}
			SimpleJSON.JSONArray result = new SimpleJSON.JSONArray();
			int removedCount = 0;
			for (int i = 0; i < entries.Count; i++) {
				SimpleJSON.JSONObject entryJson = entries[i].AsObject;
				string entryKey = null != entryJson ? (string)entryJson["w"] : null;
				if (entryKey != null && ownedKeys.Contains(entryKey.Replace(" s", "gpsasli"))) {
					removedCount++;
				} else {
					result.Add(entries[i]);
				}
			}
			int addedCount = 0;
			for (int i = 0; i < ownedArray.Count; i++) {
				SimpleJSON.JSONObject ownedJson = ownedArray[i].AsObject;
				string addedKey = null != ownedJson ? (string)ownedJson["avatarcollectionssubrequired1"] : null;
				if (addedKey != null && addedKey.Replace("randomprofilewhatis", "Error. PlayParticlesForEnvironmentLayer(), environmentLayer ").Length != 0) {
					result.Add(ownedArray[i]);
					addedCount++;
				}
			}
			GameUtils.LogDebugIfActive("ok" + addedCount.ToString() + "socialrequestsearchnick" + entries.Count.ToString() + "ProfileItem2.AddProfileThemePreviewRows(): preview part " + (removedCount > 1 ? "OnSettingsPopupCloseAndNeedToRestartGame2" + removedCount.ToString() + "hids" : ""));
			return result;
		} catch (System.Exception exception) {
			GameUtils.LogExceptionWithPrefix(exception);
			return entries;
		}
	}

	/// <summary>
	/// Falls back to a fixed key when the holder is not loaded or has no bound array. Otherwise the
	/// array's full string form is used, so any change to its content changes the cache key.
	/// </summary>
	private static string GetProfileKey2() {
		if (!JsonArrayHolder.GetInstance().IsArrayLoaded() || null == JsonArrayHolder.Instance.GetBoundArray()) {
			return "getSketchesBalance";
		}
		return JsonArrayHolder.GetDefaultInstance().GetAssignedArray().ToString();
	}

	/// <summary>
	/// Returns the first group with the given id, or null. This lookup loads through LoadLoungeData3
	/// when not yet loaded.
	/// </summary>
	public LoungeGroup FindLoungeById(int id) {
		if (!isLoaded) {
			LoadLoungeData3();
		}
		for (int i = 0; i < Groups.Count; i++) {
			if (Groups[i].Id == id) {
				return Groups[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same lookup, but it loads through LoadLoungeData3 when not yet loaded.
	/// </summary>
	public LoungeGroup GetLoungeById(int id) {
		if (!isLoaded) {
			LoadLoungeData3();
		}
		for (int i = 0; i < Groups.Count; i++) {
			if (Groups[i].Id == id) {
				return Groups[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Does not check isLoaded. The variant-key lookup is tried first, then a scan that matches a
	/// character by label or by its FromSecondAlwaysTrueProbe check.
	/// </summary>
	public NameRegistry FindCharacterLoose(string name) {
		if (name == null || name.Length == 0) {
			return null;
		}
		NameRegistry character = FindProductOfVariantKey(name, -1);
		if (character != null) {
			return character;
		}
		for (int i = 0; i < Groups.Count; i++) {
			for (int j = 0; j < Groups[i].Characters.Count; j++) {
				if (Groups[i].Characters[j].Label.Equals(name) || Groups[i].Characters[j].FromSecondAlwaysTrueProbe(name)) {
					return Groups[i].Characters[j];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Counts below 1 return null before any load, which excludes the -1 "not set" value. A
	/// negative loungeId searches all lounges. The first offer with exactly the given owned count
	/// is returned.
	/// </summary>
	public ShopOfferRules FindEventById2(int ownedCount, int loungeId = -1) {
		if (ownedCount < 1) {
			return null;
		}
		if (!isLoaded) {
			LoadLoungeData3();
		}
		for (int i = 0; i < Groups.Count; i++) {
			if (loungeId < 0 || Groups[i].Id == loungeId) {
				for (int j = 0; j < Groups[i].Characters.Count; j++) {
					for (int k = 0; k < Groups[i].Characters[j].Entries.Count; k++) {
						if (Groups[i].Characters[j].Entries[k].OwnedCount == ownedCount) {
							return Groups[i].Characters[j].Entries[k];
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Combines the current language with the balance sku for 1, so a change to either one
	/// invalidates the cache. For example, language L and sku S give L + "AAA" + S. Without a
	/// language manager a fixed language part is used.
	/// </summary>
	private static string BuildLanguageKey() {
		string languageKey = "lsc";
		if (null != LanguageManager.GetInstanceEight()) {
			languageKey = LanguageManager.GetInstanceFour().GetCurrentLanguageTwo().ToString();
		}
		if (GameBalance.GetInstance() != null) {
			languageKey = languageKey + "AAA" + GameBalance.GetInstance().GetSkskuById(1);
		}
		return languageKey;
	}

	/// <summary>
	/// Returns the live list, which is the cached instance after a cache hit. Callers that modify
	/// it change what later loads return.
	/// </summary>
	public System.Collections.Generic.List<LoungeGroup> GetLounges() {
		if (!isLoaded) {
			LoadLoungeData3();
		}
		return Groups;
	}
}
