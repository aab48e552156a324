/*
 * Drives a lobby popover that gathers the player's free-income rows: the rewarded-ad row, a timed
 * gem sale, the offerwall earn row with its points balance and convert tiles, the convert-pass
 * tiles, a consent strip and the exchange tiles. Show and Hide move it between an open state and a
 * closed state through a fade and a short upward slide. While open, Update calls RefreshAll every
 * frame; while closed it calls it once a second. Each refresh repaints every section from Account,
 * GameBalance, EntryRegistry and the SDK managers, and writes a text only when it changed. Values
 * that change only on open (costs, titles, cost strings) are cached by ApplyStaticTexts. Taps go
 * back to the SceneLobbyManager2 held in lobby.
 */
using System;
using System.Globalization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/**
 * Popover on the lobby that lists the income lines: the rewarded-ad row,
 * the gem sale row, the offerwall rows with their convert tiles and the
 * exchange tiles. Tapping the dark catcher around closes it.
 *
 * Refreshes every frame while open and once a second while closed.
 */
public class LobbyRewardsPopover : MonoBehaviour
{
    // Text indexes.
    public const int textIndexAdSubtitle = 1283;                      // Ad row subtitle while an ad can be watched
    public const int textIndexAdNone = 1284;                            // Ad row subtitle while no ad is available
    public const int textIndexRewardsSubtitle = 1285;                      // Rewards row subtitle
    public const int textIndexSaleTitle = 1286;                            // Gem sale row title
    public const int textIndexSaleEnds = 1287;                            // Gem sale row subtitle while the countdown runs
    public const int textIndexSaleNone = 1288;                            // Gem sale row subtitle while the offer is inactive
    public const int textIndexOfferwallTitle0 = 1330;
    public const int textIndexOfferwallReady = 1334;                       // Offerwall row subtitle: content is ready
    public const int textIndexOfferwallNext = 1335;                      // Offerwall row subtitle: countdown wording
    public const int textIndexOfferwallLoading = 1336;                       // Offerwall row subtitle while content is loading
    public const int textIndexOfferwallNoneBody = 1337;
    public const int textIndexOfferwallRewardBody = 1338;
    public const int textIndexOfferwallRecheckBody = 1339;
    public const int textIndexOfferwallNone = 1348;                       // Offerwall row subtitle when there is no content
    public const int textIndexOfferwallChecking = 1349;
    public const int textIndexOfferwallInfo = 1350;                       // Offerwall info band
    public const int textIndexOfferwallInfoBody = 1351;
    public const int textIndexRewardsInfo = 1352;                       // Rewards info band
    public const int textIndexPointsEarn = 1353;                       // Offerwall row title
    public const int textIndexConvert = 1354;
    public const int textIndexConvertDone = 1355;
    public const int textIndexPointsShortBody = 1357;
    public const int textIndexPointsShortEarn = 1358;
    public const int textIndexConvertConfirmBody = 1359;
    public const int textIndexPassDays = 1360;                       // Convert-pass tile text: day count
    public const int textIndexPassActive = 997;                       // Convert-pass tile stamp while the pass is active
    public const int textIndexPassPaused = 1365;                       // Convert-pass tile stamp while the pass is paused
    public const int textIndexPassCoveredBody = 1363;
    public const int textIndexPassShortBody = 1364;
    public const int textIndexPassLowerTierBody = 1437;
    public const int textIndexPassHigherTierBody = 1438;
    public const int textIndexAdsConsentTitle = 1340;
    public const int textIndexAdsConsentBody = 1341;
    public const int textIndexAdsConsentAllow = 1342;
    public const int textIndexAdsConsentDeny = 1343;
    public const int textIndexAdsConsentLabel = 1344;                      // Consent strip switch label
    public const int textIndexWatchAd = 542;                            // Ad row title
    public const int textIndexRewards = 815;                            // Rewards row title

    /// <summary>
    /// Index passed to lobbyDataAsset.GetSprite in ApplySaleGemSprite; the sale row image keeps its
    /// current sprite when that lookup returns null.
    /// </summary>
    public const int saleRowRaritySpriteIndex = 2;

    // Title fitting: shrink one point at a time from 18 down to 15 until the
    // preferred width fits the frame.
    public const float titleFontSize = 18f;
    /// <summary>
    /// SetFittedText never goes below this size, so a title that still overflows at 15 stays at 15
    /// and overflows its frame.
    /// </summary>
    public const float titleFontSizeMin = 15f;

    /// <summary>
    /// Pair used only for convert-pass tile titles, passed to the four-argument SetFittedText from
    /// RefreshPassTiles.
    /// </summary>
    public const float passTitleFontSize = 18f;
    public const float passTitleFontSizeMin = 15f;

    public const float passLabelFrameWidth = 114f;
    public const float passLabelIconLeft = 13.5f;
    public const float passLabelTextLeft = 31.84f;
    public const float passLabelTextWidth = 140f;

    /// <summary>
    /// TextMeshPro space tag inserted between the separator and the cost in each convert-pass
    /// subtitle; the negative em value pulls the cost toward the separator.
    /// </summary>
    private const string passSpace = "<space=-0.44em>";

    /// <summary>
    /// Joins the day count and the cost in pass subtitles; RefreshSaleRow also cuts the sale title
    /// at its first occurrence while no sale runs.
    /// </summary>
    private const string lineSep = " • ";

    private const float saleMinSecondsLeft = 60f;           // Sale row only shows an offer with more time left than this

    /// <summary>
    /// Seconds between sale-offer lookups in RefreshSaleRow, also set by Show so the first lookup
    /// after opening waits a full interval.
    /// </summary>
    private const float saleRefreshInterval = 1f;
    private const float fadeInDuration = 0.16f;
    private const float popDuration = 0.18f;
    /// <summary>
    /// On Show the panel starts this far below its resting Y and slides up to it over popDuration.
    /// </summary>
    private const float popOffset = 14f;
    private const float fadeOutDuration = 0.12f;
    /// <summary>
    /// Row alpha while a cooldown runs, used by both the ad row and the offerwall earn row.
    /// </summary>
    private const float coolingRowAlpha = 0.7f;
    private const float inactiveRowAlpha = 0.5f;
    private const float mutedAlphaLight = 0.75f;
    private const float mutedAlphaDark = 0.65f;
    private const float unavailableRowAlpha = 0.5f;
    /// <summary>
    /// Space tag between the reward name and the points number in convert and pass cost strings.
    /// </summary>
    private const string costSpace = "<space=-0.19em>";
    private const string exchangeCostSpace = "<space=0.05em>";
    /// <summary>
    /// Exchange cooldown text is wrapped in these tags so it renders one size step smaller than the
    /// cost text it replaces.
    /// </summary>
    private const string cooldownOpen = "<size=-1>";
    private const string cooldownClose = "</size>";
    /// <summary>
    /// Appended with the tile index to form the localization key of each convert-pass title, so
    /// tile 0 reads the key ending in 0.
    /// </summary>
    private const string passTitleKeyPrefix = "passtitletype";
    private const float readyPulseDelay = 0.4f;
    private const float readyPulseTo = 0.25f;
    private const float readyPulseDuration = 0.15f;
    private const float readyPulseStagger = 0.12f;
    private const string countdownSample = "00:00:00";
    /// <summary>
    /// Extra width required beyond the measured text before the subtitle counts as fitting.
    /// </summary>
    private const float countdownFitPadding = 4f;
    private const float unavailablePillAlpha = 0.6f;
    /// <summary>
    /// Seconds between refreshes while the popover is closed but still active.
    /// </summary>
    private const float closedRefreshInterval = 1f;
    /// <summary>
    /// The shadow sits 12 units right of the panel and 15 units below it (offset plus drop), and is
    /// 24 units larger in each dimension.
    /// </summary>
    private const float shadowOffset = 12f;
    private const float shadowDrop = 3f;

    public SceneLobbyManager2 lobby;                        // Return context for tile and row clicks
    public RectTransform panel;                             // Content wrapper for pop animation
    public CanvasGroup panelGroup;                          // Open/close fade on the wrapper only

    public GameObject catcher;                              // Dark tap catcher

    public RectTransform shadow;                            // Follows the panel edges

    public SystemBackButtonManager quitBackListener;        // Disabled while the popover is open
    public CanvasGroup rootGroup;                           // Blocks raycasts only while open

    public AnalyticsScreenTracker screenTracker;            // Enabled only while open

    public SystemBackButtonManager catcherBackListener;     // Catcher receives Back only while open

    /// <summary>
    /// Ad row parts: the row and pill groups are dimmed in RefreshAdRow, and the pill text shows
    /// the cached ad reward text.
    /// </summary>
    public GameObject adRow;                                // Ad row
    public CanvasGroup adRowGroup;
    public TextMeshProUGUI adTitle;
    public TextMeshProUGUI adSubtitle;
    public GameObject adPill;
    public TextMeshProUGUI adPillText;
    public CanvasGroup adPillGroup;

