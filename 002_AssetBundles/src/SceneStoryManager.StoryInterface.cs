/*
 * Drives a story reading scene: it retries failed story downloads, moves and zooms characters and
 * environments, plays tag-driven effects, builds the header and reader controls, and starts or
 * pauses story audio. Most methods read the active story's progress through
 * Account.Instance2.GetActiveStory2(-1).Progress, and environments are found by matching a
 * resolved name against the frontEnvironments and environments lists. The coroutine handles
 * AutoAdvanceCoroutine and PendingDialogCoroutine are shared, so retries stop them before starting
 * new work. SpawnStoryInterface replaces storyInterfaceHeaderManager and sets isFastForwarding,
 * which keeps it from spawning again while that flag stays true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public partial class SceneStoryManager : MonoBehaviour
{
	
	/// <summary>
	/// Stops both running coroutines and counts the failure in pendingLayerCount. Once the count
	/// reaches AppConfig.Spacing, the counter goes back to zero, an analytics event is logged and
	/// an error popup appears. Both of the popup's buttons call ContinueAfterCdnData. Below that
	/// count, the preload simply restarts. For example, with Spacing at 3, the first two failures
	/// rerun RunStoryPreload and the third shows the popup.
	/// </summary>
	private void RetryDownloadOrShowError()
	{
		if (null != AutoAdvanceCoroutine)
		{
			StopCoroutine(AutoAdvanceCoroutine);
		}
		AutoAdvanceCoroutine = null;
		if (null != PendingDialogCoroutine)
		{
			StopCoroutine(PendingDialogCoroutine);
		}
		PendingDialogCoroutine = null;
		ResetLoadingAndHidePopup();
		pendingLayerCount++;
		if (pendingLayerCount >= AppConfig.Spacing)
		{
			pendingLayerCount = 0;
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnStyOnDemand.ToString(), false, false);
			CommonUserInterface.Instance.HideConnectingAnimation();
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityAction(ContinueAfterCdnData), new UnityAction(ContinueAfterCdnData), UiScreenId.popupCdnDownloadFailed);
			return;
		}
		if (null != PendingDialogCoroutine)
		{
			StopCoroutine(PendingDialogCoroutine);
		}
		// Stores the new handle so that the next failure can stop this preload before it starts
		// another.
		PendingDialogCoroutine = StartCoroutine(RunStoryPreload());
	}

	private void StartStoryLoad4()
	{
		StartCoroutine(StoryExitRoutine(true, true));
	}

	private float SlideCharactersToSlot(SpeakerRole role, float duration = -1f)
	{
		// Passing true completes any running slide at once, so the position check below reads the
		// final position of the previous slide instead of a midway one.
		BackPivotTransform.DOKill(true);
		FrontPivotTransform.DOKill(true);
		// The target x grows linearly with the role's numeric value. A role whose value is 2, with
		// DefaultSpacing 300 and both scales at 1, gives x = 300; a value of 1 gives 0.
		float num = (float)((int)(role - 1)) * DefaultSpacing * GameBalance.Instance.GetAsf0Scale();
		if (Mathf.Abs(num - BackPivotTransform.anchoredPosition.x) > 0.001f)
		{
			// A negative duration, such as the default -1, means the scaled ChatFadeDuration is
			// used instead. The returned value is the time the slide takes, so callers can wait
			// for it.
			if (duration * GameBalance.Instance.GetAsf1Scale() < 0f)
			{
				BackPivotTransform.DOAnchorPosX(num, this.ChatFadeDuration * AppManager.Instance.debugSettings.ScaleDuration(1f) * GameBalance.Instance.GetAsf1Scale(), false).SetEase(Ease.InOutCubic);
				FrontPivotTransform.DOAnchorPosX(num, this.ChatFadeDuration * AppManager.Instance.debugSettings.ScaleDuration(1f) * GameBalance.Instance.GetAsf1Scale(), false).SetEase(Ease.InOutCubic);
				return this.ChatFadeDuration * AppManager.Instance.debugSettings.ScaleDuration(1f) * GameBalance.Instance.GetAsf1Scale();
			}
			BackPivotTransform.DOAnchorPosX(num, duration * GameBalance.Instance.GetAsf1Scale(), false).SetEase(Ease.InOutCubic);
			FrontPivotTransform.DOAnchorPosX(num, duration * GameBalance.Instance.GetAsf1Scale(), false).SetEase(Ease.InOutCubic);
			return duration * GameBalance.Instance.GetAsf1Scale();
		}
		else
		{
			// The pivots are already within 0.001 of the target, so nothing moves and no wait is
			// needed.
			return 0f;
		}
	}

	private void SpawnStoryInterface()
	{
		// closeButton falls back to avatarButton, and that fallback stays if the header child
		// lookup below finds nothing or throws.
		if (null == closeButton)
		{
			closeButton = this.avatarButton;
		}
		// The V2 header prefab is preferred; the older prefab is used only when V2 is not
		// assigned.
		GameObject gameObject = AssetsManager.Instance2.lobbyDataAsset.storyInterfaceHeaderManagerPrefabV2;
		if (null == gameObject)
		{
			gameObject = AssetsManager.Instance2.lobbyDataAsset.storyInterfaceHeaderManagerPrefab;
		}
		if (null != gameObject && null != this.storyInterfaceHeaderManager && !isFastForwarding)
		{
			// The new header is placed under the old header's parent. The old header is then
			// hidden, and the field is pointed at the new one, so later calls use the new
			// instance.
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject, this.storyInterfaceHeaderManager.gameObject.transform.parent.transform, false);
			this.storyInterfaceHeaderManager.gameObject.SetActive(false);
			this.storyInterfaceHeaderManager = gameObject2.GetComponent<StoryInterfaceHeaderManager>();
			try
			{
				// The close button is taken only if the exact child layout is present: the first
				// child is ImageBack, it has at least four children, and its third child is
				// ButtonAvatar. Any exception here is ignored and the current closeButton is kept.
				if (this.storyInterfaceHeaderManager.transform.childCount > 0 && this.storyInterfaceHeaderManager.transform.GetChild(0).gameObject.name.Equals("ImageBack") && this.storyInterfaceHeaderManager.transform.GetChild(0).transform.childCount >= 4 && this.storyInterfaceHeaderManager.transform.GetChild(0).transform.GetChild(2).gameObject.name.Equals("ButtonAvatar"))
				{
					closeButton = this.storyInterfaceHeaderManager.transform.GetChild(0).transform.GetChild(2).gameObject.GetComponent<Button>();
					if (null == closeButton)
					{
						closeButton = this.avatarButton;
					}
				}
			}
			catch (Exception)
			{
			}
			if (null != AssetsManager.Instance2.lobbyDataAsset.storyInterfaceFastForwardManagerPrefab)
			{
				try
				{
					// The fast forward and auto reader panels go one level above the header's
					// parent, anchored and pivoted middle-right, and start hidden.
					gameObject2 = UnityEngine.Object.Instantiate<GameObject>(AssetsManager.Instance2.lobbyDataAsset.storyInterfaceFastForwardManagerPrefab, this.storyInterfaceHeaderManager.gameObject.transform.parent.transform.parent.transform, false);
					fastForwardManager = gameObject2.GetComponent<StoryInterfaceFastForwardManager>();
					if (null != fastForwardManager)
					{
						LayoutHelper.SetAnchor(fastForwardManager.GetComponent<RectTransform>(), GridAlignment.MiddleRight, 0, 0);
						LayoutHelper.SetPivot(fastForwardManager.GetComponent<RectTransform>(), GridAlignment.MiddleRight);
					}
					fastForwardManager.gameObject.SetActive(false);
				}
				catch (Exception ex)
				{
					GameUtils.LogException3(ex);
				}
			}
			if (null != AssetsManager.Instance2.lobbyDataAsset.storyInterfaceAutoReaderManagerPrefab)
			{
				try
				{
					gameObject2 = UnityEngine.Object.Instantiate<GameObject>(AssetsManager.Instance2.lobbyDataAsset.storyInterfaceAutoReaderManagerPrefab, this.storyInterfaceHeaderManager.gameObject.transform.parent.transform.parent.transform, false);
					autoReaderManager = gameObject2.GetComponent<StoryInterfaceAutoReaderManager>();
					if (null != autoReaderManager)
					{
						LayoutHelper.SetAnchor(autoReaderManager.GetComponent<RectTransform>(), GridAlignment.MiddleRight, 0, 0);
						LayoutHelper.SetPivot(autoReaderManager.GetComponent<RectTransform>(), GridAlignment.MiddleRight);
						autoReaderManager.gameObject.SetActive(false);
					}
				}
				catch (Exception ex2)
				{
					GameUtils.LogException3(ex2);
				}
			}
			// Set only after a header has been spawned. Until this flag is cleared, further calls
			// skip the whole block.
			isFastForwarding = true;
		}
	}

	/// <summary>
	/// Splits the dispatcher's string into two names for SwapLayersCoroutine. "a,b" gives "a" and
	/// "b". "a" gives "a" and an empty second name. Null gives two empty names.
	/// </summary>
	private void LoadStoryFromSavedPair()
	{
		string text = EventDispatcher.Instance.GetStringData();
		string[] array = new string[]
		{
			"",
			""
		};
		if (text != null)
		{
			if (!text.Contains(","))
			{
				array[0] = text;
			}
			else
			{
				array = GameUtils.SplitString(text, ',');
			}
		}
		StartCoroutine(SwapLayersCoroutine(array[0], array[1]));
	}

	/// <summary>
	/// Goes through every wardrobe and checks both its current outfits and its saved outfits. For
	/// each of the six part slots, the part id is looked up. When the part is marked unlockable or
	/// hidden, its parent pack is listed as a hidden/exposed pack of that wardrobe; each wardrobe's
	/// list is cleared first.
	/// </summary>
	private void RemoveHiddenAvatarItems()
	{
		int num = this.GetWardrobeCount();
		for (int i = 0; i < num; i++)
		{
			Account.Instance2.GetActiveStory2(-1).Body.ClearAvatarPacksHiddenExposedWardrobe(i);
			// The try sits inside the wardrobe loop, so an exception logs and the loop moves on to
			// the next wardrobe.
			try
			{
				int num2 = Account.Instance2.GetActiveStory2(-1).Body.GetAvatarCountForWardrobe(i);
				int j = 0;
				while (j < num2)
				{
					DialogEntry entry = Account.Instance2.GetActiveStory2(-1).Body.GetOrCreateAvatar(j, i);
					// The loop index is also cast to AvatarPartSlot, so slot k is read from
					// Lines[k].
					for (int k = 0; k < 6; k++)
					{
						if (entry != null && entry.Lines[k] != null && entry.Lines[k].Length > 0)
						{
							AssetAvatarComponent assetAvatarComponent = AssetLookup.FindAvatarComponentById((AvatarPartSlot)k, entry.Lines[k], this.GetCurrentWardrobeSettings());
							if (null != assetAvatarComponent && (assetAvatarComponent.exposition == VisibilityState.exposable || assetAvatarComponent.exposition == VisibilityState.hidden))
							{
								Account.Instance2.GetActiveStory2(-1).Body.AddAvatarPackHiddenExposedWardrobe(assetAvatarComponent.GetParentPackHeader().index, i);
							}
						}
					}
					j++;
				}
				int num3 = Account.Instance2.GetActiveStory2(-1).Body.GetSnapshotCountForWardrobe(i);
				int l = 0;
				while (l < num3)
				{
					DialogEntry savedEntry = Account.Instance2.GetActiveStory2(-1).Body.GetAvatarSnapshotWithIndexInListWardrobe(l, i);
					for (int m = 0; m < 6; m++)
					{
						if (savedEntry != null && savedEntry.Lines[m] != null && savedEntry.Lines[m].Length > 0)
						{
							AssetAvatarComponent assetAvatarComponent = AssetLookup.FindAvatarComponentById((AvatarPartSlot)m, savedEntry.Lines[m], this.GetCurrentWardrobeSettings());
							if (null != assetAvatarComponent && (assetAvatarComponent.exposition == VisibilityState.exposable || assetAvatarComponent.exposition == VisibilityState.hidden))
							{
								Account.Instance2.GetActiveStory2(-1).Body.AddAvatarPackHiddenExposedWardrobe(assetAvatarComponent.GetParentPackHeader().index, i);
							}
						}
					}
					l++;
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}
		}
	}

	/// <summary>
	/// Parses a comma list of non-negative integers and trims spaces around each entry. " 3,
	/// x,-1,5" gives [3, 5]. Invalid and negative entries are dropped, and duplicates are kept. The
	/// result is null, not an empty list, when the input is null, empty or has no valid entry.
	/// </summary>
	public static List<int> ParseWardrobeMixOverride(string value)
	{
		if (value == null || value.Length == 0)
		{
			return null;
		}
		List<int> list = null;
		string[] array = value.Split(',', StringSplitOptions.None);
		for (int i = 0; i < array.Length; i++)
		{
			int num = -1;
			if (int.TryParse(array[i].Trim(), out num) && num >= 0)
			{
				if (null == list)
				{
					list = new List<int>();
				}
				list.Add(num);
			}
		}
		return list;
	}

	/// <summary>
	/// The scene is made visible and prepared before music starts, and LoadStoryStateMachine is started
	/// last, after the scene and audio have resumed.
	/// </summary>
	private void OnStoryStarted()
	{
		if (null != this.storyInterfaceHeaderManager)
		{
			this.storyInterfaceHeaderManager.ResumeEvents();
		}
		IsChapterLoadPending = true;
		ApplicationFocusManager.Restore();
		EnableCanvases();
		ActivateCameras();
		ShowPlayerRenderTexture();
		ReplaceDisappearingNpcs();
		// Ambient music is played only when the progress names a track and the anthology header
		// allows ambient audio. The fade to the saved volume always runs.
		if (Account.Instance2.GetActiveStory2(-1).Body.AudioTrack.Length > 0 && null != anthology && anthology.header.ambientFreeAudio)
		{
			AudioManager.SharedInstance.PlayMusic(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack, true, 1f, false);
		}
		AudioManager.SharedInstance.FadeMusic(Account.Instance2.GetActiveStory2(-1).Body.CanvasHeight, 1f);
		this.ResumeAfterPause();
		this.ResumeAudio();
		StartCoroutine(LoadStoryStateMachine());
	}

	/// <summary>
	/// Matches only tags that start with the prefix followed by an underscore. "rain" matches
	/// "rain_heavy" but not "rainbow" or a bare "rain" tag.
	/// </summary>
	private bool HasTagPrefix(string prefix)
	{
		for (int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.Favorites.Count; i++)
		{
			if (Account.Instance2.GetActiveStory2(-1).Body.Favorites[i].StartsWith(prefix + "_"))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// When the Facebook manager is initialized, settings open and all audio is paused, but only if
	/// PauseVideoLayers reports true. Otherwise settings are not shown and the story is reloaded
	/// instead.
	/// </summary>
	public void OnSettingsClick()
	{
		if (FacebookManager.Instance.IsFacebookManagerInitialized())
		{
			CommonUserInterface.Instance.ShowSettings(false, anthology.header.enablePostEffects, true);
			if (this.PauseVideoLayers())
			{
				this.PauseAllAudio2();
				return;
			}
		}
		else
		{
			StartCoroutine(ReloadStoryRoutine());
		}
	}

	/// <summary>
	/// Every environment whose name equals the resolved name zooms in, and all others reset, so
	/// only that environment stays zoomed. The not-found log depends only on the back environments
	/// list, so a front-only match is still logged.
	/// </summary>
	private void ZoomEnvironment(string environmentKey, float zoomScale, float zoomDuration)
	{
		bool flag = false;
		string text = storyProgress.Body.LookupText(environmentKey);
		for (int i = 0; i < this.frontEnvironments.Count; i++)
		{
			if (this.frontEnvironments[i].gameObject.name.Equals(text))
			{
				this.frontEnvironments[i].SetZoomInParams(zoomScale, zoomDuration);
				this.frontEnvironments[i].ZoomIn(null);
			}
			else
			{
				this.frontEnvironments[i].ResetZoom();
			}
		}
		for (int j = 0; j < this.environments.Count; j++)
		{
			if (this.environments[j].gameObject.name.Equals(text))
			{
				flag = true;
				this.environments[j].SetZoomInParams(zoomScale, zoomDuration);
				this.environments[j].ZoomIn(null);
			}
			else
			{
				this.environments[j].ResetZoom();
			}
		}
		if (!flag)
		{
			GameUtils.LogDebugIfOn("Error. ZoomSrc(), environment " + text + " not found.");
		}
	}

	private void PauseAllAudio2()
	{
		AudioManager.SharedInstance.PauseAll();
	}

	private void PlayParticlesForLayer(string layerName)
	{
		bool flag = false;
		bool flag2 = false;
		// Any "*" in the name switches to substring matching after all asterisks are removed.
		// "rain*" matches "rain_01" and "heavyrain", while "rain" matches only "rain". Every
		// matching layer plays, not just the first.
		if (layerName.Contains("*"))
		{
			flag2 = true;
			layerName = layerName.Replace("*", "");
		}
		for (int i = 0; i < this.environmentLayers.Count; i++)
		{
			if (!flag2)
			{
				if (this.environmentLayers[i].gameObject.name.Equals(layerName))
				{
					flag = true;
					this.environmentLayers[i].PlayParticles();
				}
			}
			else if (this.environmentLayers[i].gameObject.name.Contains(layerName))
			{
				flag = true;
				this.environmentLayers[i].PlayParticles();
			}
		}
		if (!flag)
		{
			GameUtils.LogDebugIfOn("Error. PlayParticlesForEnvironmentLayer(), environmentLayer " + layerName + " not found.");
		}
	}

	/// <summary>
	/// Returns false when the chapter is past the end of the list. Only the first revision entry
	/// with the given number is checked; the break skips any later entry with the same number.
	/// </summary>
	private bool IsLanguageSupportedByRevision(int chapter, int revision, LanguageCode language)
	{
		if (chapter >= storyHeader.chapterAssetPacks.Count)
		{
			return false;
		}
		for (int i = 0; i < storyHeader.chapterAssetPacks[chapter].inkRevisions.Count; i++)
		{
			if (storyHeader.chapterAssetPacks[chapter].inkRevisions[i].revision == revision)
			{
				for (int j = 0; j < storyHeader.chapterAssetPacks[chapter].inkRevisions[i].supportedLanguages.Count; j++)
				{
					if (language == storyHeader.chapterAssetPacks[chapter].inkRevisions[i].supportedLanguages[j])
					{
						return true;
					}
				}
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Does nothing when there is no header or the header is paused. When the canvas alpha check
	/// passes, the disappear state is applied and the method leaves through OnBackClick. Otherwise
	/// it resets fast forward, enables blur and updates the progress display.
	/// </summary>
	private void HandleStoryAdvance()
	{
		if (null != this.storyInterfaceHeaderManager)
		{
			if (this.storyInterfaceHeaderManager.IsPaused())
			{
				return;
			}
			if (this.storyInterfaceHeaderManager.IsVisible())
			{
				this.ApplyDisappearState();
				this.OnBackClick();
				return;
			}
			this.ApplyDisappearState();
			this.ResetFastForwardState();
			this.EnableVfxBlur();
			this.storyInterfaceHeaderManager.Show(77f);
		}
	}

	public void RefreshStoryInterface()
	{
		BeginPlayback();
	}

	private void ShowStoryScene()
	{
		SetReaderModes(true);
		this.ResumeAfterPause();
		this.ResumeAudio();
	}

	private void ShowSaveCutscenePopup()
	{
		Account.Instance2.AddToBucket(20);
		CommonUserInterface.Instance.ShowPopupProfileSaveCutsceneInput();
	}

	private void OnNextLineRequested()
	{
		this.ResetFastForwardState();
	}

	/// <summary>
	/// Returns early when there is no current step. The current step is advanced only when the
	/// pending step reports that it is blocking.
	/// </summary>
	private void ContinueAfterPurchase()
	{
		if (ScreenOverlay.GetLastEntry() == null)
		{
			return;
		}
		this.ApplyDisappearState();
		if (null != this.storyInterfaceHeaderManager)
		{
			this.storyInterfaceHeaderManager.Show();
		}
		if (ScreenOverlay.GetLastEntry().IsBlocking())
		{
			ScreenOverlay.GetLastEntry().Advance(379f, 0);
		}
	}

	private void ShowImageEffects(string suffix)
	{
		if (null != this.imageEffects)
		{
			for (int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.Favorites.Count; i++)
			{
				string text = Account.Instance2.GetActiveStory2(-1).Body.Favorites[i];
				// A tag containing "_" plus the suffix is cut at its first underscore, not at the
				// suffix. With suffix "on", "fog_on" becomes "fog" and "deep_fog_on" becomes
				// "deep". Other tags are passed through whole.
				if (text.Contains("_" + suffix))
				{
					text = text.Substring(0, text.IndexOf("_"));
				}
				this.imageEffects.ShowAllEffectsWithTag(text);
			}
		}
		// The override effects get the same tag processing, so both sets show the same effects.
		if (null != this.imageEffectsOvr)
		{
			for (int j = 0; j < Account.Instance2.GetActiveStory2(-1).Body.Favorites.Count; j++)
			{
				string text2 = Account.Instance2.GetActiveStory2(-1).Body.Favorites[j];
				if (text2.Contains("_" + suffix))
				{
					text2 = text2.Substring(0, text2.IndexOf("_"));
				}
				this.imageEffectsOvr.ShowAllEffectsWithTag(text2);
			}
		}
	}

	/// <summary>
	/// Every matching front environment flips, but only the first matching back environment flips
	/// before the method returns. The error is logged when no back environment matches, even if a
	/// front one did.
	/// </summary>
	private void FlipEnvironment2(string environmentKey, float duration)
	{
		string text = storyProgress.Body.LookupText(environmentKey);
		for (int i = 0; i < this.frontEnvironments.Count; i++)
		{
			if (this.frontEnvironments[i].gameObject.name.Equals(text))
			{
				this.frontEnvironments[i].Flip(duration);
			}
		}
		for (int j = 0; j < this.environments.Count; j++)
		{
			if (this.environments[j].gameObject.name.Equals(text))
			{
				this.environments[j].Flip(duration);
				return;
			}
		}
		GameUtils.LogDebugIfOn("Error. FlipEnvironment(), environment " + text + " not found.");
	}

	private void EnableCharacterRenderCamera()
	{
		// Turns on the offscreen character camera and its canvas when any of the three counts is
		// above one. This method never turns them off.
		if (this.activeOverlayCount > 1 || this.ChoiceHistory.Count > 1 || this.ChoiceQueue.Count > 1)
		{
			this.playerCharacterOffscreenRenderCamera.gameObject.SetActive(true);
			this.playerCharacterRenderTextureCanvas.enabled = true;
		}
	}

	private void ResumeRemoveAdsOffer()
	{
		// Advances the step runner only while an environment-set step is waiting for the
		// remove-ads offer response; in any other state the call does nothing.
		if (ScreenOverlay.GetLastEntry().GetStep().Type == CutsceneStep.CommandType.environmentSet && ScreenOverlay.GetLastEntry().GetEnvironmentSet().CurrentPhase == StoryStepEnvironmentSet.EnvironmentSetPhase.waitingForRemoveAdsOfferResponse)
		{
			ScreenOverlay.GetLastEntry().Advance(0f, 1);
		}
	}

	private bool HasNpcAnimationPack(int packId)
	{
		// Returns false when there is no header or pack list, or when chapterIndex is out of
		// range, so the indexing below cannot fail. A chapter with a null npcAnimationPacks list
		// also gives false.
		if (null == this.storyHeader || this.storyHeader.chapterAssetPacks == null || chapterIndex < 0 || chapterIndex >= this.storyHeader.chapterAssetPacks.Count)
		{
			return false;
		}
		List<int> list = this.storyHeader.chapterAssetPacks[chapterIndex].npcAnimationPacks;
		return list != null && list.Contains(packId);
	}
}
