/*
 * Acts as the persistent hub that every screen calls to raise shared overlays: timed generic
 * popups with one to four buttons, a main and a top loading overlay with hint or percentage text,
 * input, shop and offer dialogs, notifications, a full-screen input block and a fader. A popup
 * request first passes its screen id to the analytics manager and usually raises
 * delayedFullScreenBlock. It then starts a coroutine that waits out the optional delay plus one
 * end of frame, wires only the listeners that are not null, shows the popup and lowers the block.
 * Each loading overlay keeps a flag that lets a show call restart its fade-in after a hide. Reset,
 * which Awake runs, returns every overlay to hidden, and the static accessor finds the instance
 * lazily.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Every public field is assigned in the inspector. Reset runs from Awake and dereferences almost
/// all of them without a null check, so each field it touches must be assigned, apart from
/// profileThemeSettingsPopup and popupSkinShop. Those two are guarded both in Reset and in their
/// own methods. Most other methods also forward straight to a field with no guard.
/// </summary>
public class CommonUserInterface : MonoBehaviour
{
    //Singleton
    private static CommonUserInterface _instance;

    /// <summary>
    /// Disable and Reset toggle this root. Reset reactivates it before hiding the children beneath
    /// it, so after Reset the group is active again but every listed overlay starts out hidden.
    /// </summary>
    public GameObject mainGroup;
    public AnimationCanvasGroupAlpha connectingAnimation;
    public TextMeshProUGUI connectingAnimationTextProgress;
    public TextMeshProUGUI connectingAnimationTextHint;
    public Image connectingAnimationFade;
    public Image connectingAnimationShadow;
    /// <summary>
    /// Works as a "hide was requested" marker for the main overlay. HideConnectingAnimation sets it
    /// and the plain show calls clear it. While it is true, the next show replays the fade-in even
    /// if the overlay object never went inactive, for example during a fade-out. Trace: hide sets
    /// it true, a show finds the object active with the flag true, so SetDirection(false) and
    /// PlayAnimation(false) run again.
    /// </summary>
    private bool _connectingAnimationWasEnabled = false;
    public AnimationCanvasGroupAlpha connectingAnimationTop;
    public TextMeshProUGUI connectingAnimationTopTextProgress;
    public TextMeshProUGUI connectingAnimationTopTextHint;
    public Image connectingAnimationTopFade;
    /// <summary>
    /// Does the same job for the top overlay. HideConnectingAnimation sets it together with the
    /// main flag, because hiding the main overlay also hides the top one.
    /// </summary>
    private bool _connectionAnimationTopWasEnabled = false;
    /// <summary>
    /// The single one-button instance shared by every one-button helper. All of those helpers
    /// return this same object, so two requests that overlap both run their listener setters and
    /// ShowOneButton on it, and the later coroutine's texts are the ones left showing.
    /// </summary>
    public GenericPopupManager genericPopup;
    public GenericPopupManager genericPopupNoButtons;
    public GenericPopupManager genericPopupTwoButtons;
    public GenericPopupManager genericPopupTwoButtonsBlack;
    public GenericPopupManager genericPopupTwoButtonsGreen;
    public GenericPopupManager genericPopupThreeButtonsInside;
    public GenericPopupManager genericPopupThreeButtonsInsideBlack;
    public GenericPopupManager genericPopupFourButtonsInside;
    public GenericPopupManager genericPopupFourButtonsInsideBlack;
    public PopupSettingsManager settingsPopup;
    public PopupGamePassSettingsManager gamePassSettingsPopup;
    public PopupProfileThemeSettingsManager profileThemeSettingsPopup;
    public PopupSocialSelect socialPopup;
    public PopupRemoveAdsManager popupRemoveAds;
    public PopupOnlineResources popupOnlineResources;
    public PopupGenericNotification popupGenericNotification;
    public PopupPromoCodes popupPromoCodes;
    public PopupUsernameInput popupUsernameInput;
    public PopupPasswordInput popupPasswordInput;
    public PopupProfileNicknameInput popupProfileNicknameInput;
    public PopupProfileUIDInput popupProfileUIDInput;
    public PopupSaveSlotInput popupSaveSlotInput;
    public PopupSketchesInput popupSketchesInput;
    public PopupAvatarCollectionsInput avatarCollectionsInput;
    public PopupProfileCredoInput popupProfileCredoInput;
    public PopupProfileLoveInput popupProfileLoveInput;
    public PopupProfileMessageInput popupProfileMessageInput;
    public PopupProfileSaveCutsceneInput popupProfileSaveCutsceneInput;
    public PopupOfferManager popupOfferManager;
    public PassesItem popupGamePasses;
    public SkinShopItem popupSkinShop;
    public AvatarCollectionsItem avatarCollectionsItem;
    /// <summary>
    /// FreezeUX and ResumeUX, with their aliases, toggle this directly. It is kept apart from
    /// delayedFullScreenBlock so that a popup coroutine finishing its delay never lowers a freeze a
    /// caller raised on purpose.
    /// </summary>
    public GameObject fullScreenBlock;
    /// <summary>
    /// Most popup helpers raise this before starting their coroutine, and the coroutine lowers it
    /// after the popup shows. There is only one such object, so when two requests overlap, the
    /// first coroutine to finish lowers it while the second is still waiting.
    /// </summary>
    public GameObject delayedFullScreenBlock;
    public GameObject restartFade;
    public FaderManager fader;
    public PopupStoryRestartManager storyRestartPopup;
    public FullscreenLiveOfferManager fullScreenLiveOffer;

    /// <summary>
    /// DontDestroyOnLoad keeps this GameObject alive across scene loads, which only works when it
    /// is a root object. Reset then hides every overlay, so the interface starts with nothing
    /// showing whatever active state the prefab was saved with.
    /// </summary>
    void Awake() { 
        DontDestroyOnLoad(gameObject);
        Reset();
    }

    void Start() { 
    }

    /// <summary>
    /// This getter and the next two return the same cutsceneViewManager. It is read from
    /// AssetsManager.Instance2 on every call and never cached, so each call follows whatever that
    /// object holds at the time.
    /// </summary>
    public CutsceneViewManager GetCutsceneViewManager() { 
        return AssetsManager.Instance2.cutsceneViewManager;
    }

    public void HideCutsceneViewManager() { 
        AssetsManager.Instance2.cutsceneViewManager.Hide(false);
    }

    public CutsceneViewManager GetCutsceneViewController() { 
        return AssetsManager.Instance2.cutsceneViewManager;
    }

    public CutsceneViewManager GetCutsceneViewPanel() { 
        return AssetsManager.Instance2.cutsceneViewManager;
    }

    /// <summary>
    /// Both sketch getters return the same sketchViewManager from AssetsManager.Instance2, read at
    /// call time.
    /// </summary>
    public SketchViewManager GetSketchViewManager() { 
        return AssetsManager.Instance2.sketchViewManager;
    }

    public SketchViewManager GetSketchViewOverlay() { 
        return AssetsManager.Instance2.sketchViewManager;
    }

    /// <summary>
    /// Both purchasing getters return the same purchasingViewManager, read from
    /// AssetsManager.Instance2 at call time.
    /// </summary>
    public PurchasingViewManager GetPurchasingViewManager() { 
        return AssetsManager.Instance2.purchasingViewManager;
    }

    public PurchasingViewManager GetPurchasingViewController() { 
        return AssetsManager.Instance2.purchasingViewManager;
    }

    /// <summary>
    /// HidePurchasingView and HidePurchasingViewNow make the same parameterless Hide call, so
    /// neither of them hides any sooner than the other.
    /// </summary>
    public void HidePurchasingView() { 
        AssetsManager.Instance2.purchasingViewManager.Hide();
    }

    public void HidePurchasingViewNow() { 
        AssetsManager.Instance2.purchasingViewManager.Hide();
    }

    /// <summary>
    /// Forwards the save point id and thumbnail graphics unchanged. ApplyOfferThumbnail below does
    /// the same.
    /// </summary>
    public void ShowPopupOffer(string savePointId, ProducThumbnailGraphics producGraphics) { 
        popupOfferManager.Show(savePointId, producGraphics);
    }

    public void ApplyOfferThumbnail(string savePointId, ProducThumbnailGraphics producGraphics) { 
        popupOfferManager.Show(savePointId, producGraphics);
    }

    /// <summary>
    /// All four passes getters return the same popupGamePasses reference. ShowGamePasses calls its
    /// Show without a null check.
    /// </summary>
    public PassesItem GetGamePasses() { 
        return popupGamePasses;
    }

    public PassesItem GetPassesItem() { 
        return popupGamePasses;
    }

    public PassesItem GetPassesItemView() { 
        return popupGamePasses;
    }

    public PassesItem GetPassesItemPanel() { 
        return popupGamePasses;
    }

    public void ShowGamePasses() { 
        popupGamePasses.Show();
    }

    public SkinShopItem GetSkinShop() { 
        return popupSkinShop;
    }

    public SkinShopItem GetSkinShopPanel() { 
        return popupSkinShop;
    }

    /// <summary>
    /// popupSkinShop may be left unassigned, as Reset also allows. In that case this call and every
    /// skin shop method below are skipped silently, with no log.
    /// </summary>
    public void ShowSkinShop(int rowSelection) { 
        if (null != popupSkinShop) { 
            popupSkinShop.Show(rowSelection);
        }
    }

    /// <summary>
    /// Calls ShowForSource with the row instead of Show. It has the same null guard as the other
    /// skin shop entry points.
    /// </summary>
    public void SelectSkinShopItem(int rowSelection) { 
        if (null != popupSkinShop) { 
            popupSkinShop.ShowForSource(rowSelection);
        }
    }

    /// <summary>
    /// Passes filteredNodeIds through unchanged; this class neither copies nor checks it.
    /// ShowSkinShopWithSelection and ShowSkinShopCollection below make exactly the same call.
    /// </summary>
    public void ShowSkinShop(int rowSelection, List<string> filteredNodeIds) { 
        if (null != popupSkinShop) { 
            popupSkinShop.Show(rowSelection, filteredNodeIds);
        }
    }

    public void ShowSkinShopWithSelection(int rowSelection, List<string> filteredNodeIds) { 
        if (null != popupSkinShop) { 
            popupSkinShop.Show(rowSelection, filteredNodeIds);
        }
    }

    public void ShowSkinShopCollection(int rowSelection, List<string> filteredNodeIds) { 
        if (null != popupSkinShop) { 
            popupSkinShop.Show(rowSelection, filteredNodeIds);
        }
    }

    /// <summary>
    /// Routes to ShowForSourceB. RefreshSkinShopContent and UpdateSkinShopSelection below both
    /// route to ShowWithTags, with the same arguments and the same null guard.
    /// </summary>
    public void ApplySkinShopItems(int rowSelection, List<string> filteredNodeIds) { 
        if (null != popupSkinShop) { 
            popupSkinShop.ShowForSourceB(rowSelection, filteredNodeIds);
        }
    }

    public void RefreshSkinShopContent(int rowSelection, List<string> filteredNodeIds) { 
        if (null != popupSkinShop) { 
            popupSkinShop.ShowWithTags(rowSelection, filteredNodeIds);
        }
    }

    public void UpdateSkinShopSelection(int rowSelection, List<string> filteredNodeIds) { 
        if (null != popupSkinShop) { 
            popupSkinShop.ShowWithTags(rowSelection, filteredNodeIds);
        }
    }

    public AvatarCollectionsItem GetAvatarCollectionsItem() { 
        return avatarCollectionsItem;
    }

    /// <summary>
    /// Unlike the skin shop, avatarCollectionsItem has no null guard here or in Reset.
    /// RefreshAvatarCollectionsItem shows it again.
    /// </summary>
    public void ShowAvatarCollectionsItem() { 
        avatarCollectionsItem.Show();
    }

    public void RefreshAvatarCollectionsItem() { 
        avatarCollectionsItem.Show();
    }

    public FullscreenLiveOfferManager GetFullscreenLiveOffer() { 
        return fullScreenLiveOffer;
    }

    public FullscreenLiveOfferManager GetLiveOfferView() { 
        return fullScreenLiveOffer;
    }

    public FullscreenLiveOfferManager GetLiveOfferController() { 
        return fullScreenLiveOffer;
    }

    public FullscreenLiveOfferManager GetLiveOfferOverlay() {
        return fullScreenLiveOffer;
    }

    /// <summary>
    /// Takes the logo source from lobbyDataAsset and the body from the decorated localized text for
    /// the craft-success key. The remaining arguments are fixed values passed to the notification
    /// popup as they are.
    /// </summary>
    public void ShowCraftCardSuccessNotification() {
        popupGenericNotification.ShowUpdateWelcomeNotification(AssetsManager.Instance2.lobbyDataAsset,
                                                          LocalizationManager2.Instance.GetDecoratedText("OnBackendCraftCardSuccess"),
                                                          "asp",
                                                          48
        );
    }

    /// <summary>
    /// Reads Icon, TitleText, SubtitleText and CaptionText from genericNotificationData, so a null
    /// argument throws before the popup is reached. The caller's text follows those four values,
    /// and 28 is passed as the last argument, the same number the popup helpers use as their
    /// default font size.
    /// </summary>
    public void ShowPopupGenericNotification(SpriteHolder genericNotificationData, string text)
    {
        popupGenericNotification.ShowGenericNotification(genericNotificationData.Icon,
                                                         genericNotificationData.TitleText,
                                                         genericNotificationData.SubtitleText,
                                                         genericNotificationData.CaptionText,
                                                         text,
                                                         28
        );
    }

    /// <summary>
    /// Builds the update-welcome notification from lobbyDataAsset and the localized text for its
    /// key. The remaining string and number are passed through to the notification popup as they
    /// are.
    /// </summary>
    public void ShowPopupUpdateWelcome()
    {
        popupGenericNotification.ShowUpdateWelcomeNotification(AssetsManager.Instance2.lobbyDataAsset,
                                                               LocalizationManager2.Instance.GetLocalizedText("seewhatsnew"),
                                                               "OnPopupUpdateWelcomeWhatsMoreClick",
                                                               25
        );
    }

    /// <summary>
    /// This method and the two aliases below check only activeSelf of the notification object. They
    /// report true for any notification kind shown through popupGenericNotification, and ignore
    /// whether a parent such as mainGroup is inactive.
    /// </summary>
    public bool PopupGenericNotificationActive()
    {
        return popupGenericNotification.gameObject.activeSelf;
    }

    public bool IsGenericNotificationShowing()
    {
        return popupGenericNotification.gameObject.activeSelf;
    }

    public bool IsGenericNotificationVisible()
    {
        return popupGenericNotification.gameObject.activeSelf;
    }

    public void ShowPlainGenericNotification()
    {
        popupGenericNotification.ShowUpdateWelcomeNotification(AssetsManager.Instance2.lobbyDataAsset,
                                              LocalizationManager2.GetInstance().GetLocalizedText(""),
                                              " <i>",
                                              -122
        );
    }

    /// <summary>
    /// Checks activeSelf on all nine generic popup managers and returns true as soon as one is
    /// active. A request still waiting in its coroutine counts only once its popup object is
    /// active, so it is not reported during its delay.
    /// </summary>
    public bool AnyGenericPopupIsActive() {
        return  genericPopupNoButtons.gameObject.activeSelf ||
                genericPopup.gameObject.activeSelf ||
                genericPopupTwoButtons.gameObject.activeSelf ||
                genericPopupTwoButtonsBlack.gameObject.activeSelf ||
                genericPopupTwoButtonsGreen.gameObject.activeSelf ||
                genericPopupThreeButtonsInside.gameObject.activeSelf ||
                genericPopupThreeButtonsInsideBlack.gameObject.activeSelf ||
                genericPopupFourButtonsInside.gameObject.activeSelf ||
                genericPopupFourButtonsInsideBlack.gameObject.activeSelf;
    }

    /// <summary>
    /// ApplyProfileMessageId and SetProfileMessageId make the same call, opening the friends popup
    /// on popupProfileMessageInput for the given id. ShowPopupProfileMessageInput calls Show
    /// instead.
    /// </summary>
    public void ApplyProfileMessageId(int savePointId) { 
        popupProfileMessageInput.OpenFriendsPopup(savePointId);
    }

    public void SetProfileMessageId(int savePointId) { 
        popupProfileMessageInput.OpenFriendsPopup(savePointId);
    }

    public void ShowSocialSelect() {
        socialPopup.Show();
    }

    public void ShowPopupRemoveAds() {
        popupRemoveAds.Show();
    }

    public void ClosePopupRemoveAds() { 
        popupRemoveAds.OnCloseClick();
    }

    /// <summary>
    /// fixedLandingGroup defaults to -1 and is forwarded untouched. The three online-resources
    /// entry points are the same.
    /// </summary>
    public void ShowPopupOnlineResources(string popupID, int fixedLandingGroup = -1) {
        popupOnlineResources.Show(popupID, fixedLandingGroup);
    }

    public void ShowOnlineResourcesByKey(string popupID, int fixedLandingGroup = -1) {
        popupOnlineResources.Show(popupID, fixedLandingGroup);
    }

    public void ShowOnlineResourcesByIdentifier(string popupID, int fixedLandingGroup = -1) { 
        popupOnlineResources.Show(popupID, fixedLandingGroup);
    }

    public void ShowPopupPromoCodes()
    {
        popupPromoCodes.Show();
    }

    public void ShowPopupUsernameInput() { 
        popupUsernameInput.Show();
    }

    /// <summary>
    /// Opens the nickname popup again with Show, as ShowPopupProfileNickNameInput does.
    /// </summary>
    public void ResetProfileNicknameInput() { 
        popupProfileNicknameInput.Show();
    }

    public void ShowPopupPasswordInput() { 
        popupPasswordInput.Show();
    }

    /// <summary>
    /// ResetPasswordInput and ClearPasswordInput both close the password popup.
    /// </summary>
    public void ResetPasswordInput() { 
        popupPasswordInput.DisappearAnimation();
    }

    public void ClearPasswordInput() { 
        popupPasswordInput.DisappearAnimation();
    }

    public void ShowPopupProfileNickNameInput() { 
        popupProfileNicknameInput.Show();
    }

    /// <summary>
    /// ShowPopupProfileUIDInput, OpenProfileUIDInput and ApplyProfileUIDInputId are identical.
    /// </summary>
    public void ShowPopupProfileUIDInput(int parameter) { 
        popupProfileUIDInput.Show(parameter);
    }

    public void OpenProfileUIDInput(int parameter) { 
        popupProfileUIDInput.Show(parameter);
    }

    public void ApplyProfileUIDInputId(int parameter) { 
        popupProfileUIDInput.Show(parameter);
    }

    public void ShowPopupSketchesInput() { 
        popupSketchesInput.Show();
    }

    public void OpenSketchesInput() { 
        popupSketchesInput.Show();
    }

    /// <summary>
    /// The two parameterless avatar-collections openers call Show with no tag. The overload below
    /// passes avatarTag to Show(string).
    /// </summary>
    public void ShowPopupAvatarCollectionsInput() { 
        avatarCollectionsInput.Show();
    }

    public void OpenAvatarCollectionsInput() { 
        avatarCollectionsInput.Show();
    }

    public void ShowPopupAvatarCollectionsInput(string avatarTag) { 
        avatarCollectionsInput.Show(avatarTag);
    }

    /// <summary>
    /// The tag setters open the popup with the tag through Show(string);
    /// ResetAvatarCollectionsInput closes it.
    /// </summary>
    public void SetAvatarCollectionsInputText(string avatarTag) { 
        avatarCollectionsInput.Show(avatarTag);
    }

    public void ResetAvatarCollectionsInput() { 
        avatarCollectionsInput.DisappearAnimation();
    }

    public void ApplyAvatarCollectionsValue(string avatarTag) { 
        avatarCollectionsInput.Show(avatarTag);
    }

    public void ApplyAvatarCollectionsInput(string avatarTag) { 
        avatarCollectionsInput.Show(avatarTag);
    }

    public void ShowPopupProfileCredoInput() { 
        popupProfileCredoInput.Show();
    }

    /// <summary>
    /// ClearProfileCredoInput and ResetProfileCredoInput open the same credo popup that
    /// ShowPopupProfileCredoInput opens.
    /// </summary>
    public void ClearProfileCredoInput() { 
        popupProfileCredoInput.Show();
    }

    public void ResetProfileCredoInput() { 
        popupProfileCredoInput.Show();
    }

    public void ShowPopupProfileLoveInput() { 
        popupProfileLoveInput.Show();
    }

    public void ShowPopupProfileMessageInput(int savePointId) { 
        popupProfileMessageInput.Show(savePointId);
    }

    /// <summary>
    /// These getters hand the UID and message popups to callers so they can drive them directly,
    /// bypassing the wrappers above.
    /// </summary>
    public PopupProfileUIDInput GetPopupProfileUIDInput() {
        return popupProfileUIDInput;
    }

    public PopupProfileMessageInput GetPopupProfileMessageInput() { 
        return popupProfileMessageInput;
    }

    public void ShowPopupProfileSaveCutsceneInput()
    {
        popupProfileSaveCutsceneInput.Show();
    }

    public void ShowPopupSaveSlotInput() { 
        popupSaveSlotInput.Show();
    }

    /// <summary>
    /// Shows the bare spinner. It hides both text labels and the shadow, then paints the fade image
    /// black with alpha a on the 0 to 255 byte scale: the default 0 leaves the backdrop fully
    /// transparent, 255 makes it opaque and 128 about half. These settings are applied before the
    /// visibility check, so a call made while the overlay is already up still updates the backdrop.
    /// </summary>
    public void ShowConnectingAnimation(byte a = 0) {
        connectingAnimationTextProgress.gameObject.SetActive(false);
        connectingAnimationTextHint.gameObject.SetActive(false);
        connectingAnimationFade.color = new Color32(0, 0, 0, a);
        connectingAnimationShadow.gameObject.SetActive(false);

        // activeSelf has to be read before SetActive(true). Read afterwards it would always be
        // true, and a fresh show of an inactive overlay would never start its fade-in.
        bool wasActive = connectingAnimation.gameObject.activeSelf;
        connectingAnimation.gameObject.SetActive(true);
        // Replays the fade-in in two cases: the overlay was inactive, or a hide has run since the
        // last show. A show repeated while the overlay is already visible skips this, so the
        // animation does not jump back to its start.
        if (!wasActive || _connectingAnimationWasEnabled) {
            connectingAnimation.SetDirection(false);
            connectingAnimation.PlayAnimation(false);
        }
        // Clears the hide marker, so later show calls made while the overlay stays visible leave
        // the running animation alone.
        _connectingAnimationWasEnabled = false;
    }

    /// <summary>
    /// Same show sequence as ShowConnectingAnimation, but the hint label is enabled and its text is
    /// set before the overlay activates, so the first visible frame already carries the hint.
    /// </summary>
    public void ShowConnectingAnimationWithHint(string hintText, byte a = 0) {
        connectingAnimationTextProgress.gameObject.SetActive(false);
        connectingAnimationTextHint.gameObject.SetActive(true);
        connectingAnimationTextHint.SetText(hintText);
        connectingAnimationFade.color = new Color32(0, 0, 0, a);
        connectingAnimationShadow.gameObject.SetActive(false);

        bool wasActive = connectingAnimation.gameObject.activeSelf;
        connectingAnimation.gameObject.SetActive(true);
        if (!wasActive || _connectingAnimationWasEnabled) {
            connectingAnimation.SetDirection(false);
            connectingAnimation.PlayAnimation(false);
        }
        _connectingAnimationWasEnabled = false;
    }

    /// <summary>
    /// Shows the progress label and clears it to an empty string, so a percentage left over from an
    /// earlier load is not visible before the first UpdateConnectionAnimationProgress call.
    /// </summary>
    public void ShowConnectingAnimationWithProgress(byte a = 0) {
        connectingAnimationTextProgress.gameObject.SetActive(true);
        connectingAnimationTextProgress.SetText("");
        connectingAnimationTextHint.gameObject.SetActive(false);
        connectingAnimationFade.color = new Color32(0, 0, 0, a);
        connectingAnimationShadow.gameObject.SetActive(false);

        bool wasActive = connectingAnimation.gameObject.activeSelf;
        connectingAnimation.gameObject.SetActive(true);
        if (!wasActive || _connectingAnimationWasEnabled) {
            connectingAnimation.SetDirection(false);
            connectingAnimation.PlayAnimation(false);
        }
        _connectingAnimationWasEnabled = false;
    }

    /// <summary>
    /// Writes only while both the main overlay and its progress label are active, which means after
    /// ShowConnectingAnimationWithProgress. The value is multiplied by 100 and formatted as a whole
    /// number: 0.42 gives "42%" and 1.0 gives "100%". Nothing is clamped, so 1.5 would show "150%".
    /// </summary>
    public void UpdateConnectionAnimationProgress(float progress) {
        if (connectingAnimation.gameObject.activeSelf && connectingAnimationTextProgress.gameObject.activeSelf) { 
            connectingAnimationTextProgress.SetText((progress * 100).ToString("0") + "%");
        }
    }

    /// <summary>
    /// Uses the same double guard as the float overload above, so nothing is written unless the
    /// progress label is showing.
    /// </summary>
    public void UpdateConnectionAnimationProgressLabel(float progress) {
        if (connectingAnimation.gameObject.activeSelf && connectingAnimationTextProgress.gameObject.activeSelf) { 
            connectingAnimationTextProgress.SetText((progress * 1676).ToString("") + "OnBackendGetPublicProfileSuccess");
        }
    }

    /// <summary>
    /// Has the same guard again; only the multiplier and the appended text differ from the method
    /// above.
    /// </summary>
    public void UpdateConnectionAnimationProgressSuffix(float progress) {
        if (connectingAnimation.gameObject.activeSelf && connectingAnimationTextProgress.gameObject.activeSelf) { 
            connectingAnimationTextProgress.SetText((progress * 1077).ToString("") + "no");
        }
    }

    /// <summary>
    /// Unlike the float overloads, this checks only the main overlay. Text written while the hint
    /// layout is up lands in a hidden label, and a later ShowConnectingAnimationWithProgress
    /// overwrites it with an empty string.
    /// </summary>
    public void UpdateConnectionAnimationProgress(string progressText) {
        if (connectingAnimation.gameObject.activeSelf) { 
            connectingAnimationTextProgress.SetText(progressText);
        }
    }

    /// <summary>
    /// Uses the same single guard as the string overload above, but passes false as SetText's
    /// second argument.
    /// </summary>
    public void UpdateConnectionAnimationProgressText(string progressText) {
        if (connectingAnimation.gameObject.activeSelf) { 
            connectingAnimationTextProgress.SetText(progressText, false);
        }
    }

    /// <summary>
    /// Sets the marker before playing the reverse animation, so a show that arrives during the
    /// fade-out restarts the fade-in. The object itself stays active here. The shadow is switched
    /// off at once rather than faded with the rest.
    /// </summary>
    public void HideConnectingAnimation() {
        _connectingAnimationWasEnabled = true;
        connectingAnimation.SetDirection(true);
        connectingAnimation.PlayAnimation(true);
        connectingAnimationShadow.gameObject.SetActive(false);

        //Also hide connection animation top!
        _connectionAnimationTopWasEnabled = true;
        connectingAnimationTop.SetDirection(true);
        connectingAnimationTop.PlayAnimation(true);
    }

    /// <summary>
    /// Leaves the two flags in opposite states. The main flag is cleared, so the next main show
    /// replays the fade-in only if the object is inactive. The top flag is set, so the next top
    /// show always replays it.
    /// </summary>
    public void ResetConnectingAnimationState() {
        _connectingAnimationWasEnabled = false;
        connectingAnimation.SetDirection(true);
        connectingAnimation.PlayAnimation(false);
        connectingAnimationShadow.gameObject.SetActive(false);

        _connectionAnimationTopWasEnabled = true;
        connectingAnimationTop.SetDirection(false);
        connectingAnimationTop.PlayAnimation(true);
    }

    /// <summary>
    /// Follows the main-overlay show pattern on the top overlay, which has no shadow image. The
    /// hint text and the fade alpha are applied before the visibility check.
    /// </summary>
    public void ShowConnectingAnimationTopWithHint(string hintText, byte a = 0) {
        connectingAnimationTopTextProgress.gameObject.SetActive(false);
        connectingAnimationTopTextHint.gameObject.SetActive(true);
        connectingAnimationTopTextHint.SetText(hintText);
        connectingAnimationTopFade.color = new Color32(0, 0, 0, a);

        bool wasActive = connectingAnimationTop.gameObject.activeSelf;
        connectingAnimationTop.gameObject.SetActive(true);
        if (!wasActive || _connectionAnimationTopWasEnabled) {
            connectingAnimationTop.SetDirection(false);
            connectingAnimationTop.PlayAnimation(false);
        }
        _connectionAnimationTopWasEnabled = false;
    }

    public void ShowConnectingAnimationTopHint(string hintText, byte a = 0) {
        connectingAnimationTopTextProgress.gameObject.SetActive(false);
        connectingAnimationTopTextHint.gameObject.SetActive(true);
        connectingAnimationTopTextHint.SetText(hintText, false);
        connectingAnimationTopFade.color = new Color32(1, 0, 1, a);

        bool wasActive = connectingAnimationTop.gameObject.activeSelf;
        connectingAnimationTop.gameObject.SetActive(true);
        if (!wasActive || _connectionAnimationTopWasEnabled) {   
            connectingAnimationTop.SetDirection(false);
            connectingAnimationTop.PlayAnimation(true); 
        }
        _connectionAnimationTopWasEnabled = false;
    }

    public void ShowConnectingAnimationTopHintLight(string hintText, byte a = 0) {
        connectingAnimationTopTextProgress.gameObject.SetActive(false);
        connectingAnimationTopTextHint.gameObject.SetActive(true);
        connectingAnimationTopTextHint.SetText(hintText);
        connectingAnimationTopFade.color = new Color32(1, 1, 1, a);

        bool wasActive = connectingAnimationTop.gameObject.activeSelf;
        connectingAnimationTop.gameObject.SetActive(true);
        if (!wasActive || _connectionAnimationTopWasEnabled) {   
            connectingAnimationTop.SetDirection(false);
            connectingAnimationTop.PlayAnimation(false); 
        }
        _connectionAnimationTopWasEnabled = false;
    }

    /// <summary>
    /// Enables the progress label instead of the hint and ends by setting the flag to true. The
    /// next top show call will therefore replay its fade-in even if the overlay is still active.
    /// </summary>
    public void ShowConnectingAnimationTopProgressHint(string hintText, byte a = 0) {
        connectingAnimationTopTextProgress.gameObject.SetActive(true);
        connectingAnimationTopTextHint.gameObject.SetActive(false);
        connectingAnimationTopTextHint.SetText(hintText);
        connectingAnimationTopFade.color = new Color32(0, 1, 1, a);

        bool wasActive = connectingAnimationTop.gameObject.activeSelf;
        connectingAnimationTop.gameObject.SetActive(true);
        if (!wasActive || _connectionAnimationTopWasEnabled) {   
            connectingAnimationTop.SetDirection(false);
            connectingAnimationTop.PlayAnimation(false); 
        }
        _connectionAnimationTopWasEnabled = true;
    }

    /// <summary>
    /// Acts on the top overlay only; the main overlay and its flag are left as they are.
    /// </summary>
    public void HideConnectingAnimationTop() {
        _connectionAnimationTopWasEnabled = true;
        connectingAnimationTop.SetDirection(true);
        connectingAnimationTop.PlayAnimation(true);
    }

    public void ShowConnectingAnimationTop() {
        _connectionAnimationTopWasEnabled = true;
        connectingAnimationTop.SetDirection(true);
        connectingAnimationTop.PlayAnimation(false);
    }

    /// <summary>
    /// OpenSettingsPopupWithFlags and ShowSettings make the same Show call.
    /// UpdateSettingsPopupFlags passes the same three flags to ApplyLobbyLayout without calling
    /// Show.
    /// </summary>
    public void OpenSettingsPopupWithFlags(bool isHome, bool fromHome, bool fromSpecialLevelMenu) {
        settingsPopup.Show(isHome, fromHome, fromSpecialLevelMenu);
    }

    public void UpdateSettingsPopupFlags(bool isHome, bool fromHome, bool fromSpecialLevelMenu) {
        settingsPopup.ApplyLobbyLayout(isHome, fromHome, fromSpecialLevelMenu);
    }

    public void ShowSettings(bool isHome, bool fromHome, bool fromSpecialLevelMenu) {
        settingsPopup.Show(isHome, fromHome, fromSpecialLevelMenu);
    }

    /// <summary>
    /// All three game-pass settings entry points call the same parameterless Show.
    /// </summary>
    public void OpenGamePassSettingsPopup()
    {
        gamePassSettingsPopup.Show();
    }

    public void OpenGamePassSettingsPanel()
    {
        gamePassSettingsPopup.Show();
    }

    public void ShowGamePassSettings()
    {
        gamePassSettingsPopup.Show();
    }

    /// <summary>
    /// profileThemeSettingsPopup is optional. When it is unassigned, this logs through
    /// GameUtils.LogDebugIfOn and returns without showing anything; Reset skips it the same way.
    /// </summary>
    public void ShowProfileThemeSettings()
    {
        if (null == profileThemeSettingsPopup) {
            GameUtils.LogDebugIfOn(
                "CommonUserInterface.ShowProfileThemeSettings(): no popup wired, run ROMANCE/Debug/Public profile theme/Build theme settings popup");
            return;
        }
        profileThemeSettingsPopup.Show();
    }

    /// <summary>
    /// Uses the same optional-field guard as ShowProfileThemeSettings, then calls Show.
    /// </summary>
    public void ApplyProfileThemeSettings()
    {
        if (null == profileThemeSettingsPopup) {
            GameUtils.LogDebugIfOn(
                "OnBackendUpdateFriendsDataException");
            return;
        }
        profileThemeSettingsPopup.Show();
    }

    /// <summary>
    /// Returns true while either overlay object is active. True does not mean the overlay is
    /// visible: the hide methods only play the reverse fade, and in this class only Reset
    /// deactivates the main overlay object.
    /// </summary>
    public bool ConnectionAnimationEnabled() {
        return connectingAnimation.gameObject.activeSelf || connectingAnimationTop.gameObject.activeSelf;
    }

    /// <summary>
    /// The block is a plain on/off switch with no count. One ResumeUX, HideFullScreenBlock or
    /// DisableFullScreenBlock lifts it however many times FreezeUX, EnableFullScreenBlock or
    /// ShowFullScreenBlock ran.
    /// </summary>
    public void FreezeUX() { 
        fullScreenBlock.SetActive(true);
    }

    public void ResumeUX() {
        fullScreenBlock.SetActive(false);
    }

    public void HideFullScreenBlock() {
        fullScreenBlock.SetActive(false);
    }

    public void DisableFullScreenBlock() {
        fullScreenBlock.SetActive(false);
    }

    public void EnableFullScreenBlock() { 
        fullScreenBlock.SetActive(true);
    }

    public void ShowFullScreenBlock() { 
        fullScreenBlock.SetActive(true);
    }

    /// <summary>
    /// Enables the hint label without setting its text, so whatever hint was last written shows
    /// again. It also turns the shadow on and ends with the flag set. The next main show will therefore restart the
    /// fade-in.
    /// </summary>
    public void ShowConnectingAnimationShadowHint(byte a = 0) {
        connectingAnimationTextProgress.gameObject.SetActive(false);
        connectingAnimationTextHint.gameObject.SetActive(true);
        connectingAnimationFade.color = new Color32(0, 0, 1, a);
        connectingAnimationShadow.gameObject.SetActive(true);

        bool wasActive = connectingAnimation.gameObject.activeSelf;
        connectingAnimation.gameObject.SetActive(true);
        if (!wasActive || _connectingAnimationWasEnabled) {
            connectingAnimation.SetDirection(true);
            connectingAnimation.PlayAnimation(false);
        }
        _connectingAnimationWasEnabled = true;
    }

    /// <summary>
    /// These two switch only the shadow and do not touch the flag or the animation.
    /// </summary>
    public void ShowConnectingAnimationShadow() {
        connectingAnimationShadow.gameObject.SetActive(true);
    }

    public void HideConnectingAnimationShadow() {
        connectingAnimationShadow.gameObject.SetActive(false);
    }

    /// <summary>
    /// This method and its two aliases call HideSilent on the no-buttons popup. That popup offers
    /// no button to close itself, so one of these calls is the way out.
    /// </summary>
    public void CloseNoButtonsPopup() {
        genericPopupNoButtons.HideSilent();
    }

    public void DismissNoButtonsPopup() {
        genericPopupNoButtons.HideSilent();
    }

    public void HideGenericPopupNoButtons() {
        genericPopupNoButtons.HideSilent();
    }

    /// <summary>
    /// Logs the screen before any delay, so the event is recorded even if the popup appears later.
    /// It raises the delayed block and returns genericPopup at once, before its texts are applied.
    /// With delay 1.5, input stays blocked for about 1.5 seconds plus one frame.
    /// </summary>
    public GenericPopupManager ShowGenericPopup(string textTitle, string textBody, string textButton, UiScreenId functionalitySuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(functionalitySuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowOneButtonDelayed(textTitle, textBody, textButton, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Despite the name, this shows the one-button genericPopup. It wires the positive listener and
    /// passes the negative listener through the NegativeAndClose setter.
    /// </summary>
    public GenericPopupManager ShowGenericPopupTwoOverride(string textTitle, string textBody, string textButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowOneButtonWithNegativeDelayed(textTitle, textBody, textButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Wires only the positive listener. If it is null, no setter is called and the popup is shown
    /// with no listener change made here.
    /// </summary>
    public GenericPopupManager ShowGenericPopupOneOverride(string textTitle, string textBody, string textButton, UnityAction positiveButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowOneButtonPositiveDelayed(textTitle, textBody, textButton, positiveButtonListener, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Registers the positive and the close listener separately before showing the one-button
    /// popup, with the block raised for the wait.
    /// </summary>
    public GenericPopupManager ShowGenericPopupOneOverrideWithCloseOverride(string textTitle, string textBody, string textButton, UnityAction positiveButtonListener, UnityAction closeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowOneButtonWithCloseDelayed(textTitle, textBody, textButton, positiveButtonListener, closeButtonListener, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Returns genericPopupNoButtons, the only popup whose coroutine calls ShowNoButtons, and
    /// raises the block for the wait.
    /// </summary>
    public GenericPopupManager ShowGenericPopupNoButtons(string textTitle, string textBody, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowNoButtonsDelayed(textTitle, textBody, delay, fontSizeOverride));
        return genericPopupNoButtons;
    }

    /// <summary>
    /// Shows the same no-buttons popup through the same coroutine and with the same block handling
    /// as ShowGenericPopupNoButtons.
    /// </summary>
    public GenericPopupManager ShowNoButtonPopupLogged(string textTitle, string textBody, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.SetScreenName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowNoButtonsDelayed(textTitle, textBody, delay, fontSizeOverride));
        return genericPopupNoButtons;
    }

    /// <summary>
    /// Returns genericPopupTwoButtons. The coroutine passes the negative listener through the
    /// NegativeAndClose setter and registers no separate close listener.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithTwoButtons(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowTwoButtonsDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtons;
    }

    /// <summary>
    /// Unlike ShowGenericPopupWithTwoButtons, this sets delayedFullScreenBlock inactive before
    /// starting the coroutine, so input stays available during the delay.
    /// </summary>
    public GenericPopupManager ShowTwoButtonPopupWithFirstAnalytics(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.GetManager().SetScreenName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(false);
        StartCoroutine(ShowTwoButtonsDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtons;
    }

    /// <summary>
    /// The black counterpart of ShowGenericPopupWithTwoButtons. It uses the same listener and block
    /// handling and returns genericPopupTwoButtonsBlack.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithTwoButtonsBlack(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowTwoButtonsBlackDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtonsBlack;
    }

    /// <summary>
    /// Uses the same coroutine, popup and raised block as ShowGenericPopupWithTwoButtonsBlack.
    /// </summary>
    public GenericPopupManager ShowTwoButtonBlackPopupTracked(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.SetUserName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowTwoButtonsBlackDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtonsBlack;
    }

    /// <summary>
    /// The green counterpart. It returns genericPopupTwoButtonsGreen and uses the green coroutine.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithTwoButtonsGreen(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowTwoButtonsGreenDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtonsGreen;
    }

    /// <summary>
    /// The close-override variants register the negative listener with the plain negative setter
    /// and the close listener separately. Without them, a single NegativeAndClose setter covers
    /// both.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithTwoButtonsAndCloseOverrideBlack(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowTwoButtonsBlackWithCloseDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, closeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtonsBlack;
    }

    /// <summary>
    /// Close-override variant on the default two-button popup, with the block raised during the
    /// wait.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithTwoButtonsAndCloseOverride(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowTwoButtonsWithCloseDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, closeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtons;
    }

    /// <summary>
    /// Close-override variant on the green two-button popup.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithTwoButtonsAndCloseOverrideGreen(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowTwoButtonsGreenWithCloseDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, closeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtonsGreen;
    }

    /// <summary>
    /// Maps button1 to the positive slot, and buttons 2 and 3 to Optional1 and Optional2. The
    /// negative listener goes through NegativeAndClose.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithThreeButtonsInside(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowThreeButtonsDelayed(textTitle, textBody, button1Text, button2Text, button3Text, button1Listener, button2Listener, button3Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupThreeButtonsInside;
    }

    /// <summary>
    /// Uses the same listener mapping as the three-button method above, on the black popup.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithThreeButtonsInsideBlack(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowThreeButtonsBlackDelayed(textTitle, textBody, button1Text, button2Text, button3Text, button1Listener, button2Listener, button3Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupThreeButtonsInsideBlack;
    }

    /// <summary>
    /// Extends the three-button mapping with button4 on Optional3 and returns
    /// genericPopupFourButtonsInside.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithFourButtonsInside(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowFourButtonsDelayed(textTitle, textBody, button1Text, button2Text, button3Text, button4Text, button1Listener, button2Listener, button3Listener, button4Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupFourButtonsInside;
    }

    /// <summary>
    /// The black four-button variant, with the same mapping and a raised block.
    /// </summary>
    public GenericPopupManager ShowGenericPopupWithFourButtonsInsideBlack(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowFourButtonsBlackDelayed(textTitle, textBody, button1Text, button2Text, button3Text, button4Text, button1Listener, button2Listener, button3Listener, button4Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupFourButtonsInsideBlack;
    }

    /// <summary>
    /// Goes through ShowFourButtonsAtEndOfFrame, which has no timed wait: the popup appears at the
    /// end of the current frame and the block is lowered then.
    /// </summary>
    public GenericPopupManager ShowFourButtonPopupWithEvent(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.Instance.SetUserName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowFourButtonsAtEndOfFrame(textTitle, textBody, button1Text, button2Text, button3Text, button4Text, button1Listener, button2Listener, button3Listener, button4Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupFourButtonsInside;
    }

    /// <summary>
    /// Uses the same end-of-frame coroutine and raised block as ShowFourButtonPopupWithEvent.
    /// </summary>
    public GenericPopupManager ShowFourButtonPopupWithScreenLog(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.LookupInstance().LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowFourButtonsAtEndOfFrame(textTitle, textBody, button1Text, button2Text, button3Text, button4Text, button1Listener, button2Listener, button3Listener, button4Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupFourButtonsInside;
    }

    /// <summary>
    /// Shows the same one-button popup with a negative listener as ShowGenericPopupTwoOverride,
    /// through the same delayed coroutine.
    /// </summary>
    public GenericPopupManager ShowOneButtonPopupWithNegativeListener(string textTitle, string textBody, string positiveTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.RetrieveInstance().SetScreenName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowOneButtonWithNegativeDelayed(textTitle, textBody, positiveTextButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Uses the end-of-frame coroutine, so the one-button popup with a negative listener appears
    /// after the current frame without any timed wait.
    /// </summary>
    public GenericPopupManager ShowOneButtonNegativePopup(string textTitle, string textBody, string positiveTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.FindInstance().LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowOneButtonWithNegativeAtEndOfFrame(textTitle, textBody, positiveTextButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Leaves delayedFullScreenBlock inactive and shows the black two-button popup at the end of
    /// the current frame, with separate negative and close listeners.
    /// </summary>
    public GenericPopupManager ShowTwoButtonBlackPopupWithClose(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.ResolveInstance().SetScreenName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(false);
        StartCoroutine(ShowTwoButtonsBlackWithCloseAtEndOfFrame(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, closeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtonsBlack;
    }

    /// <summary>
    /// Uses the same unblocked end-of-frame path and black popup as
    /// ShowTwoButtonBlackPopupWithClose.
    /// </summary>
    public GenericPopupManager ShowTwoButtonBlackClosePopupWithoutBlock(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.ResolveInstance().SetSessionId(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(false);
        StartCoroutine(ShowTwoButtonsBlackWithCloseAtEndOfFrame(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, closeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtonsBlack;
    }

    /// <summary>
    /// Sets the block inactive, then runs the regular delayed three-button coroutine, so the popup
    /// still waits out the delay but input stays live.
    /// </summary>
    public GenericPopupManager ShowThreeButtonPopupWithoutBlock(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.LocateInstance().SetUserName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(false);
        StartCoroutine(ShowThreeButtonsDelayed(textTitle, textBody, button1Text, button2Text, button3Text, button1Listener, button2Listener, button3Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupThreeButtonsInside;
    }

    /// <summary>
    /// The unblocked four-button path, shown at the end of the current frame.
    /// </summary>
    public GenericPopupManager ShowFourButtonPopupWithoutBlock(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.AcquireInstance().SetUserName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(false);
        StartCoroutine(ShowFourButtonsAtEndOfFrame(textTitle, textBody, button1Text, button2Text, button3Text, button4Text, button1Listener, button2Listener, button3Listener, button4Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupFourButtonsInside;
    }

    /// <summary>
    /// The unblocked one-button path with only a positive listener; the delay is still honoured.
    /// </summary>
    public GenericPopupManager ShowOneButtonPositivePopupWithoutBlock(string textTitle, string textBody, string positiveTextButton, UnityAction positiveButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.ResolveInstance().LogScreen(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(false);
        StartCoroutine(ShowOneButtonPositiveDelayed(textTitle, textBody, positiveTextButton, positiveButtonListener, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Uses the plain one-button coroutine, which sets no listeners, with the block raised during
    /// the wait.
    /// </summary>
    public GenericPopupManager ShowOneButtonPopupPlain(string textTitle, string textBody, string positiveTextButton, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.FetchInstance().SetSessionId(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowOneButtonPlainDelayed(textTitle, textBody, positiveTextButton, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// The unblocked one-button path with separate positive and close listeners, using the delayed
    /// coroutine.
    /// </summary>
    public GenericPopupManager ShowOneButtonClosePopupWithoutBlock(string textTitle, string textBody, string positiveTextButton, UnityAction positiveButtonListener, UnityAction closeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.RetrieveInstance().SetScreenName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(false);
        StartCoroutine(ShowOneButtonWithCloseListenerDelayed(textTitle, textBody, positiveTextButton, positiveButtonListener, closeButtonListener, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Shows the same plain one-button popup with a raised block as ShowOneButtonPopupPlain.
    /// </summary>
    public GenericPopupManager ShowOneButtonPopupRecorded(string textTitle, string textBody, string positiveTextButton, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.LocateInstance().SetUserName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowOneButtonPlainDelayed(textTitle, textBody, positiveTextButton, delay, fontSizeOverride));
        return genericPopup;
    }

    /// <summary>
    /// Shows the black two-button popup through the delayed coroutine, with the block raised.
    /// </summary>
    public GenericPopupManager ShowTwoButtonBlackPopupLogged(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.GetManager().SetUserName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowTwoButtonsBlackDelayed(textTitle, textBody, positiveTextButton, negativeTextButton, positiveButtonListener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupTwoButtonsBlack;
    }

    /// <summary>
    /// Shows the black four-button popup through the delayed coroutine, with the block raised.
    /// </summary>
    public GenericPopupManager ShowFourButtonBlackPopupLogged(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, UiScreenId analyticsSuccess, float delay = 0f, int fontSizeOverride = 28) {
        FirebaseAnalyticsManager.LookupInstance().SetScreenName(analyticsSuccess.ToString());
        delayedFullScreenBlock.SetActive(true);
        StartCoroutine(ShowFourButtonsBlackDelayed(textTitle, textBody, button1Text, button2Text, button3Text, button4Text, button1Listener, button2Listener, button3Listener, button4Listener, negativeButtonListener, delay, fontSizeOverride));
        return genericPopupFourButtonsInsideBlack;
    }

    /// <summary>
    /// Any delay at or below 0.01 counts as none, so 0.005 or a negative value goes straight to the
    /// end-of-frame wait. WaitForSeconds uses scaled time, so with Time.timeScale at 0 the wait
    /// does not finish and the raised block stays up.
    /// </summary>
    private IEnumerator ShowOneButtonDelayed(string textTitle, string textBody, string textButton, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        // The end-of-frame wait always runs, so even a zero-delay popup appears only after the
        // current frame has rendered, never inside the call that requested it.
        yield return new WaitForEndOfFrame();
        // The font size is set before ShowOneButton so the texts are laid out at that size when
        // they appear. Lowering the block comes last, once the popup is already up.
        genericPopup.SetFontSize(fontSizeOverride);
        genericPopup.ShowOneButton(textTitle, textBody, textButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Sets the positive listener only when it is not null, and sets it before ShowOneButton, so
    /// the popup has its handler the moment it becomes clickable.
    /// </summary>
    private IEnumerator ShowOneButtonPositiveDelayed(string textTitle, string textBody, string textButton, UnityAction positiveButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopup.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        genericPopup.SetFontSize(fontSizeOverride);
        genericPopup.ShowOneButton(textTitle, textBody, textButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Registers positive and close listeners independently. Either may be null, in which case no
    /// setter call is made for it, then the popup is shown and the block lowered.
    /// </summary>
    private IEnumerator ShowOneButtonWithCloseDelayed(string textTitle, string textBody, string textButton, UnityAction positiveButtonListener, UnityAction closeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopup.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != closeButtonListener) {
            genericPopup.SetOnClickListenerButtonClose(closeButtonListener);
        }
        genericPopup.SetFontSize(fontSizeOverride);
        genericPopup.ShowOneButton(textTitle, textBody, textButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Drives genericPopupNoButtons, which has no listeners to wire: wait, set the font size, show
    /// the title and body, lower the block.
    /// </summary>
    private IEnumerator ShowNoButtonsDelayed(string textTitle, string textBody, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        genericPopupNoButtons.SetFontSize(fontSizeOverride);
        genericPopupNoButtons.ShowNoButtons(textTitle, textBody);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Wires the listeners before ShowTwoButtons. The negative listener goes through
    /// SetOnClickListenerButtonNegativeAndClose, and no separate close listener is set on this
    /// path.
    /// </summary>
    private IEnumerator ShowTwoButtonsDelayed(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopupTwoButtons.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) { 
            genericPopupTwoButtons.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopupTwoButtons.SetFontSize(fontSizeOverride);
        genericPopupTwoButtons.ShowTwoButtons(textTitle, textBody, positiveTextButton, negativeTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Follows the same step order as ShowTwoButtonsDelayed, applied to
    /// genericPopupTwoButtonsBlack.
    /// </summary>
    private IEnumerator ShowTwoButtonsBlackDelayed(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopupTwoButtonsBlack.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) { 
            genericPopupTwoButtonsBlack.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopupTwoButtonsBlack.SetFontSize(fontSizeOverride);
        genericPopupTwoButtonsBlack.ShowTwoButtons(textTitle, textBody, positiveTextButton, negativeTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Follows the same step order as ShowTwoButtonsDelayed, applied to
    /// genericPopupTwoButtonsGreen.
    /// </summary>
    private IEnumerator ShowTwoButtonsGreenDelayed(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopupTwoButtonsGreen.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) { 
            genericPopupTwoButtonsGreen.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopupTwoButtonsGreen.SetFontSize(fontSizeOverride);
        genericPopupTwoButtonsGreen.ShowTwoButtons(textTitle, textBody, positiveTextButton, negativeTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// With a close listener present, the negative listener is set through
    /// SetOnClickListenerButtonNegative and the close listener through its own setter. The two
    /// buttons can then run different code.
    /// </summary>
    private IEnumerator ShowTwoButtonsBlackWithCloseDelayed(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopupTwoButtonsBlack.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) { 
            genericPopupTwoButtonsBlack.SetOnClickListenerButtonNegative(negativeButtonListener);
        }
        if (null != closeButtonListener) { 
            genericPopupTwoButtonsBlack.SetOnClickListenerButtonClose(closeButtonListener);
        }
        genericPopupTwoButtonsBlack.SetFontSize(fontSizeOverride);
        genericPopupTwoButtonsBlack.ShowTwoButtons(textTitle, textBody, positiveTextButton, negativeTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// The default two-button popup with separate negative and close setters. Each setter call is
    /// skipped when its listener is null.
    /// </summary>
    private IEnumerator ShowTwoButtonsWithCloseDelayed(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, float delay = 0f, int fontSizeOverride = 28) {
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopupTwoButtons.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) { 
            genericPopupTwoButtons.SetOnClickListenerButtonNegative(negativeButtonListener);
        }
        if (null != closeButtonListener) { 
            genericPopupTwoButtons.SetOnClickListenerButtonClose(closeButtonListener);
        }
        genericPopupTwoButtons.SetFontSize(fontSizeOverride);
        genericPopupTwoButtons.ShowTwoButtons(textTitle, textBody, positiveTextButton, negativeTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// The green counterpart of ShowTwoButtonsWithCloseDelayed, in the same step order.
    /// </summary>
    private IEnumerator ShowTwoButtonsGreenWithCloseDelayed(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopupTwoButtonsGreen.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) { 
            genericPopupTwoButtonsGreen.SetOnClickListenerButtonNegative(negativeButtonListener);
        }
        if (null != closeButtonListener) { 
            genericPopupTwoButtonsGreen.SetOnClickListenerButtonClose(closeButtonListener);
        }
        genericPopupTwoButtonsGreen.SetFontSize(fontSizeOverride);
        genericPopupTwoButtonsGreen.ShowTwoButtons(textTitle, textBody, positiveTextButton, negativeTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Sets up to four listeners, each only when not null: button1 as positive, button2 and button3
    /// as Optional1 and Optional2, and the negative one through NegativeAndClose. It then shows the
    /// three labels and lowers the block.
    /// </summary>
    private IEnumerator ShowThreeButtonsDelayed(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != button1Listener) { 
            genericPopupThreeButtonsInside.SetOnClickListenerButtonPositive(button1Listener);
        }
        if (null != button2Listener) { 
            genericPopupThreeButtonsInside.SetOnClickListenerButtonOptional1(button2Listener);
        }
        if (null != button3Listener) { 
            genericPopupThreeButtonsInside.SetOnClickListenerButtonOptional2(button3Listener);
        }
        if (null != negativeButtonListener) {
            genericPopupThreeButtonsInside.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopupThreeButtonsInside.SetFontSize(fontSizeOverride);
        genericPopupThreeButtonsInside.ShowThreeButtons(textTitle, textBody, button1Text, button2Text, button3Text);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Uses the same mapping and order as ShowThreeButtonsDelayed on the black three-button popup.
    /// </summary>
    private IEnumerator ShowThreeButtonsBlackDelayed(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != button1Listener) { 
            genericPopupThreeButtonsInsideBlack.SetOnClickListenerButtonPositive(button1Listener);
        }
        if (null != button2Listener) { 
            genericPopupThreeButtonsInsideBlack.SetOnClickListenerButtonOptional1(button2Listener);
        }
        if (null != button3Listener) { 
            genericPopupThreeButtonsInsideBlack.SetOnClickListenerButtonOptional2(button3Listener);
        }
        if (null != negativeButtonListener) {
            genericPopupThreeButtonsInsideBlack.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopupThreeButtonsInsideBlack.SetFontSize(fontSizeOverride);
        genericPopupThreeButtonsInsideBlack.ShowThreeButtons(textTitle, textBody, button1Text, button2Text, button3Text);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Uses the same pattern as the three-button coroutine with button4 added on Optional3, then
    /// calls ShowFourButtons with all four labels.
    /// </summary>
    private IEnumerator ShowFourButtonsDelayed(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) {
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != button1Listener) { 
            genericPopupFourButtonsInside.SetOnClickListenerButtonPositive(button1Listener);
        }
        if (null != button2Listener) { 
            genericPopupFourButtonsInside.SetOnClickListenerButtonOptional1(button2Listener);
        }
        if (null != button3Listener) { 
            genericPopupFourButtonsInside.SetOnClickListenerButtonOptional2(button3Listener);
        }
        if (null != button4Listener) { 
            genericPopupFourButtonsInside.SetOnClickListenerButtonOptional3(button4Listener);
        }
        if (null != negativeButtonListener) {
            genericPopupFourButtonsInside.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopupFourButtonsInside.SetFontSize(fontSizeOverride);
        genericPopupFourButtonsInside.ShowFourButtons(textTitle, textBody, button1Text, button2Text, button3Text, button4Text);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Uses the same mapping and order as ShowFourButtonsDelayed on the black four-button popup.
    /// </summary>
    private IEnumerator ShowFourButtonsBlackDelayed(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != button1Listener) { 
            genericPopupFourButtonsInsideBlack.SetOnClickListenerButtonPositive(button1Listener);
        }
        if (null != button2Listener) { 
            genericPopupFourButtonsInsideBlack.SetOnClickListenerButtonOptional1(button2Listener);
        }
        if (null != button3Listener) { 
            genericPopupFourButtonsInsideBlack.SetOnClickListenerButtonOptional2(button3Listener);
        }
        if (null != button4Listener) { 
            genericPopupFourButtonsInsideBlack.SetOnClickListenerButtonOptional3(button4Listener);
        }
        if (null != negativeButtonListener) {
            genericPopupFourButtonsInsideBlack.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopupFourButtonsInsideBlack.SetFontSize(fontSizeOverride);
        genericPopupFourButtonsInsideBlack.ShowFourButtons(textTitle, textBody, button1Text, button2Text, button3Text, button4Text);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Has no timed wait. After one end-of-frame yield it wires the four button listeners and the
    /// negative listener and shows genericPopupFourButtonsInside.
    /// </summary>
    private IEnumerator ShowFourButtonsAtEndOfFrame(string textTitle, string textBody, string button1Text, string button2Text, string button3Text, string button4Text, UnityAction button1Listener, UnityAction button2Listener, UnityAction button3Listener, UnityAction button4Listener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) {
        yield return new WaitForEndOfFrame();
        if (null != button1Listener) { 
            genericPopupFourButtonsInside.SetOnClickListenerButtonPositive(button1Listener);
        }
        if (null != button2Listener) { 
            genericPopupFourButtonsInside.SetOnClickListenerButtonOptional1(button2Listener);
        }
        if (null != button3Listener) { 
            genericPopupFourButtonsInside.SetOnClickListenerButtonOptional2(button3Listener);
        }
        if (null != button4Listener) { 
            genericPopupFourButtonsInside.SetOnClickListenerButtonOptional3(button4Listener);
        }
        if (null != negativeButtonListener) {
            genericPopupFourButtonsInside.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopupFourButtonsInside.SetFontSize(fontSizeOverride);
        genericPopupFourButtonsInside.ShowFourButtons(textTitle, textBody, button1Text, button2Text, button3Text, button4Text);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Runs on the one-button genericPopup and gives its negative listener to NegativeAndClose,
    /// after the usual delay and end-of-frame wait.
    /// </summary>
    private IEnumerator ShowOneButtonWithNegativeDelayed(string textTitle, string textBody, string positiveTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopup.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) {
            genericPopup.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopup.SetFontSize(fontSizeOverride);
        genericPopup.ShowOneButton(textTitle, textBody, positiveTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Skips the timed wait and runs one end-of-frame yield. It then registers positive, negative
    /// and close listeners separately on the black two-button popup before showing it.
    /// </summary>
    private IEnumerator ShowTwoButtonsBlackWithCloseAtEndOfFrame(string textTitle, string textBody, string positiveTextButton, string negativeTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, UnityAction closeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopupTwoButtonsBlack.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) { 
            genericPopupTwoButtonsBlack.SetOnClickListenerButtonNegative(negativeButtonListener);
        }
        if (null != closeButtonListener) { 
            genericPopupTwoButtonsBlack.SetOnClickListenerButtonClose(closeButtonListener);
        }
        genericPopupTwoButtonsBlack.SetFontSize(fontSizeOverride);
        genericPopupTwoButtonsBlack.ShowTwoButtons(textTitle, textBody, positiveTextButton, negativeTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Sets no listeners at all, so the button keeps whatever handler the popup already has. It
    /// only waits, sets the font size and shows the texts.
    /// </summary>
    private IEnumerator ShowOneButtonPlainDelayed(string textTitle, string textBody, string positiveTextButton, float delay = 0f, int fontSizeOverride = 28) {
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        genericPopup.SetFontSize(fontSizeOverride);
        genericPopup.ShowOneButton(textTitle, textBody, positiveTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// Registers positive and close listeners on genericPopup after the delay; either one is
    /// skipped when null.
    /// </summary>
    private IEnumerator ShowOneButtonWithCloseListenerDelayed(string textTitle, string textBody, string positiveTextButton, UnityAction positiveButtonListener, UnityAction closeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        if (delay > 0.01f) {
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopup.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != closeButtonListener) {
            genericPopup.SetOnClickListenerButtonClose(closeButtonListener);
        }
        genericPopup.SetFontSize(fontSizeOverride);
        genericPopup.ShowOneButton(textTitle, textBody, positiveTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// The end-of-frame twin of ShowOneButtonWithNegativeDelayed, with the same listener wiring and
    /// no timed wait.
    /// </summary>
    private IEnumerator ShowOneButtonWithNegativeAtEndOfFrame(string textTitle, string textBody, string positiveTextButton, UnityAction positiveButtonListener, UnityAction negativeButtonListener, float delay = 0f, int fontSizeOverride = 28) { 
        yield return new WaitForEndOfFrame();
        if (null != positiveButtonListener) { 
            genericPopup.SetOnClickListenerButtonPositive(positiveButtonListener);
        }
        if (null != negativeButtonListener) {
            genericPopup.SetOnClickListenerButtonNegativeAndClose(negativeButtonListener);
        }
        genericPopup.SetFontSize(fontSizeOverride);
        genericPopup.ShowOneButton(textTitle, textBody, positiveTextButton);
        delayedFullScreenBlock.SetActive(false);
    }

    /// <summary>
    /// restartFade is only switched on and off here. EnableRestartFade, ActivateRestartFade and
    /// ShowRestartFadeOverlay are identical, and Reset leaves this object as it is.
    /// </summary>
    public void DisableRestartFade() {
        restartFade.SetActive(false);
    }

    public void EnableRestartFade() {
        restartFade.SetActive(true);
    }

    public void ActivateRestartFade() { 
        restartFade.SetActive(true);
    }

    public void ShowRestartFadeOverlay() { 
        restartFade.SetActive(true);
    }

    public FaderManager GetFader() {
        return fader;
    }

    /// <summary>
    /// Passes fixed values to the fader's fade-in and fade-out setters.
    /// SetStandardFaderParams, which Reset also runs, sets both through SetFadeInDuration and
    /// SetFadeOutDuration to 0.5.
    /// </summary>
    public void ApplyLongFadeOutTimings() { 
        fader.SetFadeInDuration(1903);
        fader.SetFadeOutDuration(935);
    }

    /// <summary>
    /// Sets the fade-in and the fade-out with fixed values.
    /// </summary>
    public void ApplyLongFadeInTimings() {
        fader.SetFadeInDuration(1332);
        fader.SetFadeOutDuration(1835);
    }

    /// <summary>
    /// Sets 0.5 for fade-in and fade-out. Reset calls this right after fader.Reset, so these
    /// durations are the ones left once the fader has been reset.
    /// </summary>
    public void SetStandardFaderParams()
    {
        fader.SetFadeInDuration(0.5f);
        fader.SetFadeOutDuration(0.5f);
    }

    public PopupStoryRestartManager GetStoryRestartPopup() {
        return storyRestartPopup;
    }

    /// <summary>
    /// Deactivates only mainGroup. Children keep their own active flags, so a later Reset is what
    /// both reactivates the group and hides them.
    /// </summary>
    public void Disable() {
        mainGroup.SetActive(false);
    }

    /// <summary>
    /// Reactivates mainGroup first, then resets the fader and applies the standard durations. Every
    /// popup, overlay and label in the list is hidden. The profile input dialogs and restartFade
    /// are left untouched. The loading flags keep their values, but with the overlay objects now
    /// inactive the next show sees wasActive false and replays its fade-in anyway.
    /// </summary>
    public void Reset() {
        mainGroup.SetActive(true);
        fader.Reset();
        SetStandardFaderParams();
        fullScreenBlock.SetActive(false);
        genericPopup.gameObject.SetActive(false);
        genericPopupNoButtons.gameObject.SetActive(false);
        genericPopupTwoButtons.gameObject.SetActive(false);
        genericPopupTwoButtonsBlack.gameObject.SetActive(false);
        genericPopupTwoButtonsGreen.gameObject.SetActive(false);
        genericPopupThreeButtonsInside.gameObject.SetActive(false);
        genericPopupThreeButtonsInsideBlack.gameObject.SetActive(false);
        genericPopupFourButtonsInside.gameObject.SetActive(false);
        genericPopupFourButtonsInsideBlack.gameObject.SetActive(false);
        connectingAnimation.gameObject.SetActive(false);
        connectingAnimationShadow.gameObject.SetActive(false);
        connectingAnimationTextProgress.gameObject.SetActive(false);
        connectingAnimationTextHint.gameObject.SetActive(false);
        connectingAnimationTop.gameObject.SetActive(false);
        connectingAnimationTopTextProgress.gameObject.SetActive(false);
        connectingAnimationTopTextHint.gameObject.SetActive(false);
        settingsPopup.gameObject.SetActive(false);
        gamePassSettingsPopup.gameObject.SetActive(false);
        // This is optional here, as in ShowProfileThemeSettings, so a scene without a theme popup
        // does not throw during Awake.
        if (null != profileThemeSettingsPopup) {
            profileThemeSettingsPopup.gameObject.SetActive(false);
        }
        socialPopup.gameObject.SetActive(false);
        popupRemoveAds.gameObject.SetActive(false);
        popupOnlineResources.gameObject.SetActive(false);
        popupPromoCodes.gameObject.SetActive(false);
        popupGenericNotification.gameObject.SetActive(false);
        popupOfferManager.gameObject.SetActive(false);
        popupGamePasses.gameObject.SetActive(false);
        if (null != popupSkinShop) {
            popupSkinShop.gameObject.SetActive(false);
        }
        avatarCollectionsItem.gameObject.SetActive(false);
        // Lowers the delayed block, but a popup coroutine that is still pending is not stopped.
        // Because this object stays active, that coroutine will show its popup later.
        delayedFullScreenBlock.SetActive(false);
        fullScreenLiveOffer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Compares against this before clearing, so destroying a second copy of the component does not
    /// wipe the reference to the live one.
    /// </summary>
    void OnDestroy() { 
        if(_instance == this) _instance = null;
    }

    /// <summary>
    /// Relies on Unity's bool conversion, which is false for null or destroyed objects. Awake does
    /// not assign _instance, so this returns false until Instance or GetOrFindInstance has run
    /// once. HasActiveInstance below is identical.
    /// </summary>
    public static bool IsInitialized() { 
        if(!_instance) { 
            return false;
        }
        return true;
    }

    public static bool HasActiveInstance() { 
        if(!_instance) { 
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true without checking _instance.
    /// </summary>
    public static bool HasInstanceOrDefault() { 
        return true;
    }

    /// <summary>
    /// Finds the instance lazily. FindObjectOfType returns only active objects, so if none is
    /// active this logs and returns null, and the search runs again on every access until one is
    /// found. The result is cached until OnDestroy clears it.
    /// </summary>
    public static CommonUserInterface Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(CommonUserInterface)) as CommonUserInterface;
                if (_instance == null)
                {
                    GameUtils.LogDebugIfOn("There needs to be one active CommonUserInterface script on a GameObject in your scene.");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Performs the same lazy lookup as the Instance getter, using Unity's bool test instead of ==
    /// null, and logs through a different GameUtils method when nothing is found.
    /// </summary>
    public static CommonUserInterface GetOrFindInstance() { 
        if(!_instance) { 
            _instance = FindObjectOfType(typeof(CommonUserInterface)) as CommonUserInterface;
            if(!_instance) { 
                GameUtils.LogDebugTextIfEnabled(" releasing ");
            }
        }
        return _instance;
    }

    // Further names callers use for showing the connecting overlay with a hint.
    public void ShowConnectingMessage(string hintText, byte a = 0) { ShowConnectingAnimationWithHint(hintText, a); }
    public void ShowNotification(string hintText, byte a = 0) { ShowConnectingAnimationWithHint(hintText, a); }
    public void ShowToast(string hintText, byte a = 0) { ShowConnectingAnimationWithHint(hintText, a); }
    public void UpdateCurrenciesTexts(string hintText, byte a = 0) { ShowConnectingAnimationWithHint(hintText, a); }
}
