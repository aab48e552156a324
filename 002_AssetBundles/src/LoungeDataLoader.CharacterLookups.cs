/*
 * Loads the lounge data from the lobby data asset's settings, mapping, rules and props JSON texts
 * into the instance fields Groups and propsByKey. Before parsing, it compares those texts, a
 * profile key and a version key against static cached copies. When all six match, it reuses the
 * cached list and dictionary objects. Otherwise it rebuilds everything in a fixed order. Settings
 * become groups, mapping entries become per-character registries holding offer rules, rule entries
 * add names to those registries, and props become keyed lists of text pairs. The cache is written
 * last. The Find methods load lazily when isLoaded is false and then scan Groups linearly.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
public partial class LoungeDataLoader {
/// <summary>
/// Resets isLoaded and installs fresh, empty containers first, so every early return or caught
/// exception below leaves the instance with empty data rather than data from an earlier load.
/// </summary>
void LoadData2() {
		this.isLoaded = false;
		this.Groups = new List<LoungeGroup>();
		this.propsByKey = new Dictionary<string, List<StringPair>>();
		try {
			// Only the settings and mapping assets are required; without either one the loader
			// returns with empty Groups and props and leaves the static cache untouched.
			if (null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance || null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance) {
				return;
			}
			string settingsText = LoungeDataLoader.ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance);
			string mappingText = LoungeDataLoader.ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance);
			string rulesText = LoungeDataLoader.ReadTextOrDefault(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance);
			string propsText = LoungeDataLoader.ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance);
			String profileKey = LoungeDataLoader.GetProfileKey();
			String versionKey = LoungeDataLoader.BuildLanguageKey();
			// A cache hit needs all six keys to equal the values stored by the last successful
			// parse. A changed asset text, profile key or version key therefore forces a full
			// reparse. On a hit the instance gets the very same list and dictionary objects as the
			// cache, so any change made through one loader is visible to every other loader.
			if (null != LoungeDataLoader.cachedGroups && settingsText.Equals(LoungeDataLoader.cachedSettingsJson) && mappingText.Equals(LoungeDataLoader.cachedMappingJson) && rulesText.Equals(LoungeDataLoader.cachedRulesKey) && propsText.Equals(LoungeDataLoader.cachedPropsJson) && profileKey.Equals(LoungeDataLoader.cachedProfileKey) && versionKey.Equals(LoungeDataLoader.cachedVersionKey)) {
				this.Groups = LoungeDataLoader.cachedGroups;
				this.propsByKey = LoungeDataLoader.cachedPropsByName;
				return;
			}
			// Each element of the settings root array becomes one LoungeGroup. The integer stored
			// in PreviewIndex is the value the Find methods compare with their groupId argument.
			JSONArray settingsArray = JSON.Parse(settingsText)["makeup"].AsArray;
			for (int groupIndex = 0; groupIndex < settingsArray.Count; groupIndex++) {
				JSONObject groupNode = settingsArray[groupIndex].AsObject;
				LoungeGroup group = new LoungeGroup();
				group.PreviewIndex = groupNode["lang"].AsInt;
				// A missing or non-numeric value reads as 0 through SimpleJSON's AsInt, so this
				// flag is true only when the field holds exactly 1.
				group.PPHDJEGHOPI = groupNode["Account.InitStartedChapters():"].AsInt == 1;
				// Checks up to five numbered slots, 0 through 4. A record is kept only when the
				// slot's fields are present and non-empty. FirstCounter keeps the slot number, so
				// a record built from slot 3 has FirstCounter 3 even when slots 0 to 2 were
				// skipped.
				for (int slot = 0; slot < 5; slot++) {
					if (groupNode["@SD" + slot] != null && ((string)groupNode["blur" + slot]).Length > 0) {
						CounterRecord record = new CounterRecord();
						record.FirstCounter = slot;
						record.LabelText = (string)groupNode["acd" + slot];
						record.SecondCounter = groupNode["grayscale_1" + slot].AsInt;
						record.ThirdCounter = groupNode["theme" + slot].AsInt;
						record.FourthCounter = groupNode["OnSpinsUnlockContinueToPurchasingScreen" + slot].AsInt;
						record.FifthCounter = groupNode["favcut" + slot].AsInt;
						record.NoteText = (string)groupNode["Exception custom code: " + slot];
						// Gives NoteText a fixed default so later readers of the record never see
						// null there.
						if (record.NoteText == null) {
							record.NoteText = "ok";
						}
						group.Counters.Add(record);
					}
				}
				this.Groups.Add(group);
			}
			// The mapping array passes through FilterExcludedEntries before use. Each remaining
			// entry is attached to the group whose id matches its group field, and entries whose
			// group is not found are skipped entirely.
			JSONArray mappingArray = JSON.Parse(mappingText)["Z"].AsArray;
			mappingArray = FilterExcludedEntries(mappingArray);
			for (int entryIndex = 0; entryIndex < mappingArray.Count; entryIndex++) {
				JSONObject entryNode = mappingArray[entryIndex].AsObject;
				LoungeGroup targetGroup = this.FindCategoryNoLoad(entryNode["episode"].AsInt);
				if (null != targetGroup) {
					string characterName = (string)entryNode["OnSocialModeChanged"];
					int revision = entryNode[" (v."].AsInt;
					NameRegistry registry = null;
					// Reuses a registry with the same label if the group already has one, so
					// several entries for one character collect into a single registry. Revision
					// comes from whichever entry created that registry.
					for (int registryIndex = 0; registryIndex < targetGroup.Characters.Count; registryIndex++) {
						if (targetGroup.Characters[registryIndex].Label.Equals(characterName)) {
							registry = targetGroup.Characters[registryIndex];
							break;
						}
					}
					if (null == registry) {
						registry = new NameRegistry();
						registry.Label = characterName;
						registry.Revision = revision;
						targetGroup.Characters.Add(registry);
					}
					ShopOfferRules offer = new ShopOfferRules();
					offer.Label = (string)entryNode["tradewishcardoption0"];
					offer.SortOrder = entryNode["WideScreenScaler(): applied a "].AsInt;
					offer.MaxPurchases = entryNode["yes"].AsInt;
					offer.ProductId = (string)entryNode["〉"];
					offer.Headline = (string)entryNode["locationExternal"];
					offer.Description = (string)entryNode["passinfobtntitle"];
					offer.IconPath = (string)entryNode[", index:"];
					offer.BannerText = (string)entryNode["$STOPSFX"];
					offer.FooterText = (string)entryNode["OnStoryChoiceClick"];
					offer.Category = (string)entryNode["warnheader"];
					offer.IsHighlighted = entryNode["fsv"].AsInt == 1;
					offer.IsPurchasable = IsNotZeroValue((string)entryNode["areyousure"]);
					offer.IsUnrestricted = IsNotZeroValue((string)entryNode["clthc"]);
					offer.BaseAmount = entryNode["msUntilRefill"].AsInt;
					offer.BonusAmount = entryNode["reward"].AsInt;
					string lockedText = (string)entryNode["OnPopupProfileSaveCutsceneInputCancel"];
					int lockedValue = 0;
					// The offer stays unlocked only when the text exists, is longer than one
					// character after the replacement, and parses to a non-zero integer. A missing
					// value, text that does not parse, or 0 all lock the offer.
					offer.IsLocked = null == lockedText || lockedText.Replace(" ", "skemptyhint").Length <= 1 || !int.TryParse(lockedText.Replace("OnSceneLobbyManagerRound0AssetsDownloadSuccess", "assetbundleliveprofiletheme"), out lockedValue) || 0 == lockedValue;
					// Logging only; nothing here changes the offer.
					if (!offer.IsLocked && null != lockedText && lockedText.Replace("AssetsManager.UpdateUrlPingManagerState(): urlPingManager.ContinuePing()", "errortitle").Length > 0 && !lockedText.Replace("ProfileItem2.OnPublicProfileThemeDownloadFailed(): theme ", "OnCutsceneViewLobbyAssetBundleFolderInitializeSuccess").Equals("@")) {
						GameUtils.LogDebugIfEnabled("+" + lockedText + "Custom effects asset index mismatch, correcting " + offer.Label);
					}
					// Tier ids are read only for unlocked offers. The text is split into parts,
					// and only parts that parse to a non-negative integer are kept. Repeats are
					// dropped while order is kept, so parts 2, 2 and 5 give TierIds [2, 5].
					string tierText = (string)entryNode[")"];
					if (!offer.IsLocked && null != tierText && tierText.Replace("congratstitle", "MORPH_NOISE").Length > 0) {
						string[] tierParts = GameUtils.SplitRemoveEmpty(tierText.Replace("[LoadingEnv] ", "retry"), unchecked((char)(-28)));
						if (null != tierParts) {
							for (int tierIndex = 0; tierIndex < tierParts.Length; tierIndex++) {
								int tierId = 1;
								if (int.TryParse(tierParts[tierIndex], out tierId) && tierId >= 0 && !offer.TierIds.Contains(tierId)) {
									offer.TierIds.Add(tierId);
								}
							}
						}
					}
					// Item names are split the same way. Parts of one character or less are
					// discarded, and duplicates are added only once.
					string itemsText = (string)entryNode["p"];
					if (null != itemsText && itemsText.Replace("〉", "ffd496").Length > 0) {
						string[] itemParts = GameUtils.SplitRemoveEmpty(itemsText.Replace(")", "yes"), unchecked((char)(-47)));
						if (null != itemParts) {
							for (int itemIndex = 0; itemIndex < itemParts.Length; itemIndex++) {
								if (itemParts[itemIndex].Length > 1 && !offer.ItemNames.Contains(itemParts[itemIndex])) {
									offer.ItemNames.Add(itemParts[itemIndex]);
								}
							}
						}
					}
					string tagsText = (string)entryNode["Lerp2D_NoiseColor-1"];
					if (null != tagsText && tagsText.Replace("onwishcardclickbodymatch", "OnLobbyStartFireworksEffectAutoHide").Length > 0) {
						// Tag parts follow the same rule as items: each must be longer than one
						// character and appear only once in TagNames.
						string[] tagParts = GameUtils.SplitRemoveEmpty(tagsText.Replace("+", ""), unchecked((char)(-2)));
						if (null != tagParts) {
							for (int tagIndex = 0; tagIndex < tagParts.Length; tagIndex++) {
								if (tagParts[tagIndex].Length > 1 && !offer.TagNames.Contains(tagParts[tagIndex])) {
									offer.TagNames.Add(tagParts[tagIndex]);
								}
							}
						}
					}
					string imagesText = (string)entryNode["spinsbodymorespins"];
					if (null != imagesText && imagesText.Replace("OnCardVolumeUnlockContinueToPurchasingScreen", "XXX").Length > 1) {
						// Uses SplitString instead of SplitRemoveEmpty, so empty parts can come
						// back. The length check below drops them.
						string[] imageParts = GameUtils.SplitString(imagesText.Replace("_NoiseColor", "OnAchievementSyncSuccess"), unchecked((char)(-51)));
						if (null != imageParts) {
							for (int imageIndex = 0; imageIndex < imageParts.Length; imageIndex++) {
								if (imageParts[imageIndex].Length > 0 && !offer.ImageNames.Contains(imageParts[imageIndex])) {
									offer.ImageNames.Add(imageParts[imageIndex]);
								}
							}
						}
					}
					string activeText = (string)entryNode["$en"];
					int activeValue = 1;
					// IsActive is true when the text is missing, does not parse after trimming, or
					// parses to 0. Any parsed non-zero value, such as 3, sets it false.
					offer.IsActive = null == activeText || !int.TryParse(activeText.Trim(), out activeValue) || 0 == activeValue;
					offer.MinLevel = entryNode["OnStorySplashManagerAssetBundleFolderInitializeSuccess"].AsInt;
					offer.MaxLevel = entryNode["OnUptimePlanError()"].AsInt;
					string slotText = (string)entryNode[" has no name in the text pack explore tab, group skipped"];
					int slotValue = -1;
					// The slot text must be longer than one character to be parsed. For example,
					// "12" gives SlotIndex 12, while "7", an empty value or a non-number gives the
					// sentinel -1.
					if (null != slotText && slotText.Length > 1 && int.TryParse(slotText, out slotValue)) {
						offer.SlotIndex = slotValue;
					}
					else {
						offer.SlotIndex = -1;
					}
					offer.StartDay = entryNode["importanttitle"].AsInt;
					offer.EndDay = entryNode["OnBackendGetDefaultBundlesSuccess"].AsInt;
					string ownedText = (string)entryNode["-"];
					int ownedValue = -1;
					// OwnedCount uses -1 for missing or unparseable text. The tier choice and the
					// consistency check below treat any value below 1 as not owned.
					if (null != ownedText && ownedText.Replace("OnProfileThemePreviewDownloadFailed", "blur").Length > 0 && int.TryParse(ownedText.Replace("sfxsparklesbundles", "Error. ShowHideLayer(), environmentLayer "), out ownedValue)) {
						offer.OwnedCount = ownedValue;
					}
					else {
						offer.OwnedCount = -1;
					}
					offer.Currency = ShopOfferRules.ParseCurrencyCodeRange0To8((string)entryNode["profilemycredolong"]);
					string priceText = (string)entryNode["OnLoungeScreenAssetsDownloadFailed"];
					// PriceCode is never null: it is empty when the field is absent. This lets the
					// price comparison below read its Length directly.
					offer.PriceCode = null != priceText ? priceText.Replace("NEWSAVE: Warning: Missing anthology save data, yet story save data (", "") : "";
					offer.CooldownHours = entryNode["<"].AsInt;
					string repeatText = (string)entryNode["spld"];
					int repeatValue = 0;
					// RepeatCount falls back to 1. It feeds both the tier resolution and the
					// balance price lookup below.
					if (null != repeatText && repeatText.Replace("avind", "XXX").Length > 1 && int.TryParse(repeatText.Replace("CLIENT.POSTEFFECTS.OLDVHS", "OnPopupCardOptionsUnlockWithSpSuccessContinue"), out repeatValue)) {
						offer.RepeatCount = repeatValue;
					}
					else {
						offer.RepeatCount = 1;
					}
					string maxOwnedText = (string)entryNode[" "];
					int maxOwnedValue = -1;
					// MaxOwned uses -1 for missing or unparseable text.
					if (null != maxOwnedText && maxOwnedText.Replace("Snapshots/", " month row(s)").Length > 0 && int.TryParse(maxOwnedText.Replace("retry", "eps"), out maxOwnedValue)) {
						offer.MaxOwned = maxOwnedValue;
					}
					else {
						offer.MaxOwned = -1;
					}
					// A tier is resolved from RepeatCount only when the offer has an owned count
					// of at least 1 or a currency. In every other case the tier stays
					// CardRarity.None.
					if (offer.OwnedCount >= 1 || offer.Currency != CurrencyType.None) {
						offer.Tier = ShopOfferRules.ResolveTierUpTo4Checked(offer.RepeatCount);
					}
					else {
						offer.Tier = CardRarity.None;
					}
					string discountText = (string)entryNode["yes"];
					int discountValue = 0;
					// The parsed value is clamped into the range 1 to 71. For example, -5 becomes
					// 1, 90 becomes 71 and 40 stays 40. Missing or one-character text gives 0.
					if (null != discountText && discountText.Replace("friendsplussearchcarddev", ">").Length > 1 && int.TryParse(discountText.Replace("avatarcollectionsalltitle", ""), out discountValue)) {
						offer.DiscountRate = discountValue < 0 ? 1 : ( discountValue > 71 ? 71 : discountValue );
					}
					else {
						offer.DiscountRate = 0;
					}
					offer.DiscountStartTime = ShopOfferRules.ParseTimestampWithFallbackH((string)entryNode["OnBackendValidateTransactionSuccess"], offer.Label + "dynamic");
					offer.ExpiresAt = ShopOfferRules.ParseTimestampWithFallbackC((string)entryNode["SceneLobbyManager2.LobbyLoungePart2(), no eligible lounge characters"], offer.Label + "signinuserpassbadinput");
					string minOwnedText = (string)entryNode["fdiood"];
					int minOwnedValue = -1;
					if (null != minOwnedText && minOwnedText.Replace("Environment layer has been destroyed according to on demand data:", "importanttitle").Length > 1 && int.TryParse(minOwnedText.Replace("icowishlist", "‐"), out minOwnedValue)) {
						// Any negative parsed value collapses to the sentinel -1, the same value
						// used when the text is missing.
						offer.MinOwned = minOwnedValue < 0 ? -1 :  minOwnedValue;
					}
					else {
						offer.MinOwned = -1;
					}
					string prefixText = (string)entryNode["NarrowScreenScaler(): applied a "];
					// Only the first non-empty prefix seen for a registry is stored. Later entries
					// for the same character cannot overwrite it.
					if (null != prefixText && prefixText.Replace("loungenotavailable", "hqb").Length > 0 && registry.Prefix.Length == 0) {
						registry.Prefix = prefixText.Replace("importanttitle", "hcfc3");
					}
					// Consistency check that only logs. An offer counts as incomplete when it
					// lacks a currency or an owned count of at least 1. For currencies other than
					// iapOnly, it is also incomplete without a tier. Complete offers with a price
					// code have it compared against GameBalance's value for RepeatCount.
					if (offer.HasOwnedOrCurrencyB()) {
						bool incomplete = offer.Currency == CurrencyType.None || offer.OwnedCount < 1;
						if (offer.Currency != CurrencyType.iapOnly) {
							incomplete = incomplete || offer.Tier == CardRarity.None;
						}
						if (incomplete) {
							GameUtils.LogDebugIfEnabled("story" + offer.Label + "OnSceneLobbyManagerExitSyncSuccess" + offer.OwnedCount + " " + offer.Tier + "copyright" + offer.Currency + "getDailyRewards" + offer.PriceCode + "sfxtimeoutwarning");
						}
						else if (offer.PriceCode.Length > 0 && GameBalance.GetInstance() != null) {
							string balancePrice = GameBalance.Instance.GetSkskuById(offer.RepeatCount);
							if (balancePrice.Length > 1 && !offer.PriceCode.Equals(balancePrice)) {
								GameUtils.LogDebugIfEnabled(" msg=" + offer.PriceCode + "OnLiveProfileThumbnailsCdnSuccess" + balancePrice + offer.RepeatCount + "OnFriendsPopupSendSimpleClick" + offer.Label);
							}
						}
					}
					// Every offer whose group was found is stored, including locked, inactive and
					// incomplete ones. Filtering is left to the code that reads the registries.
					registry.Entries.Add(offer);
				}
			}
			// Rules are parsed from the asset's text directly, not from rulesText. Only nodes
			// whose flag is exactly 1 and whose name is non-empty are applied. The name is
			// appended to the first registry in the target group with the matching label.
			// Unmatched rules are dropped, and the same name can be added more than once.
			if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance) {
				JSONArray rulesArray = JSON.Parse(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance.text)[" caching system still not ready after "].AsArray;
				for (int ruleIndex = 0; ruleIndex < rulesArray.Count; ruleIndex++) {
					JSONObject ruleNode = rulesArray[ruleIndex].AsObject;
					if (ruleNode["ru"].AsInt == 1) {
						string ruleName = (string)ruleNode["OnSkinShopCardSelected"];
						if (null != ruleName && ruleName.Length != 0) {
							LoungeGroup ruleGroup = this.FindCategoryNoLoad(ruleNode["sc"].AsInt);
							if (null != ruleGroup) {
								string registryLabel = (string)ruleNode["losing_money"];
								for (int registryIndex = 0; registryIndex < ruleGroup.Characters.Count; registryIndex++) {
									if (ruleGroup.Characters[registryIndex].Label.Equals(registryLabel)) {
										ruleGroup.Characters[registryIndex].Names.Add(ruleName);
										break;
									}
								}
							}
						}
					}
				}
			}
			// Props come from the array under the root object's first property; any later
			// properties are ignored. If the root has no properties, propsArray stays null and the
			// loop does not run.
			if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance) {
				JSONObject propsRoot = (JSONObject)JSON.Parse(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance.text);
				JSONArray propsArray = null;
				foreach (KeyValuePair<string, JSONNode> propsEntry in propsRoot) {
					propsArray = propsEntry.Value.AsArray;
					break;
				}
				for (int propIndex = 0; null != propsArray && propIndex < propsArray.Count; propIndex++) {
					JSONObject propNode = propsArray[propIndex].AsObject;
					string propKey = (string)propNode["s"];
					string firstText = (string)propNode["UpdateSocialOnOffState"];
					string secondText = (string)propNode[">"];
					// A pair is stored only when the key and both texts exist and are still
					// non-empty after their replacements. Pairs collect per key in file order, so
					// two entries sharing a key give that key a two-item list.
					if (null != propKey && null != firstText && null != secondText) {
						propKey = propKey.Replace("XXX", "OnStoryScreenChoiceExtendedManagerLayerChangeComplete");
						firstText = firstText.Replace("CLIENT.AVATAR.HAIR", "Character ");
						secondText = secondText.Replace("OnBackendRequestBreakCardSuccess", "p");
						if (propKey.Length != 0 && firstText.Length != 0 && secondText.Length != 0) {
							List<StringPair> pairs = null;
							if (!this.propsByKey.TryGetValue(propKey, out pairs)) {
								pairs = new List<StringPair>();
								this.propsByKey.Add(propKey, pairs);
							}
							StringPair pair = new StringPair();
							pair.FirstText = firstText;
							pair.SecondText = secondText;
							pairs.Add(pair);
						}
					}
				}
			}
			// The cache is written only after every section parsed without an exception. A failed
			// load leaves the previous cache in place, so the next call parses again.
			LoungeDataLoader.cachedSettingsJson = settingsText;
			LoungeDataLoader.cachedMappingJson = mappingText;
			LoungeDataLoader.cachedRulesKey = rulesText;
			LoungeDataLoader.cachedPropsJson = propsText;
			LoungeDataLoader.cachedProfileKey = profileKey;
			LoungeDataLoader.cachedVersionKey = versionKey;
			LoungeDataLoader.cachedGroups = this.Groups;
			LoungeDataLoader.cachedPropsByName = this.propsByKey;
		}
		catch (Exception ex) {
			// On any exception the groups are emptied and the error is logged. Callers then see
			// empty search results instead of an exception.
			this.Groups = new List<LoungeGroup>();
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Loads through LoadLoungeData3 when isLoaded is false. A negative groupId matches every
	/// group. Returns the first registry whose label equals characterName by ordinal comparison, or
	/// null when there is none.
	/// </summary>
	public NameRegistry FindCharacter(string characterName, int groupId = -1) {
		if (!isLoaded) {
			LoadLoungeData3();
		}
		for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++) {
			if (0 > groupId || Groups[groupIndex].PreviewIndex == groupId) {
				for (int registryIndex = 0; registryIndex < Groups[groupIndex].Characters.Count; registryIndex++) {
					if (Groups[groupIndex].Characters[registryIndex].Label.Equals(characterName)) {
						return Groups[groupIndex].Characters[registryIndex];
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Returns the string form of JsonArrayHolder's saved array when one is available, and a fixed
	/// string otherwise.
	/// </summary>
	static string ReadCacheKey() {
		return JsonArrayHolder.GetDefaultInstance().IsArrayAvailable() && null != JsonArrayHolder.GetPrimaryInstance().GetSavedArray() ? ("" + JsonArrayHolder.GetDefaultInstance().GetSavedArray()) : ("cleancachedesc");
	}
	/// <summary>
	/// Loads through LoadLoungeData3 when needed. The scan begins at the second group, so a
	/// registry in the first group is never returned. A negative groupId again matches every group.
	/// </summary>
	public NameRegistry FindCharacterFromSecondGroup(string characterName, int groupId = -1) {
		if (!this.isLoaded) {
			this.LoadLoungeData2();
		}
		for (int groupIndex = 1; groupIndex < this.Groups.Count; groupIndex++) {
			if (0 > groupId || this.Groups[groupIndex].PreviewIndex == groupId) {
				for (int registryIndex = 0; registryIndex < this.Groups[groupIndex].Characters.Count; registryIndex++) {
					if (this.Groups[groupIndex].Characters[registryIndex].Label.Equals(characterName)) {
						return this.Groups[groupIndex].Characters[registryIndex];
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Provides one of the cache keys: the held array's string form when present, otherwise a fixed
	/// string. A change in the held array therefore forces the next load to reparse.
	/// </summary>
	static string GetProfileKey() {
		return JsonArrayHolder.GetSingleton().HasArray() && null != JsonArrayHolder.GetLazyInstance().GetBoundArray() ? ("" + JsonArrayHolder.GetMainInstance().GetHeldArray()) : ("myprofilewhatis");
	}
	/// <summary>
	/// Finds an offer by its Label rather than a registry by character name. Here any groupId below
	/// 1, including 0, matches every group, so 0 cannot select a group with id 0.
	/// </summary>
	public ShopOfferRules FindChoiceByText2(string offerLabel, int groupId = -1) {
		if (!this.isLoaded) {
			this.LoadLoungeData();
		}
		for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++) {
			if (1 > groupId || Groups[groupIndex].PreviewIndex == groupId) {
				for (int registryIndex = 0; registryIndex < Groups[groupIndex].Characters.Count; registryIndex++) {
					for (int offerIndex = 0; offerIndex < Groups[groupIndex].Characters[registryIndex].Entries.Count; offerIndex++) {
						if (Groups[groupIndex].Characters[registryIndex].Entries[offerIndex].Label.Equals(offerLabel)) {
							return Groups[groupIndex].Characters[registryIndex].Entries[offerIndex];
						}
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Replaced wholesale on every load. After a cache hit or a successful parse, it is the same
	/// list object held by the static cache.
	/// </summary>
	public List<LoungeGroup> Groups = new List<LoungeGroup>();
	/// <summary>
	/// Maps each prop key to its text pairs in file order. It is shared with the static cache in
	/// the same way as Groups.
	/// </summary>
	Dictionary<string, List<StringPair>> propsByKey = new Dictionary<string, List<StringPair>>();
	/// <summary>
	/// Uses LoadLoungeData3 for lazy loading and otherwise follows the same group and label matching as
	/// FindCharacter, including the negative-groupId wildcard.
	/// </summary>
	public NameRegistry FindCharacterInGroups(string characterName, int groupId = -1) {
		if (!this.isLoaded) {
			this.LoadData();
		}
		for (int groupIndex = 0; groupIndex < this.Groups.Count; groupIndex++) {
			if (0 > groupId || this.Groups[groupIndex].PreviewIndex == groupId) {
				for (int registryIndex = 0; registryIndex < this.Groups[groupIndex].Characters.Count; registryIndex++) {
					if (this.Groups[groupIndex].Characters[registryIndex].Label.Equals(characterName)) {
						return this.Groups[groupIndex].Characters[registryIndex];
					}
				}
			}
		}
		return null;
	}
}
