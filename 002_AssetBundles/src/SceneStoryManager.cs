/*
 * Drives the interactive story scene: it spawns player and non-player characters into
 * render-texture slots, records avatar component choices, fills stat counters from Ink variables,
 * reacts to header shortcuts, and frees animation-pack and fader asset bundles. Most methods share
 * a few fields: characterRenderTexturePool supplies character slots, storyProgress and anthology
 * hold the loaded story, characterSlots holds the stat values, and the header manager gates which
 * input is accepted. Going back to the menu is split in two steps: OnBackClick saves and starts a
 * fade, and OnBackClickPart2 continues when the fade-in finishes. Bundle release methods check
 * lounge look mappings and the choice-id sets before destroying anything.
 */
using DG.Tweening;
using Ink.Runtime;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public partial class SceneStoryManager : MonoBehaviour
{
	/// <summary>
	/// String identifiers for callbacks and events. Matching is done on the string value, so a
	/// value must not change without changing every place that uses it.
	/// </summary>
	public const string onShowStoryHeaderInterfaceGamePassAndUndoButton = "OnShowStoryHeaderInterfaceGamePassAndUndoButton";
	public const string onStoryScreenChoiceExtendedManagerEnvironmentChangeComplete = "OnStoryScreenChoiceExtendedManagerEnvironmentChangeComplete";
	public const string onStoryScreenChoiceExtendedManagerLayerChangeComplete = "OnStoryScreenChoiceExtendedManagerLayerChangeComplete";
	public const string onRewardScreenAssetsDownloadSuccess = "OnRewardScreenAssetsDownloadSuccess";
	public const string onRewardScreenAssetsDownloadFailed = "OnRewardScreenAssetsDownloadFailed";
	public const string onSceneStoryManagerPremiumChoiceAdsProviderAdSuccess = "OnSceneStoryManagerPremiumChoiceAdsProviderAdSuccess";
	public const string onSceneStoryManagerPremiumChoiceAdsProviderAdFailed = "OnSceneStoryManagerPremiumChoiceAdsProviderAdFailed";
	public const string onAvatarScreenAssetsDownloadSuccess = "OnAvatarScreenAssetsDownloadSuccess";
	public const string onAvatarScreenAssetsDownloadFailed = "OnAvatarScreenAssetsDownloadFailed";
	public const string onLoungeScreenAssetsDownloadSuccess = "OnLoungeScreenAssetsDownloadSuccess";
	public const string onLoungeScreenAssetsDownloadFailed = "OnLoungeScreenAssetsDownloadFailed";
	public const string onOnDemandResourcesDownloadSuccess = "OnOnDemandResourcesDownloadSuccess";
	public const string onOnDemandResourcesDownloadFailed = "OnOnDemandResourcesDownloadFailed";
	public const string onStoryChoiceClick = "OnStoryChoiceClick";
	public const string onStoryChoiceClickConfirmed = "OnStoryChoiceClickConfimed";
	public const string onCollectableDialogCollect = "OnCollectableDialogCollect";
	public const string onCollectableDialogUsed = "OnCollectableDialogUsed";
	public const string onCollectableDialogShown = "OnCollectableDialogShown";
	public const string onBackendPremiumChoiceRetry = "OnBackendPremiumChoiceRetry";
	public const string onBackendPremiumChoiceException = "OnBackendPremiumChoiceException";
	public const string onBackendPremiumChoiceSuccess = "OnBackendPremiumChoiceSuccess";
	public const string onBackendUndoPremiumChoiceException = "OnBackendUndoPremiumChoiceException";
	public const string onBackendUndoPremiumChoiceSuccess = "OnBackendUndoPremiumChoiceSuccess";
	public const string onAchievementSyncSuccess = "OnAchievementSyncSuccess";
	public const string onAchievementSyncException = "OnAchievementSyncException";
	public const string onStoryCurrencyInfoClick = "OnStoryCurrencyInfoClick";
	public const string onAvatarScreenClosed = "OnAvatarScreenClosed";
	public const string onStoryAdsProviderAdSuccess = "OnStoryAdsProviderAdSuccess";
	public const string onPremiumChoiceExecuted = "OnPremiumChoiceExecuted";
	public const string onPremiumChoiceExecutedHardBased = "OnPremiumChoiceExecutedHardBased";
	public const string onPremiumChoiceExecutedAdBased = "OnPremiumChoiceExecutedAdBased";
	public const string onGetCdnDataForAvatarScreenSuccess = "OnGetCdnDataForAvatarScreenSuccess";
	public const string onGetCdnDataForAvatarScreenException = "OnGetCdnDataForAvatarScreenException";
	public const string onGetCdnDataBeforeOnDemandSuccess = "OnGetCdnDataBeforeOnDemandSuccess";
	public const string onGetCdnDataBeforeOnDemandException = "OnGetCdnDataBeforeOnDemandException";
	public const string onStoryManInTheMiddleAttackDetected = "OnStoryManInTheMiddleAttackDetected";
	public const string onConsumeEnergyException = "OnConsumeEnergyException";
	public const string onConsumeEnergySuccess = "OnConsumeEnergySuccess";
	public const string onTryToFireNoteshowTimer = "OnTryToFireNoteshowTimer";
	public const string onBackendPassResourcesChangedType0 = "OnBackendPassResourcesChangedType0";
	public const string onNeedToOpenLoveInterestsLounge = "OnNeedToOpenLoveInterestsLounge";
	
	/// <summary>
	/// States compared against loungePremiumChoicesHistoryState; HasUnlockablePremiumChoice returns
	/// false early once the state is LOUNGE_HISTORY_SUCCESS.
	/// </summary>
	public const int LOUNGE_HISTORY_NONE = 0;
	public const int LOUNGE_HISTORY_IN_FLIGHT = 1;
	public const int LOUNGE_HISTORY_SUCCESS = 2;
	public const int LOUNGE_HISTORY_FAILED = 3;
	
	
	public Camera playerCharacterOffscreenRenderCamera;
	public RawImage playerCharacterRenderTextureRawImage;
	public Canvas playerCharacterRenderTextureCanvas;
	
	public GameObject environmentsBackPivot;
	public GameObject environmentsFrontPivot;
	
	public GameObject sharedLayersFrontPivot;
	
	public Button avatarButton;
	
	public GameObject dialogNarratorPrefab;
	public GameObject dialogTitlePrefab;
	public GameObject storyLogoPrefab;
	public GameObject narratorDialogPivot;
	public GameObject titleDialogPivot;
	public GameObject playerCharacterPivot;
	public GameObject nonPlayerCharacterPivot;
	public GameObject dialogPlayerCharacterPrefab;
	public GameObject dialogNonPlayerCharacterPrefab;
	public GameObject tapToContinuePivot;
	public GameObject notesPivot;
	public GameObject noteStoryPrefab;
	public GameObject noteStoryAchievementPrefab;
	public GameObject subtitlesPivot;
	public GameObject subtitleStoryPrefab;
	public GameObject readInputPivot;
	public GameObject dialogReadInputPrefab;
	public GameObject extendedChoicePivot;
	public GameObject extendedChoicePrefab;
	public GameObject extendedChoiceOneToManyPivot;
	public GameObject extendedChoiceOneToManyPrefab;
	public GameObject statsPivot;
	public GameObject dialogItemFoundPrefab;
	public GameObject dialogItemUsedPrefab;
	public GameObject dialogItemShownPrefab;
	public GameObject dialogItemShownFullscreenPrefab;
	public GameObject itemFoundDialogPivot;
	public GameObject tapToContinuePrefab;
	
	public GameObject stat0Prefab;
	public GameObject stat1Prefab;
	public GameObject stat2Prefab;
	public GameObject stat3Prefab;
	public GameObject stat4Prefab;
	public GameObject stat5Prefab;
	public GameObject stat6Prefab;
	
	public FaderManager preWarmFader;
	
	public AnimationShake animationShakeEnvironmentFront;
	public AnimationShake animationShakeEnvironmentBack;
	
	public StoryInterfaceHeaderManager storyInterfaceHeaderManager;
	
	public ImageEffectsSelector imageEffects;
	public ImageEffectsSelectorOvr imageEffectsOvr;
	
	public Camera videoPlaybackCamera;
	
	public SaveCutsceneButtonManager saveCutsceneButton;
	
	public GameObject storyChatPrefab;
	
	public TextMeshProUGUI hintText;
	
	
	public const int LOUNGE_ASSETS_CHECKPOINT_INDEX = 900000;
	private const float DefaultFadeDuration = 15f;
	
	
	int pendingStoryLoads = 0;
	
	
	// Singleton
	static SceneStoryManager Instance;
	
	
	int activeOverlayCount = -1;
	int intrusiveAdDelayCounter = -1;
	
	bool isLoadingStory = false;
	bool isAdPending = false;
	
	
	Story inkStory;
	TextAsset inkAsset;
	
	SaveCutsceneStep storyStateTracker;
	
	
	StoryStepChoiceMeta pendingChoice;
	
	
	StoryChoiceMeta alternatePremiumChoiceSet;
	ChatOpenStep chatSettings;
	
	
	ChatMetaStep CurrentDisplayOptions;
	
	
	// Internal
	bool storyLoaded;
	
	RectTransform BackPivotTransform;
	RectTransform FrontPivotTransform;
	private const float DefaultSpacing = 50.0f;
	
	bool isSaveRequested;
	bool isExiting;
	bool isAutoReading = false;
	bool isBackRequested = false;
	bool IsChapterLoadPending = false;
	
	int chapterIndex = -1;
	int downloadRetryCount = -1;
	
	StorySaveData storyProgress = null;
	AssetStoryHeader storyHeader = null;
	AssetAnthology anthology = null;
	/// <summary>
	/// Stat counters matched by index to anthology.header.inkStatVariables and its default values;
	/// CreateStatVariableEntries builds them before RefreshStatVariables writes to them.
	/// </summary>
	SafeCounter[] characterSlots = null;
	
	RenderTexture PlayerCharacterRenderTexture = null;
	Material CompositeMaterial = null;
	
	/// <summary>
	/// Set again by CharacterRenderTexturePool.GetOrCreate on each spawn; spawn failures give
	/// acquired slots back to this pool.
	/// </summary>
	CharacterRenderTexturePool characterRenderTexturePool;
	
	EnvironmentMorphManager environmentMorphManager;
	
	CanvasGroup PlayerCharacterCanvasGroup;
	
	int energyNoteIndex = -2;
	int pendingLayerCount = -2;
	int currentStoryStep = -2;
	
	float autoReaderTimer = 0;
	
	int chapterEndIndex = SceneMissions.NOT_REPORTED;
	int disappearState = SceneMissions.NOT_REPORTED;
	
	
	Coroutine AutoAdvanceCoroutine = null;
	Coroutine PendingDialogCoroutine = null;
	bool isPremiumChoicePending = false;
	bool isSettingsOpen = false;
	bool isEnergyPurchase = false;
	
	
	int lastChoiceCount = 0;
	
	
	bool isFastForwarding = false;
	
	
	StoryInterfaceFastForwardManager fastForwardManager = null;
	StoryInterfaceAutoReaderManager autoReaderManager = null;
	bool isTapToContinueShown = false;
	bool isSaveCutsceneActive = false;
	
	
	Coroutine VignetteLerpCoroutine = null;
	
	
	bool awaitingLoungeHistory = false;
	
	List<string> choiceLabels = new List<string>();
	
	int pendingAssetCount = 0;
	
	UnityEngine.UI.Button closeButton;
	
	
	/// <summary>
	/// Uses a pooled render-texture slot when the pool provides one, and otherwise instantiates the
	/// player prefab directly. The character is added to playerCharacters as the very last step, so
	/// the catch block can tell whether the list already owns rootObject. On failure it logs,
	/// cleans up only what is not registered, and rethrows.
	/// </summary>
	private void SpawnPlayerCharacter(DialogEntry playerData, string characterKey, CharacterEmotion emotion, CharacterEmotion secondaryEmotion)
	{
		CharacterRenderTexturePool.CharacterSlot slot = null;
		GameObject rootObject = null;
		try
		{
			characterRenderTexturePool = CharacterRenderTexturePool.GetOrCreate();
			
			PlayerCharacterManager playerCharacter;
			
			if (null != characterRenderTexturePool)
			{
				RectTransform parentRectTransform = nonPlayerCharacterPivot.GetComponent<RectTransform>();
				// The same pivot is passed as both RectTransform arguments of
				// AcquirePlayerCharacter.
				slot = characterRenderTexturePool.AcquirePlayerCharacter(parentRectTransform, parentRectTransform);
			}
			
			if (slot != null)
			{
				rootObject = slot.RootObject;
				
				LayoutHelper.SetAlignment(rootObject.GetComponent<RectTransform>(), GridAlignment.BottomLeft);
				
				// A negative x scale mirrors the character horizontally; the fallback branch
				// applies the same flip, so both paths look alike.
				LayoutHelper.SetScale(rootObject.GetComponent<RectTransform>(), -1.0f, 1.0f, 1.0f);
				
				playerCharacter = slot.PlayerCharacter;
				
				
				// Passing the slot's render target draws the character into the pooled texture;
				// the fallback path passes null and draws normally.
				playerCharacter.InitializeFromSaveData(playerData, TextAlignment.left, slot.canvasGroup);
			}
			else
			{
				rootObject = Instantiate(AssetsManager.Instance2.playerCharacterPrefab);
				
				LayoutHelper.SetAlignment(rootObject.GetComponent<RectTransform>(), GridAlignment.BottomLeft);
				
				LayoutHelper.SetScale(rootObject.GetComponent<RectTransform>(), -1.0f, 1.0f, 1.0f);
				
				playerCharacter = rootObject.GetComponent<PlayerCharacterManager>();
				
				
				playerCharacter.InitializeFromSaveData(playerData, TextAlignment.left, null);
				
				// worldPositionStays is false, so the alignment and scale set above stay in local
				// space under the pivot.
				rootObject.transform.SetParent(nonPlayerCharacterPivot.transform, false);
			}
			
			playerCharacter.AnimateAppearance(StoryTransitionType.animationChoiceMetaAppearFromRight);
			
			playerCharacter.SetEmotion(emotion, AppearAnimation.appearDelayed, secondaryEmotion);
			
			playerCharacters.Add(CreateCharacter(characterKey, rootObject));
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
			
			// If rootObject already sits in playerCharacters, the list owns it and it is left
			// alone here; destroying it would leave a dangling entry.
			bool found = false;
			
			for (int i = 0; i < playerCharacters.Count; ++i)
			{
				if ((null != rootObject) && (playerCharacters[i].Target == rootObject))
				{
					found = true;
					break;
				}
			}
			
			if (!found)
			{
				// A pooled slot is returned to the pool; Destroy is used only for a prefab
				// instance, which never belongs to the pool.
				if ((null != characterRenderTexturePool) && (slot != null))
				{
					characterRenderTexturePool.ReleaseSlot(slot);
				}
				else if (null != rootObject)
				{
					Destroy(rootObject);
				}
			}
			
			// Rethrowing keeps the original stack trace and passes the failure to the caller,
			// unlike SpawnNonPlayerCharacter, which returns null.
			throw;
		}
	}
	
	
	/// <summary>
	/// Settings open only when the header exists, accepts input and is not paused; otherwise the
	/// shortcut is ignored.
	/// </summary>
	void OnSettingsShortcut()
	{
		if (null != storyInterfaceHeaderManager)
		{
			if (storyInterfaceHeaderManager.CanInteract())
			{
				if (storyInterfaceHeaderManager.IsPaused())
				{
					return;
				}
				
				OnSettingsClick();
			}
		}
	}
	
	
	/// <summary>
	/// Records an avatar component for a part slot. An empty componentId does nothing. If the id is
	/// not found, a non-empty fallback id is tried and, when found, takes its place. For example, a
	/// missing "hairA" with fallback "hairB" stores "hairB" in Lines[(int)partSlot]. Exposable
	/// components are unlocked and recorded as exposed even when updateConfiguration is false; only
	/// the player entry's line depends on that flag.
	/// </summary>
	void UpdateAvatarConfiguration(AvatarPartSlot partSlot, string componentId, string fallbackComponentId, bool updateConfiguration = true)
	{
		if (componentId.Length > 0)
		{
			AssetAvatarComponent componentHeadAsset = AssetLookup.FindAvatarComponentById(partSlot, componentId, null);
			
			if (null == componentHeadAsset)
			{
				if (null != fallbackComponentId)
				{
					if (fallbackComponentId.Length > 0)
					{
						componentId = fallbackComponentId;
						
						componentHeadAsset = AssetLookup.FindAvatarComponentById(partSlot, componentId, null);
					}
				}
			}
			
			if (null != componentHeadAsset)
			{
				if (componentHeadAsset.exposition == VisibilityState.exposable)
				{
					Account.Instance2.GetFallbackSlot().AddComponent(componentId, componentHeadAsset.GetParentPackHeader().index, Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex);
					Account.Instance2.GetActiveStory2(-1).Body.AddAvatarComponent(componentId, componentHeadAsset.GetParentPackHeader().index);
				}
				
				if (updateConfiguration)
				{
					Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar().Lines[(int)partSlot] = componentId;
				}
			}
			else
			{
				// Neither id matched an asset, so the configuration stays unchanged and only a
				// debug log is written.
				GameUtils.LogDebugIfOn("SceneStoryManager.UpdateAvatarConfiguration(), avatar component asset missing:" + componentId);
			}
		}
	}
	
	
	/// <summary>
	/// Stops auto reading without dispatching the stop event that a normal stop would send.
	/// </summary>
	private void StopAutoReaderNoEvent()
	{
		if (null != autoReaderManager)
		{
			autoReaderManager.OnAutoReaderStopNoEventDispatch();
		}
	}
	
	
	/// <summary>
	/// Each frame it walks the list and stops at the first object that TryDeleteObject cannot
	/// delete yet, then retries from index 0 on the next frame. Objects before the failing one are
	/// passed again on each retry. The coroutine ends only after a full pass succeeds; an empty
	/// list ends at once without yielding.
	/// </summary>
	IEnumerator DeleteObjectsRoutine(List<BundleViewHolder> objectsToDelete)
	{
		while (true)
		{
			bool allDeleted = true;
			
			for (int index = 0; index < objectsToDelete.Count; ++index)
			{
				BundleViewHolder storyObject = objectsToDelete[index];
				
				if (!TryDeleteObject(storyObject))
				{
					allDeleted = false;
					break;
				}
			}
			
			
			if (allDeleted)
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
	}
	
	
	void RestartApp()
	{
		AppManager.Instance.RestartApp(true, false);
	}
	
	
	/// <summary>
	/// The undo button is shown only when undos remain and the save data allows undo; storyProgress
	/// must already be loaded.
	/// </summary>
	private void ShowUndoButtonIfNeeded()
	{
		if ((storyProgress.Header.SnapCount > 0) && storyProgress.HasSnapUndo())
		{
			if (null != storyInterfaceHeaderManager)
			{
				storyInterfaceHeaderManager.ShowInterfaceUndoButton();
			}
		}
	}
	
	
	/// <summary>
	/// Counts active environment layers whose name contains "energyhinttitle" but not "yes", adding
	/// what TryPauseVideoSilently returns for each. Calling it therefore also pauses those layers'
	/// videos. For example, two matching layers returning 1 and 0 give 1, so the result is true.
	/// </summary>
	private bool HasEnergyHintVisible()
	{
		int visibleCount = 0;
		
		for (int i = 0; i < environmentLayers.Count; ++i)
		{
			StoryEnvironmentLayerManager layer = environmentLayers[i];
			
			if (null != layer)
			{
				string layerName = layer.gameObject.name;
				
				if (layerName.Contains("energyhinttitle") && !layerName.Contains("yes") && layer.gameObject.activeSelf)
				{
					visibleCount += layer.PauseVideoIfPlaying();
				}
			}
		}
		
		return visibleCount > 0;
	}
	
	
	/// <summary>
	/// IsChapterLoadPending is set on the first call and never cleared here, so repeated taps while
	/// leaving do nothing.
	/// </summary>
	public void OnBackClick()
	{
		if (IsChapterLoadPending)
		{
			return;
		}
		
		IsChapterLoadPending = true;
		isBackRequested = true;
		
		// Progress is saved before the fade starts, so it is stored even if the rest of the exit
		// is cut short.
		SaveStoryProgress();
		
		AudioManager.SharedInstance.FadeMusic(1.0f, 1.0f);
		// Music and ambient sound stop over the fader's fade-in duration, so the audio ends as the
		// screen becomes covered.
		AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
		AudioManager.SharedInstance.KillAmbient("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
		
		// The rest of the exit runs in OnBackClickPart2 once the fade-in completes.
		CommonUserInterface.Instance.GetFader().FadeIn(new TweenCallback(OnBackClickPart2));
		
		// Default bundles are requested only when no loading-environment cache entry is active;
		// results come back through the two named callbacks.
		if (!LoadingEnvironmentCache.HasActiveEntry())
		{
			BackendOperationsManager.Instance2.RequestLoadDefaultBundles("OnBackendGetDefaultBundlesSuccess", "OnBackendGetDefaultBundlesException", true);
		}
		
		if (null != storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.Hide();
		}
		
		AdsManagerLP.Instance.RefreshAdUnits();
		
		ApplicationFocusManager.Deactivate();
	}
	
	
	/// <summary>
	/// Rebuilds the stat counters, then sets each one from its Ink variable when that variable has
	/// a value, and otherwise from the default at the same index. For example, a variable with no
	/// value and a default of 5 sets its counter to 5. The three lists must have the same order and
	/// length.
	/// </summary>
	private void RefreshStatVariables()
	{
		ResetCharacterSlots();
		
		List<string> statVariables = anthology.header.inkStatVariables;
		
		for (int i = 0; i < statVariables.Count; ++i)
		{
			if (StoryVariables.HasVariableNonNull(statVariables[i]))
			{
				characterSlots[i].SetValue(StoryVariables.GetIntOrZero(statVariables[i]));
			}
			else
			{
				characterSlots[i].SetValue(anthology.header.inkStatVariablesDefaultValues[i]);
			}
		}
	}
	
	
	/// <summary>
	/// A paused header ignores the toggle. An interactive header means it is already shown, so the
	/// toggle leaves the story through OnBackClick. Otherwise fast-forward is reset, blur is
	/// enabled and the header is shown with zero delay. ApplyDisappearState runs in both branches.
	/// </summary>
	private void ToggleInterfaceHeader()
	{
		if (null != storyInterfaceHeaderManager)
		{
			if (storyInterfaceHeaderManager.IsPaused())
			{
				return;
			}
			
			if (storyInterfaceHeaderManager.CanInteract())
			{
				ApplyDisappearState();
				OnBackClick();
			}
			else
			{
				ApplyDisappearState();
				ResetFastForwardState();
				EnableVfxBlur();
				storyInterfaceHeaderManager.Show(0.0f);
			}
		}
	}
	
	
	/// <summary>
	/// Restarts auto reading at speed two, if an auto reader manager exists.
	/// </summary>
	private void ResetAutoReader()
	{
		if (null != autoReaderManager)
		{
			autoReaderManager.OnAutoReaderActivate();
		}
	}
	
	
	/// <summary>
	/// Works only when no screen is on the stack. The flag makes the passes panel reopen after the
	/// purchasing screen closes. Story canvases, cameras and the offscreen character render are
	/// switched off so the scene does not draw behind the panel.
	/// </summary>
	private void OnGamePassesClick()
	{
		if (ScreenStack.PeekScreen() != UiScreenId.none)
		{
			return;
		}
		
		PassesItem.reopenOnPurchasingScreenLeft = true;
		
		CommonUserInterface.GetOrFindInstance().GetGamePasses().ActivatePanelThree();
		
		DisableAllCanvases();
		DeactivateAllCameras();
		HideOffscreenCharacterRender();
	}
	
	
	/// <summary>
	/// Stops fast-forward and reader modes first. Audio is paused only when PauseVideoLayers
	/// reports that it paused something.
	/// </summary>
	public void OnSaveCutsceneClick()
	{
		ResetFastForwardState();
		SetReaderModes(false);
		
		if (PauseVideoLayers())
		{
			PauseAllAudio2();
		}
		
		if (Account.Instance2.IsStoryFlagSet(20))
		{
			ShowSaveCutscenePopup();
		}
		else
		{
			string title = LocalizationManager2.Instance.GetLocalizedText("importanttitle");
			string message = LocalizationManager2.Instance.GetLocalizedText("savecutsceneinfo");
			string button = LocalizationManager2.Instance.GetLocalizedText("continue");
			
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(title, message, button, new UnityAction(ShowSaveCutscenePopup), new UnityAction(ShowStoryScene), UiScreenId.popupTools, 0.0f, 28);
		}
	}
	
	
	/// <summary>
	/// Every failure path returns null instead of throwing: the balance flag being set, no pool, no
	/// free slot, or an exception. Callers must handle null. On success the character is added to
	/// AnsweredChoices and its slot is returned.
	/// </summary>
	private CharacterRenderTexturePool.CharacterSlot SpawnNonPlayerCharacter(string characterId, string characterKey, CharacterEmotion emotion, CharacterEmotion secondaryEmotion)
	{
		CharacterRenderTexturePool.CharacterSlot slot = null;
		GameObject rootObject = null;
		float customFadeInTime = -1.0f;
		try
		{
			if (GameBalance.Instance.IsFdnprSet())
			{
				return null;
			}
			
			characterRenderTexturePool = CharacterRenderTexturePool.GetOrCreate();
			
			if (null == characterRenderTexturePool)
			{
				return null;
			}
			
			RectTransform parentRectTransform = nonPlayerCharacterPivot.GetComponent<RectTransform>();
			slot = characterRenderTexturePool.AcquireNonPlayerCharacter(parentRectTransform, parentRectTransform);
			
			if (slot == null)
			{
				return null;
			}
			
			rootObject = slot.RootObject;
			
			LayoutHelper.SetAlignment(rootObject.GetComponent<RectTransform>(), GridAlignment.BottomRight);
			
			NonPlayerCharacterManager nonPlayerCharacter = slot.NonPlayerCharacter;
			
			nonPlayerCharacter.Initialize(characterId, Account.Instance2.GetActiveStory2(-1).Body.GetFilteredItems(), HorizontalDirection.right, false);
			
			ApplyChoiceTarget(characterId);
			
			// The static custom fade-in time is captured before AnimateAppearance and written back
			// after it when positive, so it is still set for later appearances.
			customFadeInTime = NonPlayerCharacterManager.GetCustomFadeInTime();
			
			nonPlayerCharacter.AnimateAppearance(StoryTransitionType.animationStoryAppearFromRight);
			
			if (customFadeInTime > 0.0f)
			{
				NonPlayerCharacterManager.SetCustomFadeInTime(customFadeInTime);
			}
			
			nonPlayerCharacter.SetEmotion(emotion, PopupAppearMode.appearDelayed, secondaryEmotion);
			
			AnsweredChoices.Add(CreateCharacter(characterKey, rootObject));
			
			return slot;
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
			
			bool found = false;
			
			for (int i = 0; i < AnsweredChoices.Count; ++i)
			{
				if ((null != rootObject) && (AnsweredChoices[i].Target == rootObject))
				{
					found = true;
					break;
				}
			}
			
			// Only an unregistered slot is released. There is no Destroy branch because rootObject
			// here always comes from a pooled slot.
			if (!found)
			{
				if ((null != characterRenderTexturePool) && (slot != null))
				{
					characterRenderTexturePool.ReleaseSlot(slot);
				}
			}
			
			// The catch block also restores the captured fade-in time, but only if the static
			// value has since dropped to zero or below.
			if ((customFadeInTime > 0.0f) && (NonPlayerCharacterManager.GetCustomFadeInTime() <= 0.0f))
			{
				NonPlayerCharacterManager.SetCustomFadeInTime(customFadeInTime);
			}
			
			return null;
		}
	}
	
	
	/// <summary>
	/// Returns true when any character in the anthology's lounge group who is in a wardrobe has an
	/// entry with a positive sort order other than the current story's primary id. It returns false
	/// when history has already succeeded, when there is no group, or when an exception is logged.
	/// </summary>
	private bool HasUnlockablePremiumChoice()
	{
		try
		{
			if (loungePremiumChoicesHistoryState == LOUNGE_HISTORY_SUCCESS)
			{
				return false;
			}
			
			LoungeGroup loungeGroup = AssetsManager.Instance2.lobbyDataAsset.GetLoader().GetCategoryAfterLoad(StoryInterfaceHeaderManager.anthologyIndex);
			
			if (loungeGroup == null)
			{
				return false;
			}
			
			for (int i = 0; i < loungeGroup.Characters.Count; ++i)
			{
				if (IsLoungeCharacterInWardrobe(loungeGroup.Characters[i]))
				{
					for (int j = 0; j < loungeGroup.Characters[i].Entries.Count; ++j)
					{
						int sortOrder = loungeGroup.Characters[i].Entries[j].SortOrder;
						
						if ((sortOrder > 0) && (sortOrder != Account.Instance2.ResolveCurrentStory().Header.Index))
						{
							return true;
						}
					}
				}
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Keeps a pack that an NPC uses, or one listed in the tiers of any lounge key from index 1 on;
	/// index 0 is skipped. It releases a pack only when game-pass checks apply, the top screen is
	/// the game-pass duration popup, and the pack is among PurchasedChoiceIds. In every other case,
	/// including a logged lookup exception, the pack is kept.
	/// </summary>
	private bool ShouldKeepAnimationPack(int packIndex, bool ignoreGamePass)
	{
		if (HasNpcAnimationPack(packIndex))
		{
			return true;
		}
		
		try
		{
			LoungeDataLoader loungeData = AssetsManager.Instance2.lobbyDataAsset.GetLoader();
			
			for (int i = 1; i < Account.Instance2.GetCurrentStory2().Body.LobbyAssetIds.Count; ++i)
			{
				ShopOfferRules lookMapping = loungeData.FindEntryByName(Account.Instance2.GetCurrentStory2().Body.LobbyAssetIds[i], LoungeDataLoader.GetActiveAnthologyIndex());
				
				if ((lookMapping != null) && lookMapping.TierIds.Contains(packIndex))
				{
					return true;
				}
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
		
		if (!ignoreGamePass && (ScreenStack.PeekScreen() == UiScreenId.popupGamePassDuration) && PurchasedChoiceIds.Contains(packIndex))
		{
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Destroys a custom fader's bundle unless another settings entry with an index from 2 up to 99
	/// uses the same assetIndex. Missing anthology data or unknown settings return without doing
	/// anything; exceptions are logged.
	/// </summary>
	private void DestroyCustomFaderAssets(int faderIndex)
	{
		try
		{
			if ((null == anthology) || (null == anthology.header))
			{
				return;
			}
			
			CustomFaderSettings faderSettings = anthology.header.GetCustomFaderSettings(faderIndex);
			
			if (faderSettings == null)
			{
				return;
			}
			
			for (int i = 0; i < anthology.header.customFaderSettings.Count; ++i)
			{
				CustomFaderSettings otherSettings = anthology.header.customFaderSettings[i];
				
				if ((otherSettings != null) && (otherSettings.index != faderSettings.index) && (otherSettings.index >= 2) && (otherSettings.index < 100) && (otherSettings.assetIndex == faderSettings.assetIndex))
				{
					return;
				}
			}
			
			AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomFader, faderSettings.assetIndex);
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
	}
	
	
	/// <summary>
	/// Reads the environment name from the dispatcher's current string data, so it must run while
	/// that event data is set, then starts the environment change with true.
	/// </summary>
	private void StartStoryLoad3()
	{
		string environmentName = EventDispatcher.Instance.GetStringData();
		
		StartCoroutine(ChangeEnvironmentCoroutine(environmentName, true));
	}
	
	
	/// <summary>
	/// Does nothing for a null or empty key or an unknown look. For each tier pack of the look that
	/// is not unlocked, it destroys the bundle and removes the pack from both choice-id sets, so
	/// later keep checks no longer count it. The lookup uses the anthology index on screen, whereas
	/// ShouldKeepAnimationPack uses the active anthology index.
	/// </summary>
	public void ReleaseSuperMappedLookNpcAnimationPacks(string lookKey)
	{
		try
		{
			if ((lookKey == null) || (lookKey.Length == 0))
			{
				return;
			}
			
			ShopOfferRules lookMapping = AssetsManager.Instance2.lobbyDataAsset.GetLoader().FindVariantByKey(lookKey, LoungeDataLoader.GetAnthologyIndexOnScreen());
			
			if (lookMapping == null)
			{
				return;
			}
			
			for (int i = 0; i < lookMapping.TierIds.Count; ++i)
			{
				int packIndex = lookMapping.TierIds[i];
				
				if (!IsLoungeItemUnlocked(packIndex, false))
				{
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleNpcAnimationPack, packIndex);
					
					FreeChoiceIds.Remove(packIndex);
					PurchasedChoiceIds.Remove(packIndex);
				}
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
	}
	
	
	/// <summary>
	/// Linear search of ChoiceHistory that returns the first entry matching both id and looks, or
	/// null. Each entry's target must carry a NonPlayerCharacterManager.
	/// </summary>
	private BundleViewHolder FindNonPlayerCharacter2(string characterId, List<string> looks)
	{
		for (int i = 0; i < ChoiceHistory.Count; ++i)
		{
			if (ChoiceHistory[i].Target.GetComponent<NonPlayerCharacterManager>().IsEqual(characterId, looks))
			{
				return ChoiceHistory[i];
			}
		}
		
		return null;
	}
	
	
	/// <summary>
	/// True when the character is in the active wardrobe, or when the wardrobe for the character's
	/// Revision has been visited.
	/// </summary>
	public static bool LoungeCharacterInVisitedWardrobes(NameRegistry character, StorySaveData saveData)
	{
		if (LoungeCharacterInActiveWardrobe(character, saveData))
		{
			return true;
		}
		
		return LoungeWardrobeVisited(character.Revision, saveData);
	}
	
	
	/// <summary>
	/// Uses the header's static anthologyIndex and the account's current story as inputs.
	/// </summary>
	public static bool AnyLoungeCharacterInActiveWardrobe()
	{
		return AnyLoungeCharacterInActiveWardrobe(StoryInterfaceHeaderManager.anthologyIndex, Account.Instance2.ResolveCurrentStory());
	}
	
	
	/// <summary>
	/// When CDN data for the avatar screen arrives, the same path as a tap on the avatar button is
	/// taken.
	/// </summary>
	public void OnGetCdnDataForAvatarScreenSuccess()
	{
		OnAvatarClick();
	}
}
