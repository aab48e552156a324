/*
 * Builds the lounge model from bundled JSON: a settings table makes one LoungeGroup per anthology,
 * a mapping table adds characters and their shop entries to those groups, a rules table adds extra
 * ids to characters, and a props table fills a lookup keyed by prop id. LoadLoungeData3 must run
 * before any lookup; each public lookup checks isLoaded and loads on first use. The parsed Groups
 * list and props dictionary are cached together with the six source texts, and a later load that
 * sees identical texts reuses the cached objects instead of parsing again. Shop rows are checked
 * while parsing, but problems are only logged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// parsing the love interests group and his character to the relevant json mapping file
/// </summary>
public partial class LoungeDataLoader
{
	/// <summary>
	/// Fills Groups and propsByKey, either from the cache or by parsing the four tables in order:
	/// settings, mapping, rules, then props. The order matters because mapping rows attach to
	/// groups made from settings, and rules attach to characters made from mapping rows.
	/// </summary>
	private void LoadLoungeData3 ()
	{
		// Set before anything can fail, so an early return or a caught exception still counts as
		// loaded, and the isLoaded checks in the lookups do not trigger another load.
		isLoaded = true;

		// Fresh containers are made on every call, so a missing table or a parse error leaves
		// empty data rather than the previous load's data, unless the cache is hit.
		Groups = new List<LoungeGroup> ();
		propsByKey = new Dictionary<string, List<StringPair>> ();

		try {
			// Without the settings or mapping table there is nothing to build, so the method stops
			// here with empty Groups and propsByKey and stores nothing in the cache.
			if (null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance ||
			    null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance) {
				return;
			}

			string loveInterestLoungeSettingsJsonText = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance);
			string loveInterestLoungeMappingJsonText = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance);
			string loveInterestLoungeMappingRulesJsonText = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance);
			string loveInterestLoungePropsJsonText = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance);
			// The strings from GetProfileKey and BuildLanguageKey are not parsed here; they only take
			// part in the cache comparison below, so a change in either forces a full reparse.
			string loveInterestLoungeSkuCatalogJsonText = GetProfileKey ();
			string loveInterestLoungeShopConfigJsonText = BuildLanguageKey ();

			// the cached result stays valid only while none of the six sources changed
			if (null != cachedGroups && loveInterestLoungeSettingsJsonText.Equals (cachedSettingsJson) && loveInterestLoungeMappingJsonText.Equals (cachedMappingJson) && loveInterestLoungeMappingRulesJsonText.Equals (cachedRulesKey) && loveInterestLoungePropsJsonText.Equals (cachedPropsJson) && loveInterestLoungeSkuCatalogJsonText.Equals (cachedProfileKey) && loveInterestLoungeShopConfigJsonText.Equals (cachedVersionKey)) {
				// The cached objects are reused, not copied, so Groups and cachedGroups are then
				// the same list instance.
				Groups = cachedGroups;
				propsByKey = cachedPropsByName;
				return;
			}

			// parse loveInterestsLoungeSettingsJsonText
			JSONArray loveInterestLoungeSettingsJsonArray = JSON.Parse(loveInterestLoungeSettingsJsonText)["loveInterestsLoungeSettingsBalance"].AsArray;
			// Each settings row becomes one group. Its aind value is stored as PreviewIndex, which
			// the lookups compare against an anthology index, and isa equal to 1 marks it as the
			// default.
			for (int i = 0; i < loveInterestLoungeSettingsJsonArray.Count; i++) {
				JSONObject loveInterestLoungeSettingsJsonObject = loveInterestLoungeSettingsJsonArray [i].AsObject;

				LoungeGroup item = new LoungeGroup ();
				item.PreviewIndex = loveInterestLoungeSettingsJsonObject ["aind"].AsInt;
				item.IsDefault = (loveInterestLoungeSettingsJsonObject ["isa"].AsInt == 1);
				// Every row has three environment slots, 0 to 2. A slot becomes a CounterRecord
				// only when its env cell is present and non-empty. For example, env0 = "a", env1 =
				// "", env2 = "b" gives two records with FirstCounter 0 and 2, so FirstCounter
				// keeps the slot number even when earlier slots are skipped.
				for (int j = 0; j < 3; j++) {
					if (loveInterestLoungeSettingsJsonObject ["env" + j.ToString ()] != null && ((string)loveInterestLoungeSettingsJsonObject ["env" + j.ToString ()]).Length > 0) {
						CounterRecord loveInterestLoungeEnvironmentSettingMapping = new CounterRecord ();
						loveInterestLoungeEnvironmentSettingMapping.FirstCounter = j;
						loveInterestLoungeEnvironmentSettingMapping.LabelText = (string)loveInterestLoungeSettingsJsonObject ["env" + j.ToString ()];
						loveInterestLoungeEnvironmentSettingMapping.SecondCounter = loveInterestLoungeSettingsJsonObject ["eps" + j.ToString ()].AsInt;
						loveInterestLoungeEnvironmentSettingMapping.ThirdCounter = loveInterestLoungeSettingsJsonObject ["epi" + j.ToString ()].AsInt;
						loveInterestLoungeEnvironmentSettingMapping.FourthCounter = loveInterestLoungeSettingsJsonObject ["mps" + j.ToString ()].AsInt;
						loveInterestLoungeEnvironmentSettingMapping.FifthCounter = loveInterestLoungeSettingsJsonObject ["mpi" + j.ToString ()].AsInt;
						loveInterestLoungeEnvironmentSettingMapping.NoteText = (string)loveInterestLoungeSettingsJsonObject ["mid" + j.ToString ()];
						// An absent mid cell casts to null; the empty string is stored instead, so
						// NoteText is never null.
						if (null == loveInterestLoungeEnvironmentSettingMapping.NoteText) {
							loveInterestLoungeEnvironmentSettingMapping.NoteText = "";
						}
						item.Records.Add (loveInterestLoungeEnvironmentSettingMapping);
					}
				}

				Groups.Add (item);
			}

			// parse loveInterestsLoungeMappingJsonText
			JSONArray loveInterestLoungeMappingJsonArray = JSON.Parse(loveInterestLoungeMappingJsonText)["loveInterestsLoungeMappingBalance"].AsArray;
			// Rows are read only after FilterExcludedEntries returns its result, so any row it drops
			// never reaches a group.
			loveInterestLoungeMappingJsonArray = FilterExcludedEntries (loveInterestLoungeMappingJsonArray);
			for (int i = 0; i < loveInterestLoungeMappingJsonArray.Count; i++) {
				JSONObject loveInterestLoungeMappingJsonObject = loveInterestLoungeMappingJsonArray [i].AsObject;

				// A mapping row attaches to the group that FindGroupById2 returns for its aind;
				// when that returns null the whole row is dropped without a log.
				LoungeGroup item = FindGroupById2 (loveInterestLoungeMappingJsonObject ["aind"].AsInt);
				if (item != null) {
					string loveInterestId = (string)loveInterestLoungeMappingJsonObject ["oid"];
					int generationIndex = loveInterestLoungeMappingJsonObject ["wind"].AsInt;

					NameRegistry loveInterestLoungeMappingPerLoveInterest = null;
					// Characters are matched by oid inside the group. The first row for an oid
					// creates the NameRegistry and sets its Revision from that row's wind, and the
					// wind value on later rows for the same oid is ignored.
					for (int k = 0; k < item.Members.Count; k++) {
						if (item.Members [k].Label.Equals (loveInterestId)) {
							loveInterestLoungeMappingPerLoveInterest = item.Members [k];
							break;
						}
					}
					if (null == loveInterestLoungeMappingPerLoveInterest) {
						loveInterestLoungeMappingPerLoveInterest = new NameRegistry ();
						loveInterestLoungeMappingPerLoveInterest.Label = loveInterestId;
						loveInterestLoungeMappingPerLoveInterest.Revision = generationIndex;

						item.Members.Add (loveInterestLoungeMappingPerLoveInterest);
					}

					ShopOfferRules loveInterestLoungeMapping = new ShopOfferRules ();
					loveInterestLoungeMapping.Label = ((string)loveInterestLoungeMappingJsonObject ["id"]);
					loveInterestLoungeMapping.SortOrder = loveInterestLoungeMappingJsonObject ["sind"].AsInt;
					loveInterestLoungeMapping.MaxPurchases = loveInterestLoungeMappingJsonObject ["cind"].AsInt;
					loveInterestLoungeMapping.ProductId = ((string)loveInterestLoungeMappingJsonObject ["cost"]);
					loveInterestLoungeMapping.Headline = ((string)loveInterestLoungeMappingJsonObject ["cid"]);
					loveInterestLoungeMapping.Description = ((string)loveInterestLoungeMappingJsonObject ["tkn"]);
					loveInterestLoungeMapping.IconPath = ((string)loveInterestLoungeMappingJsonObject ["varCondition"]);
					loveInterestLoungeMapping.BannerText = ((string)loveInterestLoungeMappingJsonObject ["varConditionValue"]);
					loveInterestLoungeMapping.FooterText = ((string)loveInterestLoungeMappingJsonObject ["varConditionNot"]);
					loveInterestLoungeMapping.Category = ((string)loveInterestLoungeMappingJsonObject ["varConditionNotValue"]);
					loveInterestLoungeMapping.IsHighlighted = loveInterestLoungeMappingJsonObject ["rs"].AsInt == 1;
					// isa and acb are read as text and passed through IsNotZeroValue, while rs is
					// compared as an integer against 1.
					loveInterestLoungeMapping.IsPurchasable = IsNotZeroValue ((string)loveInterestLoungeMappingJsonObject ["isa"]);
					loveInterestLoungeMapping.IsUnrestricted = IsNotZeroValue ((string)loveInterestLoungeMappingJsonObject ["acb"]);
					loveInterestLoungeMapping.BaseAmount = loveInterestLoungeMappingJsonObject ["eps"].AsInt;
					loveInterestLoungeMapping.BonusAmount = loveInterestLoungeMappingJsonObject ["epi"].AsInt;
					string animationOffRawText = (string)loveInterestLoungeMappingJsonObject ["animoff"];
					int animationOffValue = 0;
					// Spaces are removed before parsing, so " 1 " locks the entry. Only the exact
					// value 1 sets IsLocked; blank or missing cells leave it false.
					loveInterestLoungeMapping.IsLocked = (animationOffRawText != null && animationOffRawText.Replace (" ", "").Length > 0 &&
						int.TryParse (animationOffRawText.Replace (" ", ""), out animationOffValue) && animationOffValue == 1);
					// A cell that is neither blank, 0 nor 1 (for example "2" or "yes") leaves
					// IsLocked false and is logged, so the mistake is visible without blocking the
					// row.
					if (!loveInterestLoungeMapping.IsLocked && animationOffRawText != null && animationOffRawText.Replace (" ", "").Length > 0 && !animationOffRawText.Replace (" ", "").Equals ("0")) {
						GameUtils.LogDebugIfEnabled ("LoveInterestLoungeMapping - animoff cell '" + animationOffRawText + "' is not 0 / 1, the npc animations stay ON: " + loveInterestLoungeMapping.Label);
					}
					string npcAnimId = (string)loveInterestLoungeMappingJsonObject ["npcanim"];
					// The npcanim list is only read for entries that are not locked. Items must
					// parse to an integer of at least 1 and are kept once, in first-seen order.
					// For example, "3, 1,3,0,x" gives TierIds [3, 1].
					if (!loveInterestLoungeMapping.IsLocked && npcAnimId != null && npcAnimId.Replace (" ", "").Length > 0) {
						string[] npcAnimIdArr = GameUtils.SplitString (npcAnimId.Replace (" ", ""), ',');
						if (null != npcAnimIdArr) {
							for (int y = 0; y < npcAnimIdArr.Length; y++) {
								int npcAnimIdValue = 0;
								if (int.TryParse (npcAnimIdArr [y], out npcAnimIdValue) && npcAnimIdValue >= 1 && !loveInterestLoungeMapping.TierIds.Contains (npcAnimIdValue)) {
									loveInterestLoungeMapping.TierIds.Add (npcAnimIdValue);
								}
							}
						}
					}
					// The propon, proponru and propoff cells share one pattern: spaces are
					// stripped, the text is split on commas, empty pieces are skipped, and
					// duplicates are dropped. They fill ItemNames, TagNames and ImageNames in that
					// order. For example, "a,,b,a" gives [a, b].
					string propOnRawText = (string)loveInterestLoungeMappingJsonObject ["propon"];
					if (null != propOnRawText && propOnRawText.Replace (" ", "").Length > 0) {
						string[] propIdArr = GameUtils.SplitString (propOnRawText.Replace (" ", ""), ',');
						if (null != propIdArr) {
							for (int y = 0; y < propIdArr.Length; y++) {
								if (propIdArr [y].Length > 0 && !loveInterestLoungeMapping.ItemNames.Contains (propIdArr [y])) {
									loveInterestLoungeMapping.ItemNames.Add (propIdArr [y]);
								}
							}
						}
					}
					string propOnRuRawText = (string)loveInterestLoungeMappingJsonObject ["proponru"];
					if (null != propOnRuRawText && propOnRuRawText.Replace (" ", "").Length > 0) {
						string[] propOnRuIdArr = GameUtils.SplitString (propOnRuRawText.Replace (" ", ""), ',');
						if (null != propOnRuIdArr) {
							for (int y = 0; y < propOnRuIdArr.Length; y++) {
								if (propOnRuIdArr [y].Length > 0 && !loveInterestLoungeMapping.TagNames.Contains (propOnRuIdArr [y])) {
									loveInterestLoungeMapping.TagNames.Add (propOnRuIdArr [y]);
								}
							}
						}
					}
					string propOffRawText = (string)loveInterestLoungeMappingJsonObject ["propoff"];
					if (null != propOffRawText && propOffRawText.Replace (" ", "").Length > 0) {
						string[] propIdArr = GameUtils.SplitString (propOffRawText.Replace (" ", ""), ',');
						if (null != propIdArr) {
							for (int y = 0; y < propIdArr.Length; y++) {
								if (propIdArr [y].Length > 0 && !loveInterestLoungeMapping.ImageNames.Contains (propIdArr [y])) {
									loveInterestLoungeMapping.ImageNames.Add (propIdArr [y]);
								}
							}
						}
					}
					string liReqRawText = (string)loveInterestLoungeMappingJsonObject ["lireq"];
					int liReqValue = 0;
					// This uses Trim rather than removing every space, so only surrounding
					// whitespace is ignored. IsActive is true only when the cell parses to exactly
					// 1.
					loveInterestLoungeMapping.IsActive = (liReqRawText != null && int.TryParse (liReqRawText.Trim (), out liReqValue) && 1 == liReqValue);
					loveInterestLoungeMapping.MinLevel = loveInterestLoungeMappingJsonObject ["sindp"].AsInt;
					loveInterestLoungeMapping.MaxLevel = loveInterestLoungeMappingJsonObject ["cindp"].AsInt;
					string bonusMomentsRawText = (string)loveInterestLoungeMappingJsonObject ["bns"];
					int bonusMomentsValue = -1;
					// A missing, empty or non-numeric bns cell gives SlotIndex -1.
					if (bonusMomentsRawText != null && bonusMomentsRawText.Length > 0 && int.TryParse (bonusMomentsRawText, out bonusMomentsValue)) {
						loveInterestLoungeMapping.SlotIndex = bonusMomentsValue;
					} else {
						loveInterestLoungeMapping.SlotIndex = -1;
					}
					loveInterestLoungeMapping.StartDay = loveInterestLoungeMappingJsonObject ["sindbns"].AsInt;
					loveInterestLoungeMapping.EndDay = loveInterestLoungeMappingJsonObject ["cindbns"].AsInt;
					// The shopind cell becomes OwnedCount, with -1 when it is blank or not an
					// integer. FindMappingByShopIndex and the completeness check below both rely
					// on that -1.
					string stickerPackShopIdParseRawText = (string)loveInterestLoungeMappingJsonObject ["shopind"];
					int stickerPackShopIdParseOnlyInteger = -1;
					if (stickerPackShopIdParseRawText != null && stickerPackShopIdParseRawText.Replace (" ", "").Length > 0 &&
					    int.TryParse (stickerPackShopIdParseRawText.Replace (" ", ""), out stickerPackShopIdParseOnlyInteger)) {
						loveInterestLoungeMapping.OwnedCount = stickerPackShopIdParseOnlyInteger;
					} else {
						loveInterestLoungeMapping.OwnedCount = -1;
					}
					loveInterestLoungeMapping.Currency = ShopOfferRules.ParseCurrencyCodeFromShopCur ((string)loveInterestLoungeMappingJsonObject ["shopcur"]);
					string stickerPackLookupIdRawText = (string)loveInterestLoungeMappingJsonObject ["sku"];
					// PriceCode is never null: a missing sku becomes "". The check below reads
					// PriceCode.Length without a null test, so this default is needed.
					loveInterestLoungeMapping.PriceCode = null != stickerPackLookupIdRawText ? stickerPackLookupIdRawText.Replace (" ", "") : "";
					loveInterestLoungeMapping.CooldownHours = loveInterestLoungeMappingJsonObject ["minrev"].AsInt;
					string stickerPackShopIdRarityRawText = (string)loveInterestLoungeMappingJsonObject ["rar"];
					int stickerPackShopIdRarityOnlyInteger = 0;
					// rar defaults to 0 when it is blank or not an integer. This RepeatCount
					// drives both the tier below and the catalog product lookup.
					if (stickerPackShopIdRarityRawText != null && stickerPackShopIdRarityRawText.Replace (" ", "").Length > 0 &&
					    int.TryParse (stickerPackShopIdRarityRawText.Replace (" ", ""), out stickerPackShopIdRarityOnlyInteger)) {
						loveInterestLoungeMapping.RepeatCount = stickerPackShopIdRarityOnlyInteger;
					} else {
						loveInterestLoungeMapping.RepeatCount = 0;
					}
					string stickerPackShopSortingRawText = (string)loveInterestLoungeMappingJsonObject ["ord"];
					int stickerPackShopSortingOnlyInteger = -1;
					if (stickerPackShopSortingRawText != null && stickerPackShopSortingRawText.Replace (" ", "").Length > 0 &&
					    int.TryParse (stickerPackShopSortingRawText.Replace (" ", ""), out stickerPackShopSortingOnlyInteger)) {
						loveInterestLoungeMapping.MaxOwned = stickerPackShopSortingOnlyInteger;
					} else {
						loveInterestLoungeMapping.MaxOwned = -1;
					}
					// The tier is resolved from RepeatCount only for rows that carry some shop
					// data, meaning a shopind of 0 or more or a currency other than None. Rows
					// with neither keep CardRarity.None.
					if (loveInterestLoungeMapping.OwnedCount >= 0 || loveInterestLoungeMapping.Currency != CurrencyType.None) {
						loveInterestLoungeMapping.Tier = ShopOfferRules.ResolveTierUpTo4Checked (loveInterestLoungeMapping.RepeatCount);
					} else {
						loveInterestLoungeMapping.Tier = CardRarity.None;
					}
					string liDiscountRawText = (string)loveInterestLoungeMappingJsonObject ["disc"];
					int liDiscountValue = 0;
					if (liDiscountRawText != null && liDiscountRawText.Replace (" ", "").Length > 0 &&
					    int.TryParse (liDiscountRawText.Replace (" ", ""), out liDiscountValue)) {
						// The discount is clamped to 0..99. For example, 150 becomes 99, -5
						// becomes 0, and a blank or non-numeric cell gives 0.
						loveInterestLoungeMapping.DiscountRate = liDiscountValue < 0 ? 0 : (liDiscountValue > 99 ? 99 : liDiscountValue);
					} else {
						loveInterestLoungeMapping.DiscountRate = 0;
					}
					// The label plus the column name is passed along with each timestamp, so any
					// message from ParseUtcTimestampToUnix can name the row and the cell.
					loveInterestLoungeMapping.DiscountStartTime = ShopOfferRules.ParseUtcTimestampToUnix ((string)loveInterestLoungeMappingJsonObject ["discexp"], loveInterestLoungeMapping.Label + " discexp");
					loveInterestLoungeMapping.ExpiresAt = ShopOfferRules.ParseUtcTimestampToUnix ((string)loveInterestLoungeMappingJsonObject ["exp"], loveInterestLoungeMapping.Label + " exp");
					string liLevelEscortStoreBeloteonTierRawText = (string)loveInterestLoungeMappingJsonObject ["loff"];
					int liLevelEscortStoreBeloteonTierValue = -1;
					if (liLevelEscortStoreBeloteonTierRawText != null && liLevelEscortStoreBeloteonTierRawText.Replace (" ", "").Length > 0 &&
					    int.TryParse (liLevelEscortStoreBeloteonTierRawText.Replace (" ", ""), out liLevelEscortStoreBeloteonTierValue)) {
						// Any negative loff value collapses to -1, the same value used for a blank
						// or unreadable cell, so -1 is the only "unset" marker callers need to
						// test.
						loveInterestLoungeMapping.MinOwned = liLevelEscortStoreBeloteonTierValue < 0 ? -1 : liLevelEscortStoreBeloteonTierValue;
					} else {
						loveInterestLoungeMapping.MinOwned = -1;
					}
					string liTitleRawText = (string)loveInterestLoungeMappingJsonObject ["lititle"];
					// Only the first non-empty lititle seen for a character is kept, because later
					// rows find Prefix already filled. All spaces are removed, so "Ann Lee" is
					// stored as "AnnLee".
					if (liTitleRawText != null && liTitleRawText.Replace (" ", "").Length > 0 && loveInterestLoungeMappingPerLoveInterest.Prefix.Length == 0) {
						loveInterestLoungeMappingPerLoveInterest.Prefix = liTitleRawText.Replace (" ", "");
					}
					if (loveInterestLoungeMapping.HasAnyOwnership()) {
						// A row counts as incomplete when it lacks a currency or a shopind. Unless
						// the currency is iapOnly, a missing tier also makes it incomplete, so an
						// iapOnly row with rar 0 can still pass when its tier resolves to None.
						bool shopRowIncomplete = loveInterestLoungeMapping.Currency == CurrencyType.None || loveInterestLoungeMapping.OwnedCount < 0;
						if (loveInterestLoungeMapping.Currency != CurrencyType.iapOnly) {
							shopRowIncomplete = shopRowIncomplete || loveInterestLoungeMapping.Tier == CardRarity.None;
						}

						// Incomplete rows are logged but still added to the character below, so
						// they stay in the data with their partial shop fields.
						if (shopRowIncomplete) {
							GameUtils.LogDebugIfEnabled ("LoveInterestLoungeMapping - half-authored shop row, look not purchasable: " + loveInterestLoungeMapping.Label + " (shopind:" + loveInterestLoungeMapping.OwnedCount.ToString () + ", shopcost:" + loveInterestLoungeMapping.Tier.ToString () + ", shopcur:" + loveInterestLoungeMapping.Currency.ToString () + ", sku:'" + loveInterestLoungeMapping.PriceCode + "')");
						} else if (loveInterestLoungeMapping.PriceCode.Length > 0 && null != GameBalance.Instance) {
							// For a complete row with a sku, that sku is compared with the catalog
							// product for its rar. A mismatch is only logged when the catalog
							// returns more than one character, and the row is kept either way.
							string liCardShopPurchaseProductIdCatalog = GameBalance.Instance.GetSkskuById (loveInterestLoungeMapping.RepeatCount);
							if (liCardShopPurchaseProductIdCatalog.Length > 1 && !loveInterestLoungeMapping.PriceCode.Equals (liCardShopPurchaseProductIdCatalog)) {
								GameUtils.LogDebugIfEnabled ("LoveInterestLoungeMapping - shop row sku '" + loveInterestLoungeMapping.PriceCode + "' is not the per-rarity product the tile prices and the store sells (" + liCardShopPurchaseProductIdCatalog + ", rar " + loveInterestLoungeMapping.RepeatCount.ToString () + "): " + loveInterestLoungeMapping.Label);
							}
						}
					}
					// add to the list
					loveInterestLoungeMappingPerLoveInterest.Entries.Add (loveInterestLoungeMapping);
				}

			}

			// overlay the mapping rules - rows marked with sma = 1 add their id to the character they name
			if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance) {
				// Rules run after all mapping rows so that the characters they name already exist.
				// A rule never creates a group or a character; if the aind or oid matches nothing,
				// the rule is ignored.
				JSONArray rulesJsonArray = JSON.Parse (AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance.text) ["loveInterestsLoungeMappingRulesBalance"].AsArray;
				for (int i = 0; i < rulesJsonArray.Count; i++) {
					JSONObject rulesJsonObject = rulesJsonArray [i].AsObject;
					// Only rows whose sma is 1 and whose id is non-empty take effect.
					if (rulesJsonObject ["sma"].AsInt != 1) {
						continue;
					}
					string ruleLoveInterestLoungeSkinId = (string)rulesJsonObject ["id"];
					if (ruleLoveInterestLoungeSkinId == null || ruleLoveInterestLoungeSkinId.Length == 0) {
						continue;
					}
					LoungeGroup ruleLoveInterestLoungeMappingPerAnthology = FindGroupById2 (rulesJsonObject ["aind"].AsInt);
					if (null == ruleLoveInterestLoungeMappingPerAnthology) {
						continue;
					}
					string ruleLoveInterestId = (string)rulesJsonObject ["oid"];
					for (int j = 0; j < ruleLoveInterestLoungeMappingPerAnthology.Members.Count; j++) {
						if (ruleLoveInterestLoungeMappingPerAnthology.Members [j].Label.Equals (ruleLoveInterestId)) {
							// The id is added without a duplicate check, so a rule listed twice
							// adds its id twice to Names.
							ruleLoveInterestLoungeMappingPerAnthology.Members [j].Names.Add (ruleLoveInterestLoungeSkinId);
							break;
						}
					}
				}
			}

			// parse loveInterestsLoungePropsJsonText
			// 	only the first sheet of the file is read
			if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance) {
				JSONObject loveInterestLoungePropsJsonObject = (JSONObject)JSON.Parse (AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance.text);
				JSONArray loveInterestLoungePropsRowArray = null;
				// The props table is read as an object whose values are row arrays. The loop takes
				// the first value and stops, so any later arrays in the file are never read.
				foreach (KeyValuePair<string, JSONNode> loveInterestLoungePropsWorkbookSheet in loveInterestLoungePropsJsonObject) {
					loveInterestLoungePropsRowArray = loveInterestLoungePropsWorkbookSheet.Value.AsArray;
					break;
				}

				// The cast to object turns this into a plain reference null test, not JSONNode's
				// own comparison, so a props file with no entries skips the loop.
				for (int i = 0; null != (object)loveInterestLoungePropsRowArray && i < loveInterestLoungePropsRowArray.Count; i++) {
					JSONObject loveInterestLoungePropsJsonObject2 = loveInterestLoungePropsRowArray [i].AsObject;

					string loveInterestLoungePropMappingPrimaryId = (string)loveInterestLoungePropsJsonObject2 ["id"];
					string loveInterestLoungePropMappingStoryId = (string)loveInterestLoungePropsJsonObject2 ["storyprop"];
					string loveInterestLoungePropMappingLoungeId = (string)loveInterestLoungePropsJsonObject2 ["loungeprop"];
					// All three cells are required. Each is stripped of spaces, and a row with any
					// cell missing or blank after stripping is skipped.
					if (null == loveInterestLoungePropMappingPrimaryId || null == loveInterestLoungePropMappingStoryId || null == loveInterestLoungePropMappingLoungeId) {
						continue;
					}
					loveInterestLoungePropMappingPrimaryId = loveInterestLoungePropMappingPrimaryId.Replace (" ", "");
					loveInterestLoungePropMappingStoryId = loveInterestLoungePropMappingStoryId.Replace (" ", "");
					loveInterestLoungePropMappingLoungeId = loveInterestLoungePropMappingLoungeId.Replace (" ", "");
					if (loveInterestLoungePropMappingPrimaryId.Length == 0 || loveInterestLoungePropMappingStoryId.Length == 0 || loveInterestLoungePropMappingLoungeId.Length == 0) {
						continue;
					}

					List<StringPair> loveInterestLoungePropList = null;
					// Rows are grouped by their stripped id. Several rows with the same id add to
					// one list in file order, and duplicate pairs are kept.
					if (!propsByKey.TryGetValue (loveInterestLoungePropMappingPrimaryId, out loveInterestLoungePropList)) {
						loveInterestLoungePropList = new List<StringPair> ();
						propsByKey.Add (loveInterestLoungePropMappingPrimaryId, loveInterestLoungePropList);
					}
					StringPair loveInterestLoungePropsMapping = new StringPair ();
					loveInterestLoungePropsMapping.FirstText = loveInterestLoungePropMappingStoryId;
					loveInterestLoungePropsMapping.SecondText = loveInterestLoungePropMappingLoungeId;
					loveInterestLoungePropList.Add (loveInterestLoungePropsMapping);
				}
			}

			// The cache is written only after every table parsed without an exception, so a failed
			// load never replaces an earlier good cache entry.
			cachedSettingsJson = loveInterestLoungeSettingsJsonText;
			cachedMappingJson = loveInterestLoungeMappingJsonText;
			cachedRulesKey = loveInterestLoungeMappingRulesJsonText;
			cachedPropsJson = loveInterestLoungePropsJsonText;
			cachedProfileKey = loveInterestLoungeSkuCatalogJsonText;
			cachedVersionKey = loveInterestLoungeShopConfigJsonText;
			cachedGroups = Groups;
			cachedPropsByName = propsByKey;
		} catch (Exception e70) {
			// On an exception Groups is reset to empty, while propsByKey keeps whatever it held
			// when the exception was thrown. Because isLoaded is already true, the lookups will
			// not retry the load.
			Groups = new List<LoungeGroup> ();
			GameUtils.LogException3 (e70);
		}
	}

	/// <summary>
	/// a lounge mapping by its shop index, optionally within one anthology
	/// </summary>
	/// <returns>The love interest lounge mapping.</returns>
	/// <param name="uniqueIndex">Unique index.</param>
	/// <param name="anthologyIndex">Anthology index.</param>
	public ShopOfferRules FindMappingByShopIndex (int uniqueIndex, int anthologyIndex = -1)
	{
		// A negative index returns at once. Without this check, -1 would match every row whose
		// shopind was blank or not an integer, since those rows store OwnedCount -1.
		if (uniqueIndex < 0) {
			return null;
		}

		if (!isLoaded) {
			LoadLoungeData3 ();
		}

		// The search covers every group when anthologyIndex is negative, and otherwise only groups
		// whose PreviewIndex equals it. It returns the first match in group, character and entry
		// order.
		for (int i = 0; i < Groups.Count; i++) {
			if (anthologyIndex < 0 || Groups [i].PreviewIndex == anthologyIndex) {
				for (int j = 0; j < Groups [i].Members.Count; j++) {
					for (int k = 0; k < Groups [i].Members [j].Entries.Count; k++) {
						if (Groups [i].Members [j].Entries [k].OwnedCount == uniqueIndex) {
							return Groups [i].Members [j].Entries [k];
						}
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first character whose Label equals loveInterestId. Here any negative
	/// anthologyIndex searches all groups. A null id matches nothing and returns null.
	/// </summary>
	public NameRegistry FindCharacterById (string loveInterestId, int anthologyIndex = -1)
	{
		if (!isLoaded) {
			LoadLoungeData3();
		}

		for (int i = 0; i < Groups.Count; i++) {
			if (anthologyIndex < 0 || Groups [i].PreviewIndex == anthologyIndex) {
				for (int j = 0; j < Groups [i].Members.Count; j++) {
					if (Groups [i].Members [j].Label.Equals (loveInterestId)) {
						return Groups [i].Members [j];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the loaded list itself, not a copy. After a cache hit this is the same instance as
	/// the cache, so changes made by a caller carry over into later loads that reuse the cache.
	/// </summary>
	public List<LoungeGroup> GetAreas ()
	{
		if (!isLoaded) {
			LoadLoungeData3 ();
		}

		return Groups;
	}

	/// <summary>
	/// Looks up the bindings stored under a props row id. The result is the stored list itself, or
	/// null when propId is null or has no rows.
	/// </summary>
	public List<StringPair> GetStoryPropBindings (string propId)
	{
		if (!isLoaded) {
			LoadLoungeData3();
		}

		if (null == propId) {
			return null;
		}

		List<StringPair> loveInterestLoungePropList = null;
		propsByKey.TryGetValue (propId, out loveInterestLoungePropList);
		return loveInterestLoungePropList;
	}

	/// <summary>
	/// Does the same lookup in propsByKey as GetStoryPropBindings, so both return the same list for
	/// the same id.
	/// </summary>
	public List<StringPair> GetLoungePropBindings (string propId)
	{
		if (!isLoaded) {
			LoadLoungeData3();
		}

		if (null == propId) {
			return null;
		}

		List<StringPair> loveInterestLoungePropList = null;
		propsByKey.TryGetValue (propId, out loveInterestLoungePropList);
		return loveInterestLoungePropList;
	}

	/// <summary>
	/// the current anthology index while the story or the lounge is on screen
	/// </summary>
	/// <returns>The show anthology index.</returns>
	public static int GetAnthologyIndexOnScreen ()
	{
		// Only the story and lounge screens report an anthology. Any other top screen gives -1,
		// which the lookups above treat as "search every group".
		UiScreenId screenTypeNow = ScreenStack.PeekScreen ();
		if (UiScreenId.screenStory == screenTypeNow || UiScreenId.screenLounge == screenTypeNow) {
			return StoryInterfaceHeaderManager.anthologyIndex;
		}
		return -1;
	}

	/// <summary>
	/// the character that holds a mapping entry with the given id
	/// </summary>
	public NameRegistry FindMappingById (string id, int anthologyIndex = -1)
	{
		// Searches entries by their Label (the mapping row's id) but returns the character that
		// owns the first matching entry, not the entry itself. A null id returns null before any
		// search.
		if (!isLoaded) {
			LoadLoungeData3();
		}

		if (id == null) {
			return null;
		}

		for (int i = 0; i < Groups.Count; i++) {
			if (anthologyIndex < 0 || Groups [i].PreviewIndex == anthologyIndex) {
				for (int j = 0; j < Groups [i].Members.Count; j++) {
					for (int k = 0; k < Groups [i].Members [j].Entries.Count; k++) {
						if (Groups [i].Members [j].Entries [k].Label.Equals (id)) {
							return Groups [i].Members [j];
						}
					}
				}
			}
		}

		return null;
	}
}
