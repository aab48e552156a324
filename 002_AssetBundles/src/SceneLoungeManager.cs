/*
 * Drives the lounge screen: it moves between characters, checks whether a look can be afforded
 * before selecting it, asks before resetting a look, retries premium-choice requests, and keeps
 * the skin-shop button and its new-skin count up to date. The current character is held in
 * catalog, and its entries in Looks are indexed by the same choice indices that the backend
 * requests and popups use. Most handlers act only when ScreenStack.PeekScreen() is screenLounge
 * and isBusy is false. Backend and focus results come back as dispatcher events, which OnDisable
 * unsubscribes. Hide undoes the lounge's changes to TransitionEffects, and deactivating the object
 * then runs OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using DG.Tweening;
using TMPro;
public partial class SceneLoungeManager : MonoBehaviour {
    /// <summary>
    /// These event names are passed to backend requests as success and exception callbacks and are
    /// unsubscribed by the same names in OnDisable, so a renamed constant must still match on both
    /// sides.
    /// </summary>
    public const string onLoungePremiumChoiceSuccess = "OnLoungePremiumChoiceSuccess";
    public const string onLoungePremiumChoiceExecutedHardBased = "OnLoungePremiumChoiceExecutedHardBased";
    public const string onLoungePremiumChoiceException = "OnLoungePremiumChoiceException";
    public const string onLoungePremiumChoicesHistorySuccess = "OnLoungePremiumChoicesHistorySuccess";
    public const string onLoungePremiumChoicesHistoryException = "OnLoungePremiumChoicesHistoryException";
    /// <summary>
    /// The custom fader slot of the lounge header; RunLoungeSequence fades out when it is set.
    /// </summary>
    public const int loungeCustomFaderIndex = 100;
    private const string NarrowSpaceTag = "<space=-0.42em>";
    private const string SmallSpaceTag = "<space=-0.12em>";
    public const string onLoungeUnlockNpcSkinSuccess = "OnLoungeUnlockNpcSkinSuccess";
    public const string onLoungeUnlockNpcSkinException = "OnLoungeUnlockNpcSkinException";
    private const int StepZero = 0;
    private const int StepOne = 1;
    private const int StepTwo = 2;
    private const int StepThree = 3;
    private const int StepFour = 4;
    private const int StepFive = 5;
    private const int StepSix = 6;
    private const int StepSeven = 7;
    public const string onLoungeLoveInterestShortcutClick = "OnLoungeLoveInterestShortcutClick";
    public Camera cameraUI2;
    public Camera cameraUI2VFXBack;
    public GameObject content;
    public GameObject defaultEnvironment;
    public List<GameObject> defaultEnvironmentCustomWardrobe;
    public StoryInterfaceHeaderManager storyInterfaceHeaderManager;
    public ImageEffectsSelector imageEffects;
    public BlurOptimized loungeHeaderBlur;


    public GameObject loungeExtra;
    public GameObject loungeExtraResetButton;
    public GameObject loungeShopButton;
    public GameObject loungeCurrencyInfoButton;
    public GameObject loungeShopNewSkinsDisc;
    public TextMeshProUGUI loungeShopNewSkinsText;
    public Sprite loungeExtraResetSprite0;
    public Sprite loungeExtraResetSprite1;
    public float loungeExtraNarrowOffsetY;
    public GameObject loungeExtraNotificationGeneric;
    public GameObject loungeLockedIcon;
    public TextMeshProUGUI loungeInfoUnlockText;
    public TextMeshProUGUI loungeInfoBonusText;
    public TextMeshProUGUI loungeInfoLoveInterestText;
    public Image loungeInfoPanelImage;
    public float loungeInfoOffsetY;
    float baseAnchoredY;
    bool hasBaseAnchoredY;
    public Sprite loungeShopButtonSprite;

    public Sprite loungeShopButtonPressedSprite;
    public GameObject nameParent;
    public TextMeshProUGUI nameText;
    public GameObject extendedChoicePivot;
    public GameObject extendedChoicePrefab;
    private const float ExtendedChoiceSpacing = 22.76f;
    AssetAnthologyHeader defaultHeader;
    StoryStepChoiceMeta choiceOwnership;
    StoryChoiceList loungeDataCache;
    List<int> choiceIndexList;
    ChoiceExtendedManager activeChoiceExtended;
    AssetAnthologyHeader pendingHeader;
    /// <summary>
    /// Index into characterList for the character held in catalog, kept in the range 0 to Count-1
    /// by the wraparound in OnPreviousCharacterClick.
    /// </summary>
    int currentCharacterIndex;
    bool headerHidden;
    bool contentHidden;
    bool effectsHidden;

    LoungeGroup loungeState;
    /// <summary>
    /// catalog is the character currently shown, and previousCharacter keeps the one shown before
    /// the last switch.
    /// </summary>
    LoungeCharacter catalog;
    LoungeCharacter previousCharacter;


    bool isLoungeTransitioning;
    bool isHeaderInstantiated;
    public const int loungeTutorialStepIndex = 74;

    private const float FullScale = 1f;

    private const float HiddenOffsetY = -20f;
    private const int NoSelection = -1;
    private const int SecondSlot = 2;
    Coroutine hideCoroutine;

    [NonSerialized]
    TextMeshProUGUI tempNameText;
    [NonSerialized]
    QuietNotificationManager notificationComponent;

    private const float HalfDuration = 0.5f;

    Coroutine delayedRoutine;
    private const float PanelHeight = 48f;

    private const float PanelPaddingY = 17f;
    [NonSerialized]
    AnimationCanvasGroupAlpha extraAlphaAnimator;
    private const float HalfAlpha = 0.5f;
    private const float ThreeEighthsAlpha = 0.375f;
    private const float QuarterAlpha = 0.25f;
    private const float ThreeQuarterDelay = 0.75f;
    private const float EightyOffset = 80f;
    [NonSerialized]
    bool isExtraPanelVisible;
    [NonSerialized]
    Coroutine pendingCoroutine;
    [NonSerialized]
    CanvasGroup buttonCanvasGroup;
    private const string ButtonPrevNpc = "ButtonPrevNpc";
    private const string ButtonNextNpc = "ButtonNextNpc";

    [NonSerialized]
    GameObject npcPrevButton;
    [NonSerialized]
    GameObject npcNextButton;
    [NonSerialized]
    CanvasGroup npcNavCanvasGroup;
    [NonSerialized]
    bool isShopButtonVisible;
    [NonSerialized]
    bool isHeaderShowing;
    /// <summary>
    /// OnApplicationFocus forces a sync only while both awaitingAutoBuy and awaitingPurchaseConfirm
    /// are true.
    /// </summary>
    bool awaitingAutoBuy;
    bool isPendingPurchase;
    bool isChoiceLocked;
    bool awaitingPurchaseConfirm;
    bool isForceSyncRequested;
    /// <summary>
    /// While true, character navigation and the reset button do nothing; OnLoungePremiumChoiceRetry
    /// sets it before its backend request.
    /// </summary>
    bool isBusy;
    [NonSerialized]
    bool isLoungeReady;
    /// <summary>
    /// Upper bound on the choice count reported by GetVisibleChoiceCount.
    /// </summary>
    private const int MaxChoiceSlots = 24;
	/// <summary>
	/// Turns off every enabled Canvas above and below target, including inactive ones, and records
	/// each one in cachedCanvases. Canvases that were already off are not recorded, so only
	/// canvases this method turned off are in the list. Both searches include target itself: the
	/// first loop disables its Canvas, so the second loop finds it already off and skips it, and
	/// the Contains check also blocks repeats across calls. A null target does nothing.
	/// </summary>
	void DisableCanvases( GameObject target ) {
		if (null == target)
			return;
		
	Canvas[] parentCanvases = target.GetComponentsInParent<Canvas>(true);
	for (int i = 0; i < parentCanvases.Length; i++) {
				if ( parentCanvases[i].enabled && !cachedCanvases.Contains(parentCanvases[i]) ) {
					parentCanvases[i].enabled = false;
					cachedCanvases.Add( parentCanvases[i] );
				}
			}
		
	Canvas[] childCanvases = target.GetComponentsInChildren<Canvas>(true);
	for (int j = 0; j < childCanvases.Length; j++) {
					if ( childCanvases[j].enabled && !cachedCanvases.Contains(childCanvases[j]) ) {
						childCanvases[j].enabled = false;
						cachedCanvases.Add( childCanvases[j] );
					}
				}
	} /*DisableCanvases*/
	
    /// <summary>
    /// Returns the number of entries in catalog.Looks, capped at MaxChoiceSlots: 30 entries
    /// give 24, 10 give 10, and a null catalog gives 0.
    /// </summary>
    int GetVisibleChoiceCount() {
        if (catalog == null)
            return 0;

        if ( catalog.Looks.Count > MaxChoiceSlots )
            return MaxChoiceSlots;
        return catalog.Looks.Count;
    }
    /// <summary>
    /// The handle of the new coroutine is stored in delayedRoutine, replacing whatever it held
    /// before.
    /// </summary>
    void StartDelayedAction( string stringKey, float delay ) {
        StopPendingCoroutine();
        delayedRoutine = StartCoroutine( DelayedNotificationRoutine(stringKey, delay) );
    }





    /// <summary>
    /// The generic notification is hidden before the extra panel is shown, so the two never appear
    /// together from this call.
    /// </summary>
    void ShowLoungeExtra() {
        HideExtraNotification();
        if (null != loungeExtra) {
            loungeExtra.SetActive(true);
        }
    }










    /// <summary>
    /// Coroutine that fades out through the custom fader only if the lounge header has a fader
    /// setting in that slot, otherwise it leaves the fader alone, then waits one frame.
    /// </summary>
    IEnumerator RunLoungeSequence() {
        int customFaderIndex = loungeCustomFaderIndex;
        if ( null != defaultHeader && null != defaultHeader.LookUpFaderSetting(customFaderIndex) ) {
            CommonUserInterface.Instance.GetFader().FadeOutWithCustomFader(0f);
        }
        yield return null;
    }

    /// <summary>
    /// Looks up the SKU whose id is state.Total and formats its localized shop price. Any exception
    /// is logged and an empty string is returned, so callers get no price text instead of an error.
    /// </summary>
    static string GetShopPriceText( SessionState state ) {
        try {
            return ChoiceExtendedManager.GetShopLocalizedPrice( GameBalance.Instance.GetSkskuById(state.Total) );
        } catch ( Exception e ) {
            GameUtils.LogException3( e );
            return "";
        }
    } /*GetShopPriceText (SessionState)*/

    /// <summary>
    /// Steps back one character with wraparound: with 5 characters, index 0 becomes 4. Before
    /// catalog is replaced, the character being left is saved in previousCharacter. The click is
    /// ignored while busy or when there are no characters.
    /// </summary>
    public void OnPreviousCharacterClick() {
        if ( isBusy )
            return;

        if ( characterList.Count == 0 )
            return;

        
        currentCharacterIndex--;
        if ( currentCharacterIndex < 0 ) {
            currentCharacterIndex = characterList.Count - 1;
        }
        
        previousCharacter = catalog;
        catalog = characterList[ currentCharacterIndex ];

        StampFrameAndHideHeader();
        FadeInLounge();
    }

    /// <summary>
    /// Initializes the purchase manager and hides the header. OnLoungeNotEnoughDiamondsGetMore2
    /// then runs as the fader's completion callback once the fade-in ends.
    /// </summary>
    public void OnLoungeNotEnoughDiamondsGetMore() {
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        if ( null != storyInterfaceHeaderManager ) {
            storyInterfaceHeaderManager.Hide();
        }
        CommonUserInterface.Instance.GetFader().FadeIn(OnLoungeNotEnoughDiamondsGetMore2);
    }

    /// <summary>
    /// An index outside 0 to Count-1, or a null catalog, is ignored. The value returned for
    /// state.Category is compared with state.Cursor: with 3 against 5 the not-enough popup is
    /// shown, while an equal or higher value clears isPendingPurchase and starts look selection.
    /// </summary>
    void RequestCharacterUnlock(int choiceIndex) {
        if ( choiceIndex < 0 || catalog == null
             || choiceIndex >= catalog.Looks.Count )
            return;

        SessionState state = catalog.Looks[ choiceIndex ];
        if ( GetCurrencyCounter(state.Category).Value() < state.Cursor ) {
            ShowSkinNotEnoughPopup(state.Category);
        } else {
            isPendingPurchase = false;
            BeginLookSelection(choiceIndex);
        }
    }

    /// <summary>
    /// With no current skin key there is nothing to reset, so only a notification appears. If the
    /// current character is owned, a one-button information popup is shown. Otherwise a yes/no
    /// popup is shown: yes runs ApplySuperMappingForCurrentCharacter and no runs OnLoungeEnterHook.
    /// </summary>
    public void OnLoungeResetMappingClick() {
        if ( ScreenStack.PeekScreen() != UiScreenId.screenLounge )
            return;

        if ( isBusy )
            return;

        if (GetCurrentSkinKey().Length == 0) {
            ShowExtraNotification( "loungenothingtoreset" );
            return;
        }


        if ( IsCurrentNpcOwned () ) {
            CommonUserInterface.Instance.ShowGenericPopup(
                LocalizationManager2.Instance.GetLocalizedText( "importanttitle" ),
                GetLocalizedOrFallback( "loungestoryfinished", "specialcurrencyoptionna" ),
                LocalizationManager2.Instance.GetLocalizedText( "ok" ),
                UiScreenId.popupSignInQuestion,
                0f,
                28
            );
        } else {
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                LocalizationManager2.Instance.GetLocalizedText( "areyousure" ),
                GetLocalizedOrFallback( "loungeresetconfirm", "areyousure" ),
                LocalizationManager2.Instance.GetLocalizedText( "yes" ),
                LocalizationManager2.Instance.GetLocalizedText( "no" ),
                ApplySuperMappingForCurrentCharacter,
                OnLoungeEnterHook,
                UiScreenId.popupSignInQuestion,
                0f,
                28
            );
        }
    }

    public void OnLoungePremiumChoiceRetry() {
		// premiumChoiceIndex is used to index both catalog.Looks and
		// choiceOwnership.ChoiceOptions, so it must be within range for both lists before either
		// is read.
		if ( null != catalog && premiumChoiceIndex >= 0 && premiumChoiceIndex < catalog.Looks.Count && null != choiceOwnership && premiumChoiceIndex < choiceOwnership.ChoiceOptions.Count ) {
            var state = catalog.Looks[ premiumChoiceIndex ];
            // isBusy is set here and not cleared in this method; the request's result arrives
            // through the onLoungePremiumChoiceSuccess or onLoungePremiumChoiceException event.
            isBusy = true;
            if ( null != storyInterfaceHeaderManager ) {
                storyInterfaceHeaderManager.Hide();
            }
            CommonUserInterface.Instance.ShowConnectingAnimation(96);

            BackendOperationsManager.Instance2.RequestPremiumChoice(
                choiceOwnership.ChoiceOptions[ premiumChoiceIndex ],
                state.Level,
                state.Score,
                state.PrimaryLabel,
                Account.Instance2.GetSaveSlotForStory(Account.Instance2.ResolveCurrentStory().Header.Index),
                false,
                onLoungePremiumChoiceSuccess,
                onLoungePremiumChoiceException,
                true
            );
        } else {
            GameUtils.LogDebugIfOn("OnLoungePremiumChoiceRetry() - invalid situation.");
        }
    }

    /// <summary>
    /// The button is shown only when the lobby data check passes, array data is loaded, and
    /// CardRepository returns at least one entry for this anthology and the distinct character
    /// names. It is always hidden while headerHidden is set. The whole body is wrapped so that a
    /// failure is logged and does not reach the caller.
    /// </summary>
    void RefreshShopButton(bool animate) {
        try {

        if ( null == loungeShopButton )
            return;

        bool showButton = false;
        if ( null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset &&
             AssetsManager.Instance2.lobbyDataAsset.HasLoveInterestsLoungeAssets() && JsonArrayHolder.Instance.HasArrayData() ) {
            showButton = CardRepository.GetLooks(loungeAnthologyIndex, GetDistinctCharacterNames()).Count > 0;
        }
        if ( headerHidden )
            showButton = false;

        isShopButtonVisible = showButton;
        var shopCanvasGroup = GetShopButtonCanvasGroup();
        // Running tweens are killed first, so the OnComplete of an earlier fade cannot turn
        // raycasts back on after this call has changed the state.
        if ( null != shopCanvasGroup )
            shopCanvasGroup.DOKill();
        loungeShopButton.SetActive(showButton);

        if ( !showButton )
            return;

        int newSkinCount = NewSkinCounter.GetLoungeNewSkinCount(loungeAnthologyIndex,GetDistinctCharacterNames());
        if ( null != loungeShopNewSkinsDisc )
            loungeShopNewSkinsDisc.SetActive( newSkinCount > 0 );
        if ( null != loungeShopNewSkinsText )
            loungeShopNewSkinsText.SetText((Mathf.Min( newSkinCount, 99 ) + ""));


        if ( null == shopCanvasGroup )
            return;

        // While the story header is showing, the button stays active but invisible and cannot be
        // tapped.
        if ( isHeaderShowing ) {
            shopCanvasGroup.alpha = 0f;
            shopCanvasGroup.blocksRaycasts = false;
            return;
        }

        // Fades from 0 to 1 over 0.5 seconds after a 0.75 second delay. Raycasts are turned on
        // only in OnComplete, so the button cannot be tapped while it is still fading in.
        if ( animate ) {
            shopCanvasGroup.alpha = 0f;
            shopCanvasGroup.blocksRaycasts = false;
            shopCanvasGroup
                .DOFade( 1f, 0.5f )
                .SetDelay( 0.75f )
                .SetEase( Ease.Linear )
                .OnComplete( () => shopCanvasGroup.blocksRaycasts = true );
            return;
        }

        shopCanvasGroup.alpha = 1f;
        shopCanvasGroup.blocksRaycasts = true;
        
        } catch ( Exception e ) {
            GameUtils.LogException3( e );
        }
    } /*RefreshShopButton (System.Boolean)*/

    /// <summary>
    /// Writes a static field, so the value is shared by every instance of the class rather than
    /// stored on one lounge object.
    /// </summary>
    public static void SetPendingLookKey( string lookKey ) {
        pendingLoungeLook = lookKey;
    } /*SetPendingLookKey (System.String)*/

    /// <summary>
    /// Each unsubscribe must pair with a subscription made elsewhere using the same event name and
    /// the same handler. PopScreen is called on every disable, including the one triggered at the
    /// end of Hide.
    /// </summary>
    void OnDisable() {
        EventDispatcher.Instance.UnsubscribeC( "OnPostEffectSettingsChanged", UpdateImageEffects );
        EventDispatcher.Instance.UnsubscribeC( "OnApplicationRestart", CloseLoungeWithCustomFader );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryInterfaceHeaderBackClick", HandleLoungeBackRequest );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryInterfaceHeaderSettingsClick", HandleHeaderSettingsClick );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryInterfaceHeaderShopClick", HandleHeaderTap );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryCurrencyInfoClick", OnLoungeShopOrCurrencyInfoClick );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryChoiceClick", OnLoungeChoiceTapped );
        EventDispatcher.Instance.UnsubscribeC( onLoungePremiumChoiceSuccess, OnLoungeCharacterUnlockResultPopupHideButDiamondsRemain );
        EventDispatcher.Instance.UnsubscribeC( onLoungePremiumChoiceException, ShowPremiumChoiceError );
        EventDispatcher.Instance.UnsubscribeC( onLoungeUnlockNpcSkinSuccess, HandleLoungeUnlockResult );
        EventDispatcher.Instance.UnsubscribeC( onLoungeUnlockNpcSkinException, OnLoungeResultPopupHideMajorProgress );
        EventDispatcher.Instance.UnsubscribeC( "OnApplicationFocusBasicSyncSuccess", ResumePendingPurchase );
        EventDispatcher.Instance.UnsubscribeC( "OnGamePassUnlockContinueToPurchasingScreen", HandleGamePassContinueToPurchasing );
        EventDispatcher.Instance.UnsubscribeC( "OnSkinShopCardSelected", OnSkinShopLookSelected );
        EventDispatcher.Instance.UnsubscribeC( "OnSkinShopClose", HideNameParentFromScreen );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryInterfaceHeaderShown", HandleHeaderShown );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryInterfaceHeaderHideComplete", OnLoungeHeaderHidden );
        EventDispatcher.Instance.UnsubscribeC( "OnPurchasingViewLeave", RestoreAfterPurchasing );
        EventDispatcher.Instance.UnsubscribeC( "OnBackendPassResourcesChangedType0", RefreshHeaderStatus );
        EventDispatcher.Instance.UnsubscribeC( "OnPopupOfferManagerContinueToPurchasingScreen", RefreshIfInLounge );
        EventDispatcher.Instance.UnsubscribeC(onLoungeLoveInterestShortcutClick, HandleLoveInterestShortcutClick);
        
        // These two events each have a second handler, and both handlers are removed.
        EventDispatcher.Instance.UnsubscribeC( "OnStoryInterfaceHeaderShown", ShowNameParentIfVisible );
        EventDispatcher.Instance.UnsubscribeC( "OnStoryInterfaceHeaderHideComplete", DisableLoungeHeaderBlur );

        EventDispatcher.Instance.UnsubscribeC( "OnChoiceExtendedPanelSlideShown", ShowLoungeExtra2 );
        EventDispatcher.Instance.UnsubscribeC( "OnChoiceExtendedPanelSlideHidden", HideLoungeOverlays );
        EventDispatcher.Instance.UnsubscribeC( "OnChoiceExtendedPanelSlideShownComplete", UpdateLoungeFrame );
        EventDispatcher.Instance.UnsubscribeC( "OnChoiceExtendedViewedChoiceChanged", HandleChoiceViewedChanged );

        ScreenStack.PopScreen();
    } /*OnDisable ()*/

    /// <summary>
    /// Reads the string payload of the current event and resolves it to a character name through
    /// the profile data asset. A missing payload, a missing profile asset or an empty result each
    /// stop the method before SelectCharacterByName is called. It also does nothing unless the
    /// lounge is on top and the header can be interacted with.
    /// </summary>
    void HandleLoveInterestShortcutClick() {
        if ( ScreenStack.PeekScreen() != UiScreenId.screenLounge )
            return;
        if ( null == storyInterfaceHeaderManager || !storyInterfaceHeaderManager.CanInteract() )
            return;

        string eventData = EventDispatcher.Instance.GetStringData();
        if ( null == eventData || 0 == eventData.Length )
            return;

        string characterName = "";
        if ( null != AssetsManager.Instance2.profileDataAsset )
            characterName = AssetsManager.Instance2.profileDataAsset.LookupBalanceStringE( eventData );
        if ( null == characterName || 0 == characterName.Length )
            return;

        SelectCharacterByName( characterName );
    } /*HandleLoveInterestShortcutClick ()*/

    /// <summary>
    /// The reset button is hidden when there is no current skin key. Otherwise it is shown with
    /// sprite 1 if the pending look has been viewed and sprite 0 if not; a null sprite leaves the
    /// current image in place.
    /// </summary>
    void RefreshExtraResetButton() {
        try {
        if ( null == loungeExtraResetButton )
            return;

        if ( !( GetCurrentSkinKey().Length > 0 ) ) {
            loungeExtraResetButton.SetActive( false );
            return;
        } else {
            loungeExtraResetButton.SetActive( true );
        }

        var resetImage = loungeExtraResetButton.GetComponent<Image>();
        if ( null == resetImage )
            return;

        var resetSprite = IsPendingLoungeLookViewed() ? loungeExtraResetSprite1 : loungeExtraResetSprite0;
        if (null != resetSprite) {
            resetImage.sprite = resetSprite;
        }
        } catch ( Exception e ) {
            GameUtils.LogException3( e );
        }
    } /*RefreshExtraResetButton ()*/

    void HandleChoiceViewedChanged() {
        if ( ScreenStack.PeekScreen() != UiScreenId.screenLounge )
            return;

        RefreshLoungeInfoPanels();
    } /*HandleChoiceViewedChanged ()*/


    /// <summary>
    /// Runs only when focus is regained, both purchase flags are set, the lounge is on top, and no
    /// manager is busy or showing the connecting animation. awaitingPurchaseConfirm is cleared
    /// before the sync so that a later focus event does not sync again, while awaitingAutoBuy stays
    /// set. The sync's success event is handled by ResumePendingPurchase.
    /// </summary>
    void OnApplicationFocus( bool hasFocus ) {
        if ( !hasFocus || !awaitingPurchaseConfirm || !awaitingAutoBuy )
            return;

        if ( ScreenStack.PeekScreen() != UiScreenId.screenLounge )
            return;

        if ( AssetsManager.Instance2.IsBusy() || App42Manager.Instance.IsBusy() || CommonUserInterface.Instance.ConnectionAnimationEnabled() )
            return;

        awaitingPurchaseConfirm = false;
        ApplicationFocusManager.Instance.ForceBasicSync();
    } /*OnApplicationFocus(bool)*/

    /// <summary>
    /// RefreshShopButton reads isHeaderShowing and keeps the shop button invisible while it is
    /// true.
    /// </summary>
    void HandleHeaderShown() {
		if ( ScreenStack.PeekScreen() != UiScreenId.screenLounge )
			return;
        isHeaderShowing = true;
        FadeOutShopButton( 0f );
    } /*HandleHeaderShown ()*/

    /// <summary>
    /// WaitForSeconds uses scaled time, so a changed Time.timeScale stretches or shortens the
    /// delay.
    /// </summary>
    IEnumerator DelayedStringAction(string stringKey, float delay) {
        yield return new WaitForSeconds(delay);
        ShowLoungeExtra();
    }

    public void DontDestroyOnLoad() {
        DontDestroyOnLoad(gameObject);
    }
    
    /// <summary>
    /// Clears the pending look, hides overlays, blur and tagged image effects, and destroys the
    /// extended-choice view. All hidden flags are then reset, so the next show starts from a clean
    /// state.
    /// </summary>
    public void Hide() {
        SetPendingLoungeLook(null);

        HideExtraNotification();
        StopNameAnimationAndReset();
        
        if (null != loungeExtra) {
            loungeExtra.SetActive(false);
        }
        
        if ( null != loungeHeaderBlur ) {
            loungeHeaderBlur.enabled = false;
        }
        
        CharacterRenderTexturePool.SetCharacterBandBlur( loungeHeaderBlur, false );

        if ( null != imageEffects ) {
            imageEffects.HideAllEffectsWithTag( "" );
            imageEffects.HideAllEffectsWithTag( "blur" );
        }

        if ( null != activeChoiceExtended ) {
            Destroy(activeChoiceExtended.gameObject);
            activeChoiceExtended = null;
        }

        // The saved transition defaults are put back only if TransitionEffects still points at the
        // lounge header; if something else replaced it in the meantime, that replacement is kept.
        // The saved values are cleared in either case.
        if ( TransitionEffects.DefaultsAsset == defaultHeader ) {
            TransitionEffects.DefaultsAsset = pendingHeader;
            TransitionEffects.ChoiceEffectName = savedAnimationKey;
            TransitionEffects.AcknowledgeEffectName = savedAnimationName;
        }
        pendingHeader = null;
        savedAnimationKey = "";
        savedAnimationName = "";
        headerHidden = false;
        contentHidden = false;
        effectsHidden = false;
        content.SetActive(false);
        // Deactivating the object runs OnDisable, which removes the event handlers and pops the
        // screen stack.
        gameObject.SetActive(false);
    } /*Hide()*/

    /// <summary>
    /// The animator component is looked up once and cached. If loungeExtra or the component is
    /// missing, nothing happens. The look selection routine is stopped before the 0.5 second alpha
    /// animation is configured and played.
    /// </summary>
    void PlayExtraPanelAnimation() {
        try {
        if (null == loungeExtra)
            return;

        if (null == extraAlphaAnimator) {
            extraAlphaAnimator = loungeExtra.GetComponent<AnimationCanvasGroupAlpha>();
        }
        if (null == extraAlphaAnimator) {
            return;
        }
        StopLookSelectionRoutine();
        extraAlphaAnimator.animationTime = 0.5f;
        BlockRaycastsIfAny( true );
        extraAlphaAnimator.SetDirection(false);
        extraAlphaAnimator.PlayAnimation(false);
        } catch ( Exception e ) {
            GameUtils.LogException3( e );
        }
    } /*PlayExtraPanelAnimation ()*/
}