    // Ads consent strip: switch art is two sibling states (on / off).
    public GameObject consentStrip;
    /// <summary>
    /// Label beside the switch; it is set only while the strip is shown.
    /// </summary>
    public TextMeshProUGUI consentText;
    public GameObject consentSwitchOn;
    public GameObject consentSwitchOff;

    /// <summary>
    /// Offerwall earn row parts. The row, info bands, convert tiles row and convert lines are all
    /// shown or hidden together by RefreshOfferwallSection.
    /// </summary>
    public GameObject offerwallEarnRow;                         // Offerwall earn row
    public CanvasGroup offerwallEarnRowGroup;
    public Button offerwallEarnRowButton;
    public TextMeshProUGUI offerwallEarnTitle;
    public TextMeshProUGUI offerwallEarnSubtitle;
    public CanvasGroup offerwallEarnIconGroup;
    public GameObject offerwallInfoBand;
    public TextMeshProUGUI offerwallInfoText;
    /// <summary>
    /// The balance text and its icon show only when points are above zero; offerwallInfoIcon shows
    /// in their place otherwise.
    /// </summary>
    public TextMeshProUGUI offerwallPointsText;                 // Offerwall points balance
    public GameObject offerwallPointsIcon;
    public GameObject offerwallInfoIcon;
    public GameObject rewardsInfoBand;
    public GameObject exchangeInfoBand;
    public TextMeshProUGUI rewardsInfoText;
    public TextMeshProUGUI exchangeInfoText;
    /// <summary>
    /// Container of the four convert lines; TickReadyPulse skips the pulse while it is inactive.
    /// </summary>
    public GameObject convertTilesRow;
    /// <summary>
    /// Shown only while at least one pass tile is visible.
    /// </summary>
    public GameObject convertPassRow;

    /// <summary>
    /// Set by RefreshOfferwallEarnRow and read by OnOfferwallEarnRowClick to choose between opening
    /// the offerwall and reporting it unavailable.
    /// </summary>
    private bool offerwallReady;
    /// <summary>
    /// Template last measured by FitCountdownText and whether it needed the countdown moved onto
    /// its own line; the measurement is redone only when the template changes.
    /// </summary>
    private string fitCheckedTemplate;
    private bool fitNeedsWrap;
    /// <summary>
    /// Points one conversion costs, read from GameBalance in CacheConvertData; TickReadyPulse
    /// pulses only when the balance reaches it.
    /// </summary>
    private int convertPointsCost;
    /// <summary>
    /// Set by Show and cleared once TickReadyPulse makes its single attempt for that opening.
    /// </summary>
    private bool readyPulsePending;
    /// <summary>
    /// Accumulates frame time after Show until it reaches readyPulseDelay.
    /// </summary>
    private float readyPulseTimer;
    /// <summary>
    /// True from PlayReadyPulse until OnPulseComplete or KillConvertPulses; KillConvertPulses does
    /// nothing while it is false.
    /// </summary>
    private bool convertLinePulseRunning;

    public Button rewardsRowButton;
    public TextMeshProUGUI rewardsTitle;
    public TextMeshProUGUI rewardsSubtitle;
    public GameObject saleRow;
    public Button saleRowButton;
    public CanvasGroup saleRowGroup;
    public TextMeshProUGUI saleTitle;
    public TextMeshProUGUI saleSubtitle;
    public GameObject salePill;
    public TextMeshProUGUI salePillText;
    public Image saleGemImage;
    public GameObject exchangeTilesRow;                         // Exchange tile row

    /// <summary>
    /// Last result of the sale lookup; may be null or hold an offer whose time has run out, so
    /// RefreshSaleRow checks EndsIn again on every refresh.
    /// </summary>
    private OfferRecord saleOffer;
    /// <summary>
    /// Counts down to the next sale lookup; forced to zero while the offer has no EndsIn.
    /// </summary>
    private float saleRefreshTimer = 0f;
    /// <summary>
    /// Computed by RefreshAdRow and read by OnAdRowClick, so a tap follows the state from the last
    /// refresh.
    /// </summary>
    private bool adUnavailable;
    /// <summary>
    /// True only while the sale offer has more than saleMinSecondsLeft left; OnSaleRowClick ignores
    /// taps otherwise.
    /// </summary>
    private bool saleActive = false;
    /// <summary>
    /// Read from AdsConsentManager on Start and on each Show; the consent strip can appear only
    /// when it is true.
    /// </summary>
    private bool consentRequired;
    private Tweener fadeTween;
    private Tweener popTween;
    /// <summary>
    /// Resting Y of the panel, captured once; the pop animation and HideImmediate both return the
    /// panel to it.
    /// </summary>
    private float panelY;
    private bool panelBaseCaptured;
    /// <summary>
    /// Becomes true in ApplyOpenState and false only in PrepareClosedState, so it stays true while
    /// the fade-out runs.
    /// </summary>
    private bool isOpen;
    /// <summary>
    /// Counts down in unscaled time while closed; RefreshAll runs each time it drops to zero or
    /// below.
    /// </summary>
    private float closedRefreshTimer;

    public GameObject[] convertLines = new GameObject[4];
    public CanvasGroup[] convertLineGroups = new CanvasGroup[4];
    public TextMeshProUGUI[] convertFromTexts = new TextMeshProUGUI[4];
    public Button[] convertButtons = new Button[4];
    public TextMeshProUGUI[] convertButtonTexts = new TextMeshProUGUI[4];
    /// <summary>
    /// Parallel arrays indexed by pass tile; tile i is matched to the pass whose PassProductType
    /// value is i.
    /// </summary>
    public GameObject[] convertPassTiles = new GameObject[2];
    public Button[] convertPassButtons = new Button[2];
    public TextMeshProUGUI[] convertPassIcons = new TextMeshProUGUI[2];
    public TextMeshProUGUI[] convertPassTitles = new TextMeshProUGUI[2];
    public TextMeshProUGUI[] convertPassSubtitles = new TextMeshProUGUI[2];
    public GameObject[] convertPassActiveStates = new GameObject[2];
    public TextMeshProUGUI[] convertPassActiveTexts = new TextMeshProUGUI[2];
    public GameObject[] convertPassPausedStates = new GameObject[2];
    public TextMeshProUGUI[] convertPassPausedTexts = new TextMeshProUGUI[2];

    /// <summary>
    /// Text caches built by CacheConvertData and written into the tiles on each refresh.
    /// </summary>
    private string[] convertFromValues = new string[4];
    private string convertCostString = "";
    private int[] convertPointsValues = new int[4];
    private int[] convertPassCosts = new int[2];
    private string[] convertPassCostStrings = new string[2];
    private string[] convertPassTitleValues = new string[2];
    private string[] convertPassSubtitleValues = new string[2];
    /// <summary>
    /// Tween handles and the colors recorded before pulsing, used by KillConvertPulses to put the
    /// tiles back.
    /// </summary>
    private Tweener[] convertLinePulseTweens = new Tweener[4];
    private Color[] convertLinePulseBases = new Color[4];
    private Tweener[] convertPassPulseTweens = new Tweener[2];
    private Color[] convertPassPulseBases = new Color[2];
    /// <summary>
    /// Starts at -1 so the first RefreshPointsText call always formats a string, zero points
    /// included.
    /// </summary>
    private int pointsCachedValue = -1;
    private string pointsCachedString = "";

    /// <summary>
    /// Exchange tile arrays, indexed 0 to 3 in parallel with the cached values below.
    /// </summary>
    public GameObject[] exchangeTiles = new GameObject[4];
    public CanvasGroup[] exchangeTileGroups = new CanvasGroup[4];
    public CanvasGroup[] convertPassGroups = new CanvasGroup[2];
    public Button[] exchangeButtons = new Button[4];
    public TextMeshProUGUI[] exchangeAmounts = new TextMeshProUGUI[4];
    public TextMeshProUGUI[] exchangeCosts = new TextMeshProUGUI[4];
    public TextMeshProUGUI[] exchangeCrowns = new TextMeshProUGUI[4];

    /// <summary>
    /// Per-tile cache from CacheExchangeData. A cost of zero hides the tile, and an item level of
    /// -1 means the tile has no crown.
    /// </summary>
    private int[] exchangeCostValues = new int[4];
    private int[] exchangeItemLevels = new int[4];
    private string[] exchangeAmountStrings = new string[4];
    private string[] exchangeCostStrings = new string[4];
    private string[] exchangeCrownStrings = new string[4];
    /// <summary>
    /// Cooldown text is rebuilt only when the whole-hour count changes; -1 and null force a rebuild
    /// after each re-cache.
    /// </summary>
    private int[] exchangeCooldownHoursCached = new int[4];
    private string[] exchangeCooldownStrings = new string[4];

    /// <summary>
    /// Rank labels indexed by pass type, from OfferwallRewards.GetOfferwallSubtitle; crowns show
    /// the higher of a tile's level and the active pass type.
    /// </summary>
    private string[] rankNames = new string[2];
    /// <summary>
    /// Reward text for the ad pill, fetched from lobby on Start and on every Show.
    /// </summary>
    private string adRewardText = "";

