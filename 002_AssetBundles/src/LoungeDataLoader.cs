/*
 * Turns the lounge balance text assets into a list of LoungeGroup objects. Each group holds
 * CounterRecord counters and NameRegistry characters, and each character's Entries holds
 * ShopOfferRules offers. A props dictionary of StringPair lists is also built. LoadLoungeData
 * first builds the groups from the settings asset. It then walks the filtered mapping rows,
 * attaching characters and offers to the group whose PreviewIndex matches each row. Last, it adds
 * extra names from the rules asset and fills the props dictionary. The parsed result is held in
 * static fields and reused while every source text and both keys stay equal, so instances that
 * load the same inputs share the same list and dictionary objects. The lookup methods scan Groups
 * in order, and two of them start a load first when isLoaded is false.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class LoungeDataLoader
{
	/// <summary>
	/// Read by GetCategoryById and FindEventById3 to decide whether to load before searching; Reset
	/// and LoadLoungeData both set it to false.
	/// </summary>
	private bool isLoaded;

	/// <summary>
	/// The settings text from the last full parse; LoadLoungeData compares it with freshly read
	/// text, and any difference forces a reparse.
	/// </summary>
	private static string cachedSettingsJson;

	/// <summary>
	/// The mapping text from the last full parse, used in the same cache comparison.
	/// </summary>
	private static string cachedMappingJson;

	/// <summary>
	/// Holds the text read from the mapping rules asset at the last full parse, so a change to that
	/// asset also invalidates the cache.
	/// </summary>
	private static string cachedRulesKey;

	private static string cachedPropsJson;

	/// <summary>
	/// The GetCurrentKey result at the last full parse; a different current key forces a reparse
	/// even when every asset text is unchanged.
	/// </summary>
	private static string cachedProfileKey;

	/// <summary>
	/// The BuildLanguageKey result at the last full parse, compared the same way as the profile
	/// key.
	/// </summary>
	private static string cachedVersionKey;

	/// <summary>
	/// Stored by reference and handed to every instance that gets a cache hit, so changes made to
	/// one instance's Groups list show up in the others.
	/// </summary>
	private static List<LoungeGroup> cachedGroups;

	/// <summary>
	/// Shared by reference with propsByKey on a cache hit, in the same way as cachedGroups.
	/// </summary>
	private static Dictionary<string, List<StringPair>> cachedPropsByName;

	/// <summary>
	/// Returns entries unchanged when entries is null, the root holder is not populated, or the
	/// held array is null or empty. Otherwise it builds an exclusion set from the held array,
	/// copies over the entries whose key is not in the set, and then appends qualifying held-array
	/// items. Any exception is logged, and the untouched input is returned.
	/// </summary>
	private static JSONArray FilterExcludedEntries(JSONArray entries)
	{
		JSONArray result;
		try
		{
			JSONArray jsonarray;
			if (null == entries || !JsonArrayHolder.GetRootInstance().IsArrayPopulated())
			{
				result = entries;
			}
			else if ((jsonarray = JsonArrayHolder.GetCachedInstance().GetHeldArray()) == null || jsonarray.Count == 0)
			{
				result = entries;
			}
			else
			{
				// Only held objects whose field text is longer than one character after the
				// replacement go into the set, and each is stored in its rewritten form.
				HashSet<string> set = new HashSet<string>();
				for (int i = 0; i < jsonarray.Count; i++)
				{
					JSONObject heldObj = jsonarray[i].AsObject;
					string text = (heldObj != null) ? (string)heldObj["_not_found"] : null;
					if (text != null && text.Replace("tradewishcardoption1", "").Length > 1)
					{
						set.Add(text.Replace("myphiddentitle", "+"));
					}
				}
				// Survivors go into a new array so the input is never changed; num counts the
				// dropped entries.
				JSONArray jsonarray2 = new JSONArray();
				int num = 0;
				for (int i = 0; i < entries.Count; i++)
				{
					JSONObject entryObj = entries[i].AsObject;
					string text2 = (entryObj != null) ? (string)entryObj["ord"] : null;
					if (text2 != null && set.Contains(text2.Replace("' has an out-of-range aind ", "Could not find an existent component for tryAvatarConfig/overlay, forcing default option.")))
					{
						num++;
					}
					else
					{
						jsonarray2.Add(entries[i]);
					}
				}
				// Held items are appended after all survivors, so they always come last, and one
				// held item can both exclude an entry and be appended.
				int num2 = 0;
				for (int i = 0; i < jsonarray.Count; i++)
				{
					JSONObject addedObj = jsonarray[i].AsObject;
					string text3 = (addedObj != null) ? (string)addedObj["Critical error, could not load asset bundle:"] : null;
					if (text3 != null && text3.Replace("XXX", "fdlpt").Length != 0)
					{
						jsonarray2.Add(jsonarray[i]);
						num2++;
					}
				}
				// Debug output only. The message shows how many items were appended and the input
				// count, and it adds the dropped count only when more than one entry was dropped.
				GameUtils.LogDebugIfEnabledFlag(string.Concat(new string[]
				{
					"]",
					num2.ToString(),
					": exists ",
					entries.Count.ToString(),
					" scale to object ",
					(num > 1) ? ("OnStoryInterfaceHeaderShopClick" + num.ToString() + "coll2") : "pmterror009"
				}));
				result = jsonarray2;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
			result = entries;
		}
		return result;
	}

	/// <summary>
	/// Returns null for null or empty names. It first asks FindProductOfVariantKey with -1, and
	/// returns that result if there is one. Otherwise it scans the characters group by group,
	/// matching Label with case-sensitive string.Equals or by SkipFirstProbeAbsentAgain. The first
	/// match wins, and this method never triggers a load.
	/// </summary>
	public NameRegistry FindCharacterByName(string name)
	{
		if (name == null || name.Length == 0)
		{
			return null;
		}
		NameRegistry registry = this.FindProductOfVariantKey(name, -1);
		NameRegistry result;
		if (null != registry)
		{
			result = registry;
		}
		else
		{
			for (int i = 0; i < this.Groups.Count; i++)
			{
				for (int j = 0; j < this.Groups[i].Characters.Count; j++)
				{
					if (this.Groups[i].Characters[j].Label.Equals(name) || this.Groups[i].Characters[j].SkipFirstProbeAbsentAgain(name))
					{
						return this.Groups[i].Characters[j];
					}
				}
			}
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Clears only the instance state; the static cache is kept, so the next load with unchanged
	/// inputs reuses the earlier parse.
	/// </summary>
	public void Reset()
	{
		this.isLoaded = false;
		this.Groups = new List<LoungeGroup>();
	}

	/// <summary>
	/// Matches PreviewIndex, which the load takes from each settings object, and returns the first
	/// match. If two groups share an id, the later one is never returned, and a missing id gives
	/// null.
	/// </summary>
	public LoungeGroup GetCategoryById(int categoryId)
	{
		if (!this.isLoaded)
		{
			this.LoadLounges();
		}
		int i = 0;
		while (i < this.Groups.Count)
		{
			if (this.Groups[i].PreviewIndex == categoryId)
			{
				return this.Groups[i];
			}
			i++;
		}
		return null;
	}

	/// <summary>
	/// Works like FindCharacterByName, but asks FindChoiceByText first and falls back to
	/// FromSecondIsAbsent as the second per-character test.
	/// </summary>
	public NameRegistry FindCharacterByNameOrAlias(string name)
	{
		if (name == null || name.Length == 0)
		{
			return null;
		}
		NameRegistry registry = this.FindChoiceByText(name, -1);
		NameRegistry result;
		if (null != registry)
		{
			result = registry;
		}
		else
		{
			for (int i = 0; i < this.Groups.Count; i++)
			{
				for (int j = 0; j < this.Groups[i].Characters.Count; j++)
				{
					if (this.Groups[i].Characters[j].Label.Equals(name) || this.Groups[i].Characters[j].FromSecondIsAbsent(name))
					{
						return this.Groups[i].Characters[j];
					}
				}
			}
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Ids below 1 return null before any load happens. It matches an offer's OwnedCount, which the
	/// load sets to -1 when the field is missing or unparseable, so those offers can never be found
	/// here. A groupId below 1 searches every group. For example, (12) returns the first offer
	/// anywhere with OwnedCount 12, while (12, 3) only looks in groups whose PreviewIndex is 3.
	/// </summary>
	public ShopOfferRules FindEventById3(int eventId, int groupId = -1)
	{
		if (eventId < 1)
		{
			return null;
		}
		if (!this.isLoaded)
		{
			this.LoadLoungeData4();
		}
		for (int i = 0; i < this.Groups.Count; i++)
		{
			if (groupId < 1 || this.Groups[i].PreviewIndex == groupId)
			{
				for (int j = 0; j < this.Groups[i].Characters.Count; j++)
				{
					for (int k = 0; k < this.Groups[i].Characters[j].Entries.Count; k++)
					{
						if (this.Groups[i].Characters[j].Entries[k].OwnedCount == eventId)
						{
							return this.Groups[i].Characters[j].Entries[k];
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Clears all instance state first, so a failure or an early return leaves empty Groups and
	/// props. It then either takes the cached parse or rebuilds everything from the assets.
	/// </summary>
	private void LoadLoungeData()
	{
		this.isLoaded = false;
		this.Groups = new List<LoungeGroup>();
		this.propsByKey = new Dictionary<string, List<StringPair>>();
		try
		{
			// Both the settings and mapping assets are required. Returning here leaves the static
			// cache untouched.
			if (null == AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeSettingsBalance || null == AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingBalance)
			{
				return;
			}
			string text = ReadAssetText(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeSettingsBalance);
			string text2 = ReadTextOrDefault(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingBalance);
			string text3 = ReadAssetText(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance);
			string text4 = ReadAssetText(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungePropsBalance);
			string text5 = GetCurrentKey();
			string text6 = BuildLanguageKey();
			// All six values must match for the cache to be used; one difference, even only in a
			// key, leads to a full reparse.
			if (LoungeDataLoader.cachedGroups != null && text.Equals(LoungeDataLoader.cachedSettingsJson) && text2.Equals(LoungeDataLoader.cachedMappingJson) && text3.Equals(LoungeDataLoader.cachedRulesKey) && text4.Equals(LoungeDataLoader.cachedPropsJson) && text5.Equals(LoungeDataLoader.cachedProfileKey) && text6.Equals(LoungeDataLoader.cachedVersionKey))
			{
				this.Groups = LoungeDataLoader.cachedGroups;
				this.propsByKey = LoungeDataLoader.cachedPropsByName;
			}
			else
			{
				// Each settings object becomes one group. IsPurchasable is true only when the flag
				// is exactly 1.
				JSONArray jsonarray = JSON.Parse(text)["leftcenter"].AsArray;
				for (int i = 0; i < jsonarray.Count; i++)
				{
					JSONObject obj = jsonarray[i].AsObject;
					LoungeGroup group = new LoungeGroup();
					group.PreviewIndex = obj["request for "].AsInt;
					group.IsPurchasable = (obj["\""].AsInt == 1);
					// Probes counter slots 1 to 3 through suffixed keys. A slot is kept only when
					// the presence key exists and the label text is longer than one character.
					// Missing numbers read as 0 through SimpleJSON AsInt, and a missing note
					// becomes a newline. For example, an object that fills only slot 2 gives one
					// counter with FirstCounter 2.
					for (int j = 1; j < 4; j++)
					{
						if (obj["xx" + j.ToString()] != null && ((string)obj["ok" + j.ToString()]).Length > 1)
						{
							CounterRecord counter = new CounterRecord();
							counter.FirstCounter = j;
							counter.LabelText = (string)obj["off" + j.ToString()];
							counter.SecondCounter = obj["PlayerCharacterManager.SetClothesComponent() - input is null." + j.ToString()].AsInt;
							counter.ThirdCounter = obj["OnNeedToActivateFocusItemCloseButton" + j.ToString()].AsInt;
							counter.FourthCounter = obj["XXX" + j.ToString()].AsInt;
							counter.FifthCounter = obj["null" + j.ToString()].AsInt;
							counter.NoteText = (string)obj[")" + j.ToString()];
							if (counter.NoteText == null)
							{
								counter.NoteText = "\n";
							}
							group.Counters.Add(counter);
						}
					}
					this.Groups.Add(group);
				}
				// Mapping rows whose group id matches no group are skipped without any log.
				JSONArray jsonarray2 = ((JSONObject)JSON.Parse(text2))[""].AsArray;
				jsonarray2 = FilterExcludedEntries(jsonarray2);
				for (int k = 0; k < jsonarray2.Count; k++)
				{
					JSONObject obj2 = jsonarray2[k].AsObject;
					LoungeGroup mappedGroup = this.FindGroupById2(obj2["ant"].AsInt);
					if (mappedGroup != null)
					{
						string value = obj2["OnAllCollectableCardsDownloadFailedLobby"];
						int value2 = obj2["serversync"].AsInt;
						// Looks up the character by Label inside the group and creates it only
						// when absent. Several rows for the same character therefore add several
						// offers to one NameRegistry, and Revision comes from the first of those
						// rows.
						NameRegistry registry = null;
						for (int l = 0; l < mappedGroup.Characters.Count; l++)
						{
							if (mappedGroup.Characters[l].Label.Equals(value))
							{
								registry = mappedGroup.Characters[l];
								break;
							}
						}
						if (registry == null)
						{
							registry = new NameRegistry();
							registry.Label = value;
							registry.Revision = value2;
							mappedGroup.Characters.Add(registry);
						}
						ShopOfferRules offer = new ShopOfferRules();
						offer.Label = (string)obj2["subrnw"];
						offer.SortOrder = obj2["blur"].AsInt;
						offer.MaxPurchases = obj2["_1"].AsInt;
						offer.ProductId = (string)obj2["SceneLobbyManager2: offerwall pass higher tier question answered yes for tier "];
						offer.Headline = (string)obj2["serversync"];
						offer.Description = (string)obj2["OnPopupRemoveAdsManagerDismissed"];
						offer.IconPath = (string)obj2["no"];
						offer.BannerText = (string)obj2["WaitForCheckingDrag"];
						offer.FooterText = (string)obj2["OnStorySplashManagerAssetsDownloadFailed"];
						offer.Category = (string)obj2["lsenvdrop"];
						// AsInt gives 0 for a missing field, so a missing value also marks the
						// offer as highlighted.
						offer.IsHighlighted = (obj2["cleancachedesc"].AsInt == 0);
						offer.IsPurchasable = IsNotZeroValue((string)obj2["loungeskinunavailable"]);
						offer.IsUnrestricted = IsNotZeroValue((string)obj2["fps60"]);
						offer.BaseAmount = obj2["asp"].AsInt;
						offer.BonusAmount = obj2["OnBackendDailyReturnRewardsException"].AsInt;
						string text7 = (string)obj2["</b>"];
						int num = 0;
						// The offer is locked unless the field is present, non-empty after the
						// replacement, parses as an integer, and is non-zero. For example, "1"
						// unlocks it, while "0" or non-numeric text locks it.
						offer.IsLocked = (text7 == null || text7.Replace("DDD", "importanttitle").Length <= 0 || !int.TryParse(text7.Replace("PopupCardOptions.PurchaseProductWeb(): productData or productBalanceData is null", "-"), out num) || num == 0);
						// Logs an unexpected lock value on an unlocked offer; the offer itself is
						// not changed.
						if (!offer.IsLocked && text7 != null && text7.Replace("body-content", "").Length > 1 && !text7.Replace("\"", "varConditionValue").Equals("rsl"))
						{
							GameUtils.LogDebugIfEnabled(string.Concat(new object[]
							{
								"NonPlayerCharacterManager.Initialize() - npcAsset.bodySprite (",
								text7,
								"ant",
								offer.Label
							}));
						}
						// Tier ids are read only for unlocked offers. It keeps the split parts
						// that parse as non-negative integers, drops duplicates and keeps their
						// order.
						string text8 = (string)obj2["PlayerCharacterManager.UpdateAvatarGraphicsV2() - exception raised:"];
						if (!offer.IsLocked && text8 != null && text8.Replace("OnStoryChoiceClick", "chapter").Length > 0)
						{
							string[] array = GameUtils.SplitString(text8.Replace(" could not be created", " <i>"), '"');
							if (array != null)
							{
								for (int m = 0; m < array.Length; m++)
								{
									int num2 = 1;
									if (int.TryParse(array[m], out num2) && num2 >= 0 && !offer.TierIds.Contains(num2))
									{
										offer.TierIds.Add(num2);
									}
								}
							}
						}
						// Keeps split parts longer than one character as ItemNames, without
						// duplicates.
						string text9 = (string)obj2["OnApplicationFocusNeedToUpdateCurrency"];
						if (text9 != null && text9.Replace("uniqueoffer2", "").Length > 0)
						{
							string[] array2 = GameUtils.SplitRemoveEmpty(text9.Replace("envs", "OnLobbyLoungeAssetsDownloadSuccess"), '\uFF81');
							if (array2 != null)
							{
								for (int n = 0; n < array2.Length; n++)
								{
									if (array2[n].Length > 1 && !offer.ItemNames.Contains(array2[n]))
									{
										offer.ItemNames.Add(array2[n]);
									}
								}
							}
						}
						// Adds non-empty split parts as TagNames, each only once.
						string text10 = (string)obj2[" $0"];
						if (text10 != null && text10.Replace("skinshopinfosumbonus", "onThemeChange").Length > 0)
						{
							string[] array3 = GameUtils.SplitOnChar(text10.Replace("OnEmailUnsubscribeException", ""), '@');
							if (array3 != null)
							{
								for (int num3 = 0; num3 < array3.Length; num3++)
								{
									if (array3[num3].Length > 0 && !offer.TagNames.Contains(array3[num3]))
									{
										offer.TagNames.Add(array3[num3]);
									}
								}
							}
						}
						// Keeps parts longer than one character as ImageNames, without duplicates.
						string text11 = (string)obj2["SceneConfigurationManager.LoadLoungeSettings() - Lounge data settings prior to '"];
						if (text11 != null && text11.Replace("?uid=", "Account.StorySavePresent(), _slotIndex out of bounds.").Length > 0)
						{
							string[] array4 = GameUtils.SplitOnChar(text11.Replace("III", "\n\n<align=\"center\"><size=120%>+"), 'y');
							if (array4 != null)
							{
								for (int num4 = 0; num4 < array4.Length; num4++)
								{
									if (array4[num4].Length > 1 && !offer.ImageNames.Contains(array4[num4]))
									{
										offer.ImageNames.Add(array4[num4]);
									}
								}
							}
						}
						string text12 = (string)obj2["$SETVAR"];
						int num5 = 0;
						// Active only when the trimmed text parses to exactly 0; missing or
						// non-numeric text leaves the offer inactive.
						offer.IsActive = (text12 != null && int.TryParse(text12.Trim(), out num5) && 0 == num5);
						offer.MinLevel = obj2["OnToolsPopupSaveToCloudSuccess"].AsInt;
						offer.MaxLevel = obj2["google"].AsInt;
						// SlotIndex falls back to -1 when the text is missing, empty or not an
						// integer.
						string text13 = (string)obj2["_"];
						int num6 = -1;
						if (text13 != null && text13.Length > 0 && int.TryParse(text13, out num6))
						{
							offer.SlotIndex = num6;
						}
						else
						{
							offer.SlotIndex = -1;
						}
						offer.StartDay = obj2[": "].AsInt;
						offer.EndDay = obj2["acli22"].AsInt;
						// OwnedCount is the id that FindEventById3 matches; it is -1 when the text
						// is missing, too short or not an integer.
						string text14 = (string)obj2["/"];
						int num7 = -1;
						if (text14 != null && text14.Replace("fdlse", "").Length > 1 && int.TryParse(text14.Replace("firstAnthologyStoryIndexCache.json", "cardoptionsloadingthemelost"), out num7))
						{
							offer.OwnedCount = num7;
						}
						else
						{
							offer.OwnedCount = -1;
						}
						offer.Currency = ShopOfferRules.ParseCurrencyCodeRange0To4((string)obj2["def"]);
						string text15 = (string)obj2["ContentFriendsPage.GetLocalizedCostData() - productData is null."];
						offer.PriceCode = ((text15 != null) ? text15.Replace("profilenametitleshort", "<i>") : "ok");
						offer.CooldownHours = obj2["CLIENT.SCREEN.REWARD."].AsInt;
						string text16 = (string)obj2["offerToken"];
						// RepeatCount falls back to 0. It later selects the tier and the balance
						// price lookup.
						int num8 = 1;
						if (text16 != null && text16.Replace("areyousure", "ok").Length > 1 && int.TryParse(text16.Replace("NEWSAVE: Error: firstAnthologyStoryIndexCache.Instance.GetData() returned null. Retrieving persistent save data is impossible.", "p"), out num8))
						{
							offer.RepeatCount = num8;
						}
						else
						{
							offer.RepeatCount = 0;
						}
						string text17 = (string)obj2["Error. MoveEnvironment(), environment "];
						int num9 = -1;
						if (text17 != null && text17.Replace("\n\n<align=\"center\">", "fcnt").Length > 0 && int.TryParse(text17.Replace("ad_type", "lck"), out num9))
						{
							offer.MaxOwned = num9;
						}
						else
						{
							offer.MaxOwned = -1;
						}
						// A tier is resolved from RepeatCount only when OwnedCount is at least 1
						// or a currency is set; otherwise the tier is None.
						if (offer.OwnedCount >= 1 || offer.Currency != CurrencyType.None)
						{
							offer.Tier = ShopOfferRules.ResolveTierFrom1To8(offer.RepeatCount);
						}
						else
						{
							offer.Tier = CardRarity.None;
						}
						string text18 = (string)obj2["achiev"];
						int num10 = 1;
						// Clamps the parsed value. Below 1 becomes 1, above 21 becomes 41, and
						// anything else is kept; a parse failure gives 0. For example, 15 stays
						// 15, -3 becomes 1 and 30 becomes 41.
						if (text18 != null && text18.Replace("newtutorialaddtorading", "importanttitle").Length > 1 && int.TryParse(text18.Replace("msUntilExpireAuto", "OnAccountSignInSuccess"), out num10))
						{
							offer.DiscountRate = ((num10 < 1) ? 1 : ((num10 > 21) ? 41 : num10));
						}
						else
						{
							offer.DiscountRate = 0;
						}
						// The offer label is passed into both timestamp parsers so their fallbacks
						// can tell offers apart.
						offer.DiscountStartTime = ShopOfferRules.ParseTimestampWithFallbackH((string)obj2["compr"], offer.Label + "[LoadingTheme] environment download failed");
						offer.ExpiresAt = ShopOfferRules.ParseTimestampWithFallbackA((string)obj2["OnRewardSubsequentEpisodeClick"], offer.Label + "mdtf");
						string text19 = (string)obj2["ad"];
						int num11 = -1;
						// Values below 1 become -1, as does a parse failure. For example, 0
						// becomes -1 and 5 stays 5.
						if (text19 != null && text19.Replace("request-2", "ok").Length > 1 && int.TryParse(text19.Replace("0", "OnChapterSnapshotRestoreExecute"), out num11))
						{
							offer.MinOwned = ((num11 < 1) ? -1 : num11);
						}
						else
						{
							offer.MinOwned = -1;
						}
						string text20 = (string)obj2["Body content load failed"];
						// Prefix is taken only from the first row that carries one, because later
						// rows see a non-empty Prefix.
						if (text20 != null && text20.Replace("XXX", "instd").Length > 1 && registry.Prefix.Length == 0)
						{
							registry.Prefix = text20.Replace(",", "hids");
						}
						// The checks below only log. The flag starts true when a currency is set
						// but OwnedCount is below 1. For any currency other than NewUser, the flag
						// is then replaced by "was false and the tier is None". When the flag is
						// false, PriceCode is compared with the balance SKU for RepeatCount, and a
						// mismatch is logged.
						if (offer.IsUnownedNoCurrencyB())
						{
							bool flag = offer.Currency != CurrencyType.None && offer.OwnedCount < 1;
							if (offer.Currency != CurrencyType.NewUser)
							{
								flag = !flag && offer.Tier == CardRarity.None;
							}
							if (flag)
							{
								GameUtils.LogDebugIfEnabled(string.Concat(new string[]
								{
									"drcwcollectedpass",
									offer.Label,
									"newuseraddrequest3",
									offer.OwnedCount.ToString(),
									"y",
									offer.Tier.ToString(),
									":",
									offer.Currency.ToString(),
									"ok",
									offer.PriceCode,
									"' is not the per-rarity product the tile prices and the store sells ("
								}));
							}
							else if (offer.PriceCode.Length > 0 && null != GameBalance.Instance2)
							{
								string text21 = GameBalance.Instance2.GetSkskuById(offer.RepeatCount);
								if (text21.Length > 0 && !offer.PriceCode.Equals(text21))
								{
									string[] value3 = new string[8];
									value3[0] = "p";
									value3[1] = offer.PriceCode;
									value3[2] = "small";
									value3[3] = text21;
									value3[4] = "OnBackendExchangeGemsException";
									value3[5] = offer.RepeatCount.ToString();
									value3[6] = " diamonds)";
									value3[7] = offer.Label;
									GameUtils.LogDebugIfEnabled(string.Concat(value3));
								}
							}
						}
						// Every parsed offer is added, whatever the checks above found, in mapping
						// row order.
						registry.Entries.Add(offer);
					}
				}
				// Rules rows whose flag is 0 and that carry a non-empty name add that name to the
				// first character in the group with a matching Label. Names are not deduplicated.
				if (null != AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance)
				{
					JSONArray jsonarray3 = ((JSONObject)JSON.Parse(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance.text))["OnRewardFreeDiamondsClick"].AsArray;
					for (int num12 = 0; num12 < jsonarray3.Count; num12++)
					{
						JSONObject obj3 = jsonarray3[num12].AsObject;
						if (obj3["tutorial"].AsInt == 0)
						{
							string text22 = (string)obj3["Swipe tutorial shown, frames:"];
							if (text22 != null && text22.Length != 0)
							{
								LoungeGroup rulesGroup = this.FindGroupById2(obj3["blur"].AsInt);
								if (rulesGroup != null)
								{
									string a = (string)obj3["TitleCompassAds"];
									for (int num13 = 0; num13 < rulesGroup.Characters.Count; num13++)
									{
										if (rulesGroup.Characters[num13].Label.Equals(a))
										{
											rulesGroup.Characters[num13].Names.Add(text22);
											break;
										}
									}
								}
							}
						}
					}
				}
				// Only the first property of the props root is used as the row array. A row counts
				// only when all three strings are present and non-empty after the replacements,
				// and it is added under its first string as the key.
				if (null != AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungePropsBalance)
				{
					JSONObject jsonobject = (JSONObject)JSON.Parse(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungePropsBalance.text);
					JSONArray jsonarray4 = null;
					JSONNode.Enumerator enumerator2 = jsonobject.GetEnumerator();
					if (enumerator2.MoveNext())
					{
						jsonarray4 = enumerator2.Current.Value.AsArray;
					}
					for (int num14 = 0; null != jsonarray4 && num14 < jsonarray4.Count; num14++)
					{
						JSONObject obj4 = jsonarray4[num14].AsObject;
						string text23 = (string)obj4["%"];
						string text24 = (string)obj4["none"];
						string text25 = (string)obj4["</b>"];
						if (text23 != null && text24 != null && text25 != null)
						{
							text23 = text23.Replace("OnCutsceneViewLobbyAssetsDownloadFailed", "DialogItemShownFullscreenManager.Initialize() - storyItem is null.");
							text24 = text24.Replace("p", "OnSketchThumbnailDuplicatePositive");
							text25 = text25.Replace("acsv", "OnBackendGetPublicProfileHallOfFameSuccess");
							if (text23.Length != 0 && text24.Length != 0 && text25.Length != 0)
							{
								List<StringPair> list;
								if (!this.propsByKey.TryGetValue(text23, out list))
								{
									list = new List<StringPair>();
									this.propsByKey.Add(text23, list);
								}
								StringPair item = new StringPair();
								item.FirstText = text24;
								item.SecondText = text25;
								list.Add(item);
							}
						}
					}
				}
				// The cache is written only after a full parse succeeds, so an exception earlier
				// keeps the previous cache as it was.
				LoungeDataLoader.cachedSettingsJson = text;
				LoungeDataLoader.cachedMappingJson = text2;
				LoungeDataLoader.cachedRulesKey = text3;
				LoungeDataLoader.cachedPropsJson = text4;
				LoungeDataLoader.cachedProfileKey = text5;
				LoungeDataLoader.cachedVersionKey = text6;
				LoungeDataLoader.cachedGroups = this.Groups;
				LoungeDataLoader.cachedPropsByName = this.propsByKey;
			}
		}
		catch (Exception ex)
		{
			// The groups are cleared, but propsByKey keeps any rows added before the failure.
			this.Groups = new List<LoungeGroup>();
			GameUtils.LogExceptionWithPrefix(ex);
		}
	}
}
