/*
 * Shows a stat-change popup that fades, rises and scales in once Initialize is called, then fades
 * out after a fixed delay. Awake must run first: it hides the popup and caches the CanvasGroup and
 * RectTransform that every animation uses. The isDisappearing flag is shared by both fade-outs and
 * the timed coroutine, so an early fade-out is not replaced by the default one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class StatPointManager : MonoBehaviour
{
    public TextMeshProUGUI text;
    public const float fadeInTime = 0.4f;
    public const float fadeOutTime = 0.5f;
    public const float fadeIdleTime = 2.5f;
    public const float translationAmountY = 20f;

    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;
    private bool isDisappearing = false;

    public void Initialize(int anthologyId, PlayerStat stat, int amount)
    {
        // Zero counts as a gain and shows "+0". Negative amounts need no sign added, because
        // ToString already includes the minus.
        if (amount >= 0)
        {
            // The lookup key is built from the anthology id and the stat's integer value; for
            // example, anthology 2 and stat value 3 give "anthology2stat3short" in the "common"
            // table.
            this.text.SetText("+" + amount.ToString() + " " + AssetLookup.LookupLocalizedText("anthology" + anthologyId.ToString() + "stat" + ((int) stat).ToString() + "short", "common",
                                                   LanguageManager.Instance.GetSelectedLanguage()));
        }
        else
        {
            this.text.SetText(amount.ToString() + " " + AssetLookup.LookupLocalizedText("anthology" + anthologyId.ToString() + "stat" + ((int)stat).ToString() + "short", "common",
                  LanguageManager.Instance.GetSelectedLanguage()));
        }

        // The coroutine runs on this MonoBehaviour, so it stops if the object is destroyed or
        // disabled.
        base.StartCoroutine(AppearThenDisappear());
    }

    private void OnDestroy()
    {
        if (null != this.canvasGroup)
        {
            // Passing true completes the fade tweens rather than leaving them partway, and both
            // kills stop tweens that target this object's components.
            this.canvasGroup.DOKill(true);
        }

        this.rectTransform.DOKill();
    }

    public bool IsDisappearing()
    {
        return this.isDisappearing;
    }

    public void DisappearAnimationLong()
    {
        // Setting the flag stops the timed coroutine from starting the shorter fade-out over this
        // one.
        this.isDisappearing = true;

        if (null != this.canvasGroup)
        {
            this.canvasGroup.DOFade(0, 1f);
        }
        // The target is relative to the current position, so the popup rises 60 units from
        // wherever an earlier tween left it.
        this.rectTransform.DOAnchorPos(this.rectTransform.anchoredPosition + new Vector2(0f, 60f), 1f, false).SetEase(Ease.Linear);
        this.rectTransform.DOScale(0.7f, 1f).SetEase(Ease.Linear);
    }

    public static float GetAnimationLength()
    {
        // This covers the default timeline: the fade-out starts at 2.9 s and lasts 0.5 s, ending
        // at 3.4 s.
        return 3.5f;
    }

    private void Awake()
    {
        this.canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
        this.rectTransform = this.gameObject.GetComponent<RectTransform>();

        if (null != this.canvasGroup)
        {
            // Starting fully transparent lets the fade-in begin from nothing.
            this.canvasGroup.alpha = 0;
        }

        try
        {
            // The sparkle particle system is looked up by hierarchy position as the first child of
            // the first child. Each missing level is skipped, and any exception is logged instead
            // of stopping Awake.
            if (0 < this.gameObject.transform.childCount)
            {
                GameObject childObject = this.gameObject.transform.GetChild(0).gameObject;

                if ((null != childObject) && (0 < childObject.transform.childCount))
                {
                    GameObject smallSparkles = childObject.transform.GetChild(0).gameObject;

                    if (null != smallSparkles)
                    {
                        ParticleSystem particleSystem = smallSparkles.GetComponent<ParticleSystem>();

                        if (null != particleSystem)
                        {
                            ParticleSystem.MainModule main = particleSystem.main;
                            main.startColor = new Color(1f, 1f, 1f, 0.5f);

                            ParticleSystem.ColorOverLifetimeModule colorOverLifetime = particleSystem.colorOverLifetime;
                            colorOverLifetime.enabled = false;
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public void DisappearAnimation()
    {
        this.isDisappearing = true;

        if (null != this.canvasGroup)
        {
            this.canvasGroup.DOFade(0, 0.5f);
        }
        this.rectTransform.DOAnchorPos(this.rectTransform.anchoredPosition + new Vector2(0f, translationAmountY), 0.5f, false).SetEase(Ease.InQuad);
        this.rectTransform.DOScale(0.8f, 0.5f).SetEase(Ease.InQuad);
    }

    private IEnumerator AppearThenDisappear()
    {
        this.AppearAnimation();
        // The delay is measured from the start of the fade-in, not from its end.
        yield return new WaitForSeconds(2.9f);
        if (!this.isDisappearing)
        {
            this.DisappearAnimation();
        }
    }

    private void AppearAnimation()
    {
        if (null != this.canvasGroup)
        {
            this.canvasGroup.DOFade(1f, StatPointManager.fadeInTime);
        }
        this.rectTransform.DOAnchorPos(this.rectTransform.anchoredPosition + new Vector2(0f, StatPointManager.translationAmountY), StatPointManager.fadeInTime, false).SetEase(Ease.OutQuad);
        LayoutHelper.SetScale(this.rectTransform, 1.2f, 1.2f, 1.2f);
        this.rectTransform.DOScale(1f, StatPointManager.fadeInTime).SetEase(Ease.OutQuad);
    }
}