    public LobbyRewardsPopover() {}

    /// <summary>
    /// Resolves links left empty in the Inspector and starts closed, so the popover neither blocks
    /// input nor counts as a tracked screen before Show.
    /// </summary>
    private void Awake()
    {
        // Fill missing local links from this object and the catcher.
        if (screenTracker == null) screenTracker = GetComponent<AnalyticsScreenTracker>();
        if (catcherBackListener == null && catcher != null)
        {
            catcherBackListener = catcher.GetComponent<SystemBackButtonManager>();
        }
        if (rootGroup == null) rootGroup = GetComponent<CanvasGroup>();
        // A CanvasGroup is added when none exists, because the open and closed states toggle
        // raycast blocking through it.
        if (rootGroup == null) rootGroup = gameObject.AddComponent<CanvasGroup>();

        PrepareClosedState();
    }

    /// <summary>
    /// Fills the popover once at startup so closed-state refreshes have texts; it returns early
    /// while the localization or balance singletons are missing.
    /// </summary>
    private void Start()
    {
        try
        {
            if (LocalizationManager2.Instance == null || GameBalance.Instance == null)
            {
                return;
            }
            if (null != lobby)
            {
                adRewardText = lobby.GetIncentAdRewardText();
            }
            // Same data loading as Show, minus the open state and animations.
            consentRequired = AdsConsentManager.IsConsentRequired();
            saleOffer = EntryRegistry2.FindEntryOverThreshold(LiveOfferKind.liveOfferCardsVolSale);
            ApplySaleGemSprite();
            ApplyStaticTexts();
            RefreshAll();
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Keeps the sections current while visible and, at a slower rate, while closed, because Hide
    /// leaves the object active and only hides it by alpha.
    /// </summary>
    private void Update()
    {
        if (!isOpen)
        {
            // Unscaled time keeps the one-second closed refresh running when the time scale is
            // zero.
            closedRefreshTimer -= Time.unscaledDeltaTime;
            if (closedRefreshTimer > 0f)
            {
                return;
            }
            closedRefreshTimer = closedRefreshInterval;
        }
        RefreshAll();
    }

    /// <summary>
    /// Stops the tweens and gives Back handling back to quitBackListener whenever the object is
    /// disabled; it does nothing while the app is quitting.
    /// </summary>
    private void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }
        KillTweens();
        RestoreQuitBackListener();
    }

    /// <summary>
    /// Makes the popover take input and Back presses and turns on screen tracking; Show also
    /// disables quitBackListener separately.
    /// </summary>
    private void ApplyOpenState()
    {
        isOpen = true;
        if (rootGroup != null)
        {
            rootGroup.blocksRaycasts = true;
            rootGroup.interactable = true;
        }
        if (catcherBackListener != null)
        {
            catcherBackListener.SetActiveLocal(true);
        }
        if (screenTracker != null && !screenTracker.enabled)
        {
            screenTracker.enabled = true;
        }
    }

    /// <summary>
    /// Counterpart of ApplyOpenState. Setting the panel alpha to zero makes it invisible even when
    /// no fade ran.
    /// </summary>
    private void PrepareClosedState()
    {
        isOpen = false;
        if (rootGroup != null)
        {
            rootGroup.blocksRaycasts = false;
            rootGroup.interactable = false;
        }
        if (catcherBackListener != null)
        {
            catcherBackListener.SetActiveLocal(false);
        }
        if (screenTracker != null && screenTracker.enabled)
        {
            screenTracker.enabled = false;
        }
        if (panelGroup != null) panelGroup.alpha = 0f;
    }

    private void RestoreQuitBackListener()
    {
        if (null != quitBackListener)
        {
            quitBackListener.SetActiveLocal(true);
        }
    }

    /// <summary>
    /// Reads the panel's Y only the first time, so a later Show that starts mid-animation does not
    /// save a shifted position as the rest position.
    /// </summary>
    private void CapturePanelBase()
    {
        if (panelBaseCaptured || null == panel)
        {
            return;
        }
        panelY = panel.anchoredPosition.y;
        panelBaseCaptured = true;
    }

    public bool IsOpen()
    {
        return isOpen;
    }

    /// <summary>
    /// Because isOpen stays true during the fade-out, a Toggle in that window calls Hide again,
    /// which restarts the fade from the current alpha.
    /// </summary>
    public void Toggle()
    {
        if (isOpen)
        {
            Hide();
            return;
        }
        Show();
    }

