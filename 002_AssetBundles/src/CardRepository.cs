/*
 * Builds the character-look shop from lounge data and produces all of its display text. GetLooks
 * walks each enabled lounge group, then each character and each offer. It keeps offers that pass
 * the validity, owner, revision and timing checks and have a sprite, maps each into an ItemData,
 * and sorts the list. The text methods read only those ItemData fields: GetCostText for price
 * labels, the short unlock and bonus lines, and GetShopInfoText or GetPreviewInfoText for the
 * popup body that ShowInfoPopup displays. Localized strings come through GetTextOrNull, and
 * FormatGate fills story and episode placeholders. The class holds no state; it reads
 * Account.Instance2, AssetsManager.Instance2 and the localization managers at each call.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public static partial class CardRepository
{
	/// <summary>
	/// TextMesh Pro space tags of fixed em widths; GetCostText writes tags of these same widths
	/// inline when it builds its price labels.
	/// </summary>
	private const string SpaceWide = "<space=0.31em>";

	private const string SpaceIcon = "<space=0.24em>";

	private const string SpaceLead = "<space=0.33em>";

	private const string SpaceNarrow = "<space=0.125em>";

	/// <summary>
	/// Popup body sizing values; GetInfoFontSize computes with the same numbers written as literals
	/// (28 base, 25 allowance, 30 characters per line, 5 maximum shrink).
	/// </summary>
	private const int MaxInfoFontSize = 28;

	private const int LineAllowance = 25;

	private const int CharsPerLine = 30;

	private const int MaxFontShrink = 5;

	/// <summary>
	/// Joins with one space, skipping whichever side is null or empty, so chained calls never
	/// produce leading, trailing or doubled spaces.
	/// </summary>
	private static string JoinWithSpace(string text, string addition)
	{
		if (addition == null || addition.Length == 0)
		{
			return text;
		}
		if (text == null || text.Length == 0)
		{
			return addition;
		}
		return text + " " + addition;
	}

	/// <summary>
	/// Treats a gate as reached when the player's saved slot already points at a later story, or at
	/// the same story with an episode of 0 or less. Example: availableStories [101, 102, 103] with
	/// slot 1 gives currentStory 102. Then storyId 101 returns true, storyId 102 with episode 0
	/// returns true, and storyId 102 with episode 2 returns false.
	/// </summary>
	private static bool IsGateReachedByProgress(AssetAnthology anthology, int storyId, int episode)
	{
		try
		{
			if (null == anthology || null == anthology.header || anthology.header.availableStories == null || anthology.header.availableStories.Count == 0)
			{
				return false;
			}
			AnthologySave save = Account.Instance2.FindAnthologyEntry(anthology.header.index);
			int slot = 0;
			if (save != null)
			{
				// The saved slot is clamped into the list's range, so a negative or too-large
				// value falls back to the first or last story; with no save the first story is
				// used.
				slot = Mathf.Clamp(save.GetDefaultSlotValue(-1), 0, anthology.header.availableStories.Count - 1);
			}
			int currentStory = anthology.header.availableStories[slot];
			if (currentStory > storyId)
			{
				return true;
			}
			return currentStory == storyId && !(episode > 0);
		}
		catch (Exception exception)
		{
			// Any lookup failure counts as "not reached", so the caller keeps the look gated.
			GameUtils.LogException3(exception);
			return false;
		}
	}

	public static Sprite GetLookSprite(int shopId)
	{
		if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.profileDataAsset5)
		{
			return null;
		}
		return AssetsManager.Instance2.profileDataAsset5.GetSprite(shopId);
	}

	/// <summary>
	/// Formats the shared "story/episode" summary key; returns null when that key has no
	/// translation.
	/// </summary>
	private static string FormatStoryEpisode(int storyId, int episode)
	{
		return FormatGateOrNull(GetTextOrNull("skinshopinfosumse"), storyId, episode);
	}

	/// <summary>
	/// Matches by exact Description, so this builds and sorts the whole look list for every call.
	/// </summary>
	public static ItemData FindLook(int anthologyId, string lookName)
	{
		if (lookName == null || lookName.Length == 0)
		{
			return null;
		}
		List<ItemData> looks = GetLooks(anthologyId);
		for (int index = 0; index < looks.Count; index++)
		{
			if (looks[index] != null && lookName == looks[index].Description)
			{
				return looks[index];
			}
		}
		return null;
	}

	/// <summary>
	/// Uppercases the first letter that sits outside any &lt;...&gt; tag and leaves the rest
	/// untouched. Example: "&lt;b&gt;yes&lt;/b&gt;" becomes "&lt;b&gt;Yes&lt;/b&gt;". Text whose
	/// first such letter is already uppercase, or that has no letters, is returned as is.
	/// </summary>
	private static string CapitalizeFirstLetter(string text)
	{
		if (text == null || text.Length == 0)
		{
			return text;
		}
		bool inTag = false;
		for (int index = 0; index < text.Length; index++)
		{
			char character = text[index];
			if ('<' == character)
			{
				inTag = true;
			}
			else if ('>' == character)
			{
				inTag = false;
			}
			else if (!inTag && char.IsLetter(character))
			{
				if (char.IsUpper(character))
				{
					return text;
				}
				return text.Substring(0, index) + char.ToUpper(character) + text.Substring(index + 1);
			}
		}
		return text;
	}

	/// <summary>
	/// Chooses one of three label shapes, in this order. A look that is not owned and is free with
	/// a token gets the free text. An IAP-only look gets its store price string from Tag. Every
	/// other look gets the number in Order plus a currency icon. An empty string hides the cost.
	/// </summary>
	public static string GetCostText(ItemData look)
	{
		if (look == null)
		{
			return "";
		}
		if (!look.IsLocked && IsFreeWithToken(look))
		{
			return "<space=0.33em><space=0.31em>" + LocalizationManager2.Instance.GetLocalizedText("skinshopfree") + "<space=0.125em>" + AppConfig.Asset5EmojiIndex0;
		}
		if (look.Rarity == CurrencyType.iapOnly)
		{
			if (look.Tag != null && look.Tag.Length > 0)
			{
				return "<space=0.33em><space=0.31em>" + look.Tag + "<space=0.125em>" + AppConfig.Asset5EmojiIndex0;
			}
			// Price holds the offer's OwnedCount, the same number GetLooks passes to GetLookSprite
			// as the shop id, so the log names the offer.
			GameUtils.LogDebugIfEnabled("[SkinShop] IAP look without a resolvable store price (shop " + look.Price + "), cost hidden");
			return "";
		}
		// The dual-price variant of the icon is chosen when the look has a special price code
		// (IsEquipped) and a resolved store price in Tag.
		string currencyIcon = GetCurrencyIcon(look.Rarity, look.IsEquipped && look.Tag != null && look.Tag.Length > 0);
		if (look.Order < 0)
		{
			GameUtils.LogDebugIfEnabled("[SkinShop] look without a resolvable amount (shop " + look.Price + "), cost hidden");
			return "";
		}
		// Example: hard currency with Order 150 gives the lead space, the icon gap, "150", the
		// narrow space and the icon; when the currency has no icon the icon gap is dropped too.
		return "<space=0.33em>" + ((currencyIcon.Length > 0) ? "<space=0.24em>" : "") + look.Order + "<space=0.125em>" + currencyIcon;
	}

	/// <summary>
	/// Resolves the title in two stages. The first tries the lounge character's Prefix under the
	/// "lititle" table. The second searches the profile JSON entries whose "oid" equals the name
	/// with spaces removed. That entry's own "lititle" key is used, or else its "var" and "ant"
	/// values joined without spaces. It falls back to characterName, so it returns empty only for
	/// an empty name.
	/// </summary>
	public static string GetCharacterTitle(string characterName, int anthologyId = -1)
	{
		string title = "";
		try
		{
			if (characterName == null || characterName.Length == 0)
			{
				return "";
			}
			if (null != AssetsManager.Instance2.lobbyDataAsset)
			{
				NameRegistry character = AssetsManager.Instance2.lobbyDataAsset.GetLoader().FindCharacter(characterName, anthologyId);
				if (character != null && character.Prefix != null && character.Prefix.Length > 0)
				{
					string localized = AssetLookup.GetLocalizedString(character.Prefix, "lititle", LanguageManager.Instance.GetSelectedLanguage());
					if (localized != null && localized.Length > 0 && !localized.EndsWith("_not_found"))
					{
						title = localized;
					}
				}
			}
			if (title.Length == 0 && null != AssetsManager.Instance2.profileDataAsset)
			{
				JSONArray entries = AssetsManager.Instance2.profileDataAsset.GetCharacterEntries(anthologyId, characterName);
				if (null != entries)
				{
					for (int index = 0; index < entries.Count; index++)
					{
						JSONObject entry = entries[index].AsObject;
						string entryId = entry["oid"];
						// Spaces are stripped from the stored id but not from characterName, so a
						// name containing spaces never matches here.
						if (entryId != null && entryId.Replace(" ", "").Equals(characterName))
						{
							string titleKey = entry["lititle"];
							if (titleKey == null || titleKey.Replace(" ", "").Length == 0)
							{
								string variant = entry["var"];
								string anthologyKey = entry["ant"];
								titleKey = (((variant != null) ? variant.Replace(" ", "") : "") + ((anthologyKey != null) ? anthologyKey.Replace(" ", "") : ""));
							}
							if (titleKey != null && titleKey.Replace(" ", "").Length != 0)
							{
								string localizedTitle = AssetLookup.GetLocalizedString(titleKey.Replace(" ", ""), "lititle", LanguageManager.Instance.GetSelectedLanguage());
								if (localizedTitle == null || localizedTitle.Length <= 0 || localizedTitle.EndsWith("_not_found"))
								{
									// The first matching entry with a usable key ends the search
									// even when its translation is missing, and the fallback name
									// is then used.
									break;
								}
								title = localizedTitle;
								break;
							}
						}
					}
				}
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
		if (title.Length == 0)
		{
			title = characterName;
		}
		return title;
	}

	/// <summary>
	/// Only IAP-only looks and looks with a special price code can be free. For those, the result
	/// is whatever Account reports for look.Level through IsStoryUnlocked.
	/// </summary>
	public static bool IsFreeWithToken(ItemData look)
	{
		if (look == null || Account.Instance2 == null)
		{
			return false;
		}
		if (look.Rarity != CurrencyType.iapOnly && !look.IsEquipped)
		{
			return false;
		}
		return Account.Instance2.IsStoryUnlocked(look.Level);
	}

	/// <summary>
	/// Falls back to the raw look name when the "loungetitles" entry is empty or carries the
	/// "_not_found" suffix.
	/// </summary>
	public static string GetLookTitle(string lookName)
	{
		string title = AssetLookup.GetLocalizedString(lookName, "loungetitles", LanguageManager.Instance.GetSelectedLanguage());
		if (title == null || title.Length == 0 || title.EndsWith("_not_found"))
		{
			title = lookName;
		}
		return title;
	}

	/// <summary>
	/// Builds the popup body for a shop look from four optional paragraphs: identity, availability,
	/// bonus and offer. The summary header and summary block follow, and every part is joined with
	/// blank lines. Any paragraph whose texts are missing is skipped rather than left empty.
	/// </summary>
	public static string GetShopInfoText(ItemData look)
	{
		if (look == null)
		{
			return null;
		}
		string identity = "";
		string availability = "";
		string bonus = "";
		string offer = "";
		// Rarity-specific identity key, suffix clamped to 0..4; the identity line is written only
		// when both the story title and the character title resolve.
		string identityTemplate = GetTextOrNull("skinshopinfoidentity" + Mathf.Clamp(look.Level, 0, 4));
		if (identityTemplate != null)
		{
			string storyTitle = AssetLookup.GetLocalizedString("anthology" + look.GroupId, "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage());
			if (storyTitle == null || storyTitle.EndsWith("_not_found"))
			{
				storyTitle = "";
			}
			string characterTitle = GetCharacterTitle(look.DisplayName, look.GroupId);
			if (storyTitle.Length > 0 && characterTitle != null && characterTitle.Length > 0)
			{
				identity = JoinWithSpace(identity, identityTemplate.Replace("{skin}", GetLookTitle(look.Description)).Replace("{character}", characterTitle).Replace("{story}", storyTitle));
			}
		}
		// IsLocked holds the owned flag set in GetLooks. IsFavorite holds the gate-reached flag.
		// An owned but still gated look shows both the owned note and its unlock gate.
		if (look.IsLocked)
		{
			if (look.IsFavorite)
			{
				availability = JoinWithSpace(availability, GetTextOrNull("skinshopinfoowned"));
			}
			else
			{
				availability = JoinWithSpace(availability, GetTextOrNull("skinshopinfoownedgated"));
				availability = JoinWithSpace(availability, FormatGateOrNull(GetTextOrNull("skinshopinfounlockgate"), look.SlotIndex, look.VariantIndex));
			}
		}
		else if (look.IsFavorite)
		{
			availability = JoinWithSpace(availability, GetTextOrNull("skinshopinfounlocknow"));
		}
		else
		{
			availability = JoinWithSpace(availability, FormatGateOrNull(GetTextOrNull("skinshopinfounlockgate"), look.SlotIndex, look.VariantIndex));
		}
		if (look.UnlockLevel >= 0)
		{
			bonus = JoinWithSpace(bonus, FormatGateOrNull(GetTextOrNull("skinshopinfobonus" + look.UnlockLevel), look.StackLimit, look.SortKey));
		}
		if (look.IsHidden)
		{
			bonus = JoinWithSpace(bonus, GetTextOrNull("skinshopinfolireq"));
		}
		// Remaining time is ExpiryTicks minus the server time in the same units, floored at 0. A
		// timed look whose time has run out counts as expired and gets no offer paragraph.
		long remainingSeconds = 0L;
		if (look.IsNew)
		{
			remainingSeconds = look.ExpiryTicks - Account.Instance2.GetServerTime();
			if (remainingSeconds < 0)
			{
				remainingSeconds = 0L;
			}
		}
		bool isExpired = look.IsNew && !(remainingSeconds > 0);
		if (!look.IsLocked && !isExpired)
		{
			bool usesToken = IsFreeWithToken(look);
			if (usesToken)
			{
				offer = JoinWithSpace(offer, GetTextOrNull("skinshopinfotoken"));
			}
			else if (look.IsEquipped && look.Tag != null && look.Tag.Length > 0)
			{
				offer = JoinWithSpace(offer, GetTextOrNull("skinshopinfodual"));
			}
			if (look.IsNew)
			{
				// Durations of at least 86400 seconds, one day, are formatted with a day part.
				bool showDays = remainingSeconds >= 86400;
				// The discount template, which also fills {percent} from Quantity, is used only
				// when there is a positive discount and the look is not free with a token.
				string timedTemplate = ((look.Quantity > 0 && !usesToken) ? GetTextOrNull("skinshopinfotimeddiscount") : GetTextOrNull("skinshopinfotimed"));
				if (timedTemplate != null)
				{
					offer = JoinWithSpace(offer, timedTemplate.Replace("{time}", GameUtils.FormatDurationWithDays((int)remainingSeconds, showDays, false)).Replace("{percent}", look.Quantity.ToString() ?? ""));
				}
			}
		}
		return JoinParagraphs(JoinParagraphs(JoinParagraphs(JoinParagraphs(JoinParagraphs(JoinParagraphs("", identity), availability), bonus), offer), GetSummaryHeader()), BuildSummary(look));
	}

	/// <summary>
	/// Short bonus line for lounge cards; UnlockLevel below 0 means no bonus, and the key suffix
	/// selects the template per bonus type.
	/// </summary>
	public static string GetBonusText(ItemData look)
	{
		if (look == null || look.UnlockLevel < 0)
		{
			return null;
		}
		string template = GetTextOrNull("loungebonus" + look.UnlockLevel);
		if (template == null)
		{
			return null;
		}
		return FormatGate(template, look.StackLimit, look.SortKey);
	}

	/// <summary>
	/// Popup body for preview looks built by CreatePreviewLook. It has the same identity, gate and
	/// bonus logic as GetShopInfoText but no ownership or offer paragraphs, since previews carry no
	/// price or expiry.
	/// </summary>
	public static string GetPreviewInfoText(ItemData look)
	{
		if (look == null)
		{
			return null;
		}
		string identity = "";
		string availability = "";
		string bonus = "";
		string identityTemplate = GetTextOrNull("skinshopinfoidentity" + Mathf.Clamp(look.Level, 0, 4));
		if (identityTemplate != null)
		{
			string storyTitle = AssetLookup.GetLocalizedString("anthology" + look.GroupId, "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage());
			if (storyTitle == null || storyTitle.EndsWith("_not_found"))
			{
				storyTitle = "";
			}
			string characterTitle = GetCharacterTitle(look.DisplayName, look.GroupId);
			if (storyTitle.Length > 0 && characterTitle != null && characterTitle.Length > 0)
			{
				identity = JoinWithSpace(identity, identityTemplate.Replace("{skin}", GetLookTitle(look.Description)).Replace("{character}", characterTitle).Replace("{story}", storyTitle));
			}
		}
		if (!look.IsFavorite)
		{
			string gateText = GetTextOrNull("skinshopinfounlockgate");
			availability = JoinWithSpace(availability, FormatGateOrNull(gateText, look.SlotIndex, look.VariantIndex));
		}
		if (look.UnlockLevel >= 0)
		{
			bonus = JoinWithSpace(bonus, FormatGateOrNull(GetTextOrNull("skinshopinfobonus" + look.UnlockLevel), look.StackLimit, look.SortKey));
		}
		if (look.IsHidden)
		{
			bonus = JoinWithSpace(bonus, GetTextOrNull("skinshopinfolireq"));
		}
		return JoinParagraphs(JoinParagraphs(JoinParagraphs(JoinParagraphs(JoinParagraphs("", identity), availability), bonus), GetSummaryHeader()), BuildSummary(look));
	}

	/// <summary>
	/// Applies the same checks GetLooks uses to admit an offer, except the sprite requirement. An
	/// offer is hidden when the player does not pass IsBanned2 for its OwnedCount while
	/// IsBeforeEndStrictC holds for the current server time.
	/// </summary>
	public static bool IsOfferVisible(ShopOfferRules offer)
	{
		if (!IsValidOffer(offer))
		{
			return false;
		}
		if (!offer.IsPurchasableForOwner())
		{
			return false;
		}
		if (offer.CooldownHours > 0 && AppManager.Instance.UnsupportedRevision(offer.CooldownHours))
		{
			return false;
		}
		if (!Account.Instance2.IsBanned2(offer.OwnedCount) && offer.IsBeforeEndStrictC(Account.Instance2.GetServerTime()))
		{
			return false;
		}
		return true;
	}

	public static string GetRequirementText(ItemData look)
	{
		if (look == null || !look.IsHidden)
		{
			return null;
		}
		return GetTextOrNull("loungelireq");
	}

	public static string GetUnlockText(ItemData look)
	{
		if (look == null)
		{
			return null;
		}
		if (look.IsFavorite)
		{
			return GetTextOrNull("skinshopunlocknow");
		}
		string template = GetTextOrNull("loungelockedinfo");
		if (template == null)
		{
			return null;
		}
		return FormatGate(template, look.SlotIndex, look.VariantIndex);
	}

	/// <summary>
	/// Uses the offer's MaxOwned as the sort priority when it is 0 or more; otherwise falls back to
	/// the look's Price.
	/// </summary>
	private static int GetSortPriority(ItemData look)
	{
		if (look.Category != null && look.Category.MaxOwned >= 0)
		{
			return look.Category.MaxOwned;
		}
		return look.Price;
	}

	/// <summary>
	/// Returns false without showing anything when the rarity title or the body has no translation.
	/// IsPremium marks preview looks, which use the preview body.
	/// </summary>
	public static bool ShowInfoPopup(ItemData look)
	{
		if (look == null)
		{
			return false;
		}
		string title = GetInfoTitle(look);
		string body = null;
		if (look.IsPremium)
		{
			body = GetPreviewInfoText(look);
		}
		else
		{
			body = GetShopInfoText(look);
		}
		if (title == null || title.Length == 0 || body == null || body.Length == 0)
		{
			GameUtils.LogDebugIfEnabled("[SkinShop] info popup skipped, texts not imported: " + look.Description);
			return false;
		}
		int fontSize = GetInfoFontSize(body);
		string okLabel = LocalizationManager2.Instance.GetLocalizedText("ok");
		CommonUserInterface.Instance.ShowGenericPopup(title, body, okLabel, UiScreenId.popupSkinShopInfo, 0f, fontSize);
		return true;
	}

	/// <summary>
	/// Central localization read: empty text and text ending in "_not_found" both become null, so
	/// callers need only a null check.
	/// </summary>
	public static string GetTextOrNull(string key)
	{
		string text = LocalizationManager2.Instance.GetLocalizedText(key);
		if (text == null || text.Length == 0 || text.EndsWith("_not_found"))
		{
			return null;
		}
		return text;
	}

	/// <summary>
	/// Returns the shop looks for one anthology, or for all when anthologyId is negative. A
	/// non-null characterNames limits the result to those character labels. An offer is kept only
	/// if it passes the ownership, currency, owner and revision checks, is owned or past
	/// IsBeforeEndStrictC, and has a sprite. A failure partway returns the looks gathered so far,
	/// still sorted.
	/// </summary>
	public static List<ItemData> GetLooks(int anthologyId, List<string> characterNames)
	{
		List<ItemData> list = new List<ItemData>();
		try
		{
			if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
			{
				return list;
			}
			LoungeDataLoader lobbyDataAsset = AssetsManager.Instance2.lobbyDataAsset.GetLoader();
			if (lobbyDataAsset == null)
			{
				return list;
			}
			long now = Account.Instance2.GetServerTime();
			List<LoungeGroup> groups = lobbyDataAsset.GetGroups();
			for (int i = 0; i < groups.Count; i++)
			{
				LoungeGroup group = groups[i];
				if (group != null && group.IsEnabled && (anthologyId < 0 || group.AnthologyId == anthologyId) && IsAnthologyAvailable(group.AnthologyId))
				{
					SourceSpan availability = Account.Instance2.GetStoryAvailability(group.AnthologyId);
					StorySaveData currentSave = Account.Instance2.ResolveCurrentStory();
					AssetAnthology assetAnthology = AssetLookup.FindAnthology(group.AnthologyId);
					// The anthology counts as current when its available stories include the
					// anthology index of the story save that Account resolves.
					bool isCurrentAnthology = currentSave != null && null != assetAnthology && null != assetAnthology.header && assetAnthology.header.availableStories.Contains(currentSave.Header.Index);
					for (int j = 0; j < group.Characters.Count; j++)
					{
						NameRegistry character = group.Characters[j];
						if (character == null || (characterNames != null && !characterNames.Contains(character.Label)))
						{
							continue;
						}
						for (int k = 0; k < character.Entries.Count; k++)
						{
							ShopOfferRules offer = character.Entries[k];
							if (offer == null || !offer.HasAnyOwnership() || offer.OwnedCount < 0 || offer.Currency == CurrencyType.None || !offer.IsPurchasableForOwner() || (offer.CooldownHours > 0 && AppManager.Instance.UnsupportedRevision(offer.CooldownHours)))
							{
								continue;
							}
							bool owned = Account.Instance2.IsBanned2(offer.OwnedCount);
							if (owned || !offer.IsBeforeEndStrictC(now))
							{
								Sprite sprite = GetLookSprite(offer.OwnedCount);
								if (null == sprite)
								{
									continue;
								}
								ItemData look = new ItemData();
								look.GroupId = group.AnthologyId;
								look.DisplayName = character.Label;
								look.Category = offer;
								look.Description = offer.Label;
								look.Price = offer.OwnedCount;
								look.IsLocked = owned;
								look.IsNew = offer.ExpiresAt > now;
								look.ExpiryTicks = offer.ExpiresAt;
								// Quantity is the discount value and Order the amount shown by
								// GetCostText. IAP-only looks and looks whose amount is 0 or less
								// never show a discount.
								look.Quantity = offer.GetDiscountCountRuleTwenty(now);
								look.Order = offer.GetDiscountedCountRuleFifteen(now);
								if (offer.Currency == CurrencyType.iapOnly || look.Order <= 0)
								{
									look.Quantity = 0;
								}
								look.Rarity = offer.Currency;
								look.IsEquipped = offer.HasPriceCodeSpecialOne();
								if (look.Rarity == CurrencyType.iapOnly || look.IsEquipped)
								{
									// IAP-only and dual-price looks carry a localized store price
									// from the SKU whose id is the offer's RepeatCount; a missing
									// price is stored as empty so later Length checks hold.
									look.Tag = ChoiceExtendedManager.GetShopLocalizedPrice(GameBalance.Instance.GetSkskuById(offer.RepeatCount));
									if (look.Tag == null)
									{
										look.Tag = "";
									}
								}
								// Level is clamped to the rarity emoji array, which lets
								// GetSummaryText index that array without a bounds check.
								look.Level = Mathf.Clamp(offer.RepeatCount, 0, AppConfig.Asset5EmojiGroupA.Length - 1);
								look.SlotIndex = offer.SortOrder;
								look.VariantIndex = offer.MaxPurchases;
								// The gate counts as reached through the story availability span,
								// or else through saved progress. For the current anthology,
								// SceneStoryManager's result replaces both.
								look.IsFavorite = availability != null && availability.HasValue && availability.EndNotBeforeAltStrict(look.SlotIndex, look.VariantIndex);
								if (!look.IsFavorite && IsGateReachedByProgress(assetAnthology, look.SlotIndex, look.VariantIndex))
								{
									look.IsFavorite = true;
								}
								if (isCurrentAnthology)
								{
									look.IsFavorite = SceneStoryManager.LoungeMappingUnlockReached(offer, currentSave);
								}
								look.UnlockLevel = offer.SlotIndex;
								look.StackLimit = offer.StartDay;
								look.SortKey = offer.EndDay;
								look.IsHidden = offer.IsActive;
								look.Icon = sprite;
								list.Add(look);
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		try
		{
			// The comparer is separate from the build loop, so a sorting failure is logged and the
			// unsorted list is still returned.
			list.Sort(CompareLooks);
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
		return list;
	}

	public static string GetSummaryText(ItemData look)
	{
		if (look == null)
		{
			return "";
		}
		// Indexes the rarity emoji array directly, so Level must already be in range, as GetLooks
		// and CreatePreviewLook ensure.
		string summary = AppConfig.Asset5EmojiGroupA[look.Level] + " " + GetLookName(look);
		string unlockText = GetUnlockText(look);
		if (unlockText != null)
		{
			summary = summary + "\n" + AppConfig.Asset5EmojiIndex12 + " " + unlockText;
		}
		string bonusText = GetBonusText(look);
		if (bonusText != null)
		{
			summary = summary + "\n" + AppConfig.Asset5EmojiIndex13 + " " + bonusText;
		}
		return summary;
	}

	public static List<ItemData> GetLooks(int anthologyId)
	{
		return GetLooks(anthologyId, (List<string>)null);
	}

	public static List<int> GetLookIds(int anthologyId)
	{
		return GetLookIds(anthologyId, (List<string>)null);
	}

	/// <summary>
	/// Answers one summary question. When the look's bonus type matches, the answer is the yes text
	/// plus the bonus story/episode gate and any love-interest note. Otherwise it is the no text.
	/// </summary>
	private static string GetBonusAnswer(ItemData look, int bonusType, string yesText, string noText)
	{
		if (look.UnlockLevel == bonusType)
		{
			string gateText = FormatStoryEpisode(look.StackLimit, look.SortKey);
			if (gateText == null || gateText.Length == 0)
			{
				return AppendRequirementNote(look, yesText);
			}
			return AppendRequirementNote(look, yesText + " " + gateText);
		}
		return noText;
	}

	/// <summary>
	/// Adds "label &lt;i&gt;Value&lt;/i&gt;" on a new line with the value capitalized; a missing
	/// label or value drops the line entirely.
	/// </summary>
	private static string AppendSummaryLine(string summary, string label, string value)
	{
		if (label == null || label.Length == 0 || value == null || value.Length == 0)
		{
			return summary;
		}
		string line = label + " <i>" + CapitalizeFirstLetter(value) + "</i>";
		if (summary == null || summary.Length == 0)
		{
			return line;
		}
		return summary + "\n" + line;
	}

	/// <summary>
	/// Shrinks the popup font as text grows, counting line breaks plus visible characters outside
	/// tags. shrink = clamp(breaks + chars / 30 - 25, 0, 5). Example: 10 breaks and 600 visible
	/// characters give 10 + 20 - 25 = 5, so size 23. 4 breaks and 500 characters give -5, clamped
	/// to 0, so size 28.
	/// </summary>
	public static int GetInfoFontSize(string text)
	{
		if (text == null)
		{
			return 28;
		}
		int lineBreaks = 0;
		int visibleChars = 0;
		bool inTag = false;
		for (int index = 0; index < text.Length; index++)
		{
			char character = text[index];
			if ('\n' == character)
			{
				lineBreaks++;
			}
			else if ('<' == character)
			{
				inTag = true;
			}
			else if ('>' == character)
			{
				inTag = false;
			}
			else if (!inTag)
			{
				visibleChars++;
			}
		}
		int shrink = Mathf.Clamp(lineBreaks + visibleChars / 30 - 25, 0, 5);
		return 28 - shrink;
	}

	/// <summary>
	/// Builds an ItemData not taken from shop data, flagged IsPremium, with no price, ownership or
	/// expiry. ShowInfoPopup therefore uses the preview body for it.
	/// </summary>
	public static ItemData CreatePreviewLook(int anthologyId, string characterName, string lookName, int level, bool unlocked, int storyId, int episode, int bonusType, int bonusStoryId, int bonusEpisode, bool requiresLoveInterest)
	{
		return new ItemData
		{
			IsPremium = true,
			GroupId = anthologyId,
			DisplayName = characterName,
			Description = lookName,
			Level = Mathf.Clamp(level, 0, AppConfig.Asset5EmojiGroupA.Length - 1),
			IsFavorite = unlocked,
			SlotIndex = storyId,
			VariantIndex = episode,
			UnlockLevel = bonusType,
			StackLimit = bonusStoryId,
			SortKey = bonusEpisode,
			IsHidden = requiresLoveInterest
		};
	}

	public static string GetInfoTitle(ItemData look)
	{
		if (look == null)
		{
			return null;
		}
		return GetTextOrNull("skinshopinfotitle" + Mathf.Clamp(look.Level, 0, 4));
	}

	/// <summary>
	/// Joins with a blank line, skipping null or empty sides, so missing paragraphs never leave
	/// extra blank lines.
	/// </summary>
	private static string JoinParagraphs(string text, string paragraph)
	{
		if (paragraph == null || paragraph.Length == 0)
		{
			return text;
		}
		if (text == null || text.Length == 0)
		{
			return paragraph;
		}
		return text + "\n\n" + paragraph;
	}

	public static bool IsValidOffer(ShopOfferRules offer)
	{
		return offer != null && offer.HasAnyOwnership() && offer.OwnedCount >= 0 && offer.Currency != CurrencyType.None;
	}

	/// <summary>
	/// Orders looks with an expiry (IsNew) first, then by higher sort priority, then by higher
	/// Price; equal Price gives 0.
	/// </summary>
	private static int CompareLooks(ItemData first, ItemData second)
	{
		if (first.IsNew != second.IsNew)
		{
			if (!first.IsNew)
			{
				return 1;
			}
			return -1;
		}
		int firstPriority = GetSortPriority(first);
		int secondPriority = GetSortPriority(second);
		if (firstPriority != secondPriority)
		{
			if (firstPriority > secondPriority)
			{
				return -1;
			}
			return 1;
		}
		if (first.Price != second.Price)
		{
			if (first.Price <= second.Price)
			{
				return 1;
			}
			return -1;
		}
		return 0;
	}

	private static string GetSummaryHeader()
	{
		string header = GetTextOrNull("skinshopinfosummary");
		if (header == null || header.Length == 0)
		{
			return null;
		}
		return "<align=\"center\">" + header + "</align>";
	}

	/// <summary>
	/// Guards FormatGate, which calls Replace on the template and so needs a non-null template.
	/// </summary>
	private static string FormatGateOrNull(string template, int storyId, int episode)
	{
		if (template == null || template.Length == 0)
		{
			return null;
		}
		return FormatGate(template, storyId, episode);
	}

	/// <summary>
	/// Uses the same per-offer filter as GetLooks but does not require a sprite and does not sort.
	/// Ids can therefore appear here for looks GetLooks leaves out.
	/// </summary>
	public static List<int> GetLookIds(int anthologyId, List<string> characterNames)
	{
		List<int> list = new List<int>();
		try
		{
			if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
			{
				return list;
			}
			LoungeDataLoader lobbyDataAsset = AssetsManager.Instance2.lobbyDataAsset.GetLoader();
			if (lobbyDataAsset == null)
			{
				return list;
			}
			long now = Account.Instance2.GetServerTime();
			List<LoungeGroup> groups = lobbyDataAsset.GetGroups();
			for (int i = 0; i < groups.Count; i++)
			{
				LoungeGroup group = groups[i];
				if (group != null && group.IsEnabled && (anthologyId < 0 || group.AnthologyId == anthologyId) && IsAnthologyAvailable(group.AnthologyId))
				{
					for (int j = 0; j < group.Characters.Count; j++)
					{
						NameRegistry character = group.Characters[j];
						if (character != null && (characterNames == null || characterNames.Contains(character.Label)))
						{
							for (int k = 0; k < character.Entries.Count; k++)
							{
								ShopOfferRules offer = character.Entries[k];
								if (offer != null && offer.HasAnyOwnership() && offer.OwnedCount >= 0 && offer.Currency != CurrencyType.None && offer.IsPurchasableForOwner() && (offer.CooldownHours <= 0 || !AppManager.Instance.UnsupportedRevision(offer.CooldownHours)) && (Account.Instance2.IsBanned2(offer.OwnedCount) || !offer.IsBeforeEndStrictC(now)))
								{
									list.Add(offer.OwnedCount);
								}
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return list;
	}

	/// <summary>
	/// An anthology counts as available when the asset manager exists and AssetLookup can find that
	/// anthology.
	/// </summary>
	public static bool IsAnthologyAvailable(int anthologyId)
	{
		if (null == AssetsManager.Instance2)
		{
			return false;
		}
		if (null == AssetLookup.FindAnthology(anthologyId))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each of the three currencies has a plain icon and a dual-price icon; any other currency gets
	/// no icon, and GetCostText then leaves out the icon gap.
	/// </summary>
	private static string GetCurrencyIcon(CurrencyType currency, bool hasDualPrice)
	{
		if (currency == CurrencyType.hardCurrency)
		{
			if (!hasDualPrice)
			{
				return AppConfig.Asset5EmojiIndex6;
			}
			return AppConfig.Asset5EmojiIndex9;
		}
		if (currency == CurrencyType.specialCurrency1)
		{
			if (!hasDualPrice)
			{
				return AppConfig.Asset5EmojiIndex7;
			}
			return AppConfig.Asset5EmojiIndex10;
		}
		if (currency == CurrencyType.specialCurrency2)
		{
			if (!hasDualPrice)
			{
				return AppConfig.Asset5EmojiIndex8;
			}
			return AppConfig.Asset5EmojiIndex11;
		}
		return "";
	}

	/// <summary>
	/// Builds the summary lines in a fixed order: rarity, availability, reaction bonus (type 1),
	/// general bonus (type 0), relation. The relation line always takes the no text. Lines whose
	/// label or value has no translation are dropped.
	/// </summary>
	private static string BuildSummary(ItemData look)
	{
		string summary = "";
		string yesText = GetTextOrNull("yes");
		string noText = GetTextOrNull("no");
		int rarityIndex = Mathf.Clamp(look.Level, 0, AppConfig.Asset5EmojiGroupA.Length - 1);
		string rarityText = GetTextOrNull("skinshopinfosumrarity" + rarityIndex);
		if (rarityText != null)
		{
			summary = AppendSummaryLine(summary, GetTextOrNull("skinshopinfosumrarity"), AppConfig.Asset2EmojiGroupA[rarityIndex] + rarityText);
		}
		if (look.IsFavorite)
		{
			summary = AppendSummaryLine(summary, GetTextOrNull("skinshopinfosumavailable"), GetTextOrNull("skinshopinfosumimmediate"));
		}
		else
		{
			summary = AppendSummaryLine(summary, GetTextOrNull("skinshopinfosumavailable"), FormatStoryEpisode(look.SlotIndex, look.VariantIndex));
		}
		summary = AppendSummaryLine(summary, GetTextOrNull("skinshopinfosumreaction"), GetBonusAnswer(look, 1, yesText, noText));
		summary = AppendSummaryLine(summary, GetTextOrNull("skinshopinfosumbonus"), GetBonusAnswer(look, 0, yesText, noText));
		summary = AppendSummaryLine(summary, GetTextOrNull("skinshopinfosumrelation"), noText);
		return summary;
	}

	/// <summary>
	/// Reports whether any lounge group's anthology can be found. Unlike GetLooks it does not check
	/// IsEnabled or offers.
	/// </summary>
	public static bool HasAnyLounge()
	{
		try
		{
			if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
			{
				return false;
			}
			LoungeDataLoader lobbyDataAsset = AssetsManager.Instance2.lobbyDataAsset.GetLoader();
			if (lobbyDataAsset == null)
			{
				return false;
			}
			List<LoungeGroup> list = lobbyDataAsset.GetGroups();
			for (int i = 0; i < list.Count; i++)
			{
				LoungeGroup group = list[i];
				if (group != null && IsAnthologyAvailable(group.AnthologyId))
				{
					return true;
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return false;
	}

	/// <summary>
	/// Appends the love-interest requirement note only for looks flagged IsHidden and only when the
	/// note key is translated.
	/// </summary>
	private static string AppendRequirementNote(ItemData look, string text)
	{
		if (look == null || !look.IsHidden)
		{
			return text;
		}
		string note = GetTextOrNull("skinshopinfosumlireq");
		if (note == null || note.Length == 0)
		{
			return text;
		}
		return text + " " + note;
	}

	/// <summary>
	/// Replaces "XXX" with episode + 1 and "YYY" with the story's position in its anthology + 1. If
	/// the anthology lookup fails, the position defaults to 1. Example: episode 4 of a story at
	/// position 2 gives "5" and "3".
	/// </summary>
	public static string FormatGate(string template, int storyId, int episode)
	{
		int storyNumber = 1;
		try
		{
			AssetAnthology assetAnthology = AssetLookup.GetAnthologyByStorySafe(storyId);
			if (null != assetAnthology && null != assetAnthology.header)
			{
				storyNumber = assetAnthology.header.GetStoryPosition(storyId) + 1;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return template.Replace("XXX", (episode + 1).ToString() ?? "").Replace("YYY", storyNumber.ToString() ?? "");
	}

	/// <summary>
	/// Returns empty for a null look, otherwise the localized look title, falling back to its raw
	/// Description.
	/// </summary>
	public static string GetLookName(ItemData look)
	{
		if (look == null)
		{
			return "";
		}
		return GetLookTitle(look.Description);
	}
}
