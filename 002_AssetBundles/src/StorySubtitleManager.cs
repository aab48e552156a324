/*
 * Awake caches the RectTransform and the optional CanvasGroup and sets alpha to zero, so the
 * OnEnable tween starts from invisible. Callers then pass text to Initialize and later call
 * DisappearAnimation. Both tweens add the offset to the current anchored position, so a subtitle
 * placed at y 0 rises to 20 and leaves toward 40.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;

public class StorySubtitleManager : MonoBehaviour
{
    public TextMeshProUGUI bodyText;

    public const float fadeInTime = 0.4f;
    public const float fadeOutTime = 0.5f;
    public const float translationAmountY = 20;

    private CanvasGroup canvasGroup;
    private RectTransform rectTransform;

    private void OnEnable()
    {
        AppearAnimation();
    }

    private void OnDestroy()
    {
        if (null != canvasGroup)
        {
            // Passing true completes the fade before it is killed, which leaves alpha at its end
            // value; the position tween is killed where it stands.
            canvasGroup.DOKill(true);
        }
        rectTransform.DOKill();
    }

    private void Awake()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        rectTransform = gameObject.GetComponent<RectTransform>();

        if (null != canvasGroup)
        {
            canvasGroup.alpha = 0;
        }
    }

    private void AppearAnimation()
    {
        if (null != canvasGroup)
        {
            canvasGroup.DOFade(1, fadeInTime);
        }
        rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(0, translationAmountY), fadeInTime).SetEase(Ease.OutQuad);
    }

    public void DisappearAnimation()
    {
        if (null != canvasGroup)
        {
            canvasGroup.DOFade(0, fadeOutTime);
        }
        // The offset is added to the current position, so a call made mid-appear slides up from
        // wherever the first tween has reached.
        rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(0, translationAmountY), fadeOutTime).SetEase(Ease.InQuad);
    }

    public void Initialize(string content)
    {
        if (null != content && 0 < content.Length)
        {
            // If resolving throws, the unresolved content is shown instead.
            string txt = content;
            try {
                txt = StoryVariables.ResolvePercentVariables(content);
            } catch (System.Exception e) {
                GameUtils.LogException3(e);
            }
            bodyText.SetText(txt);
        }
        else {
            bodyText.SetText("");
        }
    }
}
