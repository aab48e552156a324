/*
 * Shows and hides the panel by driving a CanvasGroup and an AnimationCanvasGroupAlpha found on the
 * same GameObject. Show and Hide each start a short coroutine, cancel the other's coroutine, and
 * record their own in a field. The first fade-in of a visit waits entryShowDelay and later ones
 * wait 0.1 seconds. ResetForNewVisit snaps the panel hidden and rearms that delay. A Show made
 * while a parent is inactive is stored in pendingAnimation and replayed from OnEnable.
 */
using UnityEngine;
using System.Collections;

public class AvatarCollectionsFadeManager : MonoBehaviour
{
    CanvasGroup cachedCanvasGroup;
    AnimationCanvasGroupAlpha animationCanvasGroupAlpha;
    /// <summary>
    /// Guards EnsureCachedRefs so the component lookup and the initial hiding run only once.
    /// </summary>
    bool hasCachedRefs = false;
    
    Coroutine fadeCoroutine;
    Coroutine fadeInCoroutine;
    
    bool pendingAnimation = false;
    /// <summary>
    /// While false, the fade-in waits entryShowDelay instead of 0.1 seconds. With the default
    /// value, the first Show waits 0.75 s and any later one waits 0.1 s, until ResetForNewVisit
    /// clears this flag.
    /// </summary>
    bool instantAnim = false;

    // Sadece ilk gösterim için kullanılan gecikme.
    public float entryShowDelay = 0.75f;

    IEnumerator FadeInCoroutine()
    {
        float delay = 0.1f;
        if (!instantAnim)
        {
            // Sadece ilk kez açılırken delay uygula
            instantAnim = true;
            delay = entryShowDelay;
        }

        yield return new WaitForSeconds(delay);
        
        // The fade-out field is cleared here as well.
        fadeCoroutine = null;
        
        if (null != cachedCanvasGroup)
        {
            cachedCanvasGroup.interactable = true;
            cachedCanvasGroup.blocksRaycasts = true;
        }
        
        if (null != animationCanvasGroupAlpha)
        {
            animationCanvasGroupAlpha.SetDirection(false);
            animationCanvasGroupAlpha.PlayAnimation(false);
        }
        
        fadeInCoroutine = null;
    }
    
    IEnumerator FadeOutCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        
        // The fade-in field is cleared here as well, so a later Show can
        // start a new fade-in.
        fadeInCoroutine = null;
        
        // Skips the animation when the panel is already fully transparent.
        if (null != animationCanvasGroupAlpha && null != cachedCanvasGroup && cachedCanvasGroup.alpha > 0f)
        {
            animationCanvasGroupAlpha.SetDirection(true);
            animationCanvasGroupAlpha.PlayAnimation(false);
        }

        fadeCoroutine = null;
    }
    
    void OnDestroy()
    {
        if (null != fadeCoroutine)
        {
            StopCoroutine(fadeCoroutine);
        }
        
        if (null != fadeInCoroutine)
        {
            StopCoroutine(fadeInCoroutine);
        }
        
        fadeCoroutine = null;
        fadeInCoroutine = null;
    }
    
    void Start()
    {
        EnsureCachedRefs();
    }
    
    void EnsureCachedRefs()
    {
        if (hasCachedRefs) return;
        hasCachedRefs = true;
        // Looked up lazily because Show or Hide can run before Start; the first lookup also forces
        // the panel transparent and non-interactive.
        cachedCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (null != cachedCanvasGroup)
        {
            cachedCanvasGroup.alpha = 0f;
            cachedCanvasGroup.interactable = false;
            cachedCanvasGroup.blocksRaycasts = false;
        }
        animationCanvasGroupAlpha = gameObject.GetComponent<AnimationCanvasGroupAlpha>();
    }
    
    public void Show()
    {
        // Only a show blocked by an inactive parent is deferred; if this object is itself
        // inactive, the call is dropped.
        if (!gameObject.activeSelf) return;
        
        if (!gameObject.activeInHierarchy)
        {
            pendingAnimation = true;
            return;
        }
        
        pendingAnimation = false;
        EnsureCachedRefs();
        
        if (null != fadeInCoroutine)
        {
            return;
        }

        // Returns when the panel is already visible and no fade-out is pending; a pending fade-out
        // is cancelled below and the panel fades back in.
        if (null != cachedCanvasGroup && cachedCanvasGroup.alpha > 0.01f && null == fadeCoroutine)
        {
            return;
        }
        
        if (null != fadeCoroutine)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        
        fadeInCoroutine = StartCoroutine(FadeInCoroutine());
    }
    
    void OnEnable()
    {
        if (pendingAnimation)
        {
            pendingAnimation = false;
            Show();
        }
    }
    
    public void Hide()
    {
        if (!gameObject.activeSelf) return;
        
        // With a parent inactive, the hidden state is set directly without animation, and any
        // deferred show is dropped.
        if (!gameObject.activeInHierarchy)
        {
            pendingAnimation = false;
            EnsureCachedRefs();
            if (null != cachedCanvasGroup)
            {
                cachedCanvasGroup.alpha = 0f;
                cachedCanvasGroup.interactable = false;
                cachedCanvasGroup.blocksRaycasts = false;
            }
            return;
        }
        
        EnsureCachedRefs();
        
        if (null != fadeCoroutine)
        {
            return;
        }

        if (null != cachedCanvasGroup && cachedCanvasGroup.alpha < 0.01f && null == fadeInCoroutine)
        {
            return;
        }
        
        if (null != fadeInCoroutine)
        {
            StopCoroutine(fadeInCoroutine);
            fadeInCoroutine = null;
        }
        
        if (null != cachedCanvasGroup)
        {
            // Input is cut off at once, before the 0.1 second wait and the fade.
            cachedCanvasGroup.interactable = false;
            cachedCanvasGroup.blocksRaycasts = false;
        }
        
        fadeCoroutine = StartCoroutine(FadeOutCoroutine());
    }
    
    public void ResetForNewVisit()
    {
        if (null != fadeInCoroutine)
        {
            StopCoroutine(fadeInCoroutine);
            fadeInCoroutine = null;
        }
        if (null != fadeCoroutine)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
        
        pendingAnimation = false;
        instantAnim = false;
        EnsureCachedRefs();
        if (null != cachedCanvasGroup)
        {
            cachedCanvasGroup.alpha = 0f;
            cachedCanvasGroup.interactable = false;
            cachedCanvasGroup.blocksRaycasts = false;
        }
    }
}
