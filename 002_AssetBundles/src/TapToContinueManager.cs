/*
 * Fades a CanvasGroup on the same object. Awake hides it at alpha zero, Start fades it in over
 * fadeInTime, and FadeOut fades it back to zero over fadeOutTime. OnDestroy stops any tweens on
 * it. If the object has no CanvasGroup, every step does nothing.
 */
using UnityEngine;
using System.Diagnostics;
using DG.Tweening;
using Debug = UnityEngine.Debug;

//=====================================================================================
public class TapToContinueManager : MonoBehaviour
{
    public const float fadeInTime = 0.75F;
    public const float fadeOutTime = 0.35F;

    private CanvasGroup cachedCanvasGroup;

    //=====================================================================================
    // MonoBehavior functions
    private void Awake()
    {
        cachedCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (null!=cachedCanvasGroup)
        {
            // Alpha is set to zero in Awake so the prompt stays invisible until Start begins the
            // fade-in.
            cachedCanvasGroup.alpha = 0;
        }
    }


    //=====================================================================================
    private void Start()
    {
        if (null!=cachedCanvasGroup)
        {
            cachedCanvasGroup.DOFade(1, TapToContinueManager.fadeInTime);
        }
    }


    //=====================================================================================
    public void FadeOut()
    {
        if (null!=cachedCanvasGroup)
        {
            // Killing first stops a fade-in that is still running from fighting the fade-out over
            // alpha.
            cachedCanvasGroup.DOKill();
            cachedCanvasGroup.DOFade(0, TapToContinueManager.fadeOutTime);
        }
    }


    //=====================================================================================
    private void OnDestroy()
    {
        if (null!=cachedCanvasGroup)
        {
            // Passing true completes the tween before killing it, so alpha jumps to its end value
            // and no tween outlives the object.
            cachedCanvasGroup.DOKill(true);
        }
    }
}
