/*
 * Drives a badge that shows a percentage and a star sprite, fades in and out through a
 * CanvasGroup, and opens a localized info popup while it is visible. Show and Hide each start one
 * coroutine, tracked in showCoroutine and hideCoroutine; each call stops the other routine, and
 * each routine clears the other's handle after a 0.1 second delay. A shown badge fades back out by
 * itself after 120 seconds. Show, Hide and Start all call InitializeIfNeeded first, which starts
 * the group at alpha 0.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;


public class SocialStatsAvatarManager : MonoBehaviour
{
    public static bool dataIsReady;
    public TextMeshProUGUI percentText;
    public Image levelImage;
    
    private CanvasGroup canvasGroup;
    private AnimationCanvasGroupAlpha animationCanvasGroupAlpha;
    
    private bool initialized;
    
    private Coroutine showCoroutine;
    private Coroutine hideCoroutine;

    private static SocialStatsAvatarManager instance;
    private int curStage;
    

	
    /// <summary>
    /// Stores the stage for the popup's text and title and maps the same value to a star sprite;
    /// for curStage 40 the label reads 40%.
    /// </summary>
    public void InitializeSocialStats(int curStage)
    {
        this.curStage = curStage;
        percentText.SetText(curStage + "%", true);
        percentText.text = curStage + "%";
        
        levelImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetStarSprite(curStage);
    }

    public void ShowInfoPopup()
    {
        // The popup opens only while the badge is visible; with no CanvasGroup this check is
        // skipped and the popup opens.
        if (null != canvasGroup && canvasGroup.alpha <= 0.001f)
            return;

        var info = LocalizationManager2.Instance.GetLocalizedText("socialavatarmsg");
        info = info.Replace("XXX", curStage + "%");
        var title = LocalizationManager2.Instance.GetLocalizedText("socialachievtitletype" + ThresholdLookup.ResolveLootTier(curStage));
        CommonUserInterface.Instance.ShowGenericPopup(title, info, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    public bool CanInteract()
    {
        // Uses a stricter threshold than Show and Hide, so a badge that is still mid-fade rejects
        // input.
        return null != canvasGroup && canvasGroup.alpha > 0.9;
    }

    public void Show()
    {
        if (!gameObject.activeSelf)
            return;
        
        InitializeIfNeeded();

        if (null != showCoroutine)
            return;
        
        // A badge that is already visible with no hide pending needs no fade, but a pending hide
        // is stopped so the badge comes back.
        if (null != canvasGroup && canvasGroup.alpha > 0.01f && null == hideCoroutine)
            return;
        
        if (null != hideCoroutine)
            StopCoroutine(hideCoroutine);

        showCoroutine = StartCoroutine(ShowRoutine());
    }
    
    IEnumerator ShowRoutine()
    {
        yield return new WaitForSeconds(0.1f);
        
        hideCoroutine = null;
        if (null != animationCanvasGroupAlpha)
        {
            animationCanvasGroupAlpha.SetDirection(false);
            animationCanvasGroupAlpha.PlayAnimation(false);
        }

        // showCoroutine stays set through this wait, so repeated Show calls return early;
        // afterwards the badge plays the same direction Hide uses, which hides it by itself.
        yield return new WaitForSeconds(120f);

        if (null != animationCanvasGroupAlpha)
        {
            animationCanvasGroupAlpha.SetDirection(true);
            animationCanvasGroupAlpha.PlayAnimation(false);
        }

        showCoroutine = null;
    }
    
    public void Hide()
    {
        if (!gameObject.activeSelf)
            return;
        
        InitializeIfNeeded();

        if (null != hideCoroutine)
            return;

        if (null != canvasGroup && canvasGroup.alpha < 0.01f && null == showCoroutine)
            return;
        
        if (null != showCoroutine)
            StopCoroutine(showCoroutine);

        hideCoroutine = StartCoroutine(HideRoutine());
    }

    IEnumerator HideRoutine()
    {
        yield return new WaitForSeconds(0.1f);
        showCoroutine = null;
        
        if (null != animationCanvasGroupAlpha && null != canvasGroup && canvasGroup.alpha > 0f)
        {
            animationCanvasGroupAlpha.SetDirection(true);
            animationCanvasGroupAlpha.PlayAnimation(false);
        }

        // hideCoroutine stays set through this wait, so further Hide calls return early for 1.1
        // seconds in all.
        yield return new WaitForSeconds(1f);

        hideCoroutine = null;
    }

    private void InitializeIfNeeded()
    {
        if (initialized)
            return;
        
        initialized = true;
        // Runs once only; setting alpha to 0 here is what lets the first Show pass its visibility
        // check.
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (null != canvasGroup)
            canvasGroup.alpha = 0;
        
        animationCanvasGroupAlpha = gameObject.GetComponent<AnimationCanvasGroupAlpha>();
    }
    
    public static bool InstanceInitialized()
    {
        return null != Instance;
    }
    
    void Awake()
    {
        
    }

    void Start()
    {
        InitializeIfNeeded();

        if (NarrowScreenScaler.ScreenIsTooNarrow(850))
        {
            // For a scale result of 0.8, scaleRate is 0.2 and the size delta passed is -30 by -40;
            // the clamp keeps the delta within -150 by -200.
            var scaleRate = Mathf.Abs(1f - NarrowScreenScaler.CalculateNewScaleUtil(850, AspectRatioPreset.aspectRatio225));
            scaleRate = Mathf.Clamp01(scaleRate);
            LayoutHelper.SetRectSizeDeltaXY(gameObject.GetComponent<RectTransform>(), -150 * scaleRate, -200 * scaleRate);
        }
    }

    void OnDestroy()
    {
        if (null != showCoroutine)
            StopCoroutine(showCoroutine);

        if (null != hideCoroutine)
            StopCoroutine(hideCoroutine);

        showCoroutine = null;
        hideCoroutine = null;
        // Clears the static reference so that the next Instance access searches the scene again.
        instance = null;
    }



    public static SocialStatsAvatarManager Instance
    {
        get
        {
            if (!instance)
            {
                // Found lazily on first access; if no object is found, null is returned and only a
                // debug message is logged.
                instance = FindObjectOfType(typeof(SocialStatsAvatarManager)) as SocialStatsAvatarManager;

                if (!instance)
                {
                    GameUtils.LogDebugIfOn("There needs to be one active SocialStatsAvatarManager script on a GameObject in your scene.");
                }
            }

            return instance;
        }
    }
}
