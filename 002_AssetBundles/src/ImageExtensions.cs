/*
 * Helpers on UI Images that scale the RectTransform's size and fade alpha, either with DOTween
 * tweens or with a coroutine run on a host MonoBehaviour.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class ImageExtensions {
    public static void SetSizeScale(this Image image, float widthScale, float heightScale) {
        var rectTransform = image.GetComponent<RectTransform>();
        var size = rectTransform.sizeDelta;
        // Multiplies the current size, so repeated calls compound: 100 scaled by 2 twice gives
        // 400.
        size.x *= widthScale;
        size.y *= heightScale;
        rectTransform.sizeDelta = size;
    }

    public static void FadeAlphaTo(this Image image, float targetAlpha, float duration, Ease ease, TweenCallback onComplete = null) {
        var color = image.color;
        image.color = color;
        float alphaDelta = Mathf.Clamp01(Mathf.Abs(color.a - targetAlpha));
        // Duration shrinks with the alpha distance left: fading from 0.25 to 1 with a duration of
        // 2 takes 1.5 seconds.
        duration *= alphaDelta;
        color.a = targetAlpha;
        // Stops tweens already running on the image before this one starts.
        image.DOKill();
        image.DOColor(color, duration).SetEase(ease).OnComplete(onComplete);
    }

    public static void SnapAlphaThenFade(this Image image, float startAlpha, float targetAlpha, float duration, Ease ease, TweenCallback onComplete = null) {
        var color = image.color;
        color.a = startAlpha;
        image.color = color;
        color.a = targetAlpha;
        // Always runs for the full duration, because alpha is first snapped to startAlpha.
        image.DOColor(color, duration).SetEase(ease).OnComplete(onComplete);
    }

    private static IEnumerator FadeAlphaRoutine(Image image, float duration, System.Action<Image> onComplete) {
        var start = Time.time;
        while (Time.time <= start + duration) {
            var color = image.color;
            // Alpha climbs from 0 to 1 whatever its starting value, and is updated once at the end
            // of each frame.
            color.a = Mathf.Clamp01((Time.time - start) / duration);
            image.color = color;

            yield return new WaitForEndOfFrame();
        }
        var finalColor = image.color;
        finalColor.a = 1f;
        image.color = finalColor;
        if (onComplete != null) onComplete(image);
    }

    public static void StartFadeAlpha(this Image image, MonoBehaviour host, float duration, System.Action<Image> onComplete = null) {
        host.StartCoroutine(FadeAlphaRoutine(image, duration, onComplete));
    }
}
