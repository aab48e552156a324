/*
 * Sets up the story screen each time its object is enabled. It copies the story and anthology
 * header indexes into static header state, adjusts lobby and settings flags, logs a first-day
 * analytics event for a qualifying player, subscribes handlers to many named events and then
 * pushes the story screen. The other methods are handlers and helpers: backend error popups with a
 * retry, restoring the view when the hub is back on top, removing super mappings from the save,
 * and replacing lounge characters that no longer match the saved lounge state. Many handlers first
 * check the top of ScreenStack, so they act only while their screen is showing.
 */
using UnityEngine;
using System;using System.Collections.Generic;
public partial class SceneStoryManager : MonoBehaviour {
private void OnEnable() {
SpawnStoryInterface();
// When storyHeader or anthology is null, the static index keeps whatever value it already had.
if (null != storyHeader) {
StoryInterfaceHeaderManager.storyIndex = storyHeader.index;}
if (null != anthology) {
StoryInterfaceHeaderManager.anthologyIndex = anthology.header.index;}
DialogueAlpha = 0.85f;
SceneLobbyManager2.returnedFromStory = true;
ApplicationFocusManager.Deactivate();
SceneLobbyManager2.anthologyPropertiesInitializationCounter++;
PopupSettingsManager.excludeCurrentChapterMissingLanguages = true;
// GetActiveStory2(-1) is looked up again on every use in this class rather than cached, so each
// call reads the account's current active story.
chapterIndex = Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex();
// The event is logged only when both conditions hold. For example, 0 days since install with
// GemCount 1 logs it, but 0 days with GemCount 2 does not.
if (Account.Instance2.GetDaysSinceInstall() < 1 && 1 == Account.Instance2.GemCount) {
FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.d1Ret.ToString(), ClientEventCode.d1Board.ToString(), AnalyticsEventId.d1ChaptSt.ToString(), true, false);}
// This applies to unfinished stories whose header index is a multiple of five, including index 0.
// The result of NextChapterIndex is not stored here.
if (!Account.Instance2.GetActiveStory2(-1).Header.IsProgressResolved() && null != storyHeader && storyHeader.index % 5 == 0) {
Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex();}
CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
isSaveRequested = true;
// Every handler is registered through EventDispatcher, and the event name comes from either a
// literal string or a field. The handlers run only when those events are raised later.
EventDispatcher.Instance.Subscribe(onNeedToOpenLoveInterestsLounge, HandleLoungeRequest);
EventDispatcher.Instance.Subscribe("OnLoungePremiumChoicesHistorySuccess", FinishLoadingWhenReady);
EventDispatcher.Instance.Subscribe("OnLoungePremiumChoicesHistoryException", ResetLoungeState);
EventDispatcher.Instance.Subscribe("OnPopupProfileSaveCutsceneInputCancel", ResumeStory);
EventDispatcher.Instance.Subscribe("OnPopupProfileSaveCutsceneInputEndEdit", HandleCutsceneSaveInput);
EventDispatcher.Instance.Subscribe(onStoryManInTheMiddleAttackDetected, ShowNotGenuineCopyError);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderBackClick", ToggleInterfaceHeader);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderShopClick", HandleInteractionTick);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderAvatarClick", HandleHeaderAvatarClick);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderSettingsClick", HandleSettingsInput);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderRewindClick", ShowChapterRewindPopup);
EventDispatcher.Instance.Subscribe("OnResolutionChanged", ShowRestartPopupIfIdle);
EventDispatcher.Instance.Subscribe("OnPostEffectSettingsChanged", RefreshImageEffects);
EventDispatcher.Instance.Subscribe("OnSettingsPopupClose", OnEnvironmentsRefresh);
EventDispatcher.Instance.Subscribe("OnSettingsPopupCloseAndNeedToRestartGame", ResetFilterAndRestartPrompt);
EventDispatcher.Instance.Subscribe("OnSettingsPopupCloseAndNeedToRestartGame2", ShowRestartPopup);
EventDispatcher.Instance.Subscribe("OnSettingsPopupCloseAndNeedToShowPostEnableNotif", ShowPostEffectsNotice);
EventDispatcher.Instance.Subscribe("OnSettingsPopupCloseAndNeedToShowGameModeNotif", CheckForbidTools);
EventDispatcher.Instance.Subscribe("OnAccountSignInSuccess", RestartApp);
EventDispatcher.Instance.Subscribe(onOnDemandResourcesDownloadSuccess, CancelStoryLoad);
EventDispatcher.Instance.Subscribe(onOnDemandResourcesDownloadFailed, RetryDownloadOrShowError);
EventDispatcher.Instance.Subscribe("OnChoiceExtendedPlayNewAmbient", ApplyEnvironmentAmbient);
EventDispatcher.Instance.Subscribe("OnChoiceExtendedLayerChange", LoadStoryFromSavedPair);
EventDispatcher.Instance.Subscribe("OnChoiceExtendedEnvironmentChange", StartStoryLoad);
EventDispatcher.Instance.Subscribe("OnChoiceExtendedEnvironmentChangeOnInit", StartStoryLoad3);
EventDispatcher.Instance.Subscribe(onRewardScreenAssetsDownloadSuccess, FadeInAfterConnect);
EventDispatcher.Instance.Subscribe(onRewardScreenAssetsDownloadFailed, RetryAssetDownload);
EventDispatcher.Instance.Subscribe(onBackendPremiumChoiceRetry, RetryPremiumChoice);
EventDispatcher.Instance.Subscribe(onBackendPremiumChoiceException, ShowPremiumChoiceErrorPopup);
EventDispatcher.Instance.Subscribe(onBackendPremiumChoiceSuccess, ResolvePremiumChoiceResult);
EventDispatcher.Instance.Subscribe(onAchievementSyncSuccess, ShowAchievementReward);
EventDispatcher.Instance.Subscribe(onAchievementSyncException, OnConnectionRetried);
EventDispatcher.Instance.Subscribe(onStoryCurrencyInfoClick, InitPurchaseAndFadeIn);
EventDispatcher.Instance.Subscribe(onStoryChoiceClick, ExitStory);
EventDispatcher.Instance.Subscribe(onCollectableDialogCollect, ExitStoryToHeader);
EventDispatcher.Instance.Subscribe(onCollectableDialogUsed, HideLoungeInterface);
EventDispatcher.Instance.Subscribe(onCollectableDialogShown, HideStoryInterface);
EventDispatcher.Instance.Subscribe("OnDialogReadInputEndEdit", ApplyReadInputChoice);
EventDispatcher.Instance.Subscribe("OnAccountSave", OnAvatarPanelRequested);
EventDispatcher.Instance.Subscribe("OnStorySplashManagerAssetsDownloadSuccess", OnSplashAssetsDownloaded);
EventDispatcher.Instance.Subscribe(onAvatarScreenClosed, FinishStoryLoad);
EventDispatcher.Instance.Subscribe(onStoryAdsProviderAdSuccess, OnStoryAdsProviderAdSuccess);
EventDispatcher.Instance.Subscribe("OnPopupRemoveAdsManagerDismissed", ResumeRemoveAdsOffer);
EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", OnStoryScreenResumed);
EventDispatcher.Instance.Subscribe(SceneAvatarManager.onAvatarScreenLeft, ResumeAfterPause);
EventDispatcher.Instance.Subscribe(onAvatarScreenAssetsDownloadSuccess, OnAvatarSelectionCompleted);
EventDispatcher.Instance.Subscribe(onAvatarScreenAssetsDownloadFailed, OnAvatarAssetsDownloadFailed);
EventDispatcher.Instance.Subscribe(SceneLoungeManager.onLoungeScreenLeft, OnStoryStarted);
EventDispatcher.Instance.Subscribe(onLoungeScreenAssetsDownloadSuccess, OpenLoveInterestsLounge);
EventDispatcher.Instance.Subscribe(onLoungeScreenAssetsDownloadFailed, RetryStoryDownload);
EventDispatcher.Instance.Subscribe(onSceneStoryManagerPremiumChoiceAdsProviderAdSuccess, OnAssetBundleLoaded);
EventDispatcher.Instance.Subscribe(onSceneStoryManagerPremiumChoiceAdsProviderAdFailed, ShowAdFailedPopup);
EventDispatcher.Instance.Subscribe("OnPopupRemoveAdsManagerContinueToPurchasingScreen", RefreshStoryUi);
EventDispatcher.Instance.Subscribe("OnPopupOfferManagerContinueToPurchasingScreen", RefreshStoryScreen);
EventDispatcher.Instance.Subscribe(onGetCdnDataForAvatarScreenSuccess, OnGetCdnDataForAvatarScreenSuccess);
EventDispatcher.Instance.Subscribe(onGetCdnDataForAvatarScreenException, OnGetCdnDataForAvatarScreenException);
EventDispatcher.Instance.Subscribe(onGetCdnDataBeforeOnDemandSuccess, OnGetCdnDataBeforeOnDemandSuccess);
EventDispatcher.Instance.Subscribe(onGetCdnDataBeforeOnDemandException, OnGetCdnDataBeforeOnDemandException);
EventDispatcher.Instance.Subscribe("OnVideoLayerAutoHide", ResendPendingDialogue);
EventDispatcher.Instance.Subscribe(onConsumeEnergySuccess, CheckEnergyAndStartLounge);
EventDispatcher.Instance.Subscribe(onConsumeEnergyException, ShowBackendErrorPopup);
EventDispatcher.Instance.Subscribe(onTryToFireNoteshowTimer, ApplyDisappearState);
EventDispatcher.Instance.Subscribe("OnGamePassUnlockContinueToPurchasingScreen", CloseGamePassesIfOnStory);
EventDispatcher.Instance.Subscribe("OnFullscreenLiveOfferContinueToPurchasingScreen", HideStoryScene);
EventDispatcher.Instance.Subscribe(onBackendPassResourcesChangedType0, RefreshStoryPassState);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceButtonUndoClick", ConfirmPassUndo);
EventDispatcher.Instance.Subscribe(onShowStoryHeaderInterfaceGamePassAndUndoButton, ResumeWithUndoButton);
EventDispatcher.Instance.Subscribe(onBackendUndoPremiumChoiceException, ShowUndoErrorPopup);
EventDispatcher.Instance.Subscribe(onBackendUndoPremiumChoiceSuccess, ShowUndoPassPopup);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceFastForwardActivate", ApplyVignetteAndSpeed);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceFastForwardStop", ResetFastForwardState);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderShown", EnableVfxBlur);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderHideComplete", ProcessDeferredLoungeState);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderShown", OnHeaderHidden);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderFastForwardEnable", EnableFastForwardHeader);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderFastForwardDisable", HideFastForwardIfStory);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceAutoReaderActivate", OnNextLineRequested);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceAutoReaderStop", StopAutoReader);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderAutoReadEnable", ShowHeaderIfStoryScreen);
EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderAutoReadDisable", StopAutoReaderIfStory);
EventDispatcher.Instance.Subscribe(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, RefreshGamePassState);
// The screen is pushed after all subscriptions. Handlers that compare PeekScreen with screenStory
// only act once this push has happened.
ScreenStack.PushScreen(UiScreenId.screenStory);}
/// <summary>
/// The connecting animation is hidden before the popup so the spinner is not left running behind
/// it. The device id is appended in parentheses to the error text, and the retry button calls
/// SubmitUndoPremiumChoice.
/// </summary>
private void ShowUndoErrorPopup() {
CommonUserInterface.Instance.HideConnectingAnimation();
CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry"), SubmitUndoPremiumChoice, UiScreenId.popupBackendError, 0f, 28);}
/// <summary>
/// Does nothing unless the hub is the top screen. Otherwise it resumes header events, canvases,
/// cameras, the character render camera and the story interface, then environments and audio.
/// </summary>
private void RefreshHubScreen() {
if (ScreenStack.PeekScreen() != UiScreenId.screenHub) {
return;}
if (null != storyInterfaceHeaderManager) {
storyInterfaceHeaderManager.ResumeEvents();}
EnableCanvases();
ActivateCameras();
EnableCharacterRenderCamera();
ResumeStoryInterface();
// The step runner is advanced only when the current step is a chapter end and the environment step
// is in the changeEnvironmentVideoPrepared phase. In every other case it is left where it is.
if (ScreenOverlay.GetLastEntry().GetStep().Type == CutsceneStep.CommandType.chapterEnd && ScreenOverlay.GetLastEntry().GetEnvironmentSet().CurrentPhase == StoryStepEnvironmentSet.EnvironmentSetPhase.changeEnvironmentVideoPrepared) {
ScreenOverlay.GetLastEntry().Advance(1541f, 1);}
ResetEnvironmentLayers();
ResumeAudio();
// isEnergyPurchase is read before ClearStoryFlags runs.
if (isEnergyPurchase) {
ShowRateGamePopup();}
ClearStoryFlags();
// The game passes popup reopens only when PassesItem asked for it to be reopened after the
// purchasing screen closes.
if (PassesItem.reopenOnPurchasingScreenLeft) {
ShowGamePassesPopup();}}
/// <summary>
/// Pairs a label with its scene object in a new BundleViewHolder and sets no other fields.
/// </summary>
private BundleViewHolder CreateNpcEntry(string label, GameObject target) {
return new BundleViewHolder() {Label = label, Target = target,};}
/// <summary>
/// Passes the mapping's SortOrder and MaxPurchases to LoungeMappingGateReached together with the
/// save data, and returns its answer.
/// </summary>
public static bool LoungeMappingUnlockReached(ShopOfferRules mapping, StorySaveData saveData) {
return LoungeMappingGateReached(saveData, mapping.SortOrder, mapping.MaxPurchases);}
/// <summary>
/// Sets premiumChoiceManInTheMiddleAttack to 1 and hides the connecting animation. It then shows a
/// two-button popup in which both buttons call QuitApplication, so either choice quits the
/// application.
/// </summary>
private void ShowLoungeUnavailablePopup() {
premiumChoiceManInTheMiddleAttack = 1;
CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetText("sksn"), LocalizationManager2.CreateLoggedInstance().GetFormattedText(", ") + "OnPublicProfileThemeDownloadSuccess" + Account.Instance2.DeviceId + "loungenotavailable", LocalizationManager2.Instance.GetFormattedText(""), QuitApplication, QuitApplication, UiScreenId.popupLoungeUnavailable, 146f, 29);}
/// <summary>
/// Finds lounge characters on screen whose id or lounge props no longer match the saved lounge
/// state, and hands each one to SpawnNonPlayerCharacterSlot with the resolved id.
/// </summary>
private void RemoveStaleLoungeNpcs() {
try {
StorySaveData saveData = Account.Instance2.GetActiveStory2(-1);
// Returns early when there is no active save or when AvatarId is null or empty.
if (saveData == null || saveData.Body.AvatarId == null || saveData.Body.AvatarId.Length == 0) {
return;}
// The character id is resolved from AvatarId. If the resolved id is null or empty, nothing is
// replaced.
string npcId = ResolveEnvironmentId(saveData.Body.AvatarId);
if (npcId == null || npcId.Length == 0) {
return;}
// Stale entries are collected first so that the scan of ChoiceHistory finishes before any
// replacement starts.
List<BundleViewHolder> staleEntries = new List<BundleViewHolder>();
for (int index = 0; index < ChoiceHistory.Count; index++) {
if (ChoiceHistory[index] != null && !((UnityEngine.Object)null == (UnityEngine.Object)ChoiceHistory[index].Target)) {
NonPlayerCharacterManager npcManager = ChoiceHistory[index].Target.GetComponent<NonPlayerCharacterManager>();
if ((UnityEngine.Object)null == (UnityEngine.Object)npcManager) {
continue;}
// An entry is stale when it does not match the id together with GetFilteredItems(), or when its
// effective lounge props changed. It is then kept only if its own id is null or different, or the
// props changed.
if (false == npcManager.IsEqual(npcId, saveData.Body.GetFilteredItems()) || npcManager.EffectiveLoungePropsChanged()) {
if (npcManager.GetNpcId() == null || false == npcManager.GetNpcId().Equals(npcId) || npcManager.EffectiveLoungePropsChanged()) {
// Even a stale entry is replaced only if it has not been faded out by a step and AssetLookup can
// find a story character for the id.
if (!npcManager.FadedOutByStep() && !((UnityEngine.Object)null == (UnityEngine.Object)AssetLookup.FindStoryNpc(npcId, ""))) {
staleEntries.Add(ChoiceHistory[index]);}
}}
}}
// Each stale entry gets its own call with the same resolved id.
for (int index = 0; index < staleEntries.Count; index++) {
SpawnNonPlayerCharacterSlot(staleEntries[index], npcId);}
}
catch (System.Exception ex) {
// Any exception is logged and swallowed. Entries already replaced before the failure stay
// replaced.
GameUtils.LogException3(ex);}
}
/// <summary>
/// Rejects null or empty names, names starting with "temp" in any letter case, names that parse
/// fully as an int, and names containing ':' or ';'. For example, "TempHat" and "42" return false
/// and "hat_01" returns true.
/// </summary>
public static bool LoungeSnapshotSpriteUsable(string spriteName) {
if (spriteName == null || spriteName.Length == 0) {
return false;}
if (spriteName.StartsWith("temp", StringComparison.OrdinalIgnoreCase)) {
return false;}
int number = 0;
// int.TryParse with default settings also accepts a sign and surrounding spaces, so " -7" is
// rejected. A digit string too large for an int fails to parse and is not rejected by this check.
if (int.TryParse(spriteName, out number)) {
return false;}
if (spriteName.IndexOf(':') >= 0 || spriteName.IndexOf(';') >= 0) {
return false;}
return true;}
/// <summary>
/// Runs only while the story screen is on top, and then calls TryAutoSignIn with false.
/// </summary>
private void RefreshStoryPassState() {
if (ScreenStack.PeekScreen() != UiScreenId.screenStory) {
return;}
TryAutoSignIn(false);}
/// <summary>
/// Returns whatever CardRepository.IsListedInShopMode says for this mapping.
/// </summary>
public static bool LoungeMappingListedInShopMode(ShopOfferRules mapping) {
return CardRepository.IsListedInShopMode(mapping);}
private void RemoveSuperMapping(string mappingId) {
try {
// A null or empty id is logged and ignored, and nothing is removed or saved.
if (mappingId == null || mappingId.Length == 0) {
GameUtils.LogDebugIfEnabled("[Lounge] $REMOVESUPERMAPPING with an empty id() - ignored");
return;}
// The mapped look is read before the mapping is removed, so it is still available for releasing
// its animation packs after the save.
string mappedLook = Account.Instance2.GetActiveStory2(-1).Body.LookupValue(mappingId);
Account.Instance2.GetActiveStory2(-1).Body.RemoveKeyedValue(mappingId);
// The whole account is saved before the packs are released. Any exception is logged and ends the
// method.
Account.Instance2.SaveAll();
ReleaseSuperMappedLookNpcAnimationPacks(mappedLook);}
catch (System.Exception ex) {
GameUtils.LogException3(ex);}
}
/// <summary>
/// The fast-forward object is activated only while the story screen is on top and the manager
/// reference is set.
/// </summary>
private void EnableFastForwardHeader() {
if (ScreenStack.PeekScreen() != UiScreenId.screenStory) {
return;}
if (null != fastForwardManager) {
fastForwardManager.gameObject.SetActive(true);}}
/// <summary>
/// Both filters are set to empty strings on the active story body. No save is triggered here.
/// </summary>
private void ClearLoungeFilters() {
Account.Instance2.GetActiveStory2(-1).Body.SetToastAnchor("");
Account.Instance2.GetActiveStory2(-1).Body.SetHallOfFameKey("");}
/// <summary>
/// Looks up the object name for the label in storyProgress and returns the first front environment
/// whose GameObject name matches exactly. It returns null when nothing matches, including when the
/// name is null.
/// </summary>
private GameObject FindNpcGameObject(string label) {
string objectName = storyProgress.Body.ResolveItemAlias(label);
for (int index = 0; index < frontEnvironments.Count; index++) {
if (frontEnvironments[index].gameObject.name.Equals(objectName)) {
return frontEnvironments[index].gameObject;}}
return null;}
/// <summary>
/// Replaces a lounge character entry with a new render-texture character under
/// playerCharacterPivot. The old manager's requested and delayed emotions are read first so the new
/// character can show the same ones.
/// </summary>
private void SpawnNpcRenderTexture(BundleViewHolder entry, string npcId) {
NonPlayerCharacterManager oldManager = entry.Target.GetComponent<NonPlayerCharacterManager>();
string label = entry.Label;
CharacterEmotion requestedEmotion = oldManager.GetLastEmotionRequested();
CharacterEmotion delayedEmotion = oldManager.GetLastDelayedDefaultEmotionRequested();
PromoteLoungeNpcAssetToChapterLifetime(npcId);
List<BundleViewHolder> removedEntries = new List<BundleViewHolder>();
removedEntries.Add(entry);
// The old entry is taken out of ChoiceHistory and hidden at once, before the new object is built.
// It stays removed even if building the replacement fails.
ChoiceHistory.Remove(entry);
oldManager.HideAtOnce();
GameObject renderObject = null;
try {
renderObject = UnityEngine.Object.Instantiate<GameObject>(AssetsManager.Instance2.nonPlayerCharacterRenderTexturePrefab);
LayoutHelper.SetAnchor(renderObject.GetComponent<RectTransform>(), GridAlignment.TopRight);
LayoutHelper.SetPositionAndSize(renderObject.GetComponent<RectTransform>(), 264.0f, 1447.0f, 669.0f);
renderObject.transform.SetParent(playerCharacterPivot.transform, true);
int siblingIndex = -1;
// The scan starts at index 1. Each entry parented to the pivot updates siblingIndex, and the scan
// stops at the entry with the same label. For example, pivot entries at sibling indexes 3 and 5,
// with the label on the first, give 3; with no label match they give 5.
for (int index = 1; index < ChoiceQueue.Count; index++) {
if (ChoiceQueue[index] != null && !((UnityEngine.Object)null == (UnityEngine.Object)ChoiceQueue[index].Target) && (UnityEngine.Object)ChoiceQueue[index].Target.transform.parent == (UnityEngine.Object)playerCharacterPivot.transform) {
siblingIndex = ChoiceQueue[index].Target.transform.GetSiblingIndex();
if (ChoiceQueue[index].Label != null && ChoiceQueue[index].Label.Equals(label)) {
break;}
}}
// If no queued entry sits under the pivot, the new object becomes the first child.
if (siblingIndex >= 0) {
renderObject.transform.SetSiblingIndex(siblingIndex);}
else {
renderObject.transform.SetAsFirstSibling();}
NonPlayerCharacterManager newManager = renderObject.GetComponent<NonPlayerCharacterManager>();
newManager.Initialize(npcId, Account.Instance2.GetActiveStory2(-1).Body.GetFilteredItems(), HorizontalDirection.left, true);
ApplyChoiceTarget(npcId);
newManager.AnimateAppearance(StoryTransitionType.animationStoryAppearFromRight);
// The captured emotions are applied immediately and recorded, and fade animations are suppressed
// so the replacement does not animate a second time.
newManager.SetEmotion(requestedEmotion, PopupAppearMode.appearImmediate, delayedEmotion);
newManager.RecordLineEmotion(requestedEmotion, delayedEmotion);
newManager.DisableFadeOnAppearAndDisappar();
// The new slot keeps the old label, so later label lookups find the replacement.
ChoiceHistory.Add(CreateCharacterSlot(label, renderObject));}
catch (System.Exception ex) {
// If the replacement fails partway, the half-built render object is destroyed so it is not left
// under the pivot.
GameUtils.LogExceptionWithPrefix(ex);
if ((UnityEngine.Object)null != (UnityEngine.Object)renderObject) {
UnityEngine.Object.Destroy(renderObject);}
}
// The removed entry is destroyed by a coroutine whether or not the replacement succeeded, and then
// the emotion loop for the id is restarted.
StartCoroutine(DestroyStoryChatsRoutine(removedEntries));
EmotionLoopManager.ResetLoopPosition(npcId);}
}
