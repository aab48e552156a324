/*
 * Drives a title panel whose CanvasGroup starts hidden in Awake. Initialize sets the text, then
 * AppearAnimation fades the panel in and, when typing is on, starts the typing after a delay.
 * DisappearAnimation fades it back out.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DialogTitleManager : MonoBehaviour
{
    public TextMeshProUGUI textBody;
    public TextMeshProUGUI textBodyTypeAnimation;
    public bool textTypeAnimation = true;
 
    /// <summary>
    /// These are static, so changing them affects every title panel; each use multiplies them by
    /// GetDurationMultiplier(1f).
    /// </summary>
    public static float animationAppearFadeTime = 1.0f;
    public static float animationDisappearFadeTime = 1.0f;   

    
    private CanvasGroup canvasGroup;
    DialogueCommand m_step;

    void Awake()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;

        // With typing on, the plain body stays laid out but invisible at alpha 0 while the typed
        // copy shows; otherwise the typed copy is switched off.
        if (textTypeAnimation)
        {
            textBody.alpha = 0;
        }
        else
        {
            textBodyTypeAnimation.gameObject.SetActive(false);
        }

    }

    void Start()
    {
    }

    public void Initialize(DialogueCommand step)
    {
        m_step = step;
        // A null step returns early and leaves the previous text shown.
        if (!InputDataIsValid())
        {
            return;
        }

        string text = StoryVariables.ResolvePercentVariables(step.GetLocalizedText28());
        text = GameUtils.CapitalizeFirstLetterAlt(text);
        textBody.SetText(text, true);

        if (textTypeAnimation)
        {
            textBodyTypeAnimation.GetComponent<AnimationTextType>().Initialize(text);
        }
    }

    bool InputDataIsValid()
    {
        if (m_step == null)
        {
            GameUtils.LogDebugIfOn("DialogTitleManager.InputDataIsValid() - step is null.");
            return false;
        }
        return true;
    }

    public void AppearAnimation()
    {
        //appearing from 0% to 100%
        if (textTypeAnimation)
        {
            StartCoroutine(AppearAnimationTypedCo());
        }
        // The fade starts at once, while typing begins 0.2 s, scaled by GetAsf1Scale, later.
        canvasGroup.DOFade(1, animationAppearFadeTime * AppManager.Instance.debugSettings.GetDurationMultiplier(1f));
    }

    IEnumerator AppearAnimationTypedCo()
    {
        yield return new WaitForSeconds(0.2f * GameBalance.Instance.GetAsf1Scale());

        textBodyTypeAnimation.GetComponent<AnimationTextType>().PlayAnimation();

    }

    /// <summary>
    /// Same formula as DisappearAnimation, so callers can wait exactly as long as the fade lasts.
    /// </summary>
    public static float GetDisappearAnimationLength()
    {
        return animationDisappearFadeTime * AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
    }

    public void DisappearAnimation()
    {
        canvasGroup.DOFade(0, animationDisappearFadeTime * AppManager.Instance.debugSettings.GetDurationMultiplier(1f));
        
    }
    
    void OnEnable()
    {
    }

    void OnDisable()
    {

    }

    void OnDestroy()
    {
        // Stops running fades without completing them, so none touches the destroyed CanvasGroup.
        canvasGroup.DOKill(false);
    }
}