    /// <summary>
    /// Opens the popover: reloads sale, reward text and consent data, rebuilds cached texts,
    /// refreshes every section, then fades in and slides the panel up to its resting Y.
    /// </summary>
    public void Show()
    {
        try
        {
            // Killing first stops a running fade-out; DOTween's Kill(false) does not fire
            // OnComplete, so HideImmediate cannot close the popover just after it reopens.
            KillTweens();
            gameObject.SetActive(true);
            ApplyOpenState();
            if (null != quitBackListener)
            {
                quitBackListener.SetActiveLocal(false);
            }
            // Must run before the panel is moved down by popOffset, or the lowered position would
            // be saved as the rest position.
            CapturePanelBase();
            saleOffer = EntryRegistry2.FindEntryOverThreshold(LiveOfferKind.liveOfferCardsVolSale);
            saleRefreshTimer = saleRefreshInterval;
            if (null != lobby)
            {
                adRewardText = lobby.GetIncentAdRewardText();
            }
            consentRequired = AdsConsentManager.IsConsentRequired();
            ApplySaleGemSprite();
            ApplyStaticTexts();
            RefreshAll();
            // Arms the one-time affordability pulse; TickReadyPulse fires it after
            // readyPulseDelay.
            readyPulsePending = true;
            readyPulseTimer = 0f;
            if (null != lobby)
            {
                lobby.OnRewardsPopoverOpened();
            }
            if (null != panelGroup)
            {
                panelGroup.alpha = 0f;
                fadeTween = panelGroup.DOFade(1f, fadeInDuration).SetEase(Ease.OutQuad);
            }
            if (null != panel)
            {
                // Places the panel popOffset below rest, so for a rest Y of 0 it starts at -14 and
                // eases up to 0.
                panel.anchoredPosition = new Vector2(panel.anchoredPosition.x, panelY - popOffset);
                popTween = panel.DOAnchorPosY(panelY, popDuration, false).SetEase(Ease.OutCubic);
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Starts the fade-out and closes for real when it ends; without a panelGroup it closes at
    /// once.
    /// </summary>
    public void Hide()
    {
        try
        {
            // Calls while already closed are ignored, so a second Hide cannot restart the closing
            // sequence.
            if (!isOpen)
            {
                return;
            }
            KillTweens();
            if (null != panelGroup)
            {
                // HideImmediate runs only if the fade completes; a Show before then kills it.
                fadeTween = panelGroup.DOFade(0f, fadeOutDuration)
                    .SetEase(Ease.OutQuad)
                    .OnComplete(HideImmediate);
            }
            else
            {
                HideImmediate();
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /**
     * Closes without animation: stops the tweens, gives Back handling back to
     * the quit listener, puts the panel at its resting position and applies
     * the closed state.
     */
    public void HideImmediate()
    {
        try
        {
            KillTweens();
            RestoreQuitBackListener();
            // Without a captured rest Y there is nothing to restore, so the panel stays where it
            // is.
            if (panel != null && panelBaseCaptured)
            {
                panel.anchoredPosition = new Vector2(panel.anchoredPosition.x, panelY);
            }
            PrepareClosedState();
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Stops the pulse, fade and pop tweens without completing them; the pulse colors are restored
    /// by KillConvertPulses.
    /// </summary>
    private void KillTweens()
    {
        KillConvertPulses();
        if (null != fadeTween)
        {
            fadeTween.Kill(false);
            fadeTween = null;
        }
        if (null != popTween)
        {
            popTween.Kill(false);
            popTween = null;
        }
    }

    /// <summary>
    /// Runs each section in a fixed order: RefreshOfferwallSection sets pass tile visibility before
    /// TickReadyPulse reads it, and UpdateShadow runs last to match the panel's current position.
    /// </summary>
    private void RefreshAll()
    {
        try
        {
            RefreshAdRow();
            RefreshSaleRow();
            RefreshOfferwallSection();
            RefreshConsentStrip();
            RefreshExchangeTiles();
            TickReadyPulse();
            UpdateShadow();
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Sets texts that change only on open, and rebuilds the convert and exchange caches from
    /// current balance and localization.
    /// </summary>
    private void ApplyStaticTexts()
    {
        SetFittedText(adTitle, LocalizationManager2.Instance.GetLocalizedTextById(textIndexWatchAd));
        SetFittedText(rewardsTitle, LocalizationManager2.Instance.GetLocalizedTextById(textIndexRewards));
        SetFittedText(offerwallEarnTitle, LocalizationManager2.Instance.GetLocalizedTextById(textIndexPointsEarn));
        CacheConvertData();
        CacheExchangeData();
        if (null != offerwallInfoText)
        {
            SetTextIfChanged(offerwallInfoText, LocalizationManager2.Instance.GetLocalizedTextById(textIndexOfferwallInfo));
        }
        if (null != rewardsInfoText)
        {
            SetTextIfChanged(rewardsInfoText, LocalizationManager2.Instance.GetLocalizedTextById(textIndexRewardsInfo));
        }
        if (null != exchangeInfoText)
        {
            // The exchange info band text comes from SceneLobbyManager2.ExchangeVolumeRangeText
            // applied to a localized template.
            SetTextIfChanged(exchangeInfoText, SceneLobbyManager2.ExchangeVolumeRangeText(LocalizationManager2.Instance.GetLocalizedTextById(1377)));
        }
        if (null != rewardsSubtitle)
        {
            // Written directly rather than through SetTextIfChanged, so it is set again on every
            // call.
            rewardsSubtitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(textIndexRewardsSubtitle), true);
        }
    }

    /// <summary>
    /// Sizes and places the shadow from the panel on every refresh so it follows the pop animation.
    /// With the panel at (0, 100) and 300 by 400, the shadow sits at (12, 85) and is 324 by 424.
    /// </summary>
    private void UpdateShadow()
    {
        if (null == shadow || null == panel)
        {
            return;
        }
        shadow.anchoredPosition = new Vector2(panel.anchoredPosition.x + shadowOffset, panel.anchoredPosition.y - shadowOffset - shadowDrop);
        shadow.sizeDelta = new Vector2(panel.rect.width + 24f, panel.rect.height + 24f);
    }

    /// <summary>
    /// Replaces the sale row's gem image with the sprite at saleRowRaritySpriteIndex when the lobby
    /// asset provides one.
    /// </summary>
    private void ApplySaleGemSprite()
    {
        try
        {
            if (null == saleGemImage || null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return;
            }
            Sprite gemSprite = AssetsManager.Instance2.lobbyDataAsset.GetSprite(saleRowRaritySpriteIndex);
            if (null != gemSprite)
            {
                saleGemImage.sprite = gemSprite;
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Shows or hides the ad row from platform checks, then picks its subtitle and dimming:
    /// unavailable, cooling, or ready.
    /// </summary>
    private void RefreshAdRow()
    {
        if (null == adRow)
        {
            return;
        }
        // The row is hidden whenever PlatformChecks.IsUnsupported returns false.
        if (!PlatformChecks.IsUnsupported())
        {
            adRow.SetActive(false);
            return;
        }
        adRow.SetActive(true);
        // The ad counts as available only while the lobby's free-diamonds notification object is
        // active, and only while IsNeverAllowed returns true.
        adUnavailable = true;
        if (null != lobby && null != lobby.notificationFreeDiamonds && lobby.notificationFreeDiamonds.activeSelf)
        {
            adUnavailable = false;
        }
        if (!PlatformChecks.IsNeverAllowed())
        {
            adUnavailable = true;
        }
        int cooldownRemaining = 0;
        if (Account.Instance2 != null)
        {
            // A positive Account.SketchCount counts as a running ad cooldown here.
            cooldownRemaining = Account.Instance2.SketchCount;
        }
        float adRowAlpha = 1f;
        float adPillAlpha = 1f;
        string adSubtitleValue = "";
        // Unavailability wins over cooldown: an unavailable ad gets the unavailable alpha and text
        // even while a cooldown runs.
        if (adUnavailable)
        {
            adRowAlpha = unavailableRowAlpha;
            adPillAlpha = unavailablePillAlpha;
            adSubtitleValue = LocalizationManager2.Instance.GetLocalizedTextById(textIndexAdNone);
        }
        else if (cooldownRemaining > 0)
        {
            adRowAlpha = coolingRowAlpha;
            // The cooling subtitle formats RewardOption.hardAdFireTime as a duration.
            adSubtitleValue = GameUtils.FormatDurationHms(RewardOption.hardAdFireTime);
        }
        else
        {
            adSubtitleValue = LocalizationManager2.Instance.GetLocalizedTextById(textIndexAdSubtitle);
        }
        if (null != adRowGroup)
        {
            adRowGroup.alpha = adRowAlpha;
        }
        if (null != adPillGroup)
        {
            adPillGroup.alpha = adPillAlpha;
        }
        SetTextIfChanged(adSubtitle, adSubtitleValue);
        SetTextIfChanged(adPillText, adRewardText);
    }

    /// <summary>
    /// Refreshes the sale offer on an interval and paints the row active or inactive; an offer
    /// counts as active only with more than 60 seconds left.
    /// </summary>
    private void RefreshSaleRow()
    {
        if (null == saleRow)
        {
            return;
        }
        // The timer uses scaled frame time, unlike the closed-state refresh in Update.
        saleRefreshTimer -= Time.deltaTime;
        // An offer without EndsIn triggers a new lookup on every refresh rather than once per
        // interval.
        if (null != saleOffer && null == saleOffer.EndsIn)
        {
            saleRefreshTimer = 0f;
        }
        if (saleRefreshTimer <= 0f)
        {
            saleRefreshTimer = saleRefreshInterval;
            saleOffer = EntryRegistry2.FindEntryOverThreshold(LiveOfferKind.liveOfferCardsVolSale);
        }
        saleActive = false;
        if (null != saleOffer && null != saleOffer.EndsIn
                              && saleOffer.EndsIn.GetSecondsLeft() > saleMinSecondsLeft)
        {
            saleActive = true;
        }
        string saleTitleValue = LocalizationManager2.Instance.GetLocalizedTextById(textIndexSaleTitle);
        if (saleActive)
        {
            // The {n} placeholder takes the offer's parsed SKU code plus one, so a code of 0 shows
            // as 1.
            saleTitleValue = saleTitleValue.Replace("{n}", (saleOffer.ParseIapSkuCode2() + 1).ToString() ?? "");
            SetTextIfChanged(saleSubtitle, LocalizationManager2.Instance.GetLocalizedTextById(textIndexSaleEnds)
                .Replace("{time}", GameUtils.FormatDurationWithDays((int)saleOffer.EndsIn.GetSecondsLeft(), true, false)));
            // The pill shows the maximum discount with a leading minus, so 30 becomes "-30%".
            SetTextIfChanged(salePillText, "-" + saleOffer.MaxDiscount9().ToString() + "%");
            if (null != salePill)
            {
                salePill.SetActive(true);
            }
            if (null != saleRowButton)
            {
                saleRowButton.interactable = true;
            }
            if (null != saleRowGroup)
            {
                saleRowGroup.alpha = 1f;
            }
        }
        else
        {
            // Without an active sale the title keeps only the text before the first separator; a
            // separator at index 0 leaves the title whole.
            int sepIndex = saleTitleValue.IndexOf(lineSep, StringComparison.Ordinal);
            if (sepIndex > 0)
            {
                saleTitleValue = saleTitleValue.Substring(0, sepIndex);
            }
            SetTextIfChanged(saleSubtitle, LocalizationManager2.Instance.GetLocalizedTextById(textIndexSaleNone));
            if (null != salePill)
            {
                salePill.SetActive(false);
            }
            if (null != saleRowButton)
            {
                saleRowButton.interactable = false;
            }
            if (null != saleRowGroup)
            {
                saleRowGroup.alpha = inactiveRowAlpha;
            }
        }
        // Fitted last because the title text depends on which branch ran.
        SetFittedText(saleTitle, saleTitleValue);
    }

    /// <summary>
    /// Shows or hides every offerwall element together, then repaints the earn row, balance,
    /// convert lines and pass tiles only while the section is visible.
    /// </summary>
    private void RefreshOfferwallSection()
    {
        // The same placement is passed to the earn row refresh and to the offerwall open call in
        // OnOfferwallEarnRowClick.
        int placement = 4;
        int cooldown = -1;
        int points = 0;
        if (Account.Instance2 != null)
        {
            cooldown = Account.Instance2.GetRemainingCooldown(placement);
            points = Account.Instance2.Shards.Value();
        }
        // A negative cooldown, including the -1 used when Account is missing, hides the whole
        // section.
        bool visible = PlatformChecks.IsDisabledDefault() && !(cooldown < 0);
        if (null != offerwallEarnRow && offerwallEarnRow.activeSelf != visible)
        {
            offerwallEarnRow.SetActive(visible);
        }
        if (null != offerwallInfoBand && offerwallInfoBand.activeSelf != visible)
        {
            offerwallInfoBand.SetActive(visible);
        }
        if (null != rewardsInfoBand && rewardsInfoBand.activeSelf != visible)
        {
            rewardsInfoBand.SetActive(visible);
        }
        if (null != convertTilesRow && convertTilesRow.activeSelf != visible)
        {
            convertTilesRow.SetActive(visible);
        }
        for (int i = 0; i < convertLines.Length; i++)
        {
            if (null != convertLines[i] && convertLines[i].activeSelf != visible)
            {
                convertLines[i].SetActive(visible);
            }
        }
        bool anyPassTile = false;
        for (int i = 0; i < convertPassTiles.Length; i++)
        {
            // Pass tiles also need a positive cost from CacheConvertData, so before the first
            // cache every pass tile and the pass row stay hidden.
            bool tileVisible = visible && convertPassCosts[i] > 0;
            if (tileVisible)
            {
                anyPassTile = true;
            }
            if (null != convertPassTiles[i] && convertPassTiles[i].activeSelf != tileVisible)
            {
                convertPassTiles[i].SetActive(tileVisible);
            }
        }
        if (null != convertPassRow && convertPassRow.activeSelf != anyPassTile)
        {
            convertPassRow.SetActive(anyPassTile);
        }
        // Clearing the ready flag makes a tap on a hidden row report the offerwall as unavailable.
        if (!visible)
        {
            offerwallReady = false;
            return;
        }
        RefreshOfferwallEarnRow(placement, cooldown);
        RefreshPointsText(points);
        RefreshConvertLines();
        RefreshPassTiles();
    }

    /// <summary>
    /// Chooses between cooling, loading, empty and ready states from the cooldown and the offerwall
    /// manager, and records whether a tap may open the offerwall.
    /// </summary>
    private void RefreshOfferwallEarnRow(int placement, int cooldown)
    {
        bool contentReady = false;
        bool contentLoading = false;
        if (OfferwallManagerTJ.Exists())
        {
            contentReady = OfferwallManagerTJ.Instance.IsContentReady(placement);
            contentLoading = OfferwallManagerTJ.Instance.IsContentLoading(placement);
        }
        // When IsEnabledNow is false, the content state is ignored and the row shows as having no
        // content.
        if (!PlatformChecks.IsEnabledNow())
        {
            contentReady = false;
            contentLoading = false;
        }
        float rowAlpha = 1f;
        float iconAlpha = 1f;
        string subtitle = "";
        bool canOpen = false;
        // A running cooldown takes priority over content state; its subtitle carries the
        // countdown, fitted by FitCountdownText.
        if (cooldown > 0)
        {
            rowAlpha = coolingRowAlpha;
            iconAlpha = inactiveRowAlpha;
            subtitle = FitCountdownText(LocalizationManager2.Instance.GetLocalizedTextById(textIndexOfferwallNext), GameUtils.FormatDurationHms(cooldown));
        }
        else if (!contentReady)
        {
            rowAlpha = inactiveRowAlpha;
            if (contentLoading)
            {
                subtitle = LocalizationManager2.Instance.GetLocalizedTextById(textIndexOfferwallLoading);
            }
            else
            {
                subtitle = LocalizationManager2.Instance.GetLocalizedTextById(textIndexOfferwallNone);
            }
        }
        else
        {
            subtitle = LocalizationManager2.Instance.GetLocalizedTextById(textIndexOfferwallReady);
            canOpen = true;
        }
        offerwallReady = canOpen;
        if (null != offerwallEarnRowGroup)
        {
            offerwallEarnRowGroup.alpha = rowAlpha;
        }
        if (null != offerwallEarnIconGroup)
        {
            offerwallEarnIconGroup.alpha = iconAlpha;
        }
        if (null != offerwallEarnRowButton)
        {
            // The button is tappable whenever no cooldown runs, including when content is missing;
            // the click handler then reports it unavailable through offerwallReady.
            offerwallEarnRowButton.interactable = cooldown == 0;
        }
        SetTextIfChanged(offerwallEarnSubtitle, subtitle);
    }

    /**
     * A subtitle bearing {time} moves the countdown onto its own line when the
     * text with a sample countdown does not fit the subtitle frame.
     */
    private string FitCountdownText(string template, string time)
    {
        if (template == null)
            return "";
        if (time == null)
            time = "";
        TextMeshProUGUI subtitleText = offerwallEarnSubtitle;
        if (null == subtitleText)
        {
            return template.Replace("{time}", time);
        }
        bool setNow = false;
        // Measures only when the template changed and the frame already has a width. At width
        // zero, before layout, nothing is cached and the check repeats on the next call.
        if (fitCheckedTemplate != template)
        {
            float frameWidth = subtitleText.rectTransform.rect.width;
            if (frameWidth > 0f)
            {
                float textWidth = subtitleText.GetPreferredValues(template.Replace("{time}", countdownSample)).x;
                // With a 200-unit frame and a sample width of 198, 198 + 4 = 202 exceeds 200, so
                // the countdown goes on its own line.
                fitNeedsWrap = textWidth + countdownFitPadding > frameWidth;
                fitCheckedTemplate = template;
                setNow = true;
            }
        }
        string result = template.Replace("{time}", time);
        // A template that begins with {time} never wraps, since a break there would leave an empty
        // first line.
        if (fitNeedsWrap && !template.StartsWith("{time}"))
        {
            // Dropping the space before {time} when wrapping keeps a trailing space off the first
            // line.
            if (template.Contains(" {time}"))
            {
                result = template.Replace(" {time}", "\n" + time);
            }
            else
            {
                result = template.Replace("{time}", "\n" + time);
            }
        }
        // Writing the text right after a new measurement means the caller's SetTextIfChanged finds
        // it equal and skips it.
        if (setNow)
        {
            subtitleText.SetText(result, true);
        }
        return result;
    }

    /// <summary>
    /// Formats the balance with invariant thousands separators, so 12345 becomes "12,345" in every
    /// locale, and swaps the balance for the info icon at zero.
    /// </summary>
    private void RefreshPointsText(int points)
    {
        if (points != pointsCachedValue || null == pointsCachedString)
        {
            pointsCachedValue = points;
            pointsCachedString = points.ToString("#,0", CultureInfo.InvariantCulture);
        }
        bool hasPoints = points > 0;
        if (null != offerwallPointsText && offerwallPointsText.gameObject.activeSelf != hasPoints)
        {
            offerwallPointsText.gameObject.SetActive(hasPoints);
        }
        if (null != offerwallPointsIcon && offerwallPointsIcon.activeSelf != hasPoints)
        {
            offerwallPointsIcon.SetActive(hasPoints);
        }
        if (null != offerwallInfoIcon && offerwallInfoIcon.activeSelf == hasPoints)
        {
            offerwallInfoIcon.SetActive(!hasPoints);
        }
        SetTextIfChanged(offerwallPointsText, pointsCachedString);
    }

    /// <summary>
    /// Writes the cached amounts and cost into each convert line and disables the buttons while an
    /// offerwall request is in flight; the lines are never dimmed.
    /// </summary>
    private void RefreshConvertLines()
    {
        bool requestInFlight = false;
        if (null != lobby)
        {
            requestInFlight = lobby.OfferwallRequestInFlight();
        }
        for (int i = 0; i < convertLines.Length; i++)
        {
            if (null == convertLines[i])
            {
                continue;
            }
            SetTextIfChanged(convertFromTexts[i], convertFromValues[i]);
            SetTextIfChanged(convertButtonTexts[i], convertCostString);
            if (null != convertLineGroups[i])
            {
                convertLineGroups[i].alpha = 1f;
            }
            if (null != convertButtons[i])
            {
                convertButtons[i].interactable = !requestInFlight;
            }
        }
    }

    /**
     * Convert-pass tiles: the active overlay shows when this tile's pass is
     * the current game pass, the paused overlay when the pass has time left
     * but another one is current. Otherwise the subtitle shows days and cost.
     */
    private void RefreshPassTiles()
    {
        bool requestInFlight = false;
        if (null != lobby)
        {
            requestInFlight = lobby.OfferwallRequestInFlight();
        }
        // Fetched once per refresh and compared by reference with each tile's entry.
        PassProductInfo activePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        for (int i = 0; i < convertPassTiles.Length; i++)
        {
            // Skips tiles hidden by RefreshOfferwallSection earlier in the same RefreshAll.
            if (null == convertPassTiles[i] || !convertPassTiles[i].activeSelf)
            {
                continue;
            }
            // Runs every refresh but changes nothing once the title is set, because SetFittedText
            // returns early on unchanged text.
            SetFittedText(convertPassTitles[i], convertPassTitleValues[i], passTitleFontSize, passTitleFontSizeMin);
            PassProductInfo entry = EntryRegistry.FindEntryById((PassProductType)i);
            bool hasTime = entry != null && entry.HasAnyTimeLeft();
            // A pass with time left is active when it is the current game pass and paused
            // otherwise; with no time left neither stamp shows.
            bool isActive = hasTime && ReferenceEquals(activePass, entry);
            bool isPaused = hasTime && !ReferenceEquals(activePass, entry);
            bool showSubtitle = !isActive && !isPaused;
            if (null != convertPassSubtitles[i] && convertPassSubtitles[i].gameObject.activeSelf != showSubtitle)
            {
                convertPassSubtitles[i].gameObject.SetActive(showSubtitle);
            }
            // Stamps are centered only on the change to visible, so their text width is measured
            // once per appearance.
            if (null != convertPassActiveStates[i] && convertPassActiveStates[i].activeSelf != isActive)
            {
                convertPassActiveStates[i].SetActive(isActive);
                if (isActive)
                {
                    CenterStamp(convertPassActiveStates[i], convertPassActiveTexts[i]);
                }
            }
            if (null != convertPassPausedStates[i] && convertPassPausedStates[i].activeSelf != isPaused)
            {
                convertPassPausedStates[i].SetActive(isPaused);
                if (isPaused)
                {
                    CenterStamp(convertPassPausedStates[i], convertPassPausedTexts[i]);
                }
            }
            if (null != convertPassGroups[i])
            {
                if (showSubtitle)
                {
                    convertPassGroups[i].alpha = 1f;
                }
                else
                {
                    convertPassGroups[i].alpha = GetMutedAlpha();
                }
            }
            if (showSubtitle)
            {
                SetTextIfChanged(convertPassSubtitles[i], convertPassSubtitleValues[i]);
            }
            if (null != convertPassButtons[i])
            {
                convertPassButtons[i].interactable = !requestInFlight;
            }
        }
    }

    /** Centers a stamp (icon plus text) horizontally on its tile. */
    private void CenterStamp(GameObject stamp, TextMeshProUGUI stampText)
    {
        if (null == stamp || null == stampText)
        {
            return;
        }
        RectTransform stampRect = stamp.GetComponent<RectTransform>();
        if (null == stampRect)
        {
            return;
        }
        // The stamp is centered by its half width. With a text preferred width of 40, the half
        // width is (45.34 + 40) × 0.5 = 42.67 and x becomes 57 − 42.67 = 14.33.
        float halfWidth = (45.34f + stampText.preferredWidth) * 0.5f;
        Vector2 position = stampRect.anchoredPosition;
        position.x = 57f - halfWidth;
        stampRect.anchoredPosition = position;
    }

    /// <summary>
    /// Shows the consent strip only when consent is required and at least one ads SDK is up, then
    /// mirrors the consent state on the two switch sprites.
    /// </summary>
    private void RefreshConsentStrip()
    {
        if (null == consentStrip)
        {
            return;
        }
        bool sdkReady = false;
        // The ads manager counts only under the same IsUnsupported check that keeps the ad row
        // visible; a connected offerwall SDK counts by itself.
        if (PlatformChecks.IsUnsupported() && null != AdsManagerLP.Instance && AdsManagerLP.Instance.IsSdkInitialized())
        {
            sdkReady = true;
        }
        if (OfferwallManagerTJ.Exists() && OfferwallManagerTJ.Instance.IsSdkConnected())
        {
            sdkReady = true;
        }
        // The non-short-circuit & gives the same result as && here, since both operands are plain
        // fields.
        bool showStrip = consentRequired & sdkReady;
        if (consentStrip.activeSelf != showStrip)
        {
            consentStrip.SetActive(showStrip);
        }
        if (!showStrip)
        {
            return;
        }
        SetTextIfChanged(consentText, LocalizationManager2.Instance.GetLocalizedTextById(textIndexAdsConsentLabel));
        bool consentGiven = AdsConsentManager.IsConsentGiven();
        if (null != consentSwitchOn && consentSwitchOn.activeSelf != consentGiven)
        {
            consentSwitchOn.SetActive(consentGiven);
        }
        // The off sprite is toggled only when it disagrees with the on sprite, so exactly one of
        // the pair stays visible.
        if (null != consentSwitchOff && consentSwitchOff.activeSelf == consentGiven)
        {
            consentSwitchOff.SetActive(!consentGiven);
        }
    }

    /** Repaints the exchange tiles: amount, cost or cooldown, and rank name. */
    private void RefreshExchangeTiles()
    {
        if (null == exchangeTilesRow)
        {
            return;
        }
        bool visible = false;
        if (Account.Instance2 != null && GameBalance.Instance != null)
        {
            // The row needs a valid schedule and a positive GetExcfe value, and is hidden while
            // Localization.IsSessionReady returns true.
            visible = Account.Instance2.HasValidSchedule() && GameBalance.Instance.GetExcfe() > 0 && !Localization.IsSessionReady();
        }
        if (exchangeInfoBand != null && exchangeInfoBand.activeSelf != visible)
        {
            exchangeInfoBand.SetActive(visible);
        }
        if (exchangeTilesRow.activeSelf != visible)
        {
            exchangeTilesRow.SetActive(visible);
        }
        if (!visible)
        {
            return;
        }
        // The active pass type raises crown levels below; -1 when no game pass is active leaves
        // them unchanged.
        PassProductInfo activePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        int activePassType = -1;
        if (activePass != null)
        {
            activePassType = activePass.PassType;
        }
        for (int i = 0; i < exchangeTiles.Length; i++)
        {
            if (null == exchangeTiles[i])
            {
                continue;
            }
            // A zero cost from CacheExchangeData hides the tile, including when GameBalance was
            // missing during caching.
            bool tileVisible = exchangeCostValues[i] > 0;
            if (exchangeTiles[i].activeSelf != tileVisible)
            {
                exchangeTiles[i].SetActive(tileVisible);
            }
            if (!tileVisible)
            {
                continue;
            }
            SetTextIfChanged(exchangeAmounts[i], exchangeAmountStrings[i]);
            int cooldownRemaining = 0;
            if (Account.Instance2 != null)
            {
                cooldownRemaining = Account.Instance2.GetCooldownRemaining(i);
            }
            bool cooling = cooldownRemaining > 0;
            bool hasCrown = exchangeItemLevels[i] >= 0;
            int crownLevel = exchangeItemLevels[i];
            // A crowned tile shows the higher of its own level and the active pass. Level 0 with
            // pass type 1 active shows rankNames[1]; tiles without a crown are never raised.
            if (hasCrown && activePassType > crownLevel)
            {
                crownLevel = activePassType;
            }
            string crownText = exchangeCrownStrings[i];
            // A level beyond rankNames, or a missing name, falls back to the crown string cached
            // for the tile's own level.
            if (crownLevel >= 0 && crownLevel < rankNames.Length && rankNames[crownLevel] != null)
            {
                crownText = rankNames[crownLevel];
            }
            if (null != exchangeCrowns[i])
            {
                SetTextIfChanged(exchangeCrowns[i], crownText);
                if (exchangeCrowns[i].gameObject.activeSelf != hasCrown)
                {
                    exchangeCrowns[i].gameObject.SetActive(hasCrown);
                }
            }
            string costText = exchangeCostStrings[i];
            if (cooling)
            {
                int cooldownHours = ExchangeCooldownHours(cooldownRemaining);
                // The cooldown string is rebuilt only when the rounded-up hour count changes, not
                // on every frame.
                if (cooldownHours != exchangeCooldownHoursCached[i] || exchangeCooldownStrings[i] == null)
                {
                    exchangeCooldownHoursCached[i] = cooldownHours;
                    exchangeCooldownStrings[i] = cooldownOpen + ExchangeCooldownText(cooldownRemaining) + cooldownClose;
                }
                costText = exchangeCooldownStrings[i];
            }
            SetTextIfChanged(exchangeCosts[i], costText);
            if (null != exchangeTileGroups[i])
            {
                if (cooling)
                {
                    exchangeTileGroups[i].alpha = GetMutedAlpha();
                }
                else
                {
                    exchangeTileGroups[i].alpha = 1f;
                }
            }
            // Exchange buttons lock while an exchange request is in flight; a cooling tile stays
            // tappable and only dims.
            if (null != exchangeButtons[i])
            {
                bool requestInFlight = false;
                if (null != lobby)
                {
                    requestInFlight = lobby.ExchangeRequestInFlight();
                }
                exchangeButtons[i].interactable = !requestInFlight;
            }
        }
    }

    /// <summary>
    /// Dimming is a little stronger on the dark theme: 0.65 rather than 0.75.
    /// </summary>
    private float GetMutedAlpha()
    {
        if (Account.Instance2 != null && Account.Instance2.GetBrightness() == ThemeVariant.dark)
        {
            return mutedAlphaDark;
        }
        return mutedAlphaLight;
    }

    /// <summary>
    /// Rounds seconds up to whole hours and treats negatives as zero: 0 gives 0, 3600 gives 1 and
    /// 3601 gives 2.
    /// </summary>
    public static int ExchangeCooldownHours(int seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        return (seconds + 3599) / 3600;
    }

    /// <summary>
    /// Splits the rounded hours into days and two-digit hours. 90000 seconds is 25 hours, giving 1,
    /// the short day unit, a colon, "01" and the short hour unit.
    /// </summary>
    public static string ExchangeCooldownText(int seconds)
    {
        int totalHours = ExchangeCooldownHours(seconds);
        int days = totalHours / 24;
        int hours = totalHours % 24;
        string text = "";
        if (days > 0)
        {
            text = days.ToString() + LocalizationManager2.Instance.GetLocalizedText("daysshort") + ":";
        }
        if (hours < 10)
        {
            text += "0";
        }
        return text + hours.ToString() + LocalizationManager2.Instance.GetLocalizedText("hoursshort");
    }

    /// <summary>
    /// Reads conversion costs and amounts from GameBalance and builds the line and pass strings. It
    /// runs on every Show, so balance and language changes appear on the next open.
    /// </summary>
    private void CacheConvertData()
    {
        convertPointsCost = 0;
        if (GameBalance.Instance != null)
        {
            convertPointsCost = GameBalance.Instance.GetOwpk();
        }
        // Every convert line shares one cost string: the reward name for id 4, the space tag, then
        // the points cost.
        convertCostString = OfferwallRewards.GetRewardName(4) + costSpace + convertPointsCost.ToString();
        for (int i = 0; i < convertLines.Length; i++)
        {
            convertPointsValues[i] = 0;
            if (GameBalance.Instance != null)
            {
                convertPointsValues[i] = GameBalance.Instance.GetOwpuValue(i);
            }
            // Each line shows its own amount with a plus sign, e.g. "+50" for a value of 50.
            convertFromValues[i] = "+" + convertPointsValues[i].ToString();
            SetTextIfChanged(convertButtonTexts[i], convertCostString);
        }
        for (int i = 0; i < convertPassTiles.Length; i++)
        {
            convertPassCosts[i] = 0;
            if (GameBalance.Instance != null)
            {
                convertPassCosts[i] = GameBalance.Instance.GetOwpgpValue(i);
            }
            convertPassCostStrings[i] = OfferwallRewards.GetRewardName(4) + costSpace + convertPassCosts[i].ToString();
            // The pass subtitle is the localized day text for tile i, the separator, the space tag
            // and the cost.
            convertPassSubtitleValues[i] = OfferwallRewards.GetLocalizedDaysText(textIndexPassDays, i) + lineSep + passSpace + convertPassCostStrings[i];
            convertPassTitleValues[i] = SplitTitleLines(LocalizationManager2.Instance.GetLocalizedText(passTitleKeyPrefix + i.ToString()));
            SetTextIfChanged(convertPassIcons[i], OfferwallRewards.GetOfferwallSubtitle(i));
            SetTextIfChanged(convertPassActiveTexts[i], LocalizationManager2.Instance.GetLocalizedTextById(textIndexPassActive));
            SetTextIfChanged(convertPassPausedTexts[i], LocalizationManager2.Instance.GetLocalizedTextById(textIndexPassPaused));
            // Stamps are centered right after their texts are set so their positions match the new
            // wording.
            CenterStamp(convertPassActiveStates[i], convertPassActiveTexts[i]);
            CenterStamp(convertPassPausedStates[i], convertPassPausedTexts[i]);
        }
    }

    /// <summary>
    /// Loads rank names and per-tile exchange values, and resets the cooldown caches so their
    /// strings are rebuilt with the current units.
    /// </summary>
    private void CacheExchangeData()
    {
        for (int i = 0; i < rankNames.Length; i++)
        {
            rankNames[i] = OfferwallRewards.GetOfferwallSubtitle(i);
        }
        for (int i = 0; i < exchangeTiles.Length; i++)
        {
            exchangeCostValues[i] = 0;
            // Without GameBalance every tile keeps cost 0 and level -1, so RefreshExchangeTiles
            // hides them all.
            exchangeItemLevels[i] = -1;
            int amount = 1;
            if (GameBalance.Instance != null)
            {
                exchangeCostValues[i] = GameBalance.Instance.GetExcgpValue(i);
                exchangeItemLevels[i] = GameBalance.Instance.GetExcptValue(i);
                amount = GameBalance.Instance.GetExctkValue(i);
            }
            exchangeAmountStrings[i] = "+" + amount.ToString();
            // The cost string is AppConfig.Asset2EmojiIndex108, a small space tag, and the cost
            // number.
            exchangeCostStrings[i] = AppConfig.Asset2EmojiIndex108 + exchangeCostSpace + exchangeCostValues[i].ToString();
            exchangeCrownStrings[i] = "";
            if (exchangeItemLevels[i] >= 0)
            {
                exchangeCrownStrings[i] = OfferwallRewards.GetOfferwallSubtitle(exchangeItemLevels[i]);
            }
            exchangeCooldownHoursCached[i] = -1;
            exchangeCooldownStrings[i] = null;
        }
    }

    /** Breaks a title onto two lines at its first space, or after its first hyphen. */
    private static string SplitTitleLines(string title)
    {
        if (string.IsNullOrEmpty(title))
        {
            return title;
        }
        int spaceIndex = title.IndexOf(' ');
        // Splits at the first space when it is not the first or last character, so "Gold Pass"
        // becomes "Gold", a line break, then "Pass".
        if (spaceIndex > 0 && spaceIndex < title.Length - 1)
        {
            return title.Substring(0, spaceIndex) + "\n" + title.Substring(spaceIndex + 1);
        }
        int hyphenIndex = title.IndexOf('-');
        if (hyphenIndex > 0 && hyphenIndex < title.Length - 1)
        {
            // Otherwise splits after the hyphen, keeping it on the first line, so "Ultra-Pass"
            // becomes "Ultra-", a line break, then "Pass".
            return title.Substring(0, hyphenIndex + 1) + "\n" + title.Substring(hyphenIndex + 1);
        }
        return title;
    }

    /** Sets a text only when it changed. */
    private void SetTextIfChanged(TextMeshProUGUI text, string value)
    {
        if (null == text)
        {
            return;
        }
        if (text.text == value)
        {
            return;
        }
        text.SetText(value, true);
    }

    /// <summary>
    /// Fits with the shared title range, from 18 down to 15.
    /// </summary>
    private void SetFittedText(TextMeshProUGUI text, string value)
    {
        SetFittedText(text, value, titleFontSize, titleFontSizeMin);
    }

    /** Sets a text only when it changed and shrinks it one point at a time until it fits. */
    private void SetFittedText(TextMeshProUGUI text, string value, float maxSize, float minSize)
    {
        if (null == text)
        {
            return;
        }
        // An unchanged text keeps the font size chosen when it was last set.
        if (text.text == value)
        {
            return;
        }
        // Auto sizing is turned off so it cannot undo the manual size chosen below.
        text.enableAutoSizing = false;
        text.SetText(value, true);
        float size = maxSize;
        float min = minSize;
        text.fontSize = size;
        float frameWidth = text.rectTransform.rect.width;
        // Each step is one point, checked against the frame width: if the text is too wide at 18
        // and 17 but fits at 16, it ends at 16.
        while (size > min && text.preferredWidth > frameWidth)
        {
            size--;
            text.fontSize = size;
        }
    }

    /** Once after opening, pulses the convert tiles when the points cover a conversion. */
    private void TickReadyPulse()
    {
        if (!readyPulsePending)
        {
            return;
        }
        // The delay counts only frames on which RefreshAll runs, which is every frame while open.
        readyPulseTimer += Time.deltaTime;
        if (readyPulseTimer < readyPulseDelay)
        {
            return;
        }
        // A pending request, a connection animation or a generic popup postpones the pulse to a
        // later frame; pending stays set.
        if (null != lobby && lobby.OfferwallRequestInFlight())
        {
            return;
        }
        if (null != CommonUserInterface.Instance)
        {
            if (CommonUserInterface.Instance.ConnectionAnimationEnabled() || CommonUserInterface.Instance.AnyGenericPopupIsActive())
            {
                return;
            }
        }
        // From here the attempt is used up for this opening, even when the checks below skip the
        // pulse.
        readyPulsePending = false;
        if (null == convertTilesRow || !convertTilesRow.activeSelf)
        {
            return;
        }
        int points = 0;
        if (Account.Instance2 != null)
        {
            points = Account.Instance2.Shards.Value();
        }
        // A cost of zero or less never pulses; otherwise the balance must reach the cost, so 120
        // points against a cost of 100 pulses.
        if (convertPointsCost <= 0 || points < convertPointsCost)
        {
            return;
        }
        PlayReadyPulse();
    }

    /// <summary>
    /// Tints every convert line and every pass tile without a stamp toward white and back, one
    /// after another, and attaches the completion handler to the tile that starts last.
    /// </summary>
    private void PlayReadyPulse()
    {
        // Any earlier pulse is stopped and its colors restored first, so the recorded base colors
        // are never a mid-pulse tint.
        KillConvertPulses();
        int lastLine = -1;
        int lastPass;
        for (int i = 0; i < convertLines.Length; i++)
        {
            if (null == convertLines[i])
            {
                continue;
            }
            Image lineImage = convertLines[i].GetComponent<Image>();
            if (null == lineImage)
            {
                continue;
            }
            convertLinePulseBases[i] = lineImage.color;
            // The target is 25% of the way to white: a base of (0.4, 0.4, 0.4) becomes (0.55,
            // 0.55, 0.55).
            Color target = Color.Lerp(lineImage.color, Color.white, readyPulseTo);
            // Two yoyo loops go to the target and back, ending on the base color after 0.3 s plus
            // the stagger delay.
            convertLinePulseTweens[i] = lineImage.DOColor(target, readyPulseDuration)
                                                 .SetDelay(i * readyPulseStagger)
                                                 .SetLoops(2, LoopType.Yoyo)
                                                 .SetEase(Ease.InOutSine);
            lastLine = i;
        }
        lastPass = -1;
        for (int i = 0; i < convertPassTiles.Length; i++)
        {
            if (null == convertPassTiles[i] || !convertPassTiles[i].activeSelf)
            {
                continue;
            }
            // Tiles showing an active or paused stamp are skipped.
            if (null != convertPassActiveStates[i]
                && convertPassActiveStates[i].activeSelf)
            {
                continue;
            }
            if (null != convertPassPausedStates[i]
                && convertPassPausedStates[i].activeSelf)
            {
                continue;
            }
            Image tileImage = convertPassTiles[i].GetComponent<Image>();
            if (null == tileImage)
            {
                continue;
            }
            convertPassPulseBases[i] = tileImage.color;
            Color target = Color.Lerp(tileImage.color, Color.white, readyPulseTo);
            // Pass tiles continue the stagger after the four convert lines, so they pulse last.
            convertPassPulseTweens[i] = tileImage.DOColor(target, readyPulseDuration)
                                                 .SetDelay((convertLines.Length + i) * readyPulseStagger)
                                                 .SetLoops(2, LoopType.Yoyo)
                                                 .SetEase(Ease.InOutSine);
            lastPass = i;
        }
        if (lastLine < 0 && lastPass < 0)
        {
            return;
        }
        // The last-started tween has the longest delay and all tweens share one duration, so its
        // completion means the whole sequence is done.
        if (lastPass >= 0)
        {
            convertPassPulseTweens[lastPass].OnComplete(OnPulseComplete);
        }
        else
        {
            convertLinePulseTweens[lastLine].OnComplete(OnPulseComplete);
        }
        // Only now will KillConvertPulses restore colors; with no pulsing tiles the flag stays
        // false.
        convertLinePulseRunning = true;
    }

    /// <summary>
    /// Drops the tween references without touching colors, since each yoyo already ends on its base
    /// color.
    /// </summary>
    private void OnPulseComplete()
    {
        for (int i = 0; i < convertLinePulseTweens.Length; i++)
        {
            convertLinePulseTweens[i] = null;
        }
        for (int i = 0; i < convertPassPulseTweens.Length; i++)
        {
            convertPassPulseTweens[i] = null;
        }
        convertLinePulseRunning = false;
    }

    /// <summary>
    /// Stops a running pulse early and puts tile colors back to the values recorded in
    /// PlayReadyPulse.
    /// </summary>
    private void KillConvertPulses()
    {
        if (!convertLinePulseRunning)
        {
            return;
        }
        for (int i = 0; i < convertLinePulseTweens.Length; i++)
        {
            if (null != convertLinePulseTweens[i])
            {
                convertLinePulseTweens[i].Kill(false);
                convertLinePulseTweens[i] = null;
            }
            // Every convert line gets its recorded color back, whether or not it still had a
            // tween.
            if (null != convertLines[i])
            {
                Image lineImage = convertLines[i].GetComponent<Image>();
                if (null != lineImage)
                {
                    lineImage.color = convertLinePulseBases[i];
                }
            }
        }
        for (int i = 0; i < convertPassPulseTweens.Length; i++)
        {
            // Pass tiles are restored only where a tween was recorded, since stamped tiles were
            // never tinted and have no recorded base.
            if (null != convertPassPulseTweens[i])
            {
                convertPassPulseTweens[i].Kill(false);
                convertPassPulseTweens[i] = null;
                if (null != convertPassTiles[i])
                {
                    Image tileImage = convertPassTiles[i].GetComponent<Image>();
                    if (null != tileImage)
                    {
                        tileImage.color = convertPassPulseBases[i];
                    }
                }
            }
        }
        convertLinePulseRunning = false;
    }

    /**
     * Clicking the dark mask closes the popover unless a generic popup is up.
     */
    public void OnCatcherClick()
    {
        if (null != CommonUserInterface.Instance && CommonUserInterface.Instance.AnyGenericPopupIsActive())
        {
            return;
        }
        Hide();
    }

    /// <summary>
    /// Routes the ad tap by the state from the last refresh: unavailable reports it and stays open,
    /// cooling forwards the tap without closing, and ready closes and then forwards it.
    /// </summary>
    public void OnAdRowClick()
    {
        if (null == lobby)
        {
            return;
        }
        if (adUnavailable)
        {
            lobby.OnFreeDiamondsClickNotAvaiable();
            return;
        }
        if (lobby.IsIncentAdCooling())
        {
            lobby.OnFreeDiamondsClick();
            return;
        }
        Hide();
        lobby.OnFreeDiamondsClick();
    }

    /// <summary>
    /// Closes before handing over to the lobby's rewards screen.
    /// </summary>
    public void OnRewardsRowClick()
    {
        if (null == lobby)
        {
            return;
        }
        Hide();
        lobby.OnRewardsButtonClick();
    }

    /// <summary>
    /// Ignored unless the last refresh found an active sale with an offer.
    /// </summary>
    public void OnSaleRowClick()
    {
        if (null == lobby || saleOffer == null || !saleActive)
        {
            return;
        }
        Hide();
        lobby.OnCardsVolSaleClick();
    }

    /** Earn-row tap: opens the offerwall when ready, otherwise reports it unavailable. */
    public void OnOfferwallEarnRowClick()
    {
        if (null == lobby)
        {
            return;
        }
        // Uses the readiness computed by the last refresh; the popover closes in both cases.
        bool ready = offerwallReady;
        Hide();
        if (ready)
        {
            // Passes the same placement the refresh checked.
            lobby.OnOfferwallRowClick(4);
            return;
        }
        lobby.OnOfferwallRowClickNotAvailable();
    }

    /// <summary>
    /// The info, exchange info and consent taps forward to the lobby and leave the popover open.
    /// </summary>
    public void OnOfferwallInfoClick()
    {
        if (null == lobby)
        {
            return;
        }
        lobby.OnOfferwallInfoClick();
    }

    public void OnExchangeInfoClick()
    {
        if (null == lobby)
        {
            return;
        }
        lobby.OnExchangeInfoClick();
    }

    public void OnConsentStripClick()
    {
        if (null == lobby)
        {
            return;
        }
        lobby.OnAdsConsentStripClick();
    }

    /// <summary>
    /// One handler per convert line, each forwarding its fixed index.
    /// </summary>
    public void OnConvert0Click()
    {
        ConvertClick(0);
    }

    public void OnConvert1Click()
    {
        ConvertClick(1);
    }

    public void OnConvert2Click()
    {
        ConvertClick(2);
    }

    public void OnConvert3Click()
    {
        ConvertClick(3);
    }

    /// <summary>
    /// Rechecks the button's interactable flag, so a line locked by an in-flight request ignores
    /// the tap even if the event arrives.
    /// </summary>
    private void ConvertClick(int index)
    {
        if (null == lobby || index < 0 || index >= convertButtons.Length)
        {
            return;
        }
        if (null != convertButtons[index] && !convertButtons[index].interactable)
        {
            return;
        }
        lobby.OnOfferwallConvertClick(index);
    }

    public void OnConvertPass0Click()
    {
        ConvertPassClick(0);
    }

    public void OnConvertPass1Click()
    {
        ConvertPassClick(1);
    }

    /// <summary>
    /// Same guards as ConvertClick for the two pass tiles; stamped tiles are not blocked here.
    /// </summary>
    private void ConvertPassClick(int index)
    {
        if (null == lobby || index < 0 || index >= convertPassButtons.Length)
        {
            return;
        }
        if (null != convertPassButtons[index] && !convertPassButtons[index].interactable)
        {
            return;
        }
        lobby.OnOfferwallConvertPassClick(index);
    }

    public void OnExchangeTile0Click()
    {
        ExchangeTileClick(0);
    }

    public void OnExchangeTile1Click()
    {
        ExchangeTileClick(1);
    }

    public void OnExchangeTile2Click()
    {
        ExchangeTileClick(2);
    }

    public void OnExchangeTile3Click()
    {
        ExchangeTileClick(3);
    }

    /// <summary>
    /// Same guards for exchange tiles; a tile in cooldown still forwards its tap to the lobby.
    /// </summary>
    private void ExchangeTileClick(int index)
    {
        if (null == lobby || index < 0 || index >= exchangeButtons.Length)
        {
            return;
        }
        if (null != exchangeButtons[index] && !exchangeButtons[index].interactable)
        {
            return;
        }
        lobby.OnExchangeTileClick(index);
    }
}
