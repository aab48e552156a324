/*
 * Profile screen controller that holds inspector-assigned panels, texts and prefabs for the
 * friends, achievements, cards, badges, coins, favorites, matches and footer segments, and reacts
 * to player input on them. Removing a cutscene first edits the viewed profile, then uses the
 * profile's remaining entries to decide whether to drop one small row, a whole list item, or the
 * whole cutscenes page. Crafting runs a fixed chain of guards and stores the chosen card in
 * currentPageIndex and the path in craftMode before any confirm prompt opens. Messaging a friend
 * steps through story flags before opening input, and typed text is filtered and capped before
 * PostMessageInput.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;



public partial class ProfileItem2 : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned header component; the Header attributes throughout only group fields in
    /// the Unity inspector and have no runtime effect.
    /// </summary>
    [Header("Header")]
    public ContentHeader avatarHeader;

    #region MessagesSegment
    /// <summary>
    /// Message segment objects: titles, message bodies and edit buttons for two separate profile
    /// texts.
    /// </summary>
    [SerializeField]
    [Header("Messages")]
    private GameObject iRCPlayTitle;
    [SerializeField]
    private GameObject iRCPlayMsg;
    [SerializeField]
    private GameObject editRCPlayButton;
    [SerializeField]
    private GameObject credoTitle;
    [SerializeField]
    private GameObject credoMsg;
    [SerializeField]
    private GameObject editCredoButton;
    #endregion
    #region FriendsSegment
    [SerializeField]
    [Header("Friends")]
    private GameObject friendsTitle;
    [SerializeField]
    private GameObject noFriends;
    [SerializeField]
    private GameObject friends;
    /// <summary>
    /// UpdateFriendsSegment toggles this text's parent rather than the text itself, so the whole
    /// count badge container shows or hides with it.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI friendsEventsCountText;
    #endregion
    #region AchievementsSegment
    [Header("Achievements")]
    [SerializeField]
    private GameObject achievementsTitle;
    [SerializeField]
    private GameObject achievements;
    [SerializeField]
    private GameObject anthologyAchievementsTitle;
    [SerializeField]
    private GameObject anthologyAchievements;
    [SerializeField]
    private GameObject noAnthologyAchievements;
    /// <summary>
    /// Collapsed view of the anthology achievements, with its own caption, drop-down arrow image
    /// and expand button below.
    /// </summary>
    [SerializeField]
    private GameObject anthologyAchievementsHidden;
    [SerializeField]
    private Image anthologyAchievementsHiddenDropDown;
    [SerializeField]
    private TextMeshProUGUI anthologyAchievementsHiddenText;
    [SerializeField]
    private Button anthologyAchievementsExpandButton;
    #endregion
    #region CardsSegment
    [Header("Cards")]
    [SerializeField]
    private GameObject titleCards;
    [SerializeField]
    private GameObject cards;
    /// <summary>
    /// Collapsed view of the card list, paired with a caption, a drop-down image and an expand
    /// button, the same pattern as badges and anthology achievements.
    /// </summary>
    [SerializeField]
    private GameObject cardsHidden;
    [SerializeField]
    private TextMeshProUGUI cardsHiddenText;
    [SerializeField]
    private Image cardsHiddenTextDropDown;
    [SerializeField]
    private Button cardsExpandButton;
    #endregion
    #region WishedCardsSegment
    [Header("WishedCards")]
    [SerializeField]
    private GameObject titleWishedCards;
    [SerializeField]
    private GameObject wishedCards;
    [SerializeField]
    private GameObject noWishedCards;
    #endregion
    #region TradingCardsSegment
    [Header("TradingCards")]
    [SerializeField]
    private GameObject titleTradingCards;
    [SerializeField]
    private GameObject tradingCards;
    #endregion
    #region BadgesSegment
    [Header("Badges")]
    [SerializeField]
    private GameObject titleBadges;
    [SerializeField]
    private GameObject badges;
    [SerializeField]
    private GameObject badgesHidden;
    [SerializeField]
    private TextMeshProUGUI badgesHiddenText;
    [SerializeField]
    private Image badgesHiddenTextDropDown;
    [SerializeField]
    private Button badgesExpandButton;
    #endregion
    #region Coins
    [Header("Coins")]
    [SerializeField]
    private GameObject titleCoins;
    [SerializeField]
    private GameObject coins;
    /// <summary>
    /// Three separate texts for coin amounts, filled elsewhere in the class.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI sp0Text;
    [SerializeField]
    private TextMeshProUGUI sp1Text;
    [SerializeField]
    private TextMeshProUGUI sp2Text;
    #endregion
    #region Progress
    /// <summary>
    /// Public references, so the inspector and other scripts can both assign them; the lists hold
    /// parallel sets of preview and gradient images.
    /// </summary>
    public List<Image> blurredPreviews;
    public List<Image> gradientsTop;
    public List<Image> gradientsBottom;
    public GameObject mainGradientBottom;
    public GameObject mainGradientBottom1;
    public RectTransform mainScrollViewPort;
    public TextMeshProUGUI credoText;
    public TextMeshProUGUI loveText;
    public TextMeshProUGUI completedStories;
    public TextMeshProUGUI ongoingStories;
    public TextMeshProUGUI notStartedStories;
    public TextMeshProUGUI daysStrike;
    public TextMeshProUGUI totalChapters;
    public TextMeshProUGUI creationDate;
    /// <summary>
    /// Written by UpdateFriendsSegment for profiles that are not the player's own.
    /// </summary>
    public TextMeshProUGUI friendsActivityText;
    public List<Button> editButtons;
    /// <summary>
    /// Two separate back-button managers, one for the main profile and one for the cutscenes page.
    /// </summary>
    public SystemBackButtonManager closeButton;
    public SystemBackButtonManager closeButtonCutscenes;
    public GameObject viewAnthologyAchievementsButton;
    public GameObject getMoreCardsButtonMainPage;
    #endregion
    #region Content Transforms
    [SerializeField]
    [Header("Content Transforms")]
    private Transform contentMainTransform;
    [SerializeField]
    private TextMeshProUGUI contentAvatarHeaderStatus;
    #region CharactersContent
    [SerializeField]
    private Transform contentCharactersTransform;
    [SerializeField]
    private TextMeshProUGUI contentCharactersHeaderStatus;
    #endregion
    #region StoriesContent
    [SerializeField]
    private Transform contentStoriesTransform;
    [SerializeField]
    private TextMeshProUGUI contentStoriesHeaderStatus;
    #endregion
    #region CutScenesContent
    [SerializeField]
    private Transform contentCutscenesTransform;
    [SerializeField]
    private TextMeshProUGUI contentCutscenesHeaderStatus;
    #endregion
    #region AnthologyAchievementsContent
    [SerializeField]
    private Transform contentAnthologyAchievementsTransform;
    [SerializeField]
    private TextMeshProUGUI contentAnthologyAchievementsHeaderStatus;
    #endregion
    #region WishedCardsContent
    /// <summary>
    /// ShowPreviewsRoutine compares its preview target with this transform to decide whether to
    /// show the wished-cards list.
    /// </summary>
    [SerializeField]
    private Transform contentWishedCardsPageTransform;
    [SerializeField]
    private TextMeshProUGUI contentWishedCardsHeaderStatus;
    #endregion
    #endregion
    #region Content Pages
    [SerializeField]
    [Header("Content Pages")]
    private GameObject contentMainPage;
    [SerializeField]
    private ContentFriendsPage contentFriendsPage;
    [SerializeField]
    private ContentHallOfFamePage contentHallOfFamePage;
    [SerializeField]
    private ContentChatPage contentChatPage;
    [SerializeField]
    private ContentAvatarPage contentAvatarPage;
    [SerializeField]
    private ContentProfileThemesPage contentProfileThemesPage;
    [SerializeField]
    private GameObject contentCharactersPage;
    [SerializeField]
    private GameObject contentStoriesPage;
    /// <summary>
    /// Faded out by RemoveCutsceneFromLists once the viewed profile has no entries left.
    /// </summary>
    [SerializeField]
    private GameObject contentCutscenesPage;
    [SerializeField]
    private GameObject contentAnthologyAchievementsPage;
    [SerializeField]
    private GameObject contentWishedCardsPage;
    #endregion
    #region PrefabsSegment
    /// <summary>
    /// Prefabs instantiated by other parts of the class to fill the grids and lists.
    /// </summary>
    [SerializeField]
    [Header("Prefabs")]
    private GameObject gridItem;
    [SerializeField]
    private GameObject anthologyAchievementGridItem;
    [SerializeField]
    private GameObject cutsceneItem;
    [SerializeField]
    private GameObject cutsceneItemSmall;
    [SerializeField]
    private GameObject topMatchItem;
    [SerializeField]
    private GameObject anthologyAchievementItem;
    [SerializeField]
    private GameObject cardItem;
    #endregion
    #region ScrollViewsSegment
    [SerializeField]
    [Header("Scroll Views")]
    private Transform mainScrollView;
    [SerializeField]
    private Transform charactersScrollView;
    [SerializeField]
    private Transform storiesScrollView;
    /// <summary>
    /// Its RectTransform is re-laid out by AnimateLayoutRoutine after a single cutscene row is
    /// removed.
    /// </summary>
    [SerializeField]
    private Transform cutscenesScrollView;
    [SerializeField]
    private Transform anthologyAchievementsScrollView;
    [SerializeField]
    private Transform wishedCardScrollView;
    #endregion
    #region Purchase Cards
    [SerializeField]
    [Header("Purchase cards")]
    private GameObject purchaseCards;
    #endregion
    #region Favorite Items
    [Header("Favorite Items")]
    [SerializeField]
    private GameObject titleFavoriteCutscenes;
    [SerializeField]
    private GameObject favoriteCutscenes;
    [SerializeField]
    private GameObject noFavoriteCutscenes;
    [SerializeField]
    private GameObject titleFavoriteChars;
    [SerializeField]
    private GameObject favoriteChars;
    [SerializeField]
    private GameObject noFavoriteChars;
    [SerializeField]
    private GameObject titleFavoriteStories;
    [SerializeField]
    private GameObject favoriteStories;
    [SerializeField]
    private GameObject noFavoriteStories;
    #endregion
    #region MatchesSegment
    /// <summary>
    /// Top match and ongoing top match each have a visible parent plus two hidden variants with
    /// their own texts.
    /// </summary>
    [SerializeField]
    [Header("Top Match")]
    private GameObject titleTopMatch;
    [SerializeField]
    private GameObject topMatchItemsParent;
    [SerializeField]
    private GameObject topMatchHidden;
    [SerializeField]
    private TextMeshProUGUI topMatchHiddenText;
    [SerializeField]
    private GameObject topMatchHiddenRandom;
    [SerializeField]
    private TextMeshProUGUI topMatchHiddenTextRandom;

    [SerializeField]
    private GameObject titleTopMatchOngoing;
    [SerializeField]
    private GameObject topMatchOngoingItemsParent;
    [SerializeField]
    private GameObject topMatchOngoingHidden;
    [SerializeField]
    private TextMeshProUGUI topMatchOngoingHiddenText;
    [SerializeField]
    private GameObject topMatchOngoingHiddenRandom;
    [SerializeField]
    private TextMeshProUGUI topMatchOngoingHiddenTextRandom;
    #endregion
    #region FooterSegment
    /// <summary>
    /// One footer per way the profile can be opened.
    /// </summary>
    [SerializeField]
    [Header("Footer")]
    private GameObject myProfileFooter;
    [SerializeField]
    private GameObject randomFooter;
    [SerializeField]
    private GameObject hallOfFameFooter;
    [SerializeField]
    private GameObject friendFooter;
    #endregion
    /// <summary>
    /// Public so other scripts can read it, but hidden in the inspector, so its value is set from
    /// code.
    /// </summary>
    [HideInInspector]
    public ProfilePageKind activePageType;

    /// <summary>
    /// Runtime state shared between the handlers of this partial class.
    /// </summary>
    private GameObject cutsceneItemObject;
    /// <summary>
    /// The profile being shown; RemoveCutsceneFromLists reads and edits it, so it must be set
    /// before that call.
    /// </summary>
    private LobbyStoryData viewedProfile;
    private Vector3 savedScrollPosition;

    /// <summary>
    /// readonly, so it is fixed after construction.
    /// </summary>
    private readonly float LayoutSpacing = 5.0f;

    /// <summary>
    /// The reload runs before the selection so that lastCardId is looked up in the freshly loaded,
    /// unfiltered list.
    /// </summary>
    private void ReloadCardsAndSelectLast()
    {
        // cardsFilterNone with both further arguments at -1 requests the card list without
        // filtering.
        CardCarousel.GetInstance().LoadCardsFiltered(CardsFilter.cardsFilterNone, -1, -1);
        CardCarousel.Instance.SelectCardFromList(lastCardId);
    }

    /// <summary>
    /// Both branches open the same popup; the only difference is that story flag 36 is added to the
    /// bucket the first time, so a later click skips that step.
    /// </summary>
    private void OnCreateGiftCardClick()
    {
        if (!Account.Instance2.IsStoryFlagSet(36))
        {
            Account.Instance2.AddToBucket(36);

            InitializeCardUpgrade();
        }
        else
        {
            InitializeCardUpgrade();
        }
    }

    /// <summary>
    /// Event name strings; each value equals its constant's name with a capital first letter, and
    /// most come in Success/Exception pairs for one backend request.
    /// </summary>
    public const string onBackendUpgradeToGiftCardSuccess = "onBackendRequestUpgradeToGiftCardResponse";
    public const string onBackendUpgradeToGiftCardException = "OnBackendUpgradeToGiftCardException";
    public const string onBackendCraftCardSuccess = "OnCraftCardFinished";
    public const string onBackendCraftCardException = "OnCraftCardException";
    public const string onCraftedCardCollect = "OnCraftedCardCollect";

    public const string onBackendGetPublicProfileProfileItemSuccess = "OnBackendGetPublicProfileProfileItemSuccess";
    public const string onBackendGetPublicProfileProfileItemException = "OnProfileRequestException";

    public const string onBackendGetPublicProfileHallOfFameSuccess = "OnBackendGetPublicProfileHallOfFameSuccess";
    public const string onBackendGetPublicProfileHallOfFameException = "OnBackendGetPublicProfileHallOfFameException";

    public const string onBackendAddFriendByUIDSuccess = "OnBackendAddFriendByUIDSuccess";
    public const string onBackendAddFriendByUIDException = "HandleBackendError";

    public const string onBackendRequestCustomProfileSuccess = "OnBackendRequestCustomProfileSuccess";
    public const string onBackendRequestCustomProfileException = "OnBackendRequestCustomProfileException";

    public const string onBackendRequestFriendRejectSuccess = "OnBackendRequestFriendRejectSuccess";
    public const string onBackendRequestFriendRejectException = "OnBackendRequestFriendRejectException";

    public const string onBackendRequestFriendAcceptSuccess = "HandleAcceptFriendSuccess";
    public const string onBackendRequestFriendAcceptException = "ResetProfileState";

    public const string onBackendRequestFriendDeleteSuccess = "OnBackendRequestFriendDeleteSuccess";
    public const string onBackendRequestFriendDeleteException = "RestoreFriendToList";

    public const string onBackendRequestShareHardSuccess = "OnBackendRequestShareHardSuccess";
    public const string onBackendRequestShareHardException = "OnBackendRequestShareHardException";

    public const string onBackendRequestCollectGiftSuccess = "OnBackendRequestCollectGiftSuccess";
    public const string onBackendRequestCollectGiftException = "OnBackendRequestCollectGiftException";

    public const string onCutsceneViewShow = "OnCutsceneViewShow";

    public const string onFriendsCurrencyPopupCollect = "OnFriendsCurrencyPopupCollect";

    public const string onFriendsGiftPopulCollectPart1 = "OnFriendsGiftPopulCollectPart1";
    public const string onProfileMessageClosed = "OnProfileMessageClosed";

    public const string onContinueToSendSimpleMessage = "OnContinueToSendSimpleMessage";

    public const string onBackendRequestSendMessageSuccess = "OnBackendRequestSendMessageSuccess";
    public const string onBackendRequestSendMessageException = "OnBackendRequestSendMessageException";

    public const string onFriendsMessageConsume = "onEmailSubscribeSuccess";

    public const string onBackendRequestConsumeMessageSuccess = "OnBackendRequestConsumeMessageSuccess";
    public const string onBackendRequestConsumeMessageException = "HandleBackendError";

    public const string onBackendRequestSendGiftCardSuccess = "OnBackendRequestSendGiftCardSuccess";
    public const string onBackendRequestSendGiftCardException = "onBackendRestChallengeException";

    public const string onFriendsGiftPopulCollectPart2 = "OnFriendsGiftPopulCollectPart2";

    public const string onBackendRequestBreakCardSuccess = "OnBackendRequestBreakCardSuccess";
    public const string onBackendRequestBreakCardException = "OnBackendRequestBreakCardException";

    public const string onCardUpgradeContinueToPurchasingScreen = "OnCardUpgradeContinueToPurchasingScreen";

    public const string onBackendGetFriendMessagingHistorySuccess = "OnBackendGetFriendMessagingHistorySuccess";
    public const string onBackendGetFriendMessagingHistoryException = "OnBackendGetFriendMessagingHistoryException";

    #region CutscenesContent

    /// <summary>
    /// Cutscene the player picked on the cutscenes page.
    /// </summary>
    private TextRecord selectedCutscene;

    /// <summary>
    /// Event names for the cutscene asset and collectable card downloads, private to this class.
    /// </summary>
    private const string CutsceneAssetBundleFolderInitializeSuccess = "OnCutsceneViewAssetBundleFolderInitializeSuccess";
    private const string CutsceneAssetsDownloadSuccess = "OnCutsceneViewAssetsDownloadSuccess";
    private const string CutsceneAssetsDownloadFailed = "OnCutsceneViewAssetsDownloadFailed";

    private const string AllCollectableCardsDownloadSuccess = "OnAllCollectableCardsDownloadSuccess";
    private const string AllCollectableCardsDownloadFailed = "OnAllCollectableCardsDownloadFailed";

    /// <summary>
    /// Counters, caches and in-flight flags shared by the download, friends, achievements and card
    /// handlers.
    /// </summary>
    private int downloadRetryCount;
    private Sprite generatedThemeSprite;
    private bool autoSignInSource;
    private int friendCount;
    /// <summary>
    /// OnMessageFriendClick does nothing unless both this and pendingGiftItem are non-null.
    /// </summary>
    private LobbyStoryData cachedProfileData;
    private GameObject pendingGiftItem;
    private bool isCollectingGift;
    private bool isAchievementsLoaded;
    private bool isCardsLoaded;
    private LobbyStoryData friendsData;
    private LobbyStoryData achievementsData;
    private LobbyStoryData cardsData;
    /// <summary>
    /// Handles of running coroutines, kept so each can be stopped or checked later.
    /// </summary>
    private Coroutine friendsCoroutine;
    private Coroutine achievementsCoroutine;
    private Coroutine cardOptionsCoroutine;
    private GiftCardAction cardViewMode;
    /// <summary>
    /// While true, OnCraftCardClick returns at once, so a second tap cannot start another craft.
    /// </summary>
    private bool isCraftInProgress;
    /// <summary>
    /// OnCraftCardClick sets 1 on the exchange-token path and 2 on the currency path before showing
    /// a confirm prompt.
    /// </summary>
    private int craftMode;

    /// <summary>
    /// Timing constants in seconds for animations, scroll delay and fades.
    /// </summary>
    private const float AnimationDuration = 5f;
    private const float ScrollAnimationDelay = 0.25f;
    private const float FadeDuration2 = 0.25f;

    /// <summary>
    /// Removes one cutscene from the viewed profile and from the on-screen lists. smallItem is the
    /// row for this cutscene; listItem is the group that holds it and carries the counts.
    /// </summary>
    private void RemoveCutsceneFromLists(TextRecord cutscene, GameObject smallItem, GameObject listItem)
    {
        // The context object wraps the cutscene so its MatchesCutscene method can serve as the
        // predicate for Exists below.
        var a = new CutsceneMatchContext();
        a.cutscene = cutscene;

        // The profile is edited first, so the entry checks below see the state after deletion and
        // unfavoriting.
        viewedProfile.DeleteCutscene2(a.cutscene.Header);
        viewedProfile.RemoveCutsceneFavorite(a.cutscene.Header);

        // Three outcomes: entries remain but none match, so the whole group goes; entries remain
        // and some match, so only the row goes; no entries remain, so the page closes.
        if (viewedProfile.GetEntries().Count > 0)
        {
            // Example: the profile still has entries but no other one matches this cutscene's
            // group, so listItem is destroyed along with every row inside it.
            if (!viewedProfile.GetEntries().Exists(a.MatchesCutscene))
            {
                Destroy(listItem);
            }
            else
            {
                // The group survives, so its counts are lowered and both the scroll view and the
                // group are re-laid out to close the gap left by the row.
                Destroy(smallItem);
                listItem.GetComponent<ContentCutsceneItem>().UpdateCutsceneCountOnRemove();
                listItem.GetComponent<ContentCutsceneItem>().UpdateFavCutsceneCount();

                StartCoroutine(AnimateLayoutRoutine(cutscenesScrollView.GetComponent<RectTransform>()));
                StartCoroutine(AnimateLayoutRoutine(listItem.GetComponent<RectTransform>()));
            }
        }
        else
        {
            // Unity's Destroy takes effect at the end of the frame, so the count updates below
            // still reach the component on listItem.
            Destroy(listItem);
            listItem.GetComponent<ContentCutsceneItem>().UpdateCutsceneCountOnRemove();
            listItem.GetComponent<ContentCutsceneItem>().UpdateFavCutsceneCount();
            // With no entries left, the whole cutscenes page is faded out.
            FadeOut(contentCutscenesPage);
        }
    }

    /// <summary>
    /// Runs the craft guards in a fixed order, and the first one that fails ends the method. Only
    /// the exchange-token path and the final path set currentPageIndex and craftMode.
    /// </summary>
    private void OnCraftCardClick()
    {
        // The selected card id is copied once, so every check below uses the same card.
        int a = selectedCardId;

        if (isCraftInProgress)
        {
            return;
        }

        if (!IsSocialDataReady())
        {
            return;
        }

        // Cards outside the craft range get a range popup and go no further.
        if (!IsCardWithinCraftRange(a))
        {
            ShowCardRangePopup();
            return;
        }

        // A positive exchange-token amount takes priority over every currency check below: it sets
        // craftMode 1 and asks for confirmation.
        if (GetExchangeTokenAmount(a) > 0)
        {
            currentPageIndex = a;

            craftMode = 1;

            ShowCraftCardConfirm(a);

            return;
        }

        // When this check is true, the blueprint popup is shown instead of the currency path.
        if (Localization.IsSessionReady())
        {
            ShowCraftNeedsBlueprintPopup(a);

            return;
        }

        int craftCost = GetExchangeGiftPoints(a);

        // A zero or negative cost ends the click without any popup.
        if (craftCost <= 0)
        {
            return;
        }

        if (IsCardLocked(a))
        {
            ShowCraftLockedPopup(a);

            return;
        }

        // A positive clamped count for this card opens the cooling popup instead of crafting.
        if (GetClampedCardCount(a) > 0)
        {
            ShowCraftCoolingPopup(a);

            return;
        }

        // Example: with a cost of 50 and a balance of 30, the check is true and the player sees
        // the no-diamonds popup; with a balance of 50 or more, the method moves on to craftMode 2.
        if (Account.Instance2.BestScore.Value() < GetExchangeGiftPoints(a))
        {
            ShowNoMoreDiamondsPopup();

            return;
        }

        currentPageIndex = a;

        craftMode = 2;

        ShowCraftConfirmPopup(a);
    }

    /// <summary>
    /// Shows a fixed localized notice using the energy-hint popup id with the extra arguments 0f
    /// and 28.
    /// </summary>
    public void ShowZeroCutscenesMessage()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
            LocalizationManager2.Instance.GetLocalizedText("mypzerocutscenes") ,
            LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }
    #endregion CutscenesContent

    /// <summary>
    /// Button hook that forwards to OnFriendRequestClick.
    /// </summary>
    private void OnFriendRequestButtonClick()
    {
        OnFriendRequestClick();
    }

    private void OnMessageFriendClick()
    {
        // Both cached profile data and a pending gift item are required; otherwise the click does
        // nothing.
        if (cachedProfileData != null && null != pendingGiftItem)
        {
            // Without a game pass and with flag 41 set, each click sets the first missing flag
            // among 42 to 45. Example: with 41 and 42 set, one click adds 43. Once 45 is set,
            // progress is added to flags 41 through 45. All of these branches then open the
            // message input.
            if (Account.Instance2.OwnsGamePass() == false && Account.Instance2.IsStoryFlagSet(41))
            {
                if (Account.Instance2.IsStoryFlagSet(45))
                {
                    Account.Instance2.AddProgress(41);
                    Account.Instance2.AddProgress(42);
                    Account.Instance2.AddProgress(43);
                    Account.Instance2.AddProgress(44);
                    Account.Instance2.AddProgress(45);
                }
                else if (!Account.Instance2.IsStoryFlagSet(42))
                {
                    Account.Instance2.AddToBucket(42);
                }
                else if (!Account.Instance2.IsStoryFlagSet(43))
                {
                    Account.Instance2.AddToBucket(43);
                }
                else if (!Account.Instance2.IsStoryFlagSet(44))
                {
                    Account.Instance2.AddToBucket(44);
                }
                else if (!Account.Instance2.IsStoryFlagSet(45))
                {
                    Account.Instance2.AddToBucket(45);
                }

                OpenProfileMessageInput2();
            }
            else
            if (cachedProfileData.HasNotes())
            {
                FadeIn(contentChatPage.gameObject);
            }
            else
            {
                OpenMessagingHistory(cachedProfileData);
            }
        }
    }

    /// <summary>
    /// Sets the friends segment's visibility and texts from the profile. The title is hidden in
    /// every branch; the own profile only switches objects and writes no text.
    /// </summary>
    private void UpdateFriendsSegment(LobbyStoryData profile)
    {
        if (profile.IsOwnProfile == true)
        {
            friendsTitle.SetActive(false);
            friends.SetActive(true);
            noFriends.SetActive(true);
        }
        else
        {
            friendsTitle.SetActive(false);

            // For other profiles with friends, the event count picks the activity text and whether
            // the count badge is shown.
            if (profile.Favorites.HasAnyContent())
            {
                friends.SetActive(true);
                noFriends.SetActive(false);

                // A zero count hides the badge container; any other count shows it with the
                // number, for example 3 shows "3".
                if (profile.Favorites.TotalSlots() == 0)
                {
                    friendsActivityText.text = LocalizationManager2.CreateLoggedInstance().GetDecoratedText("YYY");
                    friendsActivityText.SetText(LocalizationManager2.CreateLoggedInstance().TranslateKey("/sibling"), true);
                    friendsEventsCountText.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    friendsActivityText.text = LocalizationManager2.GetInstance().GetText("OnSettingsPopupClose");
                    friendsActivityText.SetText(LocalizationManager2.Instance.GetDecoratedText("OnStoryChoiceClick"), true);

                    friendsEventsCountText.transform.parent.gameObject.SetActive(true);
                    friendsEventsCountText.text = profile.Favorites.TotalSlots().ToString();
                }
            }
            else
            {
                friends.SetActive(false);
                noFriends.SetActive(true);

                friendsActivityText.text = LocalizationManager2.CreateLoggedInstance().GetLocalizedText("");
                friendsActivityText.SetText(LocalizationManager2.CreateLoggedInstance().GetDecoratedText(onBackendCraftCardException), false);
            }
        }
    }

    /// <summary>
    /// Shows the preview object for previewIndex and points its LoopRect at the profile items and
    /// this user's previews folder.
    /// </summary>
    private IEnumerator ShowPreviewsRoutine(int previewIndex)
    {
        GetPreviews(previewIndex).SetActive(true);

        LoopRect loopRect = GetPreviews(previewIndex).GetComponent<LoopRect>();

        string UserFolder = ProfileFoldersUtils.GetProfileFolderUser(Uid);
        // AltDirectorySeparatorChar is '/', so the path becomes the user folder followed by
        // "/previews".
        string Ids = UserFolder + Path.AltDirectorySeparatorChar + "previews";

        loopRect.SetParamsToScrollThumbnails(GetProfileItems(), Ids);

        // When the preview target is the wished-cards content, this shows the wished-cards list
        // and hides its empty placeholder.
        if (contentWishedCardsPageTransform.gameObject.Equals(GetPreviews(previewIndex)))
        {
            wishedCards.SetActive(true);
            noWishedCards.SetActive(false);
        }

        // Yields once, so the coroutine finishes on the next frame.
        yield return null;
    }

    /// <summary>
    /// Swaps an image's sprite and keeps the first sprite it ever had in imageSpriteBackup. A null
    /// image or sprite is ignored.
    /// </summary>
    private void ReplaceSprite(Image image, Sprite sprite)
    {
        if (null == image || null == sprite)
            return;

        // Only the first replacement is recorded, so after several swaps the backup still holds
        // the original sprite and not an intermediate one.
        if (!imageSpriteBackup.ContainsKey(image))
            imageSpriteBackup.Add(image, image.sprite);

        image.sprite = sprite;
    }

    /// <summary>
    /// Reads the typed text from the event dispatcher, filters it, caps it, and stores it in
    /// cardOptionsMessage before PostMessageInput runs.
    /// </summary>
    private void OnMessageInputEntered()
    {
        string a = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());

        // Null or empty input after filtering becomes an empty string, so PostMessageInput never
        // sees null here.
        if (a != null && a.Length > 0)
        {
            // Example: 300 characters are cut to the first 256 and "..." is added, giving 259
            // characters; text of exactly 256 characters is kept as it is.
            if (a.Length > 256)
            {
                a = a.Substring(0, 256);
                a += "...";
            }

            cardOptionsMessage = a;
        }
        else
        {
            cardOptionsMessage = "";
        }

        // Called on every path, including empty input.
        PostMessageInput();
    }

    /// <summary>
    /// Event names for the profile themes loader and for downloads of this player's and other
    /// players' profile themes and previews.
    /// </summary>
    public const string onLiveProfileThemesLoaderStart = "OnLiveProfileThemesLoaderStart";
    public const string onLiveProfileThemesLoaderStop = "OnLiveProfileThemesLoaderStop";

    private const string PublicProfileThemeDownloadSuccess = "OnPublicProfileThemeDownloadSuccess";
    private const string PublicProfileThemeDownloadFailed = "OnPublicProfileThemeDownloadFailed";

    private const string OtherPlayerPublicProfileThemeDownloadSuccess = "OnOtherPlayerPublicProfileThemeDownloadSuccess";
    private const string OtherPlayerPublicProfileThemeDownloadFailed = "OnOtherPlayerPublicProfileThemeDownloadFailed";

    private AssetPublicProfileTheme publicProfileTheme;

    /// <summary>
    /// Handles and flags for theme downloads, card gift animation and preview state, shared by the
    /// theme and card handlers of this partial class.
    /// </summary>
    private Coroutine themeDownloadCoroutine;

    public bool showingCardGiftAnimation;

    /// <summary>
    /// The card that ReloadCardsAndSelectLast selects again after reloading the carousel.
    /// </summary>
    private int lastCardId;
    private bool cardDownloadFailed;
    private int profileHintIndex;
    private bool isCardPopupPending;
    private TextRecord previewCutscene;

    private const string ProfileThemePreviewDownloadSuccess = "ContentProfileThemesPageLoadThemeBackgroundsOnLiveProfileCompleteOnDemand";
    private const string ProfileThemePreviewDownloadFailed = "OnProfileThemePreviewDownloadFailed";

    private const int NoSelectionId = -2;

    private Coroutine previewCoroutine;

    private bool isFavoritesLoaded;
    private bool isThemeRequestActive;
    private bool hasPreviewSession;
    private bool isCutscenesLoaded;

    /// <summary>
    /// Fixed column counts of 2, 3, 6 and 12.
    /// </summary>
    private const int ColumnCountSmall = 2;

    private const int ColumnCountMedium = 3;

    private const int ColumnCountLarge = 6;

    private const int ColumnCountMax = 12;

    /// <summary>
    /// State flags for the friends page, theme downloads, message sending and gift collection, plus
    /// the profile waiting for its theme.
    /// </summary>
    private bool isFriendsPageOpen;

    private Coroutine otherThemeCoroutine;

    private bool isThemeDownloading;
    private bool isMessageSending;
    private LobbyStoryData pendingThemeProfile;
    private bool isCollectingGift2;
}
