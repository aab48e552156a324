/*
 * Drives a card-options popup that shows one collectable card and decides which actions the player
 * gets: sending it as a gift, viewing it full screen, collecting it, buying its volume, or using
 * it as a loading theme. Show is the entry point: it takes the card record, the two profiles, a
 * GiftCardAction mode and an optional live offer, and sets every image, text and button from
 * catalog lookups keyed by the card's MinValue. Button handlers then dispatch string events
 * through EventDispatcher, move the shared CardCarousel, or open purchase popups built from the
 * carousel's current slot. Unlocking a volume with in-game currencies goes to the backend, and its
 * result comes back through the two events subscribed in OnEnable. The static showType and
 * reopenCardOptionsFlag carry the current mode and a "reopen later" request across instances and
 * calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class PopupCardOptions : MonoBehaviour
{
    /// <summary>
    /// Every hide, hide-with-event and vertical position offset of the popup goes through this
    /// manager; the component never deactivates its own GameObject directly.
    /// </summary>
    public AnimatedPopupManager animatedPopupManager;

    public Image cardImage;
    /// <summary>
    /// Overlay shown over the card when the player cannot act on it in the current mode: no gift
    /// copies in send modes, or no owned copies in lobby purchase mode.
    /// </summary>
    public GameObject lockZone;
    public Image rarityImage;
    public TextMeshProUGUI cardTitle;
    public TextMeshProUGUI volumeTitle;
    public TextMeshProUGUI copiesTitle;
    public TextMeshProUGUI giftsTitle;
    public TextMeshProUGUI rewardAmount;
    public TextMeshProUGUI sendingOrReceivedText;

    /// <summary>
    /// Shown when the card has at least one gift copy (MaxValue above zero), and forced on in lobby
    /// purchase mode.
    /// </summary>
    public GameObject giftCopyIcon;
    public GameObject collectedCopyIcon;
    public GameObject hardIcon;
    public GameObject energyIcon;
    public GameObject rewardObject;
    public GameObject infoPanel;

    /// <summary>
    /// Each pair of normal and Locked buttons is kept mutually exclusive by Show, so exactly one of
    /// the pair is visible in the modes that use it.
    /// </summary>
    public Button sendGift;
    public Button sendGiftLocked;
    public Button viewCard;
    public Button viewCardLocked;
    public Button useAsLoadingTheme;
    public Button collectCard;
    public Button breakCard;
    public Button purchaseVol;

    public TextMeshProUGUI breakCardText;

    public Image profileImage;
    public Image heartIcon;
    public GameObject friendMatch;
    public TextMeshProUGUI friendMatchText;
    public TextMeshProUGUI friendTitleText;

    public TextMeshProUGUI sendGiftLockedText;
    public TextMeshProUGUI viewLockedText;
    public TextMeshProUGUI purchaseVolText;

    public Button viewProfile;
    public Button closeButton;

    public TextMeshProUGUI messageToFriend;
    public Button nextButton;
    public Button prevButton;
    public Button editButton;

    public GameObject profileSection;

    public Image multiverseImage;

    /// <summary>
    /// Banner for a live card volume sale; it is only turned on in lobby purchase mode, and then
    /// the popup is shifted down by offerShownOffsetY to make room.
    /// </summary>
    public GameObject offerParent;
    public TextMeshProUGUI offerText;
    public TextMeshProUGUI offerDiscount;
	/// <summary>
	/// Applied as a negative Y offset, so the default 100 moves the popup 100 units down while the
	/// offer banner is visible; zero offset is restored otherwise.
	/// </summary>
	public float       offerShownOffsetY        = 100f;

    /// <summary>
    /// Event names dispatched or subscribed to by this popup. Listeners match them by exact string,
    /// so changing a value here breaks the link to whatever code listens for it.
    /// </summary>
    public const string onCardVolumeUnlockContinueToPurchasingScreen = "OnCardVolumeUnlockContinueToPurchasingScreen";
    public const string onPopupCardOptionsNextClick = "OnPopupCardOptionsNextClick";
    public const string onPopupCardOptionsBackClick = "OnPopupCardOptionsBackClick";
    public const string onPopupCardOptionsNextClickLobby = "OnPopupCardOptionsNextClickLobby";
    public const string onPopupCardOptionsBackClickLobby = "OnPopupCardOptionsBackClickLobby";
    public const string onFullscreenCardOptionClick = "OnFullscreenCardOptionClick";
    public const string onFullscreenCardOptionClickLobby = "OnFullscreenCardOptionClickLobby";
    public const string onPopupCardOptionsSendGiftClick = "OnPopupCardOptionsSendGiftClick";
    public const string onPopupCardOptionsEditClick = "OnPopupCardOptionsEditClick";
    public const string onPopupCardOptionsCloseClick = "onPopupCardOptionsCloseClick";
    public const string onPopupCardOptionsUnlockWithSpSuccess = "OnPopupCardOptionsUnlockWithSpSuccess";
    public const string onPopupCardOptionsUnlockWithSpException = "OnPopupCardOptionsUnlockWithSpException";
    public const string onPopupCardOptionsUnlockWithSpSuccessContinue = "OnPopupCardOptionsUnlockWithSpSuccessContinue";
    public const string onPopupCardOptionsUnlockWithSpSuccessContinueLobby = "OnPopupCardOptionsUnlockWithSpSuccessContinueLobby";

    /// <summary>
    /// Message typed by the player through UpdateMessage; while non-empty it replaces the
    /// messageToDisplay argument of Show. Close, next and previous clear it.
    /// </summary>
    private string userMessageToFriend = "";
    /// <summary>
    /// Quoted localized description of the current card, rebuilt on every Show and used as the
    /// fallback text whenever no message is given.
    /// </summary>
    private string customMessageToFriend = "";

    /// <summary>
    /// Only ever set to true in this class, by hide paths after which the popup is expected to come
    /// back; it is static, so it outlives this instance.
    /// </summary>
    public static bool reopenCardOptionsFlag = false;
    /// <summary>
    /// Static mode of the most recent Show. Update, the click handlers and the unlock result
    /// handler branch on it rather than on a per-instance copy.
    /// </summary>
    public static GiftCardAction showType = GiftCardAction.sendGiftCardByProfileId;
    /// <summary>
    /// Card id of the card last passed to Show, read by OnCardInfoClick.
    /// </summary>
    private int popupCardIndex = 0;
    /// <summary>
    /// Required amounts per currency index for unlocking the current slot: 0 gems, 1 coins, 2
    /// tokens. The purchase-offer builders fill it and OnPurchaseWithSpecialCurrencyClick checks
    /// balances against it, so an offer popup must be built before that check runs.
    /// </summary>
    private int[] arrReqSkip = new int[]{0, 0, 0};

    /// <summary>
    /// Seconds between refreshes of the offer countdown text in Update.
    /// </summary>
    private static float DEFAULT_CHECK_OFFER_TEXT_INTERVAL = 1.0f;

    private LobbyStoryData friendProfile;
    /// <summary>
    /// Set just before a purchase-offer popup is built and read while its title is chosen; the
    /// handlers that set it reset it to false once the popup is shown.
    /// </summary>
    private bool isPurchaseVolumeFlow;
    /// <summary>
    /// Offer passed to the latest Show, possibly null; only a card volume sale kind affects the UI.
    /// </summary>
    private OfferRecord liveOffer;
    /// <summary>
    /// Seconds since the countdown text was last refreshed.
    /// </summary>
    private float offerTextTimer;

    private void OnEnable()
    {
        // Starting the timer above the interval makes the first Update after enabling refresh the
        // countdown at once. With the 1.0 interval the timer starts at 2.0, so the first frame
        // passes the check.
        offerTextTimer = DEFAULT_CHECK_OFFER_TEXT_INTERVAL + 1f;
        // The backend unlock request started in OnPurchaseWithSpecialCurrencyClick reports back
        // through these two events, so the popup must stay enabled until one of them arrives.
        EventDispatcher.Instance.Subscribe(onPopupCardOptionsUnlockWithSpSuccess, new UnityAction(OnPopupCardOptionsUnlockWithSpSuccess));
        EventDispatcher.Instance.Subscribe(onPopupCardOptionsUnlockWithSpException, new UnityAction(OnPopupCardOptionsUnlockWithSpException));
    }

    private void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC(onPopupCardOptionsUnlockWithSpSuccess, new UnityAction(OnPopupCardOptionsUnlockWithSpSuccess));
        EventDispatcher.Instance.UnsubscribeC(onPopupCardOptionsUnlockWithSpException, new UnityAction(OnPopupCardOptionsUnlockWithSpException));
        // Dropping the sprite and the animation frames keeps the hidden popup from holding
        // references to the last card's images.
        cardImage.sprite = null;
        if(cardImage.gameObject.GetComponent<ImageFrameAnimation>() != null)
        {
            cardImage.GetComponent<ImageFrameAnimation>().framesSD = null;
        }
    }

    private void OnDestroy()
    {
        // Clears the same references as OnDisable, plus the multiverse logo sprite.
        multiverseImage.sprite = null;
        cardImage.sprite = null;
        if(cardImage.gameObject.GetComponent<ImageFrameAnimation>() != null)
        {
            cardImage.GetComponent<ImageFrameAnimation>().framesSD = null;
        }
    }

    private void Update()
    {
        // Refreshes the sale countdown about once per interval instead of every frame. It only
        // happens while a timed card volume sale is live, the mode is lobby purchase and the
        // countdown text is visible.
        offerTextTimer += Time.deltaTime;
        if(offerTextTimer > DEFAULT_CHECK_OFFER_TEXT_INTERVAL && liveOffer != null && liveOffer.Kind == LiveOfferKind.liveOfferCardsVolSale && showType == GiftCardAction.purchaseCardLobby && liveOffer.ShowTimer && offerText.gameObject.activeSelf)
        {
            // The remaining seconds are truncated to int before formatting, so a fractional second
            // left shows as the lower whole second.
            offerText.text = AppConfig.Asset4EmojiIndex20 + GameUtils.FormatDurationWithDays((int)liveOffer.EndsIn.GetRemainingSeconds(), true, false);
            offerText.SetText(AppConfig.Asset4EmojiIndex20 + GameUtils.FormatDurationWithDays((int)liveOffer.EndsIn.GetRemainingSeconds(), true, false), true);
            offerTextTimer = 0;
        }
    }

    public void Show(IncrementSettings giftCard, LobbyStoryData userProfile, LobbyStoryData friendUserProfile, GiftCardAction cardOptionsType, string messageToDisplay, OfferRecord liveOfferData)
    {
        // A null card leaves the popup untouched, including the offer banner and showType.
        if(giftCard == null)
        {
            return;
        }

        liveOffer = liveOfferData;
        // The offer banner and its offset apply only to a card volume sale in lobby purchase mode;
        // any other offer, or none, hides the banner and resets the offset to zero.
        if(liveOffer != null && liveOffer.Kind == LiveOfferKind.liveOfferCardsVolSale && cardOptionsType == GiftCardAction.purchaseCardLobby)
        {
            offerParent.SetActive(true);
            animatedPopupManager.SetPositionOffset(0f, -offerShownOffsetY);
            if(liveOffer.ShowTimer)
            {
                offerText.gameObject.SetActive(true);
                offerText.text = AppConfig.Asset4EmojiIndex20 + GameUtils.FormatDurationWithDays((int)liveOffer.EndsIn.GetRemainingSeconds(), true, false);
                offerText.SetText(AppConfig.Asset4EmojiIndex20 + GameUtils.FormatDurationWithDays((int)liveOffer.EndsIn.GetRemainingSeconds(), true, false), true);
            }
            else
            {
                offerText.gameObject.SetActive(false);
            }

            // Discount badge shows the offer's maximum discount as a negative percentage; for
            // example MaxDiscount 25 becomes "-25%". A value of zero or below hides the badge.
            if(liveOffer.MaxDiscount() > 0)
            {
                offerDiscount.gameObject.SetActive(true);
                offerDiscount.SetText("-" + liveOffer.MaxDiscount().ToString() + "%", true);
                offerDiscount.text = "-" + liveOffer.MaxDiscount().ToString() + "%";
            }
            else
            {
                offerDiscount.gameObject.SetActive(false);
            }
        }
        else
        {
            offerParent.SetActive(false);
            animatedPopupManager.SetPositionOffset(0f, 0f);
        }

        // showType is assigned after the offer block but before everything that branches on it,
        // including the one-time sale hint further down.
        showType = cardOptionsType;
        popupCardIndex = giftCard.MinValue;

        // A message the player already typed wins over the caller's message, so returning to the
        // popup keeps the player's text.
        if(userMessageToFriend.Length > 0)
        {
            messageToDisplay = userMessageToFriend;
        }

        // These two fields are cleared on the caller's card object itself, not on a copy.
        giftCard.Tooltip = "";
        giftCard.Notes = "";
        friendProfile = friendUserProfile;

        // Most of the card UI is only refreshed when the card has at least one animation frame.
        // Otherwise the object is not activated here and only the loading-theme visibility and the
        // panel rebuild below follow.
        AssetCollectableCard cardFromWardrobeAssets = AssetLookup.FindCollectableCard(giftCard.MinValue);
        if(null != cardFromWardrobeAssets && cardFromWardrobeAssets.frames != null && cardFromWardrobeAssets.frames.Count > 0)
        {
            gameObject.SetActive(true);

            // The frame animator is added on first use, then given this card's interval and
            // frames; the first frame is also set as the static sprite and native size is applied.
            if(cardImage.gameObject.GetComponent<ImageFrameAnimation>() == null)
            {
                cardImage.gameObject.AddComponent<ImageFrameAnimation>();
            }
            
            cardImage.GetComponent<ImageFrameAnimation>().frameChangeInterval = cardFromWardrobeAssets.frameChangeInterval;
            cardImage.GetComponent<ImageFrameAnimation>().framesSD = cardFromWardrobeAssets.frames.ToArray();
            cardImage.sprite = cardFromWardrobeAssets.frames[0];
            cardImage.SetNativeSize();

            // Cards flagged by IsMvsOne show a multiverse logo, in the Russian variant when the
            // selected language is ru and the English variant for every other language.
            if(JsonRecordTable.Instance.IsMvsOne(giftCard.MinValue))
            {
                multiverseImage.gameObject.SetActive(true);
                if(LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru)
                {
                    multiverseImage.sprite = AssetsManager.Instance2.lobbyDataAsset.multiverseLogoRu;
                }
                else
                {
                    multiverseImage.sprite = AssetsManager.Instance2.lobbyDataAsset.multiverseLogoEn;
                }
                multiverseImage.SetNativeSize();
            }
            else
            {
                multiverseImage.gameObject.SetActive(false);
            }

            // Lock rule per mode: in send modes the card is locked when MaxValue is 0; in lobby
            // purchase mode it is locked when Duration is 0; every other mode shows it unlocked.
            // For example, a card with MaxValue 0 and Duration 3 is locked when sending but
            // unlocked in lobby purchase mode.
            if(cardOptionsType == GiftCardAction.sendGiftCardByProfileId || cardOptionsType == GiftCardAction.sendGiftCardByUserId)
            {
                if(giftCard.MaxValue == 0)
                {
                    lockZone.gameObject.SetActive(true);
                }
                else
                {
                    lockZone.gameObject.SetActive(false);
                }
            }
            else if (cardOptionsType == GiftCardAction.purchaseCardLobby)
            {
                if(giftCard.Duration == 0)
                {
                    lockZone.gameObject.SetActive(true);
                }
                else
                {
                    lockZone.gameObject.SetActive(false);
                }
            }
            else
            {
                lockZone.gameObject.SetActive(false);
            }

            // The card's rarity integer selects the rarity badge sprite.
            rarityImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetCollectableCardRaritySprite(JsonRecordTable.Instance.ReadRarityInt(giftCard.MinValue));

            // The localized title is wrapped in literal double quotes, as the message text is
            // below.
            cardTitle.text = "\"" + JsonRecordTable.Instance.LocalizedCardsTitle(giftCard.MinValue) + "\"";
            cardTitle.SetText("\"" + JsonRecordTable.Instance.LocalizedCardsTitle(giftCard.MinValue) + "\"", true);
            volumeTitle.text = JsonRecordTable.Instance.FormatSequenceLabel(giftCard.MinValue) ?? "";
            volumeTitle.SetText(JsonRecordTable.Instance.FormatSequenceLabel(giftCard.MinValue) ?? "", true);

            // Duration goes to the copies label and MaxValue to the gifts label; both branches
            // write the same values.
            if(cardOptionsType == GiftCardAction.sendGiftCardByProfileId || cardOptionsType == GiftCardAction.sendGiftCardByUserId)
            {
                copiesTitle.text = giftCard.Duration.ToString() ?? "";
                copiesTitle.SetText(giftCard.Duration.ToString() ?? "", true);
                giftsTitle.text = giftCard.MaxValue.ToString() ?? "";
                giftsTitle.SetText(giftCard.MaxValue.ToString() ?? "", true);
            }
            else
            {
                copiesTitle.text = giftCard.Duration.ToString() ?? "";
                copiesTitle.SetText(giftCard.Duration.ToString() ?? "", true);
                giftsTitle.text = giftCard.MaxValue.ToString() ?? "";
                giftsTitle.SetText(giftCard.MaxValue.ToString() ?? "", true);
            }

            if(giftCard.MaxValue > 0)
            {
                giftCopyIcon.SetActive(true);
            }
            else
            {
                giftCopyIcon.SetActive(false);
            }

            customMessageToFriend = "\"" + JsonRecordTable.Instance.LocalizedCardsDesc(giftCard.MinValue) + "\"";
            // A null or empty message falls back to the quoted card description kept in
            // customMessageToFriend.
            if(messageToDisplay != null && messageToDisplay.Length > 0)
            {
                messageToFriend.text = "\"" + messageToDisplay + "\"";
                messageToFriend.SetText("\"" + messageToDisplay + "\"", true);
            }
            else
            {
                messageToFriend.text = customMessageToFriend;
                messageToFriend.SetText(customMessageToFriend, true);
            }

            // Both are hidden first; the mode branches below turn purchaseVol back on where it
            // applies, and nothing in Show turns breakCard on.
            breakCard.gameObject.SetActive(false);
            purchaseVol.gameObject.SetActive(false);

            // The friend section appears in the two send modes and for incoming gifts. The
            // collected, won, crafted and lobby purchase modes hide it; any other mode leaves it
            // as it was.
            if(cardOptionsType == GiftCardAction.sendGiftCardByProfileId || cardOptionsType == GiftCardAction.sendGiftCardByUserId || cardOptionsType == GiftCardAction.viewGiftCardAsIncomingGift)
            {
                profileSection.SetActive(true);
                if(friendUserProfile != null)
                {
                    profileImage.sprite = AssetsManager.Instance2.profileDataAsset.GetProfileSprite(friendUserProfile.GetTitleText());
                    string userNick = "";
                    // An empty nickname is shown as a localized placeholder wrapped in angle
                    // brackets.
                    if(friendUserProfile.Nickname.Length == 0)
                    {
                        userNick = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
                    }
                    else
                    {
                        userNick = friendUserProfile.Nickname;
                    }
                    friendTitleText.SetText(userNick, true);
                    friendTitleText.text = userNick;

                    if(userProfile != null)
                    {
                        // The heart shows only when both profiles are present and the friend is
                        // among the user's favorites.
                        if(userProfile.Favorites.HasKey(friendUserProfile))
                        {
                            heartIcon.gameObject.SetActive(true);
                        }
                        else
                        {
                            heartIcon.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        heartIcon.gameObject.SetActive(false);
                    }

                    friendMatch.gameObject.SetActive(true);
                    friendMatchText.SetText(friendUserProfile.MatchPercent.ToString() ?? "", true);
                    friendMatchText.text = friendUserProfile.MatchPercent.ToString() ?? "";
                    friendMatchText.SetText(friendUserProfile.MatchPercent.ToString() ?? "", true);
                    friendMatchText.text = friendUserProfile.MatchPercent.ToString() ?? "";

                    viewProfile.gameObject.SetActive(false);

                    // The title text is toggled and rebuilt a few frames later so the new nickname
                    // is laid out at the width set below.
                    StartCoroutine(UpdateLayoutCoroutine());
                }
                else
                {
                    // Without a friend profile the section shows the unknown-profile icon and a
                    // localized prompt, with no heart and no match percentage.
                    profileImage.sprite = AssetsManager.Instance2.lobbyDataAsset.unknownProfileIconSprite;
                    string searchParents = LocalizationManager2.Instance.GetLocalizedText("socialsendpremcardmissuidornick");
                    friendTitleText.SetText(searchParents, true);
                    friendTitleText.text = searchParents;
                    heartIcon.gameObject.SetActive(false);
                    friendMatch.gameObject.SetActive(false);
                    viewProfile.gameObject.SetActive(false);
                    
                    StartCoroutine(UpdateLayoutCoroutine());
                }

                try
                {
                    // The title gets 160 wide when both the match badge and the heart are visible,
                    // and 210 otherwise. A missing LayoutElement throws here, and the exception is
                    // only logged.
                    if(friendMatch.gameObject.activeSelf && heartIcon.gameObject.activeSelf)
                    {
                        friendTitleText.GetComponent<LayoutElement>().preferredWidth = 160f;
                    }
                    else
                    {
                        friendTitleText.GetComponent<LayoutElement>().preferredWidth = 210f;
                    }
                }
                catch (Exception layoutException)
                {
                    GameUtils.LogException3(layoutException);
                }
            }
            else if(cardOptionsType == GiftCardAction.viewGiftCardAsCollected || cardOptionsType == GiftCardAction.viewGiftCardAsWon || cardOptionsType == GiftCardAction.viewCardAsCrafted || cardOptionsType == GiftCardAction.purchaseCardLobby)
            {
                profileSection.SetActive(false);
            }

            closeButton.gameObject.SetActive(true);

            // Send modes: the send button appears when MaxValue is above 0; otherwise the locked
            // send button and the volume purchase button appear together. Viewing and collecting
            // are hidden.
            if(cardOptionsType == GiftCardAction.sendGiftCardByProfileId || cardOptionsType == GiftCardAction.sendGiftCardByUserId)
            {
                sendingOrReceivedText.text = LocalizationManager2.Instance.GetLocalizedText("socialgiftsendtotitle");
                sendingOrReceivedText.SetText(LocalizationManager2.Instance.GetLocalizedText("socialgiftsendtotitle"), true);

                sendGift.gameObject.SetActive(giftCard.MaxValue > 0);
                sendGiftLocked.gameObject.SetActive(giftCard.MaxValue <= 0);
                purchaseVol.gameObject.SetActive(giftCard.MaxValue <= 0);

                viewCard.gameObject.SetActive(false);
                viewCardLocked.gameObject.SetActive(false);

                if(sendGiftLocked.gameObject.activeSelf)
                {
                    sendGiftLockedText.text = AppConfig.Asset2EmojiIndex5 + " " + LocalizationManager2.Instance.GetLocalizedTextById(817);
                    sendGiftLockedText.SetText(AppConfig.Asset2EmojiIndex5 + " " + LocalizationManager2.Instance.GetLocalizedTextById(817), true);
                }

                if(purchaseVol.gameObject.activeSelf)
                {
                    purchaseVolText.text = LocalizationManager2.Instance.GetLocalizedTextById(818);
                    purchaseVolText.SetText(LocalizationManager2.Instance.GetLocalizedTextById(818), true);
                }

                collectCard.gameObject.SetActive(false);
                // Previous and next are offered only when the carousel holds more than one card;
                // with a single card both are hidden.
                prevButton.gameObject.SetActive(CardCarousel.Instance.GetTotalCount() > 1);
                nextButton.gameObject.SetActive(CardCarousel.Instance.GetTotalCount() > 1);
                
                // The reward shows one currency only: a positive ReadHrdValue wins with the hard
                // icon, else a positive ReadEnglishFlag shows the energy icon, else no reward. For
                // example, 0 and 5 give "+5" with the energy icon.
                if(JsonRecordTable.Instance.ReadHrdValue(giftCard.MinValue) > 0)
                {
                    rewardObject.gameObject.SetActive(true);
                    energyIcon.gameObject.SetActive(false);
                    hardIcon.gameObject.SetActive(true);
                    rewardAmount.SetText("+" + JsonRecordTable.Instance.ReadHrdValue(giftCard.MinValue).ToString(), true);
                    rewardAmount.text = "+" + JsonRecordTable.Instance.ReadHrdValue(giftCard.MinValue).ToString();
                }
                else if(JsonRecordTable.Instance.ReadEnglishFlag(giftCard.MinValue) > 0)
                {
                    rewardObject.gameObject.SetActive(true);
                    energyIcon.gameObject.SetActive(true);
                    hardIcon.gameObject.SetActive(false);
                    rewardAmount.SetText("+" + JsonRecordTable.Instance.ReadEnglishFlag(giftCard.MinValue).ToString(), true);
                    rewardAmount.text = "+" + JsonRecordTable.Instance.ReadEnglishFlag(giftCard.MinValue).ToString();
                }
                else
                {
                    rewardObject.gameObject.SetActive(false);
                }

                editButton.gameObject.SetActive(true);
            }
            else if(cardOptionsType == GiftCardAction.viewGiftCardAsIncomingGift || cardOptionsType == GiftCardAction.viewGiftCardAsCollected || cardOptionsType == GiftCardAction.viewGiftCardAsWon || cardOptionsType == GiftCardAction.viewCardAsCrafted)
            {
                sendingOrReceivedText.text = LocalizationManager2.Instance.GetLocalizedText("socialgiftreceviedfromtitle");
                sendingOrReceivedText.SetText(LocalizationManager2.Instance.GetLocalizedText("socialgiftreceviedfromtitle"), true);

                purchaseVol.gameObject.SetActive(false);
                sendGift.gameObject.SetActive(false);
                sendGiftLocked.gameObject.SetActive(false);
                viewCard.gameObject.SetActive(true);
                viewCardLocked.gameObject.SetActive(false);

                rewardObject.gameObject.SetActive(false);

                // Incoming, won and crafted cards hide close, previous and next and show collect,
                // so collecting is the only way out of the popup. The collected mode keeps close
                // and carousel navigation instead.
                if(cardOptionsType == GiftCardAction.viewGiftCardAsIncomingGift || cardOptionsType == GiftCardAction.viewGiftCardAsWon || cardOptionsType == GiftCardAction.viewCardAsCrafted)
                {
                    closeButton.gameObject.SetActive(false);
                    prevButton.gameObject.SetActive(false);
                    nextButton.gameObject.SetActive(false);
                    lockZone.gameObject.SetActive(false);

                    collectCard.gameObject.SetActive(true);
                }
                else
                {
                    prevButton.gameObject.SetActive(CardCarousel.Instance.GetTotalCount() > 1);
                    nextButton.gameObject.SetActive(CardCarousel.Instance.GetTotalCount() > 1);
                    collectCard.gameObject.SetActive(false);
                    lockZone.gameObject.SetActive(false);
                }

                editButton.gameObject.SetActive(false);
            }
            else if (cardOptionsType == GiftCardAction.purchaseCardLobby)
            {
                sendingOrReceivedText.text = LocalizationManager2.Instance.GetLocalizedText("socialgiftreceviedfromtitle");
                sendingOrReceivedText.SetText(LocalizationManager2.Instance.GetLocalizedText("socialgiftreceviedfromtitle"), true);

                purchaseVol.gameObject.SetActive(false);
                sendGift.gameObject.SetActive(false);
                sendGiftLocked.gameObject.SetActive(false);
                viewCard.gameObject.SetActive(false);
                viewCardLocked.gameObject.SetActive(false);

                rewardObject.gameObject.SetActive(false);

                prevButton.gameObject.SetActive(CardCarousel.Instance.GetTotalCount() > 1);
                nextButton.gameObject.SetActive(CardCarousel.Instance.GetTotalCount() > 1);
                collectCard.gameObject.SetActive(false);
                editButton.gameObject.SetActive(false);

                giftCopyIcon.SetActive(true);

				// In lobby purchase mode the volume purchase button ends up visible, after the
				// hide a few lines above, and the view button pair is chosen by Duration: view
				// when above 0, locked view otherwise.
				purchaseVol.gameObject.SetActive(true);
                viewCard.gameObject.SetActive(giftCard.Duration > 0);
                viewCardLocked.gameObject.SetActive(giftCard.Duration <= 0);
                
                purchaseVolText.text = LocalizationManager2.Instance.GetLocalizedTextById(818);
                purchaseVolText.SetText(LocalizationManager2.Instance.GetLocalizedTextById(818), true);

                // The locked-view label is only written while that button is visible.
                if(viewCardLocked.gameObject.activeSelf)
                {
                    viewLockedText.text = AppConfig.Asset2EmojiIndex5 + " " + LocalizationManager2.Instance.GetLocalizedTextById(780);
                    viewLockedText.SetText(AppConfig.Asset2EmojiIndex5 + " " + LocalizationManager2.Instance.GetLocalizedTextById(780), true);
                }

                if(JsonRecordTable.Instance.ReadHrdValue(giftCard.MinValue) > 0)
                {
                    rewardObject.gameObject.SetActive(true);
                    energyIcon.gameObject.SetActive(false);
                    hardIcon.gameObject.SetActive(true);
                    rewardAmount.SetText("+" + JsonRecordTable.Instance.ReadHrdValue(giftCard.MinValue).ToString(), true);
                    rewardAmount.text = "+" + JsonRecordTable.Instance.ReadHrdValue(giftCard.MinValue).ToString();
                }
                else if(JsonRecordTable.Instance.ReadEnglishFlag(giftCard.MinValue) > 0)
                {
                    rewardObject.gameObject.SetActive(true);
                    energyIcon.gameObject.SetActive(true);
                    hardIcon.gameObject.SetActive(false);
                    rewardAmount.SetText("+" + JsonRecordTable.Instance.ReadEnglishFlag(giftCard.MinValue).ToString(), true);
                    rewardAmount.text = "+" + JsonRecordTable.Instance.ReadEnglishFlag(giftCard.MinValue).ToString();
                }
                else
                {
                    rewardObject.gameObject.SetActive(false);
                }

                // One-time sale hint: it needs story flag 61 unset, a live card volume sale and
                // lobby purchase mode. The same id is passed to AddToBucket before the popup is
                // shown.
                if (!Account.Instance2.IsStoryFlagSet(61) && liveOffer != null && liveOffer.Kind == LiveOfferKind.liveOfferCardsVolSale && showType == GiftCardAction.purchaseCardLobby)
                {
                    Account.Instance2.AddToBucket(61);

                    string volHint = LocalizationManager2.Instance.GetLocalizedText("cardvolsaletutorial0");
                    // The hint's "XXX" is ParseIapSkuCode plus one; a parsed value of 2 is shown
                    // as 3.
                    int discountInt = liveOffer.ParseIapSkuCode() + 1;
                    volHint = volHint.Replace("XXX", discountInt.ToString() ?? "");
                    CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), volHint, LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupTools, 1f);
                }
            }
        }

        // Runs after all button states are set, because the loading theme button's visibility is
        // derived from which buttons ended up visible.
        SetUseAsLoadingThemeVisibility(giftCard);

        // Defers the info panel rebuild to the end of the frame, after the activations above have
        // taken effect.
        StartCoroutine(ScheduleUpdatePanelCoroutine());
    }

    private void SetUseAsLoadingThemeVisibility(IncrementSettings giftCardData)
    {
        // Any exception is logged and the button keeps its previous visibility.
        try
        {
            if (null == useAsLoadingTheme)
            {
                return;
            }
            bool useAsLoadingThemeVisible = false;

            // The button starts hidden and is only shown when the view button is visible, none of
            // the purchase, collect and break buttons is visible, and the player's own copy of the
            // card has Duration above 0. The theme must also be loadable, with the two global
            // flags off.
            if (giftCardData != null && viewCard.gameObject.activeSelf)
            {
                // Despite its name, this is true only when all three of those buttons are hidden.
                bool isBreakCardOrCollectCardVisible = !purchaseVol.gameObject.activeSelf && !collectCard.gameObject.activeSelf && !breakCard.gameObject.activeSelf;
                IncrementSettings ownCard = CardCarousel.Instance.FindStatByIdBis(giftCardData.MinValue);
                bool isOwnCopiesBalanceMoreThenOne = ownCard != null && ownCard.Duration > 0;

                if (isBreakCardOrCollectCardVisible && isOwnCopiesBalanceMoreThenOne)
                {
                    useAsLoadingThemeVisible = LoadingThemeController.CanLoadTheme(giftCardData.MinValue) && !GameBalance.Instance.IsFdlseSet() && !PlatformChecks.IsDisabledFlag();
                }
            }

            useAsLoadingTheme.gameObject.SetActive(useAsLoadingThemeVisible);
        }
        catch(Exception visibilityException)
        {
            GameUtils.LogException3(visibilityException);
        }
    }

    public void UpdateMessage(string message)
    {
        // The stored message is cleared first, so an empty or null argument both removes the
        // player's message and restores the card description.
        userMessageToFriend = "";
        if (message != null && message.Length > 0)
        {
            userMessageToFriend = message;
            messageToFriend.text = "\"" + message + "\"";
            messageToFriend.SetText("\"" + message + "\"", true);
        }
        else
        {
            messageToFriend.text = customMessageToFriend;
            messageToFriend.SetText(customMessageToFriend, true);
        }
    }

    /// <summary>
    /// Only clears the stored message; the displayed text stays until the next Show or
    /// UpdateMessage.
    /// </summary>
    public void ResetCustomMessageToFriend()
    {
        userMessageToFriend = "";
    }

    public void HideAndRememberToReopen()
    {
        // Hides without dispatching an event and marks the popup to be reopened.
        animatedPopupManager.SetAnimationProperties(1, 1, false);
        animatedPopupManager.Hide();
        reopenCardOptionsFlag = true;
    }

    public void OnCloseClick()
    {
        // The typed message is discarded so the next Show starts from the caller's message or the
        // card description.
        userMessageToFriend = "";
        animatedPopupManager.SetAnimationProperties(1, 1, false);
        animatedPopupManager.HideAndDispatchEvent(onPopupCardOptionsCloseClick, 0f);
    }

    public void OnSendGiftClick()
    {
        // The recipient is stored on the current carousel card before the send event is
        // dispatched, and the popup hides afterwards without setting the reopen flag.
        CardCarousel.Instance.GetCurrentCard().Curve = friendProfile;
        EventDispatcher.Instance.Dispatch(onPopupCardOptionsSendGiftClick, 0f);
        animatedPopupManager.SetAnimationProperties(1, 1, false);
        animatedPopupManager.Hide();
    }

    public void OnSendGiftLockedClick()
    {
        // Goes through the same path as the locked view button; isPurchaseVolumeFlow is not set,
        // so outside lobby mode the offer keeps its missing-card title.
        OnViewCardLockedClick();
    }

    public void OnPurchaseVolumeClick()
    {
        // Setting the flag first makes the offer popup use the volume purchase title with the slot
        // number.
        isPurchaseVolumeFlow = true;
        OnViewCardLockedClick();
    }

    public void OnViewCardLockedClick()
    {
        // Lobby purchase mode always uses the sale variant of the offer with the volume title, and
        // resets the flag right after building it.
        if(showType == GiftCardAction.purchaseCardLobby)
        {
            isPurchaseVolumeFlow = true;
            ShowPurchaseOfferCardsVolSale();
            isPurchaseVolumeFlow = false;
            return;
        }

        // Outside lobby mode, the offer appears only when IsCbpEnabled holds for the current
        // card's Order; otherwise a not-for-sale notice names the card's Label in place of "XXX".
        if(RecordStore.Instance.IsCbpEnabled(CardCarousel.Instance.GetCurrentCard().Order))
        {
            ShowPurchaseOffer();
        }
        else
        {
            string message = LocalizationManager2.Instance.GetLocalizedText("specialcardpacknotforsale");
            message = message.Replace("XXX", CardCarousel.Instance.GetCurrentCard().Label);
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
        }
        isPurchaseVolumeFlow = false;
    }

    /// <summary>
    /// Builds and shows the two-option unlock offer for the carousel's current slot: a real-money
    /// button whose label holds the localized price, and an in-game currency button listing the
    /// required amounts. It also stores those amounts in arrReqSkip for the currency check.
    /// </summary>
    public void ShowPurchaseOffer()
    {
        string offerMessage = LocalizationManager2.Instance.GetLocalizedText("cardcollectcardismissingbody");

        // "XXX" in the body becomes the current card's title in italics.
        offerMessage = offerMessage.Replace("XXX", "<i>" + JsonRecordTable.Instance.LocalizedCardsTitle(CardCarousel.Instance.GetCurrentCard().MinValue) + "</i>");
        List<int> validCards = CardCarousel.Instance.GetIdsInCurrentSlot();
        offerMessage += "\n\n";
        // Lists every card id in the current slot as a numbered italic line, with " (- )" added
        // when the player owns no copy (no stat or Duration 0). Lines are separated by newlines,
        // with none after the last. For three cards where only the second is owned, the lines read
        // "1. A (- )", "2. B", "3. C (- )".
        for (int i = 0; i < validCards.Count; ++i)
        {
            string cardTitle = JsonRecordTable.Instance.LocalizedCardsTitle(validCards[i]);
            int cardIndex = i + 1;
            IncrementSettings card = CardCarousel.Instance.FindStatByIdBis(validCards[i]);
            if (card != null && card.Duration > 0)
            {
                offerMessage += "<i>" + cardIndex.ToString() + ". " + cardTitle + "</i>";
            }
            else
            {
                offerMessage += "<i>" + cardIndex.ToString() + ". " + cardTitle + " (- )</i>";
            }
            if (i != validCards.Count - 1)
            {
                offerMessage += "\n";
            }
        }
        offerMessage += "\n\n";

        offerMessage += LocalizationManager2.Instance.GetLocalizedText("giftcardexplanationres");

        string offerToSpend = "";
        // "ZZZ" becomes the player's balances, but only for currencies this slot requires. If only
        // gems and tokens have a positive requirement, the text is the gem balance with its emoji
        // followed directly by the token balance with its emoji, with no separator.
        for (int i = 0; i < arrReqSkip.Length; i++)
        {
            if (RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i) > 0)
            {
                if (i == 0)
                {
                    offerToSpend += Account.Instance2.Gems.Value().ToString() + AppConfig.Asset2EmojiIndex109;
                }
                else if (i == 1)
                {
                    offerToSpend += Account.Instance2.Coins.Value().ToString() + AppConfig.Asset2EmojiIndex77;
                }
                else if (i == 2)
                {
                    offerToSpend += Account.Instance2.Tokens.Value().ToString() + AppConfig.Asset2EmojiIndex69;
                }
            }
        }

        offerMessage = offerMessage.Replace("ZZZ", offerToSpend);
        string offerToBuyMessage = "";
        // Lists the positive required amounts for the in-game currency button. Every index of
        // arrReqSkip is overwritten, zeros included, so amounts from an earlier slot never remain.
        for (int i = 0; i < arrReqSkip.Length; i++)
        {
            if (RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i) > 0)
            {
                if (i == 0)
                {
                    offerToBuyMessage += RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i).ToString() + AppConfig.Asset2EmojiIndex109;
                }
                else if (i == 1)
                {
                    offerToBuyMessage += RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i).ToString() + AppConfig.Asset2EmojiIndex77;
                }
                else if (i == 2)
                {
                    offerToBuyMessage += RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i).ToString() + AppConfig.Asset2EmojiIndex69;
                }
            }
            arrReqSkip[i] = RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i);
        }

        string purchaseWithCurrencyText = LocalizationManager2.Instance.GetLocalizedText("cardcollectcardpurchase1");
        purchaseWithCurrencyText = purchaseWithCurrencyText.Replace("XXX", offerToBuyMessage);
        string noCardTitle = LocalizationManager2.Instance.GetLocalizedText("cardcollectcardismissing");
        // The volume title numbers the slot from one, so slot 0 is shown as 1.
        if (isPurchaseVolumeFlow)
        {
            noCardTitle = LocalizationManager2.Instance.GetLocalizedText("socialgiftpurchasevoltitl");
            int cardIndex = CardCarousel.Instance.GetCurrentSlot() + 1;
            noCardTitle = noCardTitle.Replace("XXX", cardIndex.ToString() ?? "");
        }
        // The real-money label's "XXX" gets the localized price, which is empty when the product
        // lookup fails; closing the offer runs OnPurchaseOfferClose.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(noCardTitle, offerMessage, LocalizationManager2.Instance.GetLocalizedText("cardcollectcardpurchase0").Replace("XXX", GetLocalizedCostData()), purchaseWithCurrencyText, new UnityAction(OnPurchaseWithMoneyClick), new UnityAction(OnPurchaseWithSpecialCurrencyClick), new UnityAction(OnPurchaseOfferClose), UiScreenId.popupTools, 0f, 24);
    }


    /// <summary>
    /// Same construction as ShowPurchaseOffer with the sale variants of the body, explanation and
    /// title texts. It also passes the live offer's two discount values to the popup, so it relies
    /// on Show having stored a non-null liveOffer.
    /// </summary>
    public void ShowPurchaseOfferCardsVolSale()
    {
        string offerMessage = LocalizationManager2.Instance.GetLocalizedText("cardcollectcardismissingbody2");

        offerMessage = offerMessage.Replace("XXX", "<i>" + JsonRecordTable.Instance.LocalizedCardsTitle(CardCarousel.Instance.GetCurrentCard().MinValue) + "</i>");
        List<int> validCards = CardCarousel.Instance.GetIdsInCurrentSlot();
        offerMessage += "\n\n";
        for (int i = 0; i < validCards.Count; ++i)
        {
            string cardTitle = JsonRecordTable.Instance.LocalizedCardsTitle(validCards[i]);
            int cardIndex = i + 1;
            IncrementSettings card = CardCarousel.Instance.FindStatByIdBis(validCards[i]);
            if (card != null && card.Duration > 0)
            {
                offerMessage += "<i>" + cardIndex.ToString() + ". " + cardTitle + "</i>";
            }
            else
            {
                offerMessage += "<i>" + cardIndex.ToString() + ". " + cardTitle + " (- )</i>";
            }
            if (i != validCards.Count - 1)
            {
                offerMessage += "\n";
            }
        }
        offerMessage += "\n\n";

        offerMessage += LocalizationManager2.Instance.GetLocalizedText("giftcardexplanationres2");

        string offerToSpend = "";
        for (int i = 0; i < arrReqSkip.Length; i++)
        {
            if (RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i) > 0)
            {
                if (i == 0)
                {
                    offerToSpend += Account.Instance2.Gems.Value().ToString() + AppConfig.Asset2EmojiIndex109;
                }
                else if (i == 1)
                {
                    offerToSpend += Account.Instance2.Coins.Value().ToString() + AppConfig.Asset2EmojiIndex77;
                }
                else if (i == 2)
                {
                    offerToSpend += Account.Instance2.Tokens.Value().ToString() + AppConfig.Asset2EmojiIndex69;
                }
            }
        }

        offerMessage = offerMessage.Replace("ZZZ", offerToSpend);
        string offerToBuyMessage = "";
        for (int i = 0; i < arrReqSkip.Length; i++)
        {
            if (RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i) > 0)
            {
                if (i == 0)
                {
                    offerToBuyMessage += RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i).ToString() + AppConfig.Asset2EmojiIndex109;
                }
                else if (i == 1)
                {
                    offerToBuyMessage += RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i).ToString() + AppConfig.Asset2EmojiIndex77;
                }
                else if (i == 2)
                {
                    offerToBuyMessage += RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i).ToString() + AppConfig.Asset2EmojiIndex69;
                }
            }
            arrReqSkip[i] = RecordStore.Instance.GetSpValue(CardCarousel.Instance.GetCurrentSlot(), i);
        }

        string purchaseWithCurrencyText = LocalizationManager2.Instance.GetLocalizedText("cardcollectcardpurchase1");
        purchaseWithCurrencyText = purchaseWithCurrencyText.Replace("XXX", offerToBuyMessage);
        string noCardTitle = LocalizationManager2.Instance.GetLocalizedText("cardcollectcardismissing2");
        if (isPurchaseVolumeFlow)
        {
            noCardTitle = LocalizationManager2.Instance.GetLocalizedText("socialgiftpurchasevoltitl");
            int cardIndex = CardCarousel.Instance.GetCurrentSlot() + 1;
            noCardTitle = noCardTitle.Replace("XXX", cardIndex.ToString() ?? "");
        }
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(noCardTitle, offerMessage, LocalizationManager2.Instance.GetLocalizedText("cardcollectcardpurchase0").Replace("XXX", GetLocalizedCostData()), purchaseWithCurrencyText, new UnityAction(OnPurchaseWithMoneyClick), new UnityAction(OnPurchaseWithSpecialCurrencyClick), new UnityAction(OnPurchaseOfferClose), UiScreenId.popupTools, 0f, 24).SetDiscountValues(liveOffer.Discount, liveOffer.SecondaryDiscount);
    }

    /// <summary>
    /// Looks up the product for the current slot's SKU in both the purchase manager and the balance
    /// entries; both must be found. It returns BuildRubLabel when CanShowCoverCard holds, else "USD
    /// " followed by the entry's Suffix, and an empty string otherwise.
    /// </summary>
    public static string GetLocalizedCostData()
    {
        LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetCvskuById(CardCarousel.Instance.GetCurrentSlot()));
        ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetCvskuById(CardCarousel.Instance.GetCurrentSlot()));
        if (productData != null && productBalanceData != null)
        {
            if (productBalanceData.CanShowCoverCard())
            {
                return productBalanceData.BuildRubLabel();
            }
            return "USD " + productBalanceData.Suffix;
        }
        GameUtils.LogDebugIfOn("PopupCardOptions.GetLocalizedCostData() - productData is null.");
        return "";
    }

    /// <summary>
    /// Opens the entry's localized link with the device id appended as a uid query parameter; when
    /// either lookup fails it only logs.
    /// </summary>
    public void PurchaseProductWeb()
    {
        LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetCvskuById(CardCarousel.Instance.GetCurrentSlot()));
        ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetCvskuById(CardCarousel.Instance.GetCurrentSlot()));
        if (productData != null && productBalanceData != null)
        {
            CommonUserInterface.Instance.ShowPopupOnlineResources(productBalanceData.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId, 2);
            return;
        }
        GameUtils.LogDebugIfOn("PopupCardOptions.PurchaseProductWeb(): productData or productBalanceData is null");
    }

    private void OnPurchaseWithMoneyClick()
    {
        // The purchase manager is initialized before the web purchase opens; the popup then hides
        // and is marked to be reopened.
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        PurchaseProductWeb();

        animatedPopupManager.SetAnimationProperties(1, 1, false);
        animatedPopupManager.Hide();
        reopenCardOptionsFlag = true;
    }

    private void OnPurchaseWithSpecialCurrencyClick()
    {
        // The unlock request is sent only when each of the three balances covers its stored
        // requirement; otherwise a not-enough notice is shown and nothing is requested.
        if (Account.Instance2.Gems.Value() >= arrReqSkip[0] && Account.Instance2.Coins.Value() >= arrReqSkip[1] && Account.Instance2.Tokens.Value() >= arrReqSkip[2])
        {
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint("", 32);
            // Passes the subscribed success and exception event names with the current slot; the
            // connecting animation stays up until one of the two handlers hides it.
            BackendOperationsManager.Instance2.RequestUnlockCardsVolume(onPopupCardOptionsUnlockWithSpSuccess, onPopupCardOptionsUnlockWithSpException, CardCarousel.Instance.GetCurrentSlot());
            return;
        }
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("specialcurrencyoptionnotenough"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
    }

    /// <summary>
    /// Passed as the offer popup's close callback; closing the offer leaves this popup and its
    /// state unchanged.
    /// </summary>
    private void OnPurchaseOfferClose()
    {
    }

    public void OnBreakCardClick()
    {
        // Shows a not-available notice only; nothing about the card changes.
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("specialcurrencyoptionna"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
    }

    public void OnUseAsLoadingThemeClick()
    {
        try
        {
            // Confirmation uses the subscription module's body and subscribe label, with a
            // localized "no" leading to the empty cancel handler.
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LoadingThemeSubscription.GetLoadingThemeBody(), LoadingThemeSubscription.GetSubscribeButtonLabel(), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(OnUseAsLoadingThemeConfirm), new UnityAction(OnUseAsLoadingThemeCancel), UiScreenId.popupQuitConfirm, 0.15f);
        }
        catch(Exception themeException)
        {
            GameUtils.LogException3(themeException);
        }
    }

    private void OnUseAsLoadingThemeConfirm()
    {
        try
        {
            int cardId = CardCarousel.Instance.GetCurrentCard().MinValue;
            // When CanChangeTheme rejects the request for this card, the subscribe popup is shown
            // instead and the theme is not applied.
            if(!LoadingThemeSubscription.CanChangeTheme(LoadingThemeController.BuildThemeRequest(cardId)))
            {
                LoadingThemeSubscription.ShowLoadingThemeSubscribePopup(new UnityAction(OnLoadingThemeSubscribeClick), new UnityAction(OnUseAsLoadingThemeCancel));
                return;
            }
            LoadingThemeController.ApplyLoadingTheme(cardId);
        }
        catch (Exception themeException)
        {
            GameUtils.LogException3(themeException);
        }
    }

    /// <summary>
    /// Declining leaves everything as it is.
    /// </summary>
    private void OnUseAsLoadingThemeCancel()
    {
    }

    private void OnLoadingThemeSubscribeClick()
    {
        try
        {
            // The popup is closed before the subscribe request is raised, so the close event goes
            // out first.
            OnCloseClick();
            LoadingThemeSubscription.RaiseSubscribeRequested();
        }
        catch (Exception themeException)
        {
            GameUtils.LogException3(themeException);
        }
    }

    public void OnButtonEditClick()
    {
        EventDispatcher.Instance.Dispatch(onPopupCardOptionsEditClick, 0f);
    }

    public void OnViewProfileClick()
    {
    }

    public void OnViewCardClick()
    {
        // Both modes dispatch the full-screen event with the current card id, differing only in
        // the event name. The popup then hides and is marked to be reopened.
        if(showType == GiftCardAction.purchaseCardLobby)
        {
            EventDispatcher.Instance.Dispatch(onFullscreenCardOptionClickLobby, CardCarousel.Instance.GetCurrentCard().MinValue);

            reopenCardOptionsFlag = true;
            animatedPopupManager.SetAnimationProperties(1, 1, false);
            animatedPopupManager.Hide();
            return;
        }

        EventDispatcher.Instance.Dispatch(onFullscreenCardOptionClick, CardCarousel.Instance.GetCurrentCard().MinValue);

        reopenCardOptionsFlag = true;
        animatedPopupManager.SetAnimationProperties(1, 1, false);
        animatedPopupManager.Hide();
    }

    public void OnCollectGiftClick()
    {
        // Crafted cards and other collectable gifts dispatch different collect events; the popup
        // hides afterwards without the reopen flag.
        if(showType == GiftCardAction.viewCardAsCrafted)
        {
            EventDispatcher.Instance.Dispatch("OnCraftedCardCollect", 0f);
        }
        else
        {
            EventDispatcher.Instance.Dispatch("OnFriendsGiftPopulCollectPart2", 0f);
        }
        animatedPopupManager.SetAnimationProperties(1, 1, false);
        animatedPopupManager.Hide();
    }

    public void OnButtonNextClick()
    {
        // The typed message belongs to the card it was written for, so it is dropped before the
        // carousel moves.
        ResetCustomMessageToFriend();
        CardCarousel.Instance.MoveToNextCard();
        // The carousel moves before the hide starts, and the event is dispatched after a 0.1
        // delay. Next and previous differ only in the second argument here, 1 for next and -1 for
        // previous, and in the event names.
        animatedPopupManager.SetAnimationProperties(1, 1, true);
        
        if(showType == GiftCardAction.purchaseCardLobby)
        {
            animatedPopupManager.HideAndDispatchEvent(onPopupCardOptionsNextClickLobby, 0.1f);
            return;
        }
        animatedPopupManager.HideAndDispatchEvent(onPopupCardOptionsNextClick, 0.1f);
    }

    public void OnButtonPrevClick()
    {
        ResetCustomMessageToFriend();
        CardCarousel.Instance.MovePrevCard();
        animatedPopupManager.SetAnimationProperties(1, -1, true);
        
        if(showType == GiftCardAction.purchaseCardLobby)
        {
            animatedPopupManager.HideAndDispatchEvent(onPopupCardOptionsBackClickLobby, 0.1f);
            return;
        }
        animatedPopupManager.HideAndDispatchEvent(onPopupCardOptionsBackClick, 0.1f);
    }

    public void OnPopupCardOptionsUnlockWithSpSuccess()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();

        // A stored result of 1 takes the success path: dispatch the continue event for the mode,
        // then hide and mark for reopen. Any other value shows the not-enough notice.
        if(ProfileItem2.unlockCardWithSpecialCurrencyResult == 1)
        {
            if(showType == GiftCardAction.purchaseCardLobby)
            {
                EventDispatcher.Instance.Dispatch(onPopupCardOptionsUnlockWithSpSuccessContinueLobby, 0f);
            }
            else
            {
                EventDispatcher.Instance.Dispatch(onPopupCardOptionsUnlockWithSpSuccessContinue, 0f);
            }

            HideAndRememberToReopen();
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("specialcurrencyoptionnotenough"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
        }

        // The static result is reset to 0 on both paths so a later event cannot reuse it.
        ProfileItem2.unlockCardWithSpecialCurrencyResult = 0;
    }

    /// <summary>
    /// Any backend failure hides the connecting animation and shows a generic error popup; the
    /// popup stays open and arrReqSkip is kept.
    /// </summary>
    public void OnPopupCardOptionsUnlockWithSpException()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError);
    }

    public void OnCardInfoClick()
    {
        // Uses the id stored by the last Show, not the carousel's current card.
        int cardConfigIndex = popupCardIndex;
        string textCardInfo = "";
        // Header is centered and dimmed and the description below is left aligned and italic.
        // "XXX" gets the sequence label, "YYY" the card's character text and "ZZZ" the anthology
        // title looked up by "anthology" plus the card's StepCount, so a StepCount of 3 reads key
        // "anthology3". The carousel must know this card id, since StepCount is read from its stat
        // directly.
        textCardInfo = "<align=\"center\"><alpha=#88>" + LocalizationManager2.Instance.GetLocalizedText("socialcardvolinfonotev2").Replace("XXX", JsonRecordTable.Instance.FormatSequenceLabel(cardConfigIndex) ?? "").Replace("YYY", "<i>" + AssetLookup.LookupLocalizedText(cardConfigIndex, "cardschar", LanguageManager.Instance.GetSelectedLanguage()) + "</i>").Replace("ZZZ", "<i>" + AssetLookup.LookupLocalizedText("anthology" + CardCarousel.Instance.FindStatByIdBis(cardConfigIndex).StepCount.ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage()) + "</i>") + "<alpha=#FF><align=\"left\">\n\n<i>" + JsonRecordTable.Instance.LocalizedCardsDesc(cardConfigIndex) + "</i>";

        textCardInfo += "\n\n" + GetCopiesHintText(cardConfigIndex);

        string cardTitle = JsonRecordTable.Instance.LocalizedCardsTitle(cardConfigIndex);

        CommonUserInterface.Instance.ShowGenericPopup(cardTitle, textCardInfo, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
    }

    private string GetCopiesHintText(int cardConfigIndex)
    {
        // The rarity integer picks both the text id (750 plus rarity, so rarity 2 reads id 752)
        // and the emoji from Asset2EmojiGroupA. "WWW" gets the gift count (MaxValue) and "QQQ" the
        // copies count (Duration), each with its emoji.
        return LocalizationManager2.Instance.GetLocalizedText("socialcardhintoncopiesv2").Replace("YYY", LocalizationManager2.Instance.GetLocalizedTextById(750 + JsonRecordTable.Instance.ReadRarityInt(cardConfigIndex)) + AppConfig.Asset2EmojiGroupA[JsonRecordTable.Instance.ReadRarityInt(cardConfigIndex)]).Replace("WWW", CardCarousel.Instance.FindStatByIdBis(cardConfigIndex).MaxValue.ToString() + AppConfig.Asset2EmojiIndex67).Replace("QQQ", CardCarousel.Instance.FindStatByIdBis(cardConfigIndex).Duration.ToString() + AppConfig.Asset2EmojiIndex75);
    }

    public void OnGiftCopiesIconClick()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("popupcardoptionsgiftcopyinfo"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
    }

    public void OnCollectedCopiesIconClick()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("popupcardoptionscollectedcopyinfo"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
    }
    
    public void OnOfferInfoClick()
    {
        // Has an effect only in lobby purchase mode.
        if(showType == GiftCardAction.purchaseCardLobby)
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("cardvolsaletitle0"), LocalizationManager2.Instance.GetLocalizedText("cardvolsaleinfo0"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint);
        }
    }

    public bool IsActive()
    {
        // Reports the GameObject's own active flag, not whether its parents are active.
        return gameObject.activeSelf;
    }

    public void FlipHorizontalAnimatedPopupManagerAnimationsScale()
    {
        animatedPopupManager.FlipHorizontalAnimatedPopupManagerAnimationsScale();
    }

    public void FlipVerticalAnimatedPopupManagerAnimationsScale()
    {
        animatedPopupManager.FlipVerticalAnimatedPopupManagerAnimationsScale();
    }

    private IEnumerator UpdateLayoutCoroutine()
    {
        // Waiting two frames before and after toggling the title gives the layout time to take the
        // new text and width; the forced rebuild then applies them immediately.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        friendTitleText.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        friendTitleText.gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(friendTitleText.GetComponent<RectTransform>());
    }

    private IEnumerator ScheduleUpdatePanelCoroutine()
    {
        // Waits until the end of the frame so the activations and texts set by Show are in place
        // before the info panel layout is rebuilt.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(infoPanel.GetComponent<RectTransform>());
    }
}
