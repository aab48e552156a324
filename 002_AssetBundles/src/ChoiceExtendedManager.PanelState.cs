/*
 * Drives the extended choice panel of a story scene. It slides the panel in and out with DOTween
 * anchored-position tweens, cross-fades story items as new ones arrive and returns character
 * render-texture slots to a shared pool. Tween completion callbacks clear the flags
 * isTransitioning, fadingOutBack and environmentChanging. CanBrowseChoices reads those flags
 * together with popup, fader and semaphore state to decide whether swiping between choices is
 * allowed. Choice clicks report a checkpoint to the choice session before an event is dispatched,
 * and premium costs and the one-time swipe tutorial are refreshed on request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public partial class ChoiceExtendedManager : MonoBehaviour
{
	private int pendingSelectionIndex = -1;
	/// <summary>
	/// Parallel to choiceIndices: GetChoiceIndex(k) maps the k-th displayed choice object to its
	/// index in the choice source, so choiceIndices needs at least as many entries as
	/// choiceObjects.
	/// </summary>
	private List<GameObject> choiceObjects = new List<GameObject>();
	private List<int> choiceIndices = new List<int>();
	private List<StoryItemManager> storyItems = new List<StoryItemManager>();
	/// <summary>
	/// npcCharacters/npcSlots and playerCharacters/playerSlots are parallel lists indexed together;
	/// RemoveFinishedNpcs walks npcCharacters.Count and indexes npcSlots with the same i.
	/// </summary>
	private List<NonPlayerCharacterManager> npcCharacters = new List<NonPlayerCharacterManager>();
	private List<PlayerCharacterManager> playerCharacters = new List<PlayerCharacterManager>();
	private List<CharacterRenderTexturePool.CharacterSlot> playerSlots = new List<CharacterRenderTexturePool.CharacterSlot>();
	private List<CharacterRenderTexturePool.CharacterSlot> npcSlots = new List<CharacterRenderTexturePool.CharacterSlot>();
	/// <summary>
	/// Starts at the 0.4 s used by the story item tweens and is overwritten with the effect's long
	/// duration when TryPlaceCharacterInSlot starts a transition.
	/// </summary>
	private float pendingDuration = 0.4f;
	private float currentScaleImpact = 1f;
	/// <summary>
	/// Vertical distance between the rest and hidden panel positions, scaled per screen in
	/// SetSlidingPanelVisible; the narrow value is added on top for tall, narrow screens.
	/// </summary>
	public int slidingPanelTranslationAmountY = 0x19c;
	public int slidingPanelTranslationAmountNarrowY = 0x3;
	private UnityEngine.Vector2 swipeStartPosition = UnityEngine.Vector2.zero;
	private string currentLayerName = "";
	[NonSerialized]
	private float lastEffectTime = -0xa;
	/// <summary>
	/// Written only through SetPointerPosition.
	/// </summary>
	private Vector2 costDisplayPosition = Vector2.zero;
	private List<AssetStoryNpc> storyNpcAssets = new List<AssetStoryNpc>();
	private List<int> hiddenChoiceIndices = new List<int>();
	/// <summary>
	/// Stores the caller's progress value directly in itemTitleExtraWidth, with no clamping.
	/// </summary>
	public void SetSwipeProgress(float progress) {
		itemTitleExtraWidth = progress;
	}
	/// <summary>
	/// Both directions swap the show/hide buttons at once but keep the newly shown button
	/// non-interactable until the 0.5 s OutSine slide calls back, so the panel cannot be
	/// re-triggered mid-slide.
	/// </summary>
	private void SetSlidingPanelVisible(bool visible) {
		float narrowOffset = 0f;
		// A failure while measuring the screen is logged and leaves narrowOffset at 0, so the
		// slide still runs with the plain offset.
		try {
			if (NarrowScreenScaler.ScreenIsTooNarrow(850f)) {
				// Maps the height/width ratio onto 0..1 between 2.25 and about 2.6: a ratio of
				// 2.425 gives 0.175 / 0.35 = 0.5, so half of slidingPanelTranslationAmountNarrowY
				// is used, while ratios of 2.25 or less give 0.
				float num2 = Mathf.Clamp01(Mathf.Clamp01(DisplayTuning.AspectRatioHeightOverWidthI() - 2.25f) / 0.3499999f);
				narrowOffset = slidingPanelTranslationAmountNarrowY * num2;
			}
		} catch(Exception ex) {
			GameUtils.LogException3(ex);
		}
		if (visible) {
			EventDispatcher.Instance.Dispatch(onChoiceExtendedPanelSlideShown, 0f);
			HideFadingChoice(true);
			slidingPanelButtonShow.gameObject.SetActive(false);
			slidingPanelButtonHide.gameObject.SetActive(true);
			slidingPanelButtonHide.interactable = false;
			// Receives the rest x and the lowered y, which is the same offset the hide branch
			// tweens down to, and the tween then brings the panel up to panelRestPosition.
			LayoutHelper.SetAnchoredPosition(this.slidingPanelRect, (int)this.panelRestPosition.x, (int)this.panelRestPosition.y - narrowOffset - (float)slidingPanelTranslationAmountY * NarrowScreenScaler.CalculateNewScaleUtil(850f, AspectRatioPreset.aspectRatio225));
			this.slidingPanelRect.DOAnchorPos(panelRestPosition, 0.5f, false).SetEase(Ease.OutSine).OnComplete(new TweenCallback(this.SlideShown));
			try {
				// The premium info fades only when a choice is pending; the direction flag is
				// false on show and true on hide.
				if(null != premiumInfoInstance && hasPendingChoice) {
					AnimationCanvasGroupAlpha alphaAnimation = premiumInfoInstance.GetComponent<AnimationCanvasGroupAlpha>();
					if(null != alphaAnimation) {
						alphaAnimation.SetDirection(false);
						alphaAnimation.PlayAnimation(false);
					}
				}
			} catch(Exception ex) { GameUtils.LogException3(ex); }
		} else {
			EventDispatcher.Instance.Dispatch(onChoiceExtendedPanelSlideHidden, 0f);
			slidingPanelButtonShow.gameObject.SetActive(true);
			slidingPanelButtonHide.gameObject.SetActive(false);
			slidingPanelButtonShow.interactable = false;
			// Receives the rest position before the panel tweens down by narrowOffset plus the
			// scaled translation, which mirrors the show branch.
			LayoutHelper.SetAnchoredPosition(slidingPanelRect, (int)panelRestPosition.x, (int)panelRestPosition.y);
			this.slidingPanelRect.DOAnchorPos(panelRestPosition - new Vector2(0f, narrowOffset + (float)slidingPanelTranslationAmountY * NarrowScreenScaler.CalculateNewScaleUtil(850f, AspectRatioPreset.aspectRatio225)), 0.5f, false).SetEase(Ease.OutSine).OnComplete(new TweenCallback(this.EnableShowButton));
			try {
				if(null != premiumInfoInstance && hasPendingChoice) {
					AnimationCanvasGroupAlpha alphaAnimation = premiumInfoInstance.GetComponent<AnimationCanvasGroupAlpha>();
					if(null != alphaAnimation) {
						alphaAnimation.SetDirection(true);
						alphaAnimation.PlayAnimation(false);
					}
				}
			} catch(Exception ex) { GameUtils.LogException3(ex); }
		}
		// Cleared after either direction, so the premium info animates only on the first slide
		// after hasPendingChoice is set.
		hasPendingChoice = false;
	}
	/// <summary>
	/// Completion callback of the previous item's fade in AddStoryItem: it ends the transition and
	/// deactivates every active item whose alpha has fallen below 0.01, while items still visible
	/// stay active.
	/// </summary>
	private void RemoveHiddenStoryItems() {
		this.isTransitioning = false;
		for (int i = 0; i < storyItems.Count; i++) {
			if(this.storyItems[i].gameObject.activeSelf && this.storyItems[i].GetComponent<CanvasGroup>().alpha < 0.01f) {
				this.storyItems[i].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Reports checkpoint 6 and then fires the shared click event; the sibling senders differ only
	/// in the checkpoint number.
	/// </summary>
	private void SendStoryChoice6() {
		choiceSession.OnCheckpointReached(6);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}
	/// <summary>
	/// The pool slot is released only when both a pool and a slot exist, but both list entries are
	/// always nulled rather than removed, so indices in the parallel lists stay aligned.
	/// </summary>
	private void ReleaseNpcRenderSlot(int index) {
		if(null != characterTexturePool && npcSlots[index] != null) {
			characterTexturePool.ReleaseSlot(npcSlots[index]);
		}
		npcSlots[index] = null;
		npcCharacters[index] = null;
	}
	private int GetChoiceIndex(int index) {
        return choiceIndices[index];
    }
	private void SendStoryChoice11() {
		choiceSession.OnCheckpointReached(11);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}
	/// <summary>
	/// Same pattern as the NPC release: the entries are nulled in place and the list length is
	/// unchanged.
	/// </summary>
	private void ReleasePlayerRenderSlot(int index) {
		if(null != characterTexturePool && playerSlots[index] != null) {
			characterTexturePool.ReleaseSlot(playerSlots[index]);
		}
		playerSlots[index] = null;
		playerCharacters[index] = null;
	}
	/// <summary>
	/// environmentChanging is one of the flags that makes CanBrowseChoices refuse swiping.
	/// </summary>
	private void ClearChoiceLock() {
		environmentChanging = false;
	}
	/// <summary>
	/// direction sets the sign of the 50-unit horizontal drift: with direction 1 both items move
	/// toward positive x, and with -1 toward negative x.
	/// </summary>
	private void AddStoryItem(GameObject prefab, AssetStoryItem asset, bool animate, int direction, bool alternate = false) {
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
		gameObject.transform.SetParent(this.storyItemPivot.transform, false);
		StoryItemManager component = gameObject.GetComponent<StoryItemManager>();
		component.Initialize(asset, alternate);
		if (animate) {
			// With no earlier item only the new item animates and isTransitioning is left as it
			// was.
			if (storyItems.Count > 0) {
				this.isTransitioning = true;
				// Kills any running CanvasGroup tween on the previous item so an earlier fade
				// cannot overlap the new one; killed tweens do not run their completion callback.
				this.storyItems[this.storyItems.Count - 1].GetComponent<CanvasGroup>().DOKill(false);
				this.storyItems[this.storyItems.Count - 1].GetComponent<CanvasGroup>().DOFade(0f, 0.4f).OnComplete(new TweenCallback(this.RemoveHiddenStoryItems));
				this.storyItems[this.storyItems.Count - 1].GetComponent<RectTransform>().DOScale(0.97f, 0.4f).SetEase(Ease.OutQuad);
				// The outgoing item heads to the new item's anchored position, read before the
				// call below, plus 50 * direction, while it fades to 0 and shrinks to 0.97.
				this.storyItems[this.storyItems.Count - 1].GetComponent<RectTransform>().DOAnchorPos(gameObject.GetComponent<RectTransform>().anchoredPosition + new Vector2(50f, 0f) * (float)direction, 0.4f, false).SetEase(Ease.OutQuad);
			}
			LayoutHelper.OffsetAnchoredPosition(gameObject.GetComponent<RectTransform>(), new Vector2(-50f, 0f) * (float)direction);
			// The new item tweens to its anchored position as it stands after the preceding call,
			// plus 50 * direction, while it grows from 0.97 to 1 and fades in from 0 over the same
			// 0.4 s.
			gameObject.GetComponent<RectTransform>().DOAnchorPos(gameObject.GetComponent<RectTransform>().anchoredPosition + new Vector2(50f, 0f) * (float)direction, 0.4f, false).SetEase(Ease.OutQuad);
			gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.97f, 0.97f, 0.97f);
			gameObject.GetComponent<RectTransform>().DOScale(1f, 0.4f).SetEase(Ease.OutQuad);
			component.GetComponent<CanvasGroup>().alpha = 0f;
			component.GetComponent<CanvasGroup>().DOFade(1f, 0.4f).SetEase(Ease.OutQuad);
		}
		// Appended only after the animation setup, so during setup Count - 1 still refers to the
		// previous item.
		storyItems.Add(component);
	}
	private void SendStoryChoice1() {
		choiceSession.OnCheckpointReached(1);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}
	/// <summary>
	/// Completion callback of the reverse NPC transition. The IsTweening checks keep a group that
	/// is still fading from being released or deactivated even though its alpha is already low.
	/// </summary>
	private void RemoveFinishedNpcs() {
		this.fadingOutBack = false;
		for (int i = 0; i < npcCharacters.Count; i++) {
			if (npcSlots[i] != null) {
				if(null != npcSlots[i].canvasGroup && npcSlots[i].canvasGroup.alpha < 0.01f && !DOTween.IsTweening(npcSlots[i].canvasGroup, true)) {
					ReleaseNpcRenderSlot(i);
				}
			} else if(null != npcCharacters[i] && npcCharacters[i].gameObject.activeSelf && npcCharacters[i].GetComponent<CanvasGroup>().alpha < 0.01f && !DOTween.IsTweening(npcCharacters[i].GetComponent<CanvasGroup>(), true)) {
				npcCharacters[i].gameObject.SetActive(false);
			}
		}
	}
	private void SendStoryChoiceMinus113() {
        choiceSession.OnCheckpointReached(-113);
        EventDispatcher.Instance.Dispatch(" (", 1707f);
	}
	/// <summary>
	/// Checks run from cheapest to broadest; with requireSwipeReady false only the host gate and
	/// panel hide availability matter. A null gate always returns false, so
	/// SetSwipeToBrowseHostGate must be called first.
	/// </summary>
	private bool CanBrowseChoices(bool requireSwipeReady) {
        if (this.canProceedCheck == null || !this.canProceedCheck()) {
            return false;
        }
        if (!IsPanelHideAvailable()) {
            return false;
        }
        if (!requireSwipeReady) {
            return true;
        }
        if (this.hasConfirmedChoice) {
            return false;
        }
        // With fewer than two choices there is nothing to swipe to.
        if (this.choiceObjects.Count < 2) {
            return false;
        }
        if ((UnityEngine.Object)null == (UnityEngine.Object)this.prevButton || (UnityEngine.Object)null == (UnityEngine.Object)this.nextButton || !this.prevButton.gameObject.activeSelf || !this.nextButton.gameObject.activeSelf) {
            return false;
        }
        // Any running story-item, NPC or character transition, a locked environment or the energy
        // hint blocks swiping.
        if (this.isTransitioning || this.fadingOutBack || this.fadeCheckSuspended || this.environmentChanging || this.hasShownEnergyHint) {
            return false;
        }
        if (!SemaphoreManager.GreenLight(UiResetScope.popups)) {
            return false;
        }
        if (CommonUserInterface.Instance.AnyGenericPopupIsActive() || CommonUserInterface.Instance.PopupGenericNotificationActive() || CommonUserInterface.Instance.ConnectionAnimationEnabled()) return false;
        if ((UnityEngine.Object)null != (UnityEngine.Object)CommonUserInterface.Instance.settingsPopup && CommonUserInterface.Instance.settingsPopup.gameObject.activeSelf) {
            return false;
        }
        // Swiping is allowed only while the fader is fully transparent.
        if (CommonUserInterface.Instance.GetFader().GetFaderState() != SurfaceMode.transparent) {
            return false;
        }
        return true;
	}
	private bool TryPlaceCharacterInSlot(CharacterRenderTexturePool.CharacterSlot slot, int direction) {
		try {
			this.currentScaleImpact = 1420f;
			// A null slot returns true at once, without loading an effect.
			if(slot == null) {
				return true;
			}
			string text = "sp1";
			// The effect name stays "sp1" unless a choice source supplies one.
			if(this.choiceSession != null && this.choiceSession.ChoiceSource != null) {
				text = this.choiceSession.ChoiceSource.TransitionName;
			}
			AssetCustomEffects assetCustomEffects = TransitionEffects.LoadCrossfadeFallbackEffect(text);
			if(null == assetCustomEffects) {
				return false;
			}
			CharacterRenderTexturePool.CharacterSlot playerSlot = null;
			CharacterRenderTexturePool.CharacterSlot npcSlot = null;
			// Only the last entry is considered, and only when more than one character exists, so
			// a lone character is never used as the source of a transition.
			if(this.playerCharacters.Count > 1) {
				CharacterRenderTexturePool.CharacterSlot lastPlayerSlot = this.playerSlots[this.playerCharacters.Count - 1];
				if(lastPlayerSlot != null && lastPlayerSlot != slot && null != lastPlayerSlot.canvasGroup && lastPlayerSlot.canvasGroup.alpha > 0.99f) {
					playerSlot = lastPlayerSlot;
				}
			}
			if(this.npcCharacters.Count > 1) {
				CharacterRenderTexturePool.CharacterSlot lastNpcSlot = this.npcSlots[this.npcCharacters.Count - 1];
				if(lastNpcSlot != null && lastNpcSlot != slot && null != lastNpcSlot.canvasGroup && lastNpcSlot.canvasGroup.alpha > 0.99f) {
					npcSlot = lastNpcSlot;
				}
			}
			// When both a player and an NPC source qualify, no transition is started.
			if(playerSlot != null && npcSlot != null) {
				return true;
			}
			float num = TransitionEffects.ResolveDefaultDuration(assetCustomEffects);
			if(playerSlot != null) {
				bool flag = TransitionEffects.RunSwapWithCallback(playerSlot, slot, assetCustomEffects, direction, new TweenCallback(this.MoveDownNpcsAnimate));
				if(flag) {
					this.fadeCheckSuspended = true;
					this.pendingDuration = num;
					this.currentScaleImpact = Mathf.Max(assetCustomEffects.animationScaleImpact, 1006f);
					return false;
				}
				return true;
			}
			if(npcSlot != null) {
				bool flag2 = TransitionEffects.RunSwapWithCallback(npcSlot, slot, assetCustomEffects, direction, new TweenCallback(this.RemoveFinishedNpcs));
				if(flag2) {
					this.fadingOutBack = true;
					this.pendingDuration = num;
					this.currentScaleImpact = Mathf.Max(assetCustomEffects.animationScaleImpact, 1090f);
					return true;
				}
				return true;
			}
		} catch(Exception ex) {
			GameUtils.LogException3(ex);
		}
		return true;
	}
	public void SetPointerPosition(UnityEngine.Vector2 position) {
		this.costDisplayPosition = position;
	}
	private bool IsPointOverInteractiveUi(UnityEngine.Vector2 screenPosition) {
		if(null == EventSystem.current) {
			return true;
		}
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		pointerEventData.position = screenPosition;
		List<RaycastResult> list = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointerEventData, list);
		for (int i = 0; i < list.Count; i++) {
			if(null != list[i].gameObject) {
				if(list[i].gameObject.GetComponentInParent<IEventSystemHandler>() != null) {
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Returns a ParticleDelayIterator seeded with the particle system and delay; nothing happens
	/// until the caller runs it, for example with StartCoroutine.
	/// </summary>
	private IEnumerator DelayedParticlePlay(ParticleSystem particleSystem, float delay) {
		return PlayParticlesAfterDelay(particleSystem, delay);
	}
	/// <summary>
	/// Code 2 is always available. Codes 1–7 are unavailable when LHJLIIOGPEG is true and otherwise
	/// require BJCLAKMJHIG to parse as the integer 0: with code 3, a false flag and the text "0"
	/// the result is true, but "5" or non-numeric text gives false. All other codes give false.
	/// </summary>
	private bool IsChoiceAvailable2(int choiceIndex) {
		int num = this.choiceSession.ChoiceSource.GetShopCurrencyChecked(choiceIndex);
		if(num == 2) {
			return true;
		}
		if(num >= 1 && num <= 7) {
			if(this.choiceSession.ChoiceSource.IsShopRefEmpty(choiceIndex)) {
				return false;
			} else {
				int value = -1;
				if(int.TryParse(this.choiceSession.ChoiceSource.GetShopSkuOrEmpty(choiceIndex), out value) && value == 0) {
					return true;
				}
				return false;
			}
		}
		return false;
	}
	/// <summary>
	/// Walks the displayed choices, maps each one to its source index and applies the cost display
	/// only where IsShopRefEmpty is false and a ChoicePremiumManager is attached; an exception is
	/// logged and stops the rest of the loop.
	/// </summary>
	public void RefreshChoicePremiumState() {
		try {
            if (this.choiceSession != null && this.choiceSession.ChoiceSource != null) {
                    for (int k = 0; k < this.choiceObjects.Count; k++) {
                        int choiceIndex = this.GetChoiceIndex(k);
                        if(!this.choiceSession.ChoiceSource.IsShopRefEmpty(choiceIndex)) {
							ChoicePremiumManager component = this.choiceObjects[k].GetComponent<ChoicePremiumManager>();
							if(null != component) {
								this.ApplyChoiceCostDisplay(component, choiceIndex);
							}
						}
					}
			}
		} catch(Exception ex) {
			GameUtils.LogExceptionWithPrefix(ex);
		}
	}
	private void UnregisterPopupHandlers() {
		EventDispatcher.Instance.UnsubscribeB("no", new UnityEngine.Events.UnityAction(PlayChoiceReveal));
		EventDispatcher.Instance.Unsubscribe("ProfileItem2.RequestPublicProfileTheme(): the open request for theme ", new UnityEngine.Events.UnityAction(ClearPendingNotification));
		EventDispatcher.Instance.UnsubscribeB("%", new UnityEngine.Events.UnityAction(ClearPendingConfirm));
		this.arePopupHandlersRegistered = true;
		this.ClearFadingObject();
	}
	private void SendStoryChoice34() {
	    choiceSession.OnCheckpointReached(34);
        // Unlike the sibling senders, this one passes its event to TriggerOrQueueD instead of
        // Dispatch.
        EventDispatcher.Instance.TriggerOrQueueD("title", 1303f);
	}
	/// <summary>
	/// Shown at most once: it returns if a tutorial object already exists, if browsing is not
	/// allowed, if account flag 73 or the balance flag is set, or if the frame container has no
	/// first frame.
	/// </summary>
	private void ShowSwipeTutorial() {
		try {
			if(null != fadingChoiceObject) return;
			if(!IsSlidingPanelButtonAvailable() || !CanBrowseChoices(true)) return;
			if(Account.Instance2.IsStoryFlagSet(73)) return;
			if(GameBalance.Instance != null && GameBalance.Instance.IsFdfrcSet()) return;
			AssetFrameContainer container = AssetLookup.FindFrameContainer(0);
			if(null == container || !container.HasAnyFramesB() || null == container.frames[0]) {
				GameUtils.LogDebugIfEnabled("Choice swipe tutorial frame container not available, tutorial skipped:" + 0.ToString());
				return;
			}
			Canvas canvas = GetComponentInParent<Canvas>();
			// Parented to the root canvas so it can draw above the panel, with this object's
			// transform as the fallback when no canvas is found.
			Transform host = (null != canvas && null != canvas.rootCanvas) ? canvas.rootCanvas.transform : transform;
			fadingChoiceObject = new GameObject("SwipeTutorial", typeof(RectTransform));
			fadingChoiceObject.transform.SetParent(host, false);
			fadingChoiceObject.layer = host.gameObject.layer;
			fadingChoiceObject.transform.SetAsLastSibling();
			RectTransform rectTransform = fadingChoiceObject.GetComponent<RectTransform>();
			rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
			rectTransform.anchoredPosition = Vector2.zero;
			Image image = fadingChoiceObject.AddComponent<Image>();
			// Raycasts are disabled on both the image and the canvas group, so the overlay never
			// intercepts the swipe it teaches.
			image.raycastTarget = false;
			image.sprite = container.frames[0];
			image.color = Color.white;
			image.SetNativeSize();
			fadingCanvasGroup = fadingChoiceObject.AddComponent<CanvasGroup>();
			fadingCanvasGroup.alpha = 0f;
			fadingCanvasGroup.blocksRaycasts = false;
			fadingCanvasGroup.interactable = false;
			ImageFrameAnimation animation = fadingChoiceObject.AddComponent<ImageFrameAnimation>();
			animation.framesSD = container.frames.ToArray();
			animation.frameChangeInterval = ShortSlideStep;
			animation.isLooped = true;
			fadingCanvasGroup.DOFade(1f, 0.35f);
			// Flag 73 is recorded only after the overlay is fully built; an exception earlier
			// leaves it unset, so a later call can try again.
			Account.Instance2.AddToBucket(73);
			GameUtils.LogDebugIfEnabledFlag("Choice swipe tutorial shown, frames:" + container.frames.Count.ToString());
		} catch(Exception ex) { GameUtils.LogException3(ex); }
	}
	/// <summary>
	/// Supplies the host condition checked first by CanBrowseChoices.
	/// </summary>
	public void SetSwipeToBrowseHostGate(Func<bool> gate) {
		canProceedCheck = gate;
	}
	/// <summary>
	/// True only during the frame in which lastSwipeFrame was recorded, so a pointer release in
	/// that same frame can be treated as part of the swipe.
	/// </summary>
	public static bool SwipeConsumedRelease() {
		return Time.frameCount - ChoiceExtendedManager.lastSwipeFrame == 0;
	}
}
