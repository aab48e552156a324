/*
 * Runs a story choice screen. InitializeChoices hands off to TryShowChoices and, if that throws,
 * returns any character render slots it holds to the shared render texture pool before rethrowing.
 * Each button handler sets a fixed index on ChoiceData and dispatches an event. The two resolve
 * methods check that index against the per-choice premium levels to pick premium or standard
 * sounds, particles and character effects, start a delay coroutine, and write a story variable.
 * renderTexturePool, the two slots and their character managers are shared state, and they are
 * always cleared together so that OnDestroy never releases anything twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class ChoiceExtendedOneToManyManager : MonoBehaviour
{
	/// <summary>
	/// Returns whatever TryShowChoices returns; on an exception it logs, gives back the slots held
	/// so far, and rethrows.
	/// </summary>
	public bool InitializeChoices(ChoiceContext context, StorySaveData saveData, SafeCounter[] counters, List<AssetStoryNpc> npcs)
	{
		try
		{
			return this.TryShowChoices(context, saveData, counters, npcs);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			// Without a pool reference nothing is released here, and the slot fields keep their
			// values.
			if (null != this.renderTexturePool)
			{
				if (this.npcRenderSlot != null)
				{
					this.renderTexturePool.ReleaseSlot(this.npcRenderSlot);
					this.npcRenderSlot = null;
					// Clearing the slot and its manager together means the later null checks in
					// OnDestroy skip them, so nothing is released or destroyed a second time.
					this.nonPlayerCharacterManager = null;
				}
				if (this.playerRenderSlot != null)
				{
					this.renderTexturePool.ReleaseSlot(this.playerRenderSlot);
					this.playerRenderSlot = null;
					this.playerCharacterManager = null;
				}
			}
			// A bare throw keeps the original stack trace, so the caller still sees the failure
			// after the cleanup.
			throw;
		}
	}

	/// <summary>
	/// Valid only when ChoiceData and its ChoiceMetaOneToMany are both set. The resolve methods
	/// read ChoiceMetaOneToMany.ChoicePremiumLevels without checking it themselves.
	/// </summary>
	private bool IsInputDataValid()
	{
		bool flag = this.ChoiceData == null || this.ChoiceData.Meta == null;
		bool result;
		if (flag)
		{
			GameUtils.LogDebugIfOn("ChoiceExtendedOneToManyManager.InputDataIsValid() - step.choiceMetaOneToMany is null.");
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Gets or creates the pool and stores it in renderTexturePool, which the release paths use
	/// later. The characterPivot RectTransform is passed as both arguments. The method returns null
	/// when there is no pool or when the acquire throws.
	/// </summary>
	private CharacterRenderTexturePool.CharacterSlot AcquireCharacterSlot(bool isPlayer)
	{
		CharacterRenderTexturePool.CharacterSlot result;
		try
		{
			this.renderTexturePool = CharacterRenderTexturePool.GetOrCreate();
			if (null == this.renderTexturePool)
			{
				result = null;
			}
			else
			{
				RectTransform component = this.characterPivot.GetComponent<RectTransform>();
				result = (isPlayer ? this.renderTexturePool.AcquirePlayerCharacter(component, component) : this.renderTexturePool.AcquireNonPlayerCharacter(component, component));
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Same as AcquireCharacterSlot, except that it only looks up an existing pool instance and
	/// uses AcquireNonPlayerCharacter for non-players. It also overwrites renderTexturePool.
	/// </summary>
	private CharacterRenderTexturePool.CharacterSlot AcquireCharacterSlotFromInstance(bool isPlayer)
	{
		CharacterRenderTexturePool.CharacterSlot result;
		try
		{
			this.renderTexturePool = CharacterRenderTexturePool.GetInstance();
			if (null == this.renderTexturePool)
			{
				result = null;
			}
			else
			{
				RectTransform component = this.characterPivot.GetComponent<RectTransform>();
				result = (isPlayer ? this.renderTexturePool.AcquirePlayerCharacter(component, component) : this.renderTexturePool.AcquireNonPlayerCharacter(component, component));
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Each Select handler records one fixed index before dispatching, so listeners can read the
	/// choice from ChoiceData.
	/// </summary>
	private void SelectAnthologyChoice()
	{
		this.ChoiceData.OnCheckpointReached(5);
		EventDispatcher.Instance.Dispatch("anthology", 893f);
	}

	private void OnDestroy()
	{
		// The panel tweens are killed first so that no tween keeps driving a destroyed transform.
		this.slidingPanelRect.DOKill(false);
		if (null != this.renderTexturePool)
		{
			if (this.npcRenderSlot != null)
			{
				this.renderTexturePool.ReleaseSlot(this.npcRenderSlot);
				this.npcRenderSlot = null;
				this.nonPlayerCharacterManager = null;
			}
			if (this.playerRenderSlot != null)
			{
				this.renderTexturePool.ReleaseSlot(this.playerRenderSlot);
				this.playerRenderSlot = null;
				this.playerCharacterManager = null;
			}
		}
		// For each button: drop its click listeners, kill its CanvasGroup tweens, then destroy it.
		// The list is cleared afterwards so that it holds no destroyed references.
		for (int i = 0; i < this.choiceButtonObjects.Count; i++)
		{
			((UnityEvent)this.choiceButtonObjects[i].GetComponent<Button>().onClick).RemoveAllListeners();
			this.choiceButtonObjects[i].GetComponent<CanvasGroup>().DOKill(false);
			UnityEngine.Object.Destroy(this.choiceButtonObjects[i]);
		}
		this.choiceButtonObjects.Clear();
		this.npcAssets = null;
		if (null != this.storyItemManager)
		{
			UnityEngine.Object.Destroy(this.storyItemManager);
			this.storyItemManager = null;
		}
		if (null != this.nonPlayerCharacterManager)
		{
			UnityEngine.Object.Destroy(this.nonPlayerCharacterManager);
			this.nonPlayerCharacterManager = null;
		}
		if (null != this.playerCharacterManager)
		{
			UnityEngine.Object.Destroy(this.playerCharacterManager);
			this.playerCharacterManager = null;
		}
		// The info instances are destroyed only if they exist.
		if (null != this.premiumInfoInstance)
		{
			UnityEngine.Object.Destroy(this.premiumInfoInstance);
		}
		if (null != this.statInfoInstance)
		{
			UnityEngine.Object.Destroy(this.statInfoInstance);
		}
	}

	private void ResolveChoiceSelection()
	{
		// Premium means the selected index is inside the list and its level is above 0. With
		// levels [0,2,1], index 1 is premium. Index 3 is out of range and falls through to the
		// standard branch.
		if (this.ChoiceData.Meta.CostTotals != null && this.ChoiceData.GetCheckpoint() < this.ChoiceData.Meta.CostTotals.Count && this.ChoiceData.Meta.CostTotals[this.ChoiceData.GetCheckpoint()] > 0)
		{
			// The sound calls fall back in order. Each one runs only if the previous call returned
			// false, and the last runs unconditionally. Some sound names end with an account slot
			// index.
			if (!AudioManager.SharedInstance.PlaySfxMode("StoryChatManager.ShowMessage(), unsupported message type:", false))
			{
				if (!AudioManager.GetInstanceVerified().PlaySfxMode("FilterScrollMoveSmooth", true))
				{
					if (!AudioManager.SharedInstance.PlaySfxOptimized("no" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
					{
						AudioManager.GetSnapshotInstance().PlaySfx("Avatar pack has been kept:", false);
					}
				}
			}
			this.premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.premiumParticles.Play();
			this.HideCharacterEffects(true);
			base.StartCoroutine(this.WaitForDelay(950f));
		}
		else
		{
			if (!AudioManager.SharedInstance.PlaySfx("passhintinactivesub", true))
			{
				if (!AudioManager.GetInstanceChecked().PlaySfxMode("?uid=", true))
				{
					if (!AudioManager.SharedInstance.PlaySfxOptimized("OnResolutionChanged" + Account.Instance2.GetActiveSlot().AnthologyIndex.ToString(), true))
					{
						AudioManager.GetInstanceChecked().PlaySfxMode("storyChatPrefab is null!", false);
					}
				}
			}
			this.standardParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.standardParticles.Play();
			this.ShowCharacterEffects(true);
			base.StartCoroutine(this.WaitForDelay(490f));
		}
		try
		{
			// The variable is written only when version is at least 0, storyContext is set and the
			// key is non-empty. Its name is the key, a fixed infix and the selected index, so
			// index 2 puts "2" at the end.
			if (this.version >= 0 && this.storyContext != null && this.ChoiceData.Meta != null && this.ChoiceData.Meta.ChoicePrefix != null && this.ChoiceData.Meta.ChoicePrefix.Length != 0)
			{
				this.storyContext.Body.LogEvent(this.ChoiceData.Meta.ChoicePrefix + "nam" + this.ChoiceData.GetCheckpoint().ToString());
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}
	}

	/// <summary>
	/// Must run before any panel movement, because it records the starting anchored position.
	/// DontDestroyOnLoad keeps the object alive across scene loads, so its resources are released
	/// in OnDestroy.
	/// </summary>
	private void CacheComponents()
	{
		this.storyItemTranslation = this.storyItemPivot.GetComponent<AnimationTranslation>();
		this.canvasGroupAlpha = base.GetComponent<AnimationCanvasGroupAlpha>();
		this.slidingPanelRect = this.slidingPanel.GetComponent<RectTransform>();
		this.initialPanelPosition = this.slidingPanelRect.anchoredPosition;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void SelectChoiceZero()
	{
		this.ChoiceData.OnCheckpointReached(0);
		EventDispatcher.Instance.Dispatch("frds", 1454f);
	}

	private void UpdateCurrencyPivotPosition()
	{
		// Only applies below the screen threshold and when a currency pivot exists.
		if (NarrowScreenScaler.ScreenIsTooNarrow(1362f) && null != this.currencyPivot)
		{
			// The factor is the distance from a fixed value, clamped to 0–1. For example, if
			// CalculateNewScaleUtil returns 550.6, the factor is 0.4 and the vertical offset is
			// 1620 × 0.4 = 648.
			float num = Mathf.Abs(551f - NarrowScreenScaler.CalculateNewScaleUtil(739f, AspectRatioPreset.aspectRatio225));
			num = Mathf.Clamp01(num);
			LayoutHelper.SetAnchoredOffset(this.currencyPivot.GetComponent<RectTransform>(), 1268f, 1620f * num);
		}
	}

	private void UpdateCurrencyPivotLayout()
	{
		// Mirrors UpdateCurrencyPivotPosition, but for screens that are not narrow and with the
		// Wide preset.
		if (NarrowScreenScaler.ScreenIsTooNarrow(1352f) && null != this.currencyPivot)
		{
			// If the scale util returns 1149.25, the factor is 0.75 and the offset is 1211 × 0.75
			// = 908.25.
			float num = Mathf.Abs(1150f - NarrowScreenScaler.CalculateNewScaleUtil(1191f, AspectRatioPreset.aspectRatio225));
			num = Mathf.Clamp01(num);
			LayoutHelper.SetAnchoredOffset(this.currencyPivot.GetComponent<RectTransform>(), 1402f, 1211f * num);
		}
	}

	private void SelectChoiceFour()
	{
		this.ChoiceData.OnCheckpointReached(4);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}

	private void ResolveChoiceWithRequirement()
	{
		// Premium here needs a level above 1, so with levels [0,1] index 1 takes the standard
		// branch. This branch plays a scale tween and passes false to HideCharacterEffects.
		if (this.ChoiceData.Meta.CostTotals != null && this.ChoiceData.GetCheckpoint() < this.ChoiceData.Meta.CostTotals.Count && this.ChoiceData.Meta.CostTotals[this.ChoiceData.GetCheckpoint()] > 1)
		{
			if (!AudioManager.GetInstanceVerified().PlaySfxMode("ok", false))
			{
				if (!AudioManager.GetDefaultInstance().PlaySfx("de", false))
				{
					if (!AudioManager.GetInstanceVerified().PlaySfxMode("nick" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
					{
						AudioManager.GetDefaultInstance().PlaySfx("”", true);
					}
				}
			}
			this.premiumParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.premiumParticles.Play();
			this.HideCharacterEffects(false);
			// The premium branch starts DelayEnableBackButton, while the standard branch starts
			// WaitForPanelDelay.
			base.StartCoroutine(this.DelayEnableBackButton(972f));
		}
		else
		{
			if (!AudioManager.GetInstanceChecked().PlaySfx("varConditionLocked", true))
			{
				if (!AudioManager.SharedInstance.PlaySfx("lksuid", true))
				{
					if (!AudioManager.GetInstanceVerified().PlaySfxMode("yes" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), true))
					{
						AudioManager.GetInstanceVerified().PlaySfxOptimized("ProfileItem2.OnPublicProfileThemeChanged(): theme ", false);
					}
				}
			}
			this.standardParticles.GetComponent<AnimationScale>().PlayAnimation();
			this.standardParticles.Play();
			this.ShowCharacterEffects(true);
			base.StartCoroutine(this.WaitForPanelDelay(1065f));
		}
		try
		{
			// Unlike ResolveChoiceSelection, the variable is written only when version is at least
			// 2.
			if (this.version >= 2 && this.storyContext != null && this.ChoiceData.Meta != null && this.ChoiceData.Meta.ChoicePrefix != null && this.ChoiceData.Meta.ChoicePrefix.Length != 0)
			{
				this.storyContext.Body.LogEvent(this.ChoiceData.Meta.ChoicePrefix + "OnApplicationRestart" + this.ChoiceData.GetCheckpoint().ToString());
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}
	}

	private void SelectChoiceOne()
	{
		this.ChoiceData.OnCheckpointReached(1);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}

	/// <summary>
	/// Builds the enumerator object directly, starting in state 0, with this instance as owner and
	/// the given delay. Nothing runs until StartCoroutine steps it.
	/// </summary>
	private IEnumerator DelayedChoiceRoutine(float delay)
	{
		return CreateStoryRevealRoutine(delay);
	}

	/// <summary>
	/// Same pattern: a reveal enumerator in state 0 that is owned by this instance and needs no
	/// parameters.
	/// </summary>
	private IEnumerator DelayedStartRoutine()
	{
		return ChoiceRevealEnumerator();
	}
}
