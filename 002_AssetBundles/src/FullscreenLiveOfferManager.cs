/*
 * Shows a full-screen live offer panel and routes the player's choice on it. Show stores the offer
 * record, finds its asset content and lays out texts, buttons and a frame animation for either a
 * cards-vol-sale offer or a pass offer. Update refreshes the countdown text at most about once per
 * second. The action button either dispatches an event for the sale menu or runs the pass flow: it
 * checks the active pass, may ask for confirmation, may offer a duration choice, then opens a web
 * purchase link. Closing, continuing to the sale menu and opening a web link all end in
 * MarkShownAndHide. The click handlers read liveOfferData, so Show must run before them.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;

public class FullscreenLiveOfferManager : MonoBehaviour
{
	public const string onFullscreenLiveOfferContinueToPurchasingScreen = "OnFullscreenLiveOfferContinueToPurchasingScreen";
	/// <summary>
	/// Event name dispatched when the player continues from a cards-vol-sale offer.
	/// </summary>
	public const string onFullscreenLiveOfferContinueToCardsVolSaleMenu = "OnFullscreenLiveOfferContinueToCardsVolSaleMenu";

	public UnityEngine.UI.Image fullScreenSprite;
	public TextMeshProUGUI descriptionText;	// localized text
	public TextMeshProUGUI buttonText;		// localized text
	public TextMeshProUGUI buttonTextSale;		// localized text
	public TextMeshProUGUI footerText;		// localized text
	public TextMeshProUGUI subtitleText;		// localized text
	public TextMeshProUGUI saleText;			// localized text
	public TextMeshProUGUI timerText;			// localized text
	public GameObject buttonAction;
	public GameObject buttonActionSale;
	/// <summary>
	/// Set by Show and kept after the panel hides, so MarkShownAndHide and later clicks still see
	/// the last shown offer.
	/// </summary>
	private OfferRecord liveOfferData = null;
	/// <summary>
	/// Asset content for the current offer; it may be null when no content matches the offer's
	/// asset index. OnDisable and OnDestroy clear it.
	/// </summary>
	private AssetLiveOfferContent dataContent = null;
	private static float maxUpdateInterval = 1f; // Max update interval
	/// <summary>
	/// Starts above maxUpdateInterval after OnEnable and Show, so the first Update writes the timer
	/// at once instead of one interval later.
	/// </summary>
	private float timeSinceUpdate;		// Time from last update
	private string selectedDurationSuffix = "";

	// Start is called before the first frame update
	void Start()
	{
	}

	/// <summary>
	/// Pass purchase entry point. Because IsStoreDurationOfferEnabled returns false, this always
	/// goes straight to PurchaseProductStore and the store duration popup is not shown.
	/// </summary>
	private void YesBuyPass()
	{
		selectedDurationSuffix = "";
		if (IsStoreDurationOfferEnabled() && HasStoreDurationProducts())
		{
			// The four buttons map to 1, 3, 6 and 12 months with SKU suffixes "", "a", "b" and
			// "c", matching the four OnStoreDuration handlers below.
			CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(LocalizationManager2.Instance.GetLocalizedText("gamepassdurationtitle"), LocalizationManager2.Instance.GetLocalizedText("gamepassdurationbodystore"), GetStoreDurationButtonText(1, ""), GetStoreDurationButtonText(3, "a"), GetStoreDurationButtonText(6, "b"), GetStoreDurationButtonText(12, "c"), OnStoreDuration1MonthClick, OnStoreDuration3MonthsClick, OnStoreDuration6MonthsClick, OnStoreDuration12MonthsClick, null, UiScreenId.popupGamePassDurationOffer, 0, 28);
		}
		else
		{
			PurchaseProductStore();
		}
	}

	/// <summary>
	/// Used as the No and close callback of the downgrade warning; it does nothing, so the offer
	/// panel stays open and the offer is not marked as shown.
	/// </summary>
	private void NotBuyPass()
	{
	}

	private bool IsStoreDurationOfferEnabled()
	{
		return false;
	}

	private void OnStoreDuration1MonthClick()
	{
		// The analytics value is the duration code followed by the pass type's integer value.
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickOfferStore.ToString(), AnalyticsEventId.dur1m.ToString() + ((int)GetPassType()).ToString(), false, false);
		selectedDurationSuffix = "";
		PurchaseProductStore();
	}

	private void OnStoreDuration3MonthsClick()
	{
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickOfferStore.ToString(), AnalyticsEventId.dur3m.ToString() + ((int)GetPassType()).ToString(), false, false);
		selectedDurationSuffix = "a";
		PurchaseProductStore();
	}

	private void OnStoreDuration6MonthsClick()
	{
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickOfferStore.ToString(), AnalyticsEventId.dur6m.ToString() + ((int)GetPassType()).ToString(), false, false);
		selectedDurationSuffix = "b";
		PurchaseProductStore();
	}

	private void OnStoreDuration12MonthsClick()
	{
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickOfferStore.ToString(), AnalyticsEventId.dur12m.ToString() + ((int)GetPassType()).ToString(), false, false);
		selectedDurationSuffix = "c";
		PurchaseProductStore();
	}

	private void OnEnable()
	{
		// Pushes the timer past the throttle so the next Update refreshes the countdown
		// immediately.
		timeSinceUpdate = maxUpdateInterval + 1f;
	}

	private void OnDisable()
	{
		// Drops the sprite and the frame array so the image component holds no reference to this
		// offer's frames while hidden. Deactivating the object in MarkShownAndHide runs this too.
		fullScreenSprite.sprite = null;
		if (fullScreenSprite.gameObject.GetComponent<ImageFrameAnimation>() != null)
			fullScreenSprite.GetComponent<ImageFrameAnimation>().framesSD = null;
		dataContent = null;
	}

	private void OnDestroy()
	{
		fullScreenSprite.sprite = null;
		if (fullScreenSprite.gameObject.GetComponent<ImageFrameAnimation>() != null)
			fullScreenSprite.GetComponent<ImageFrameAnimation>().framesSD = null;
		dataContent = null;
	}

	public void Show(OfferRecord pLiveOfferData)
	{
		liveOfferData = pLiveOfferData;
		// The panel is activated even if the lookup returns null; both offer kinds then skip all
		// layout and leave the widgets as they were.
		dataContent = AssetLookup.FindLiveOfferContent(pLiveOfferData.AssetIndex);
		gameObject.SetActive(true);

		// Only two offer kinds are laid out. Any other kind shows the panel without touching its
		// widgets.
		if (liveOfferData.Kind == LiveOfferKind.liveOfferCardsVolSale)
		{
			if (null != dataContent)
			{
				descriptionText.gameObject.SetActive(false);

				// A positive discount swaps in the sale button and, further down, the sale badge.
				// For example, MaxDiscount 30 gives "-30%".
				if (liveOfferData.MaxDiscount() > 0)
				{
					buttonAction.SetActive(false);
					buttonActionSale.SetActive(true);
					buttonTextSale.SetText(LocalizationManager2.Instance.GetLocalizedText(dataContent.textButtonId), true);
					buttonTextSale.text = LocalizationManager2.Instance.GetLocalizedText(dataContent.textButtonId);
				}
				else
				{
					buttonAction.SetActive(true);
					buttonActionSale.SetActive(false);
					buttonText.SetText(LocalizationManager2.Instance.GetLocalizedText(dataContent.textButtonId), true);
					buttonText.text = LocalizationManager2.Instance.GetLocalizedText(dataContent.textButtonId);
				}

				// An empty text id means "no subtitle", which hides the widget. The same rule
				// applies to the footer below.
				if (dataContent.textSubtitleId.Length > 0)
				{
					subtitleText.gameObject.SetActive(true);
					subtitleText.SetText(LocalizationManager2.Instance.GetLocalizedText(dataContent.textSubtitleId), true);
					subtitleText.text = LocalizationManager2.Instance.GetLocalizedText(dataContent.textSubtitleId);
					subtitleText.fontSizeMax = dataContent.textSubtitleMaxSize;
					subtitleText.color = dataContent.textSubtitleColor;
					if (dataContent.textSubtitleIsItalic)
						subtitleText.fontStyle = FontStyles.Italic;
					else
						subtitleText.fontStyle = FontStyles.Normal;
					LayoutHelper.SetRectTransform(subtitleText.GetComponent<RectTransform>(), dataContent.textSubtitleLeft, dataContent.textSubtitleRight, dataContent.textSubtitleTop, dataContent.textSubtitleBottom, dataContent.textSubtitleMaxWidth);
				}
				else
				{
					subtitleText.gameObject.SetActive(false);
				}

				if (liveOfferData.MaxDiscount() > 0)
				{
					saleText.gameObject.SetActive(true);
					saleText.SetText("-" + liveOfferData.MaxDiscount().ToString() + "%", true);
					saleText.text = "-" + liveOfferData.MaxDiscount().ToString() + "%";
				}
				else
				{
					saleText.gameObject.SetActive(false);
				}

				// Only the timer's style and position are set here. Its text comes from Update,
				// which Show calls at its end.
				if (liveOfferData.ShowTimer)
				{
					timerText.gameObject.SetActive(true);
					timerText.fontSizeMax = dataContent.textTimerMaxSize;
					timerText.color = dataContent.textTimerColor;
					LayoutHelper.SetRectTransform(timerText.GetComponent<RectTransform>(), dataContent.textTimerLeft, dataContent.textTimerRight, dataContent.textTimerTop, dataContent.textTimerBottom, dataContent.textTimerMaxWidth);
				}
				else
				{
					timerText.gameObject.SetActive(false);
				}

				if (dataContent.textFooterId.Length > 0)
				{
					footerText.gameObject.SetActive(true);
					footerText.SetText(LocalizationManager2.Instance.GetLocalizedText(dataContent.textFooterId), true);
					footerText.text = LocalizationManager2.Instance.GetLocalizedText(dataContent.textFooterId);
					footerText.color = dataContent.textFooterColor;
				}
				else
				{
					footerText.gameObject.SetActive(false);
				}

				// The frame animation component is added on first use and reused later. frames[0]
				// requires a non-empty frame list; ToArray copies the list into framesSD.
				if (fullScreenSprite.gameObject.GetComponent<ImageFrameAnimation>() == null)
					fullScreenSprite.gameObject.AddComponent<ImageFrameAnimation>();
				fullScreenSprite.GetComponent<ImageFrameAnimation>().frameChangeInterval = dataContent.frameChangeInterval;
				fullScreenSprite.GetComponent<ImageFrameAnimation>().framesSD = dataContent.frames.ToArray();
				fullScreenSprite.sprite = dataContent.frames[0];
				fullScreenSprite.SetNativeSize();
			}
		}
		else if (liveOfferData.Kind == LiveOfferKind.liveOfferPass)
		{
			if (null != dataContent)
			{
				descriptionText.gameObject.SetActive(true);
				subtitleText.gameObject.SetActive(false);
				saleText.gameObject.SetActive(false);
				timerText.gameObject.SetActive(false);

				string localizedData = "";

				// Only game pass SKUs fill the button and description. For other SKUs the
				// description keeps its previous text, but it still gets the style and position
				// set below.
				if (GetPassCategoryType() == PassCategory.gamePass)
				{
					buttonAction.SetActive(true);
					buttonActionSale.SetActive(false);
					localizedData = LocalizationManager2.Instance.GetLocalizedText(dataContent.textButtonId);
					if (GetPassType() == PassProductType.premiumGamePass)
						localizedData = localizedData.Replace("XXX", AppConfig.Asset4EmojiIndex9);
					else if (GetPassType() == PassProductType.goldGamePass)
						localizedData = localizedData.Replace("XXX", AppConfig.Asset4EmojiIndex8);
					localizedData = localizedData.Replace("YYY", GetLocalizedCostData(liveOfferData.IapSku));
					buttonText.SetText(localizedData, true);
					buttonText.text = localizedData;

					// The body text key is textBodyId with the incentive-ad multiplier appended.
					// For example, body id "b" and multiplier 2 load key "b2", so each multiplier
					// value can have its own text.
					localizedData = LocalizationManager2.Instance.GetLocalizedText(dataContent.textBodyId + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
					// When CoinLimit is 1 and the slot value differs, the marker emoji
					// Asset4EmojiIndex11 is appended after the bold value. Otherwise only the bold
					// value is inserted. The choices, undos and end-discount placeholders all
					// follow this rule.
					if (1 == Account.Instance2.CoinLimit && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpChoicesCount))
					{
						localizedData = localizedData.Replace("AAA", AppConfig.Asset4EmojiIndex3);
						localizedData = localizedData.Replace("XXX", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpChoicesCount, 1 == Account.Instance2.CoinLimit).ToString() + "</b>" + AppConfig.Asset4EmojiIndex11);
					}
					else
					{
						localizedData = localizedData.Replace("AAA", AppConfig.Asset4EmojiIndex3);
						localizedData = localizedData.Replace("XXX", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpChoicesCount, 1 == Account.Instance2.CoinLimit).ToString() + "</b>");
					}

					if (1 == Account.Instance2.CoinLimit && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpUndosCount))
					{
						localizedData = localizedData.Replace("BBB", AppConfig.Asset4EmojiIndex2);
						localizedData = localizedData.Replace("YYY", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpUndosCount, 1 == Account.Instance2.CoinLimit).ToString() + "</b>" + AppConfig.Asset4EmojiIndex11);
					}
					else
					{
						localizedData = localizedData.Replace("BBB", AppConfig.Asset4EmojiIndex2);
						localizedData = localizedData.Replace("YYY", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpUndosCount, 1 == Account.Instance2.CoinLimit).ToString() + "</b>");
					}

					if (1 == Account.Instance2.CoinLimit && GameBalance.Instance.HasPurchaseSlotDiff(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpEndDiscount))
					{
						localizedData = localizedData.Replace("CCC", AppConfig.Asset4EmojiIndex0);
						localizedData = localizedData.Replace("ZZZ", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpEndDiscount, 1 == Account.Instance2.CoinLimit).ToString() + "%</b>" + AppConfig.Asset4EmojiIndex11);
					}
					else
					{
						localizedData = localizedData.Replace("CCC", AppConfig.Asset4EmojiIndex0);
						localizedData = localizedData.Replace("ZZZ", "<b>" + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpEndDiscount, 1 == Account.Instance2.CoinLimit).ToString() + "%</b>");
					}

					// These placeholders are fixed emoji, or values computed per pass type. KKK
					// and MMM become hour-minute durations followed by the localized short-hours
					// suffix.
					localizedData = localizedData.Replace("DDD", AppConfig.Asset4EmojiIndex1);
					localizedData = localizedData.Replace("EEE", AppConfig.Asset4EmojiIndex10);
					localizedData = localizedData.Replace("FFF", AppConfig.Asset4EmojiIndex7);
					localizedData = localizedData.Replace("GGG", AppConfig.Asset4EmojiIndex5);
					localizedData = localizedData.Replace("HHH", AppConfig.Asset4EmojiIndex4);
					localizedData = localizedData.Replace("III", AppConfig.Asset4EmojiIndex17);
					localizedData = localizedData.Replace("JJJ", AppConfig.Asset4EmojiIndex18);
					localizedData = localizedData.Replace("KKK", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetErtValue((int)GetPassType())) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
					localizedData = localizedData.Replace("LLL", AppConfig.Asset4EmojiIndex15);
					localizedData = localizedData.Replace("MMM", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetSrtValue((int)GetPassType())) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
					localizedData = localizedData.Replace("NNN", AppConfig.Asset4EmojiIndex14 ?? "");
					localizedData = localizedData.Replace("OOO", GameBalance.Instance.GetMfsValue((int)GetPassType()).ToString() ?? "");
					localizedData = localizedData.Replace("PPP", AppConfig.Asset4EmojiIndex16 ?? "");
					localizedData = localizedData.Replace("QQQ", "+" + GameBalance.Instance.GetShcdDifference((int)GetPassType()).ToString() + "%");
					localizedData = localizedData.Replace("RRR", AppConfig.Asset4EmojiIndex19);
					localizedData = localizedData.Replace("SSS", AppConfig.Asset2EmojiIndex108 + GameBalance.Instance.GetHcfcValue((int)GetPassType()).ToString());

					// A non-negative textLineHeight wraps the text in a line-height tag. For
					// example, 90 gives "<line-height=90%>" before the text; a negative value
					// leaves the text unwrapped.
					if (dataContent.textLineHeight >= 0)
					{
						descriptionText.SetText("<line-height=" + dataContent.textLineHeight.ToString() + "%>" + localizedData, true);
						descriptionText.text = "<line-height=" + dataContent.textLineHeight.ToString() + "%>" + localizedData;
					}
					else
					{
						descriptionText.SetText(localizedData, true);
						descriptionText.text = localizedData;
					}
				}

				descriptionText.fontSizeMax = dataContent.textMaxSize;
				descriptionText.color = dataContent.textColor;
				LayoutHelper.SetRectTransform(descriptionText.GetComponent<RectTransform>(), dataContent.textLeft, dataContent.textRight, dataContent.texTop, dataContent.textBottom, dataContent.textMaxWidth);

				if (dataContent.textFooterId.Length > 0)
				{
					footerText.gameObject.SetActive(true);
					footerText.SetText(LocalizationManager2.Instance.GetLocalizedText(dataContent.textFooterId), true);
					footerText.text = LocalizationManager2.Instance.GetLocalizedText(dataContent.textFooterId);
					footerText.color = dataContent.textFooterColor;
				}
				else
				{
					footerText.gameObject.SetActive(false);
				}

				if (fullScreenSprite.gameObject.GetComponent<ImageFrameAnimation>() == null)
					fullScreenSprite.gameObject.AddComponent<ImageFrameAnimation>();
				fullScreenSprite.GetComponent<ImageFrameAnimation>().frameChangeInterval = dataContent.frameChangeInterval;
				fullScreenSprite.GetComponent<ImageFrameAnimation>().framesSD = dataContent.frames.ToArray();
				fullScreenSprite.sprite = dataContent.frames[0];
				fullScreenSprite.SetNativeSize();
			}
		}
		// Resets the throttle, then calls Update directly so the countdown text is correct on the
		// same frame the panel appears.
		timeSinceUpdate = maxUpdateInterval + 1f;
		Update();
	}

	// Update is called once per frame
	void Update()
	{
		timeSinceUpdate += Time.deltaTime;

		if (timeSinceUpdate > maxUpdateInterval)
		{
			// timeSinceUpdate resets only when the text is written. While the timer is hidden it
			// keeps growing, so the timer refreshes at once when it shows again.
			if (this.liveOfferData != null && this.liveOfferData.ShowTimer && this.timerText.gameObject.activeSelf)
			{
				// The remaining time is truncated to whole seconds before formatting.
				timerText.text = AppConfig.Asset4EmojiIndex20 + GameUtils.FormatDurationWithDays((int)this.liveOfferData.EndsIn.GetTotalSeconds(), true, false);
				timerText.SetText(AppConfig.Asset4EmojiIndex20 + GameUtils.FormatDurationWithDays((int)this.liveOfferData.EndsIn.GetTotalSeconds(), true, false), true);
				timeSinceUpdate = 0f;
			}
		}
	}

	public void OnInfoClick()
	{
		if (liveOfferData.Kind == LiveOfferKind.liveOfferCardsVolSale)
		{
			if (null != dataContent && dataContent.textInfoBodyId.Length > 0)
			{
				string localizedData = LocalizationManager2.Instance.GetLocalizedText(dataContent.textInfoBodyId);
				// Under theme 0, one color code in the localized text is replaced with another
				// before the popup is shown.
				if (Account.Instance2.Theme == 0)
					localizedData = localizedData.Replace("ffd496", "23819D");
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText(dataContent.textInfoTitleId), localizedData, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0, GetInfoFontSize(localizedData.Length));
			}
		}
		else if (liveOfferData.Kind == LiveOfferKind.liveOfferPass && null != dataContent)
		{
			string localizedData = LocalizationManager2.Instance.GetLocalizedText(dataContent.textInfoBodyId + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
			if (Account.Instance2.Theme == 0)
				localizedData = localizedData.Replace("ffd496", "23819D");
			// Pass info uses a Continue button that leads to a second page. Its font size is
			// capped at 23, so a 300-character body gets 23 instead of 28.
			CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText(dataContent.textInfoTitleId), localizedData, LocalizationManager2.Instance.GetLocalizedText("continue"), OnInfoContinueClick, UiScreenId.popupEnergyHint, 0, Mathf.Min(23, GetInfoFontSize(localizedData.Length)));
		}
	}

	/// <summary>
	/// Second info page for pass offers. Its key also carries the multiplier suffix, and it has its
	/// own placeholder set: here JJJ means a duration, while in the description JJJ is an emoji.
	/// </summary>
	private void OnInfoContinueClick()
	{
		if (liveOfferData.Kind == LiveOfferKind.liveOfferPass && null != dataContent && dataContent.textInfoBodyId2.Length > 0)
		{
			string localizedData = LocalizationManager2.Instance.GetLocalizedText(dataContent.textInfoBodyId2 + GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit).ToString());
			localizedData = localizedData.Replace("JJJ", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetErtValue((int)GetPassType())) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
			localizedData = localizedData.Replace("KKK", GameUtils.FormatDurationHoursMinutes(GameBalance.Instance.GetSrtValue((int)GetPassType())) + LocalizationManager2.Instance.GetLocalizedText("hoursshort"));
			localizedData = localizedData.Replace("LLL", GameBalance.Instance.GetMfsValue((int)GetPassType()).ToString() ?? "");
			localizedData = localizedData.Replace("MMM", "+" + GameBalance.Instance.GetShcdDifference((int)GetPassType()).ToString() + "%");
			localizedData = localizedData.Replace("OOO", AppConfig.Asset2EmojiIndex108);
			localizedData = localizedData.Replace("NNN", GameBalance.Instance.GetHcfcValue((int)GetPassType()).ToString() ?? "");
			if (Account.Instance2.Theme == 0)
				localizedData = localizedData.Replace("ffd496", "23819D");
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText(dataContent.textInfoTitleId), localizedData, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0, GetInfoFontSize(localizedData.Length));
		}
	}

	/// <summary>
	/// Longer text gets a smaller font. For example, 720 characters is below 750 but not below 600,
	/// so it returns 23; 1000 characters returns 20.
	/// </summary>
	private int GetInfoFontSize(int textLength)
	{
		if (textLength < 500)
			return 28;
		if (textLength < 600)
			return 26;
		if (textLength < 750)
			return 23;
		if (textLength < 850)
			return 22;
		if (textLength < 950)
			return 21;
		return 20;
	}

	private void PurchaseProductStore()
	{
		// The purchase manager is initialized, but the purchase itself then continues through the
		// web flow.
		PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
		PurchaseProductWeb();
	}

	public void PurchaseProductWeb()
	{
		// count means the SKU is not a recognized game pass. The duration popup needs a pass and a
		// full set of web duration products; otherwise the base SKU is bought directly.
		if (PassProductType.count != GetPassType() && HasWebDurationProducts())
		{
			CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(LocalizationManager2.Instance.GetLocalizedText("gamepassdurationtitle"), LocalizationManager2.Instance.GetLocalizedText("gamepassdurationbody"), GetWebDurationButtonText(1, ""), GetWebDurationButtonText(3, "a_web"), GetWebDurationButtonText(6, "b_web"), GetWebDurationButtonText(12, "c_web"), OnWebDuration1MonthClick, OnWebDuration3MonthsClick, OnWebDuration6MonthsClick, OnWebDuration12MonthsClick, null, UiScreenId.popupGamePassDurationOffer, 0, 28);
		}
		else
		{
			PurchaseProductWebDuration("");
		}
	}

	private void OnWebDuration1MonthClick()
	{
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickOfferWeb.ToString(), AnalyticsEventId.dur1m.ToString() + ((int)GetPassType()).ToString(), false, false);
		PurchaseProductWebDuration("");
	}

	private void OnWebDuration3MonthsClick()
	{
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickOfferWeb.ToString(), AnalyticsEventId.dur3m.ToString() + ((int)GetPassType()).ToString(), false, false);
		PurchaseProductWebDuration("a_web");
	}

	private void OnWebDuration6MonthsClick()
	{
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickOfferWeb.ToString(), AnalyticsEventId.dur6m.ToString() + ((int)GetPassType()).ToString(), false, false);
		PurchaseProductWebDuration("b_web");
	}

	private void OnWebDuration12MonthsClick()
	{
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.gpDur.ToString(), ClientEventCode.durPickOfferWeb.ToString(), AnalyticsEventId.dur12m.ToString() + ((int)GetPassType()).ToString(), false, false);
		PurchaseProductWebDuration("c_web");
	}

	/// <summary>
	/// An empty suffix buys the offer's own SKU. Otherwise the SKU is the pass base SKU plus the
	/// suffix, such as the base with "b_web" for six months.
	/// </summary>
	private void PurchaseProductWebDuration(string stringData)
	{
		string key = liveOfferData.IapSku;
		if (!string.IsNullOrEmpty(stringData))
			key = GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()) + stringData;
		ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(key);
		if (productBalanceData != null)
		{
			// The link is the product's localized URL with the device id added as the uid query
			// parameter. It is also stored in a static field on ProductThumbnailManager.
			string webLink = productBalanceData.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId;
			ProductThumbnailManager.lastAccessedProductWebLink = webLink;
			CommonUserInterface.Instance.ShowPopupOnlineResources(webLink, 2);
		}
		else
		{
			GameUtils.LogDebugIfOn("FullscreenLiveOfferManager.PurchaseProductWebDuration(): productBalanceData is null for sku '" + key + "'");
		}
		// Runs whether or not the product was found, so a missing SKU still closes the offer and
		// marks it as shown.
		MarkShownAndHide();
	}

	private void MarkShownAndHide()
	{
		// Records the offer as recently shown and stamps the save time before deactivating.
		// Deactivating triggers OnDisable, which clears dataContent but keeps liveOfferData.
		Account.Instance2.AddRecentItem(liveOfferData);
		Account.Instance2.StampSaveTime();
		gameObject.SetActive(false);
	}

	public void OnActionClick()
	{
		if (liveOfferData.Kind == LiveOfferKind.liveOfferCardsVolSale)
		{
			CallbackOnFullscreenLiveOfferContinueToCardsVolSaleMenu();
		}
		else if (liveOfferData.Kind == LiveOfferKind.liveOfferPass)
		{
			// When the player already owns this tier or a higher one, the panel closes and the
			// pass list opens instead of a purchase.
			if (IsSameOrHigherPassActive())
			{
				OnCloseClick();
				CommonUserInterface.Instance.ShowGamePasses();
			}
			else
			{
				PassProductType gamePassPotentiallyToLose = GetPassType();
				// The downgrade check runs only after registry sync is complete. Without sync, or
				// for non-pass SKUs, the purchase goes ahead unconfirmed.
				if (PassProductType.count != gamePassPotentiallyToLose && EntryRegistry.IsSyncComplete())
				{
					PassProductInfo gamePassActive = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
					// An active pass with a lower type value than the offered one triggers a
					// confirmation popup. Yes continues to YesBuyPass; No and close do nothing.
					if (null != gamePassActive && gamePassActive.PassType < (int)gamePassPotentiallyToLose)
					{
						CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("passtrytobuyhigherorder"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), YesBuyPass, NotBuyPass, NotBuyPass, UiScreenId.popupTools, 0, 28);
						return;
					}
				}

				YesBuyPass();
			}
		}
	}

	public void OnCloseClick()
	{
		EntryRegistry2.ClearPending();
		MarkShownAndHide();
	}

	private void CallbackOnFullscreenLiveOfferContinueToCardsVolSaleMenu()
	{
		// Dispatches the sale menu event with 0.25f as its extra argument, then hides and marks
		// the offer.
		EventDispatcher.Instance.Dispatch(onFullscreenLiveOfferContinueToCardsVolSaleMenu, 0.25f);
		MarkShownAndHide();
	}

	private bool IsSameOrHigherPassActive()
	{
		PassProductType gamePassType = GetPassType();
		// Returns false when the SKU is not a pass or the registry is not synced, so callers treat
		// unknown state as "not owned".
		if (PassProductType.count == gamePassType || !EntryRegistry.IsSyncComplete())
			return false;

		PassProductInfo gamePassActive = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		// Pass types compare as integers. For example, an active type 2 against an offered type 1
		// returns true, while an active type 1 against an offered type 2 returns false.
		return null != gamePassActive && !(gamePassActive.PassType < (int)gamePassType);
	}

	private bool HasStoreDurationProducts()
	{
		PassProductType gamePassType = GetPassType();
		if (PassProductType.count == gamePassType)
			return false;

		string key = GameBalance.Instance.GetGpskuWithSuffix((int)gamePassType);
		// Duration variants are offered only when the offer's SKU is exactly the base pass SKU,
		// not already a variant.
		if (!key.Equals(liveOfferData.IapSku))
			return false;

		string[] suffixes = { "", "a", "b", "c" };
		for (int i = 0; i < suffixes.Length; i++)
		{
			ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(key + suffixes[i]);
			if (null == productBalanceData)
				return false;

			// The 1-month entry (i = 0) is exempt. Each longer variant must have a Tickets value
			// of exactly 1.
			if (0 != i && 1 != productBalanceData.Tickets.Value())
				return false;

			LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(key + suffixes[i]);
			// Casting to object makes this a plain reference null check, ignoring any overloaded
			// equality on the product type. Store data counts as present if it has either a
			// product or a fallback source.
			if (null == productData || (null == (object)productData.Product && null == productData.FallbackSource))
				return false;
		}

		return true;
	}

	private bool HasWebDurationProducts()
	{
		ProductInfo productBalanceDataBasic = EntryRanking.Instance.FindEntryByNameAlpha(liveOfferData.IapSku);
		// The base offer needs its own web link, because the 1-month button buys
		// liveOfferData.IapSku directly.
		if (null == productBalanceDataBasic || String.IsNullOrEmpty(productBalanceDataBasic.ChooseLocalizedText01()))
			return false;

		string key = GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType());
		if (!key.Equals(liveOfferData.IapSku))
			return false;

		string[] suffixes = { "a_web", "b_web", "c_web" };
		for (int i = 0; i < suffixes.Length; i++)
		{
			ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(key + suffixes[i]);
			if (null == productBalanceData || String.IsNullOrEmpty(productBalanceData.ChooseLocalizedText01()) || 1 != productBalanceData.Tickets.Value())
				return false;
		}

		return true;
	}

	public PassCategory GetPassCategoryType()
	{
		// A SKU belongs to the game pass category if it contains the base SKU returned for an
		// empty suffix.
		if (liveOfferData.IapSku.Contains(GameBalance.Instance.GetGpskuWithSuffix("")))
		{
			return PassCategory.gamePass;
		}
		return PassCategory.count;
	}

	public PassProductType GetPassType()
	{
		try
		{
			// Reads the digits in the SKU: 1 means the gold pass and any other number means
			// premium. A SKU without digits makes int.Parse throw; the exception is logged and
			// count is returned.
			if (liveOfferData.IapSku.Contains(GameBalance.Instance.GetGpskuWithSuffix("")))
			{
				string indexStr = GameUtils.KeepDigitChars(liveOfferData.IapSku);
				if (1 == int.Parse(indexStr))
					return PassProductType.goldGamePass;
				else
					return PassProductType.premiumGamePass;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}

		return PassProductType.count;
	}

	public string GetLocalizedCostData(string productSku)
	{
		LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(productSku);
		ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(productSku);
		// Both the store product data and the ranking entry are required. If either is missing the
		// cost is an empty string, and the button label then falls back to the plain duration
		// text.
		if (null != productData && null != productBalanceData)
		{
			if (productBalanceData.CanShowCoverCard())
			{
				return productBalanceData.BuildRubLabel();
			}
			else
			{
				return "USD " + productBalanceData.Suffix;
			}
		}
		else
		{
			GameUtils.LogDebugIfOn("FullscreenLiveOfferManager.GetLocalizedCostData() - productData is null.");
			return "";
		}
	}

	private string GetDurationSku(string suffix)
	{
		if (string.IsNullOrEmpty(suffix))
			return liveOfferData.IapSku;
		return GameBalance.Instance.GetGpskuWithSuffix((int)GetPassType()) + suffix;
	}

	private string GetDurationButtonText(int months, string cost)
	{
		// With no price the label is the plain key plus the month count, for example
		// "gamepassduration3".
		if (cost.Length == 0)
			return LocalizationManager2.Instance.GetLocalizedText("gamepassduration" + months.ToString());

		string passSymbol = GetPassType() == PassProductType.goldGamePass ? AppConfig.Asset4EmojiIndex8 : AppConfig.Asset4EmojiIndex9;
		// XXX becomes the tier emoji, YYY the price and ZZZ the month count. The nobr tag keeps
		// the label on one line in TextMeshPro.
		return "<nobr>" + LocalizationManager2.Instance.GetLocalizedText("gamepassdurationbutton").Replace("XXX", passSymbol).Replace("YYY", cost).Replace("ZZZ", months.ToString()) + "</nobr>";
	}

	/// <summary>
	/// Store button labels use the localized store price of the duration SKU.
	/// </summary>
	private string GetStoreDurationButtonText(int months, string suffix)
	{
		return GetDurationButtonText(months, GetLocalizedCostData(GetDurationSku(suffix)));
	}

	/// <summary>
	/// Web button labels use the ranking entry's formatted price instead of store data, and the
	/// plain duration text when no entry is found.
	/// </summary>
	private string GetWebDurationButtonText(int months, string suffix)
	{
		ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(GetDurationSku(suffix));
		return GetDurationButtonText(months, productBalanceData != null ? productBalanceData.FormatPriceLabel() : "");
	}
}
