/*
 * Shakes a UI element for animationTime seconds, stepping at most once per frameUpdateInterval.
 * Each step pulses the scale toward scaleFactor times the base and shifts the position by a
 * noise-driven offset, both weighted by an envelope that peaks mid-run. The last offset is
 * remembered and taken out before the next is added and when the run ends, which also restores the
 * base scale. PlayAnimation starts a run.
 */
using DG.Tweening;
using UnityEngine;

public class AnimationShake : MonoBehaviour
{
    public float animationTime = 1f;

    public bool playOnEnable = true;

    public float frameUpdateInterval = 0.04f;

    public float scaleFactor;

    public float translationAmount;

    private Vector3 baseScale;

    private RectTransform rectTransform;

    private bool isPlaying;

    private float timeLeft;

    private Vector3 workVector;

    private double offsetX;

    private double offsetY;

    /// <summary>
    /// Negative so the first Update after PlayAnimation takes a step at once.
    /// </summary>
    private float frameTimer = -1f;

    private void OnDestroy()
    {
        base.gameObject.transform.DOKill();
    }

    private void Awake()
    {
        rectTransform = base.gameObject.GetComponent<RectTransform>();
        baseScale = rectTransform.localScale;
    }

    private void Update()
    {
        if (isPlaying)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0f)
            {
                isPlaying = false;
                timeLeft = 0f;
                rectTransform.localScale = baseScale;
                workVector.x = (float)((double)rectTransform.anchoredPosition.x - offsetX);
                workVector.y = (float)((double)rectTransform.anchoredPosition.y - offsetY);
                workVector.z = 0f;
                LayoutHelper.SetAnchoredPosition(rectTransform, workVector);
                offsetX = 0.0;
                offsetY = 0.0;
                return;
            }

            frameTimer -= Time.deltaTime;
            if (frameTimer <= 0f)
            {
                frameTimer = frameUpdateInterval;
            }
            else
            {
                return;
            }

            float num = animationTime - timeLeft;
            float value = num / animationTime;
            float num2 = Mathf.Clamp01(value);
            // Envelope rising from 0 to 1 and back over the run; at progress 0.25 the cosine form
            // gives 0.5 and the square root lifts it to about 0.71.
            float num3 = 0.5f * (1f - Mathf.Cos(num2 * 2f * (float)Mathf.PI));
            num3 = Mathf.Pow(Mathf.Clamp01(num3), 0.5f);
            // Elapsed seconds times 10 samples Perlin noise on two separate rows, remapped to
            // -1..1, so x and y jitter independently.
            float num4 = num * 10f;
            float num5 = Mathf.PerlinNoise(num4, 0f) * 2f - 1f;
            float num6 = Mathf.PerlinNoise(num4, 100f) * 2f - 1f;
            // Scale pulses five times per second, weighted by the envelope; t 0 keeps the base
            // scale, t 1 reaches scaleFactor times it.
            float t = 0.5f * (1f - Mathf.Cos(num * 5f * 2f * (float)Mathf.PI)) * num3;
            workVector.x = Mathf.Lerp(baseScale.x, baseScale.x * scaleFactor, t);
            workVector.y = Mathf.Lerp(baseScale.y, baseScale.y * scaleFactor, t);
            workVector.z = Mathf.Lerp(baseScale.z, baseScale.z * scaleFactor, t);
            rectTransform.localScale = workVector;
            // The offset on each axis is at most half of translationAmount.
            double num7 = num5 * translationAmount * num3 * 0.5f;
            double num8 = num6 * translationAmount * num3 * 0.5f;
            workVector.x = (float)((double)rectTransform.anchoredPosition.x - offsetX + num7);
            workVector.y = (float)((double)rectTransform.anchoredPosition.y - offsetY + num8);
            workVector.z = 0f;
            LayoutHelper.SetAnchoredPosition(rectTransform, workVector);
            offsetX = num7;
            offsetY = num8;
        }
    }

    private void OnDisable()
    {
        base.gameObject.transform.DOKill();
    }

    private void OnEnable()
    {
        if (playOnEnable)
        {
            PlayAnimation();
        }
    }

    public void PlayAnimation()
    {
        // Removes any offset left by an interrupted run before the base state is read.
        rectTransform.anchoredPosition = new Vector2((float)((double)rectTransform.anchoredPosition.x - offsetX), (float)((double)rectTransform.anchoredPosition.y - offsetY));
        offsetX = 0.0;
        offsetY = 0.0;
        if (!isPlaying)
        {
            baseScale = rectTransform.localScale;
        }
        // When ScreenIsTooWide(1440) reports true, a WideScreenScaler on the element supplies the
        // base scale instead.
        if (WideScreenScaler.ScreenIsTooWide(1440f))
        {
            WideScreenScaler component = base.gameObject.GetComponent<WideScreenScaler>();
            if (null != component)
            {
                baseScale = component.GetNewScale();
                GameUtils.LogDebugIfEnabled("WideScreenScaler(): screen is to wide, AnimationShake will be adjusted accordingly.");
            }
        }

        // Kills any DOTween tweens on this transform so none act on it during the shake, as on
        // disable and destroy.
        base.gameObject.transform.DOKill();
        rectTransform.localScale = baseScale;
        isPlaying = true;
        timeLeft = animationTime;
        frameTimer = -1f;
    }
}
