/*
 * Chooses and plays shader effects on portrait slots. One effect is a swap that blends an outgoing
 * slot's render texture into the incoming slot's image; the other is an accent that animates a
 * material on one visible slot. The two Load methods resolve an effect id through a chain of
 * static overrides, a caller argument, story-wide names and anthology defaults, returning null
 * whenever no shader effect applies. RunSwapWithCallback and StartAcknowledgeGlow swap in a fresh
 * material and drive its _Progress from 0 to 1 with a DOTween tween targeted at a canvas group.
 * Killing that tween restores the saved material and destroys the temporary one, and static lists
 * make each bad id log only once.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All members are static; per-animation data lives in the private state classes, so each tween's
/// delegates and callbacks touch only the materials of the call that created them.
/// </summary>
public class TransitionEffects
{
    public const string DefaultEffectId = "crossfade";

    /// <summary>
    /// Linear interpolation from 1 toward maxScale: progress 0 gives 1 and progress 1 gives
    /// maxScale, so maxScale 1.2 at progress 0.5 gives 1 + 0.2 × 0.5 = 1.1; progress is not
    /// clamped, so 1.5 would give 1.3.
    /// </summary>
    public static float ScaleFromOne(float maxScale, float progress)
    {
        const float baseScale = 1.0f;
        return baseScale + (maxScale - baseScale) * progress;
    }

    /// <summary>
    /// Resolves the accent id in priority order: PendingAcknowledgeOverride, then
    /// AcknowledgeEffectName, then DefaultsAsset.defaultAcknowledgeEffect, each later source
    /// consulted only while the id is still null or empty; every skip or failure returns null, so a
    /// null result simply means no accent.
    /// </summary>
    public static AssetCustomEffects LoadAcknowledgeEffect()
    {
        try
        {
            // This setting short-circuits before any asset lookup, like the platform checks below.
            if (GameBalance.Instance.IsFdvfxSet())
            {
                return null;
            }
            // do NOT use any fancy transitions on low-end platforms -- don't even load the asset bundle
            if ((PlatformChecks.IsDisabledFlag()) || (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd))
            {
                return null;
            }

            string acknowledgeEffectId = PendingAcknowledgeOverride;

            // if no acknowledge effect preference, try first/global setting
            if (null == acknowledgeEffectId || acknowledgeEffectId.Length == 0)
            {
                if (null != AcknowledgeEffectName && AcknowledgeEffectName.Length > 0)
                {
                    acknowledgeEffectId = AcknowledgeEffectName;
                }
            }

            // if still no acknowledge effect preference, try anthology default
            if (null == acknowledgeEffectId || acknowledgeEffectId.Length == 0)
            {
                if (null != DefaultsAsset)
                {
                    acknowledgeEffectId = DefaultsAsset.defaultAcknowledgeEffect;
                }
            }

            // string.Equals is ordinal and case-sensitive, so only the exact id "crossfade" counts
            // as the default; any other spelling is looked up as an asset.
            if ((null == acknowledgeEffectId) || (acknowledgeEffectId.Length == 0) || acknowledgeEffectId.Equals(DefaultEffectId))
            {
                return null; // absent/crossfade = skip acknowledge
            }

            AssetCustomEffects result = AssetLookup.FindCustomEffectsByEffect(acknowledgeEffectId);
            // A found asset is rejected unless it is of kind characterAcknowledge and carries a
            // shader, so a transition asset named here is never used as an accent.
            if ((null == result) || (CharacterEventKind.characterAcknowledge != result.effectType) || (null == result.shader))
            {
                // The list is never cleared in this code, so each distinct bad id is logged once
                // and then stays silent; Contains is a linear scan over the ids seen so far.
                if (!missingAcknowledgeEffects.Contains(acknowledgeEffectId))
                {
                    missingAcknowledgeEffects.Add(acknowledgeEffectId);
                    GameUtils.LogDebugIfEnabled("CharacterTransitionManager - acknowledge effect not loaded or invalid, skipping accent:" + acknowledgeEffectId);
                }
                return null;
            }

            return result;
        }
        catch (Exception ex)
        {
            // Any exception, whether from GameBalance.Instance, PlatformChecks or the lookup, is
            // logged and treated as no effect.
            GameUtils.LogException3(ex);
            return null;
        }
    }

    /// <summary>
    /// Resolves the swap id in priority order: PendingChoiceOverride, then customEffectId, then
    /// ChoiceEffectName, then DefaultsAsset.defaultChoiceTransition; for example, an empty
    /// override, a null customEffectId and ChoiceEffectName "a" lead to a lookup of "a".
    /// </summary>
    public static AssetCustomEffects LoadCrossfadeFallbackEffect(string customEffectId)
    {
        try
        {
            if (GameBalance.Instance.IsFdvfxSet())
            {
                return null;
            }
            // do NOT use any fancy transitions on low-end platforms -- don't even load the asset bundle
            if ((PlatformChecks.IsDisabledFlag()) || (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd))
            {
                return null;
            }

            // if there's a character preference, try it first
            string transitionId = PendingChoiceOverride;

            // we still fall here if character preference asset is bad/not found
            if (transitionId.Length == 0) // hasn't been set, i.e. bad load, bad reference, bad asset, etc.
            {
                // The override's Length is read with no null check, so PendingChoiceOverride has
                // to stay non-null; a null there throws into the catch below and returns null
                // instead of trying the later sources.
                transitionId = customEffectId; // custom effect ID specified in current dialogue line (inbound function parameter)
            }

            // bad custom effect ID?
            if ((null == transitionId) || (transitionId.Length == 0))
            {
                // character not specified or no custom effect specified, try story anthology settings
                if (null != ChoiceEffectName && ChoiceEffectName.Length > 0)
                {
                    transitionId = ChoiceEffectName;
                }
            }

            // bad anthology setting?
            if ((null == transitionId) || (transitionId.Length == 0))
            {
                if (null != DefaultsAsset)
                {
                    transitionId = DefaultsAsset.defaultChoiceTransition;
                }
            }

            // As on the accent path, an empty id or exactly "crossfade" means no shader transition
            // is attempted.
            if ((null == transitionId) || (transitionId.Length == 0) || transitionId.Equals(DefaultEffectId))
            {
                // ultimately, bad transitions or first-ever dialogue where no transition has been set, don't perform a transition
                return null;
            }

            // see if specified/inferred transition asset even exists
            AssetCustomEffects result = AssetLookup.FindCustomEffectsByEffect(transitionId);
            // Only characterTransition assets with a shader pass; anything else is logged once per
            // id and returns null.
            if ((null == result) || (CharacterEventKind.characterTransition != result.effectType) || (null == result.shader))
            {
                // otherwise suppress noisy error messages for logging every time
                if (!missingTransitionEffects.Contains(transitionId))
                {
                    missingTransitionEffects.Add(transitionId);
                    GameUtils.LogDebugIfEnabled("CharacterTransitionManager - transition not loaded or invalid, falling back to crossfade:" + transitionId);
                }

                return null;
            }

            return result;
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
            return null;
        }
    }

    /// <summary>
    /// A missing effect or a zero or negative duration gives 0.4 seconds, so -1 becomes 0.4 while
    /// 0.75 is kept as 0.75.
    /// </summary>
    public static float ResolveDefaultDuration(AssetCustomEffects effect)
    {
        if (null == effect || effect.defaultDuration <= 0)
        {
            return 0.4f;
        }

        return effect.defaultDuration;
    }

    /// <summary>
    /// Returns true only when the shader tween has started, and onComplete then runs exactly once
    /// through the tween callbacks; the false paths never call onComplete, and an early false
    /// leaves both slots untouched.
    /// </summary>
    public static bool RunSwapWithCallback(CharacterRenderTexturePool.CharacterSlot outgoing, CharacterRenderTexturePool.CharacterSlot incoming,
                                AssetCustomEffects effect, int direction, TweenCallback onComplete)
    {
        // Created outside the try blocks so the inner catch can still reach the saved and new
        // materials.
        TransitionState state = new TransitionState(); // local storage for closures
        state._onComplete = onComplete;
        try
        {
            if (null == outgoing || null == incoming || null == effect || null == effect.shader)
            {
                return false;
            }
            // The outgoing render texture is the shader's _FromTex input, and the incoming raw
            // image is the surface that receives the effect material.
            if ((null == outgoing.renderTexture) || (null == incoming.rawImage)
                || (null == incoming.canvasGroup) || (null == outgoing.canvasGroup))
            {
                return false;
            }
            // isSupported reflects the current GPU; the id goes into the same log-once list the
            // accent path uses, so it is reported only once across both paths.
            if (!effect.shader.isSupported)
            {
                if (!unsupportedShaderEffects.Contains(effect.effectId))
                {
                    unsupportedShaderEffects.Add(effect.effectId);
                    GameUtils.LogDebugIfEnabled("CharacterTransitionManager - shader unsupported, falling back to crossfade:" + effect.effectId);
                }
                return false;
            }

            // Killing tweens on both groups first runs the OnKill of any earlier swap or accent on
            // those groups, which puts back their materials; only after that is restoreMaterial
            // captured, so it holds the image's real material rather than an earlier temporary
            // one.
            outgoing.canvasGroup.DOKill();
            incoming.canvasGroup.DOKill();
            state.incomingRawImage = incoming.rawImage;
            state.restoreMaterial = state.incomingRawImage.material;
            // A new material per call, owned by state and destroyed either on tween kill or in the
            // catch below.
            state.transitionMaterial = new Material(effect.shader);
            try
            {
                TransitionCompletion completion = new TransitionCompletion();
                completion.Gl = state;
                completion.Gl.transitionMaterial.SetTexture(FromTexId, outgoing.renderTexture);
                if (null != effect.noiseTexture)
                {
                    completion.Gl.transitionMaterial.SetTexture(NoiseTexId, effect.noiseTexture);
                }
                if (null != effect.maskTexture)
                {
                    completion.Gl.transitionMaterial.SetTexture(MaskTexId, effect.maskTexture);
                }
                completion.Gl.transitionMaterial.SetVector(Params0Id, effect.params0);
                // direction goes to the shader unchanged as a float; the accent path instead
                // passes +1 or -1.
                completion.Gl.transitionMaterial.SetFloat(DirectionId, direction);
                completion.Gl.transitionMaterial.SetFloat(ProgressId, 0);
                float duration = ResolveDefaultDuration(effect);
                // The material is swapped before the alphas change, so the incoming image draws
                // through the effect from the first frame.
                completion.Gl.incomingRawImage.material = completion.Gl.transitionMaterial;
                // The outgoing group is hidden at once; from here on the outgoing portrait appears
                // only as the render texture sampled by the shader.
                outgoing.canvasGroup.alpha = 0;
                incoming.canvasGroup.alpha = 1;
                // A no-op tween of the same duration targeted at the outgoing group, so DOTween
                // kill or tweening queries on that group see it as busy for the span of the swap.
                DG.Tweening.DOTween.To(() => 0f, _value => { }, 1.0f, duration).SetTarget(outgoing.canvasGroup);
                completion.transitionCompleted = false;
                // Reads and writes _Progress on the material linearly from 0 to 1, so with the 0.4
                // s fallback duration it is 0.5 at 0.2 s; targeting the incoming group lets a
                // later DOKill there cut the swap short.
                DG.Tweening.DOTween.To(
                    new DG.Tweening.Core.DOGetter<float>(state.ReadTransitionProgress),
                    new DG.Tweening.Core.DOSetter<float>(state.WriteTransitionProgress),
                    1.0f, duration)
                    .SetEase(Ease.Linear)
                    .SetTarget(incoming.canvasGroup)
                    .OnComplete(completion.MarkCompleted)
                    .OnKill(completion.FinishAndNotify);
                return true;
            }
            catch (System.Exception ex)
            {
                // On a setup failure the incoming image gets its saved material back and the new
                // material is destroyed.
                GameUtils.LogException3(ex);
                if (null != state.incomingRawImage)
                {
                    state.incomingRawImage.material = state.restoreMaterial;
                }
                UnityEngine.Object.Destroy(state.transitionMaterial);
                return false;
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
            return false;
        }
    }

    // cached shader property IDs
    private static readonly int FromTexId = Shader.PropertyToID("_FromTex");
    /// <summary>
    /// Both tween kinds read and write _Progress, so it is the one property every effect shader is
    /// driven by; noise and mask textures are set only when the asset provides them.
    /// </summary>
    private static readonly int ProgressId = Shader.PropertyToID("_Progress");
    private static readonly int NoiseTexId = Shader.PropertyToID("_NoiseTex");
    private static readonly int MaskTexId = Shader.PropertyToID("_MaskTex");
    private static readonly int Params0Id = Shader.PropertyToID("_Params0");
    private static readonly int DirectionId = Shader.PropertyToID("_Direction");
    /// <summary>
    /// Shared static settings; an empty string means unset, and whatever other code writes here
    /// between calls decides which effect the next Load call picks.
    /// </summary>
    public static string PendingChoiceOverride = "";
    public static string PendingAcknowledgeOverride = "";
    /// <summary>
    /// Leaving this null only skips the last fallback in both Load methods.
    /// </summary>
    public static AssetAnthologyHeader DefaultsAsset = null;
    public static string ChoiceEffectName = "";
    public static string AcknowledgeEffectName = "";
    /// <summary>
    /// Log-once lists; unsupportedShaderEffects is shared by the swap and accent paths.
    /// </summary>
    private static readonly List<string> unsupportedShaderEffects = new List<string>();
    private static readonly List<string> missingTransitionEffects = new List<string>();
    private static readonly List<string> missingAcknowledgeEffects = new List<string>();

    /// <summary>
    /// Starts an accent on one fully visible slot, with forward mapped to a _Direction of +1 or -1.
    /// The tween has no OnComplete; the material is restored only in OnKill, which DOTween runs
    /// when the finished tween is auto-killed or when a DOKill on the slot's canvas group stops it
    /// early.
    /// </summary>
    public static bool StartAcknowledgeGlow(CharacterRenderTexturePool.CharacterSlot slot, AssetCustomEffects effect, bool forward)
    {
        try
        {
            AcknowledgeTransitionState state = new AcknowledgeTransitionState(); // local storage for closures
            if (null == slot || null == effect || null == effect.shader)
            {
                return false;
            }
            if ((null == slot.rawImage) || (null == slot.canvasGroup))
            {
                return false;
            }
            // An alpha of 0.995 passes, while 0.99 or lower returns false without changing
            // anything.
            if (slot.canvasGroup.alpha <= 0.99f) // not fully visible?
            {
                return false; // don't normalize and acknowledge, caller will handle crossfades and such
            }
            if (!effect.shader.isSupported)
            {
                if (!unsupportedShaderEffects.Contains(effect.effectId))
                {
                    unsupportedShaderEffects.Add(effect.effectId);
                    GameUtils.LogDebugIfEnabled("CharacterTransitionManager - acknowledge shader unsupported, skipping accent:" + effect.effectId);
                }
                return false;
            }

            // save current material and create acknowledge material
            slot.canvasGroup.DOKill();
            // Once the running fade is killed, the alpha snaps to exactly 1, so a value such as
            // 0.995 that passed the check above becomes fully opaque.
            slot.canvasGroup.alpha = 1;
            state.displayRawImage = slot.rawImage;
            state.restoreMaterial = state.displayRawImage.material;
            state.acknowledgeMaterial = new Material(effect.shader);
            try
            {
                if (null != effect.noiseTexture)
                {
                    state.acknowledgeMaterial.SetTexture(NoiseTexId, effect.noiseTexture);
                }
                if (null != effect.maskTexture)
                {
                    state.acknowledgeMaterial.SetTexture(MaskTexId, effect.maskTexture);
                }
                state.acknowledgeMaterial.SetVector(Params0Id, effect.params0);
                state.acknowledgeMaterial.SetFloat(DirectionId, (forward ? 1.0f : -1.0f));
                state.acknowledgeMaterial.SetFloat(ProgressId, 0); // start intensity at 0
                float duration = ResolveDefaultDuration(effect);
                state.displayRawImage.material = state.acknowledgeMaterial;
                // Drives _Progress linearly from 0 to 1 over the resolved duration, targeted at
                // the slot's group so the next DOKill there ends the accent and restores the
                // material.
                DG.Tweening.DOTween.To(new DG.Tweening.Core.DOGetter<float>(state.ReadAcknowledgeProgress),
                    new DG.Tweening.Core.DOSetter<float>(state.WriteAcknowledgeProgress), 1.0f, duration)
                    .SetEase(Ease.Linear)
                    .SetTarget(slot.canvasGroup)
                    .OnKill(state.RestoreAndDestroy);
                return true;
            }
            catch (System.Exception ex)
            {
                GameUtils.LogException3(ex);
                if (null != state.displayRawImage)
                {
                    state.displayRawImage.material = state.restoreMaterial;
                }
                UnityEngine.Object.Destroy(state.acknowledgeMaterial);
                return false;
            }
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
            return false;
        }
    }

    /// <summary>
    /// Holds one accent's temporary material, its image and the material to put back, captured by
    /// the tween's getter, setter and kill callback.
    /// </summary>
    private sealed class AcknowledgeTransitionState
    {
        public Material acknowledgeMaterial;
        public RawImage displayRawImage;
        public Material restoreMaterial;

        /// <summary>
        /// DOTween getter that returns the material's current _Progress, which starts at 0.
        /// </summary>
        public float ReadAcknowledgeProgress()
        {
            return acknowledgeMaterial.GetFloat(ProgressId);
        }

        public void WriteAcknowledgeProgress(float progress)
        {
            acknowledgeMaterial.SetFloat(ProgressId, progress);
        }

        /// <summary>
        /// 动画完毕后执行
        /// </summary>
        public void RestoreAndDestroy()
        {
            // Puts back the saved material while the image still exists, then destroys the
            // temporary material; any exception is logged so it does not escape DOTween's kill
            // callback.
            try
            {
                if (null != displayRawImage)
                {
                    displayRawImage.material = restoreMaterial;
                }
                UnityEngine.Object.Destroy(acknowledgeMaterial);
            }
            catch (System.Exception ex)
            {
                GameUtils.LogException3(ex);
            }
        }
    }

    /// <summary>
    /// Shared by the progress delegates and by TransitionCompletion; _onComplete is the caller's
    /// callback.
    /// </summary>
    private sealed class TransitionState
    {
        public TweenCallback _onComplete;
        public Material transitionMaterial;

        public RawImage incomingRawImage;
        public Material restoreMaterial;

        public float ReadTransitionProgress()
        {
            return transitionMaterial.GetFloat(ProgressId);
        }

        public void WriteTransitionProgress(float progress)
        {
            transitionMaterial.SetFloat(ProgressId, progress);
        }
    }

    /// <summary>
    /// Pairs a TransitionState with a flag so the caller's callback runs exactly once, whether the
    /// tween finishes normally or is killed early.
    /// </summary>
    private sealed class TransitionCompletion
    {
        public TransitionState Gl;
        public bool transitionCompleted;

        /// <summary>
        /// 动画完毕后执行
        /// </summary>
        public void FinishAndNotify()
        {
            // Runs whenever the tween is killed, either after normal completion under DOTween's
            // default auto-kill or when a DOKill on the incoming group interrupts it; the material
            // is always restored first.
            try
            {
                if (null != Gl.incomingRawImage)
                {
                    Gl.incomingRawImage.material = Gl.restoreMaterial;
                }
                UnityEngine.Object.Destroy(Gl.transitionMaterial);
            }
            catch (Exception ex)
            {
                GameUtils.LogException3(ex);
            }
            // On a normal finish MarkCompleted has already called back, so nothing happens here;
            // if the swap is killed halfway the flag is still false, and the callback runs here
            // after the material is restored.
            if (!transitionCompleted)
            {
                transitionCompleted = true;
                try
                {
                    if (null != Gl._onComplete)
                    {
                        Gl._onComplete();
                    }
                }
                catch (Exception ex)
                {
                    GameUtils.LogException3(ex);
                }
            }
        }

        /// <summary>
        /// 动画完毕后执行
        /// </summary>
        public void MarkCompleted()
        {
            // The flag is set before the callback so FinishAndNotify will not call it again, even
            // if the callback throws.
            transitionCompleted = true;
            try
            {
                if (null != Gl._onComplete)
                {
                    Gl._onComplete();
                }
            }
            catch (Exception ex)
            {
                GameUtils.LogException3(ex);
            }
        }
    }
}
