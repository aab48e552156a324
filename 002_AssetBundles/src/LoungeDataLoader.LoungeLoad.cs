/*
 * Builds the lounge model from up to four bundled balance texts: groups with counters from the
 * settings text, offers grouped into named registries from the mapping text, then extra names from
 * the rules text and key-to-pair lists from the props text. LoadLounges first compares every input
 * text plus a player key and a version key with the values saved from the last successful parse.
 * When all match, it reuses the cached group list and props dictionary references instead of
 * parsing again. Any exception discards the groups and logs the exception, and the cache is then
 * left as it was.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class LoungeDataLoader
{
	private void LoadLounges()
	{
		// Fresh collections are assigned up front, so an early return or a caught exception still
		// leaves callers with empty groups rather than stale ones.
		isLoaded = false;
		Groups = new List<LoungeGroup>();
		propsByKey = new Dictionary<string, List<StringPair>>();
		try
		{
			// Without both the settings and mapping assets nothing is built, and the cache is not
			// touched.
			if (null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance || null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance)
			{
				return;
			}
			string settingsJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance);
			string mappingJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance);
			string rulesKey = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance);
			string propsJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance);
			// The player and version keys are part of the cache key, so a change of profile or
			// version forces a full reparse even when every balance text is unchanged.
			string profileKey = ResolveCurrentPlayerKey();
			string versionKey = BuildLanguageKey();
			// A cache hit hands back the same list and dictionary instances as the last parse, so
			// anything that changes them also changes the cache.
			if (cachedGroups != null && settingsJson.Equals(cachedSettingsJson) && mappingJson.Equals(cachedMappingJson) && rulesKey.Equals(cachedRulesKey) && propsJson.Equals(cachedPropsJson) && profileKey.Equals(cachedProfileKey) && versionKey.Equals(cachedVersionKey))
			{
				Groups = cachedGroups;
				propsByKey = cachedPropsByName;
				return;
			}
			SimpleJSON.JSONArray asArray = SimpleJSON.JSONNode.Parse(settingsJson)["OnReturnRewardPopupHide"].AsArray;
			for (int i = 0; i < asArray.Count; i++)
			{
				SimpleJSON.JSONObject asObject = asArray[i].AsObject;
				LoungeGroup group = new LoungeGroup();
				group.Id = asObject["OnFriendsPopupSendMessageClick"].AsInt;
				group.IsPurchasable = asObject[""].AsInt == 1;
				// Counter slots are numbered 1 to 4. A slot is kept only when its marker key is
				// present and its text is longer than one character, and FirstCounter records the
				// slot number.
				for (int j = 1; j < 5; j++)
				{
					if ((SimpleJSON.JSONNode)asObject["unexpected_platform" + j] != null && ((string)asObject["," + j]).Length > 1)
					{
						CounterRecord counter = new CounterRecord();
						counter.FirstCounter = j;
						counter.LabelText = (string)asObject[")" + j];
						counter.SecondCounter = asObject["OnStoryInterfaceButtonUndoClick" + j].AsInt;
						counter.ThirdCounter = asObject["nastring" + j].AsInt;
						counter.FourthCounter = asObject["%" + j].AsInt;
						counter.FifthCounter = asObject["sfxsparklesbundles" + j].AsInt;
						counter.NoteText = (string)asObject["sind" + j];
						// A counter with no note text gets the default text instead of null.
						if (counter.NoteText == null)
						{
							counter.NoteText = "socialgiftpurchasevoltitl";
						}
						group.Counters.Add(counter);
					}
				}
				Groups.Add(group);
			}
			SimpleJSON.JSONArray asArray2 = SimpleJSON.JSONNode.Parse(mappingJson)["msUntilExpireAuto"].AsArray;
			// The filtered array replaces the parsed one, so only entries that pass the filter
			// become offers.
			asArray2 = FilterExcludedEntries(asArray2);
			// Iteration begins at index 1, so element 0 of the mapping array is never turned into
			// an offer.
			for (int k = 1; k < asArray2.Count; k++)
			{
				SimpleJSON.JSONObject asObject2 = asArray2[k].AsObject;
				LoungeGroup group2 = FindCategoryNoLoad(asObject2["type"].AsInt);
				// Entries whose group lookup returns null are skipped, along with all their
				// fields.
				if (group2 == null)
				{
					continue;
				}
				string idValue = (string)asObject2["wmix"];
				int revision = asObject2["OnBackendGetOfferwallRewardsException"].AsInt;
				NameRegistry registry = null;
				// Registries are matched by label within the group. When a label repeats, its
				// entries join the existing registry, which keeps the revision from the label's
				// first occurrence.
				for (int index = 0; index < group2.Registries.Count; index++)
				{
					if (group2.Registries[index].Label.Equals(idValue))
					{
						registry = group2.Registries[index];
						break;
					}
				}
				if (registry == null)
				{
					registry = new NameRegistry();
					registry.Label = idValue;
					registry.Revision = revision;
					group2.Registries.Add(registry);
				}
				ShopOfferRules offer = new ShopOfferRules();
				offer.Label = (string)asObject2["‟"];
				offer.SortOrder = asObject2["socialcreategiftcardbody"].AsInt;
				offer.MaxPurchases = asObject2["cat"].AsInt;
				offer.ProductId = (string)asObject2["socialcardvolinfonotev2"];
				offer.Headline = (string)asObject2["OnStartFreePassException"];
				offer.Description = (string)asObject2["XXX"];
				offer.IconPath = (string)asObject2["OnApplicationFocusBasicSyncSuccess"];
				offer.BannerText = (string)asObject2["importanttitle"];
				offer.FooterText = (string)asObject2["p"];
				offer.Category = (string)asObject2["OnBackendGetDefaultBundlesException"];
				offer.IsHighlighted = asObject2["envlsrw"].AsInt == 1;
				offer.IsPurchasable = IsNotZeroValue((string)asObject2["mypachievtitle"]);
				offer.IsUnrestricted = IsNotZeroValue((string)asObject2["ContentProfileThemesPage.PopulateContentProfileThemes(): the "]);
				offer.BaseAmount = asObject2["OnAccountForgetSuccess"].AsInt;
				offer.BonusAmount = asObject2["OnSceneLobbyManagerRound0AssetsDownloadSuccess"].AsInt;
				string text = (string)asObject2["QQQ"];
				int num = 0;
				// An offer is locked when its text is missing, too short, not an integer, or equal
				// to 1. Tier ids are read only for unlocked offers.
				offer.IsLocked = text == null || text.Replace("", "discount").Length <= 1 || !int.TryParse(text.Replace(" components from body ", "[LoadingEnv] feature disabled by balance, registry cleared"), out num) || num == 1;
				if (!offer.IsLocked && text != null && text.Replace("", "").Length > 0 && !text.Replace("ok", "fdita").Equals("p"))
				{
					GameUtils.LogDebugIfEnabled("assetbundlepurchasingview" + text + "importanttitle" + offer.Label);
				}
				string text2 = (string)asObject2["profilethemeplate"];
				if (!offer.IsLocked && text2 != null && text2.Replace("$DISABLEAVATAREXTENSION", "strtd").Length > 0)
				{
					string[] array = GameUtils.SplitString(text2.Replace("SlowScan", "asp"), 'G');
					if (array != null)
					{
						for (int l = 0; l < array.Length; l++)
						{
							int result = 0;
							// Only non-negative integers are kept, and each appears once: pieces
							// "3", "5", "3", "-1" give tier ids 3 and 5.
							if (int.TryParse(array[l], out result) && result >= 0 && !offer.TierIds.Contains(result))
							{
								offer.TierIds.Add(result);
							}
						}
					}
				}
				string text3 = (string)asObject2["OnLiveProfileThemesLoaderStart"];
				if (text3 != null && text3.Replace("saveSync", "OnRewardFirstEpisodeClick").Length > 1)
				{
					string[] array2 = GameUtils.SplitRemoveEmpty(text3.Replace("giftcardsstockempty", "<b>"), '\uFF9D');
					if (array2 != null)
					{
						for (int m = 0; m < array2.Length; m++)
						{
							// Item names need more than one character, and duplicates are dropped.
							if (array2[m].Length > 1 && !offer.ItemNames.Contains(array2[m]))
							{
								offer.ItemNames.Add(array2[m]);
							}
						}
					}
				}
				string text4 = (string)asObject2["BackendCacheManager: Raw key for "];
				if (text4 != null && text4.Replace("freebadwords", "areyousure").Length > 1)
				{
					string[] array3 = GameUtils.SplitString(text4.Replace("ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadSuccess(): a cancelled download completed while a newer request waits for the pipeline, left to it", "XXX"), '\uFFA6');
					if (array3 != null)
					{
						for (int n = 0; n < array3.Length; n++)
						{
							// Tag names only have to be non-empty, unlike item and image names,
							// which need at least two characters.
							if (array3[n].Length > 0 && !offer.TagNames.Contains(array3[n]))
							{
								offer.TagNames.Add(array3[n]);
							}
						}
					}
				}
				string text5 = (string)asObject2["<size=80%><i><b>["];
				if (text5 != null && text5.Replace("\n\n", "\n\n").Length > 1)
				{
					string[] array4 = GameUtils.SplitOnChar(text5.Replace("ok", "uid"), 'h');
					if (array4 != null)
					{
						for (int num2 = 0; num2 < array4.Length; num2++)
						{
							if (array4[num2].Length > 1 && !offer.ImageNames.Contains(array4[num2]))
							{
								offer.ImageNames.Add(array4[num2]);
							}
						}
					}
				}
				string activeText = (string)asObject2["PurchaseManagerSteam.OnBackendValidateTransactionFailed()."];
				int result2 = 0;
				// An offer is active only when the trimmed text parses to exactly 1. Missing or
				// non-numeric text leaves it inactive.
				offer.IsActive = activeText != null && int.TryParse(activeText.Trim(), out result2) && 1 == result2;
				offer.MinLevel = asObject2["FocusItem.UpdateAvatarButtonIcon(): lounge glyph resource missing - focusavatarloungeicon"].AsInt;
				offer.MaxLevel = asObject2["energyhinttitle"].AsInt;
				string text6 = (string)asObject2["+"];
				int result3 = -1;
				// The slot text must be longer than one character, so "12" gives slot 12, while
				// "7" or a non-number gives -1.
				if (text6 != null && text6.Length > 1 && int.TryParse(text6, out result3))
				{
					offer.SlotIndex = result3;
				}
				else
				{
					offer.SlotIndex = -1;
				}
				offer.StartDay = asObject2["XXX"].AsInt;
				offer.EndDay = asObject2["socialdonotdisturb1"].AsInt;
				string text7 = (string)asObject2["BackendCacheManager: Saving new backend response payload for "];
				int result4 = -1;
				if (text7 != null && text7.Replace("Starting parallel download:", " view hits and a score correction is applied of: -").Length > 1 && int.TryParse(text7.Replace("', skipped", "?uid="), out result4))
				{
					offer.OwnedCount = result4;
				}
				else
				{
					// -1 stands for "no owned count", and the checks further down treat it as
					// such.
					offer.OwnedCount = -1;
				}
				offer.Currency = ShopOfferRules.ParseCurrencyCodeRange0To7((string)asObject2[" holding ["]);
				string priceText = (string)asObject2["OnBackendValidateTransactionFailed"];
				offer.PriceCode = (priceText != null) ? priceText.Replace("", "nick") : "Loaded asset bundle:";
				offer.CooldownHours = asObject2["AssetBundleEmptyOperation: "].AsInt;
				string repeatText = (string)asObject2["Swipe tutorial shown, frames:"];
				int result5 = 1;
				if (repeatText != null && repeatText.Replace(" results ", "23819D").Length > 0 && int.TryParse(repeatText.Replace("</b>", ""), out result5))
				{
					offer.RepeatCount = result5;
				}
				else
				{
					// The initial 1 is overwritten whenever parsing fails, so an absent or
					// non-numeric repeat count ends up as 0.
					offer.RepeatCount = 0;
				}
				string text8 = (string)asObject2["musreward"];
				int result6 = -1;
				if (text8 != null && text8.Replace("OnOnDemandResourcesDownloadFailed", "CLIENT.SCREEN.REWARD.").Length > 0 && int.TryParse(text8.Replace("r1", "darkdrcbackbody"), out result6))
				{
					offer.MaxOwned = result6;
				}
				else
				{
					offer.MaxOwned = -1;
				}
				// A tier is derived from RepeatCount only when the offer has an owned count of at
				// least 1 or a currency. Otherwise it stays None.
				if (offer.OwnedCount >= 1 || offer.Currency != CurrencyType.None)
				{
					offer.Tier = ShopOfferRules.ResolveTierFrom1To8(offer.RepeatCount);
				}
				else
				{
					offer.Tier = CardRarity.None;
				}
				string text9 = (string)asObject2["importanttitle"];
				int result7 = 0;
				if (text9 != null && text9.Replace("yes", "cdnerror").Length > 1 && int.TryParse(text9.Replace("w", "confirmtitle"), out result7))
				{
					// The discount is clamped at both ends: -5 becomes 1, 150 becomes 122, and 40
					// stays 40. Unparsable text gives 1.
					offer.DiscountRate = ((result7 < 0) ? 1 : ((result7 > 120) ? 122 : result7));
				}
				else
				{
					offer.DiscountRate = 1;
				}
				offer.DiscountStartTime = ShopOfferRules.ParseTimestampWithFallbackD((string)asObject2["importanttitle"], offer.Label + "unknownerror");
				offer.ExpiresAt = ShopOfferRules.ParseTimestampWithFallbackD((string)asObject2["importanttitle"], offer.Label + "{pass}");
				string text10 = (string)asObject2["envlsav"];
				int result8 = -1;
				if (text10 != null && text10.Replace("%", "\n").Length > 0 && int.TryParse(text10.Replace("OnEmailUnsubscribeException", "lastFilter"), out result8))
				{
					// Any negative parsed value is folded to -1, the same value used when parsing
					// fails.
					offer.MinOwned = ((result8 < 0) ? (-1) : result8);
				}
				else
				{
					offer.MinOwned = -1;
				}
				string text11 = (string)asObject2["newtutorialhalloffame"];
				// Only the first non-empty prefix seen for a registry is stored. Later entries
				// with the same label cannot overwrite it.
				if (text11 != null && text11.Replace("ok", " ").Length > 1 && registry.Prefix.Length == 0)
				{
					registry.Prefix = text11.Replace("loungetokensyouhave", "$NPCPROPENABLE");
				}
				// The checks below only log. The offer is added to the registry whether or not
				// they pass.
				if (offer.HasOwnedOrCurrencyD())
				{
					// The offer is flagged when it has no currency or no owned count. For every
					// currency except simple, a missing tier also flags it.
					bool flag = offer.Currency == CurrencyType.None || offer.OwnedCount < 0;
					if (offer.Currency != CurrencyType.simple)
					{
						flag |= (offer.Tier == CardRarity.None);
					}
					if (flag)
					{
						string[] obj = new string[11]
						{
							"uid",
							offer.Label,
							"dropChancesBalance",
							offer.OwnedCount.ToString(),
							"",
							offer.Tier.ToString(),
							"pipeline start",
							offer.Currency.ToString(),
							"skinshopall",
							offer.PriceCode,
							"p"
						};
						GameUtils.LogDebugIfEnabled(string.Concat(obj));
					}
					else if (offer.PriceCode.Length > 0 && null != GameBalance.Instance)
					{
						// The price code is compared with the SKU that the game balance gives for
						// RepeatCount, and any mismatch is logged.
						string text12 = GameBalance.Instance.GetSkskuById(offer.RepeatCount);
						if (text12.Length > 1 && !offer.PriceCode.Equals(text12))
						{
							GameUtils.LogDebugIfEnabled("top" + offer.PriceCode + "OnLoungePremiumChoiceException" + text12 + "abpd5" + offer.RepeatCount + "bundles no longer cached" + offer.Label);
						}
					}
				}
				registry.Entries.Add(offer);
			}
			if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance)
			{
				// The rules are parsed from the asset's own text, not from the rulesKey string
				// used in the cache comparison.
				SimpleJSON.JSONArray asArray3 = SimpleJSON.JSONNode.Parse(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance.text)["</b>"].AsArray;
				// As with the mapping array, iteration starts at index 1.
				for (int num3 = 1; num3 < asArray3.Count; num3++)
				{
					SimpleJSON.JSONObject asObject3 = asArray3[num3].AsObject;
					// Only rule rows whose flag value is 0 are applied.
					if (asObject3[" "].AsInt != 0)
					{
						continue;
					}
					string text13 = (string)asObject3["NarrowScreenScaler(): reverted scale to original"];
					if (text13 != null && text13.Length != 0)
					{
						LoungeGroup group3 = FindGroupById2(asObject3["AccountSignInManager.OnSignInSuccess() - sign in source not implemented."].AsInt);
						if (group3 != null)
						{
							string text14 = (string)asObject3["AccountRequester"];
							for (int num4 = 0; num4 < group3.Registries.Count; num4++)
							{
								// A name is added only to the first registry whose label matches.
								// When no registry matches, the name is dropped.
								if (group3.Registries[num4].Label.Equals(text14))
								{
									group3.Registries[num4].Names.Add(text13);
									break;
								}
							}
						}
					}
				}
			}
			if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance)
			{
				// The props root is cast to an object, so a props text whose root is not an object
				// throws and ends in the catch block.
				SimpleJSON.JSONObject asObject4 = (SimpleJSON.JSONObject)SimpleJSON.JSONNode.Parse(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance.text);
				SimpleJSON.JSONArray jSONArray = null;
				SimpleJSON.JSONNode.Enumerator enumerator = ((SimpleJSON.JSONNode)asObject4).GetEnumerator();
				// Only the first property of the root object is read as the array of props.
				if (enumerator.MoveNext())
				{
					KeyValuePair<string, SimpleJSON.JSONNode> current = enumerator.Current;
					jSONArray = current.Value.AsArray;
				}
				if (null != jSONArray)
				{
					for (int num5 = 0; num5 < jSONArray.Count; num5++)
					{
						SimpleJSON.JSONObject asObject5 = jSONArray[num5].AsObject;
						string text15 = (string)asObject5["$"];
						string text16 = (string)asObject5["playonce"];
						string text17 = (string)asObject5["plht"];
						if (text15 != null && text16 != null && text17 != null)
						{
							text15 = text15.Replace("needtorestartgeneric", "OnStoryChoiceClick");
							text16 = text16.Replace("gpsasar", "");
							text17 = text17.Replace("onThemeChange", "loungeofferexpired");
							// A row counts only when all three texts are non-empty. Rows sharing a
							// key are appended, in order, to one list of pairs.
							if (text15.Length != 0 && text16.Length != 0 && text17.Length != 0)
							{
								List<StringPair> value = null;
								if (!propsByKey.TryGetValue(text15, out value))
								{
									value = new List<StringPair>();
									propsByKey.Add(text15, value);
								}
								StringPair pair = new StringPair();
								pair.FirstText = text16;
								pair.SecondText = text17;
								value.Add(pair);
							}
						}
					}
				}
			}
			// The cache is updated only at this point, after every stage has succeeded, so a
			// failed parse never replaces a good cached result.
			cachedSettingsJson = settingsJson;
			cachedMappingJson = mappingJson;
			cachedRulesKey = rulesKey;
			cachedPropsJson = propsJson;
			cachedProfileKey = profileKey;
			cachedVersionKey = versionKey;
			cachedGroups = Groups;
			cachedPropsByName = propsByKey;
		}
		catch (Exception exception)
		{
			// Only the groups are reset here. propsByKey keeps whatever the props stage had added
			// before the failure.
			Groups = new List<LoungeGroup>();
			GameUtils.LogExceptionWithPrefix(exception);
		}
	}
}
