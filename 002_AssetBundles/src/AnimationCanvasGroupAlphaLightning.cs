/*
 * Drives a CanvasGroup's alpha from a pooled timer to draw lightning flashes. Each frame Update
 * splits the timer's remaining value into an integer part and a fraction: the integer modulo
 * lightningInterval picks the phase, and the fraction picks a window within it. In phases 0 and 1,
 * inside windows shifted by lightningStartDelay, a sum of six sine and cosine waves raises
 * currentAlpha; elsewhere in phases 0 to 2 it fades, and other phases leave alpha untouched.
 * EnsureTimer creates the timer once from Awake or Start, and OnDestroy releases it.
 */
using System;
using UnityEngine;
[ExecuteInEditMode]
public class AnimationCanvasGroupAlphaLightning : MonoBehaviour
{
    public int lightningInterval = 5;
    public float lightningStartDelay = 0f;
    public float speedCoefficient = 1f;
    public float disappearSpeedCoefficient = 1f;
    public float timerScale = 1f;
    public bool startWithLightning = false;
    private DecayingPoolItem timer;
    private CanvasGroup canvasGroup;
    private float currentAlpha = 0f;
    void Awake()
    {
        EnsureTimer();
        canvasGroup = ((Component)this).gameObject.GetComponent<CanvasGroup>();
        if (startWithLightning)
        {
            // This puts the integer part 0.1 below lightningInterval, next to the value where num
            // % lightningInterval is 0. With an interval of 5 it resets to 4.9.
            timer.ResetTo((float)(lightningInterval - 0.1f));
            timer.SetDecaySpeedLevel(timerScale);
        }
    }
    void OnDestroy()
    {
        // Clearing the field makes Update's null check skip all work after release.
        DecayingPoolItem.ReleaseInstance(timer);
        timer = null;
    }
    private void EnsureTimer()
    {
        if (timer == null)
        {
            timer = DecayingPoolItem.CreateDefaultEntry(false);
            timer.SetDecaySpeedLevel(timerScale);
        }
    }
    void Update()
    {
        if ((UnityEngine.Object)null != (UnityEngine.Object)canvasGroup && timer != null)
        {
            try
            {
                // For example, a remaining value of 10.5 gives num 10 and num2 0.5. With an
                // interval of 5 that is phase 0.
                int num = (int)timer.GetRemainingCopy();
                float num2 = timer.GetRemainingCopy() - (float)num;
                // A lightningInterval of 0 makes % throw, and the catch below logs that every
                // frame.
                if (num % lightningInterval == 0)
                {
                    canvasGroup.alpha = 0f;
                    // The window is (0.3 + delay, 0.7 + delay]. Because num2 stays below 1, a
                    // delay of 0.7 or more means this phase never flashes.
                    if (num2 > (0.3 + lightningStartDelay) && num2 <= (0.7f + lightningStartDelay))
                    {
                        // Each term is a weight times (wave + 1) / 2, which lies between 0 and the
                        // weight. The six weights add up to 0.7. Here the sum accumulates on the
                        // previous alpha, so it climbs quickly to the clamp at 1.
                        currentAlpha += (float)(0.1f * (Mathf.Sin(timer.GetRemainingCopy() * 50f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.15f * (Mathf.Sin(timer.GetRemainingCopy() * 20f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.15f * (Mathf.Sin(timer.GetRemainingCopy() * 10f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.05f * (Mathf.Sin(timer.GetRemainingCopy() * 8f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.1f * (Mathf.Cos(timer.GetRemainingCopy() * 7f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.15f * (Mathf.Cos(timer.GetRemainingCopy() * 5f * speedCoefficient) + 1f) / 2f);
                        if (currentAlpha > 1f)
                        {
                            currentAlpha = 1f;
                        }
                        canvasGroup.alpha = currentAlpha;
                    }
                    else
                    {
                        // With a coefficient of 1, fading from full alpha to 0 takes about one
                        // second.
                        currentAlpha -= Time.deltaTime * disappearSpeedCoefficient;
                        if (currentAlpha < 0f)
                        {
                            currentAlpha = 0f;
                        }
                        canvasGroup.alpha = currentAlpha;
                    }
                }
                if (num % lightningInterval == 1 || num % lightningInterval == 2)
                {
                    canvasGroup.alpha = 0f;
                    // The condition num % lightningInterval <= 1 restricts flashes to phase 1.
                    // Phase 2 always takes the fade branch, which runs twice as fast.
                    if (num2 > (0f + lightningStartDelay) && num2 <= (0.5f + lightningStartDelay) && num % lightningInterval <= 1)
                    {
                        // Unlike phase 0, this branch starts each frame from 0.35, so the result
                        // falls between 0.35 and 1 after the clamp.
                        currentAlpha = 0.35f;
                        currentAlpha += (float)(0.1f * (Mathf.Sin(timer.GetRemainingCopy() * 50f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.15f * (Mathf.Sin(timer.GetRemainingCopy() * 20f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.15f * (Mathf.Sin(timer.GetRemainingCopy() * 10f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.05f * (Mathf.Sin(timer.GetRemainingCopy() * 8f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.1f * (Mathf.Cos(timer.GetRemainingCopy() * 7f * speedCoefficient) + 1f) / 2f);
                        currentAlpha += (float)(0.15f * (Mathf.Cos(timer.GetRemainingCopy() * 5f * speedCoefficient) + 1f) / 2f);
                        if (currentAlpha > 1f)
                        {
                            currentAlpha = 1f;
                        }
                        canvasGroup.alpha = currentAlpha;
                    }
                    else
                    {
                        currentAlpha -= Time.deltaTime * 2f * disappearSpeedCoefficient;
                        if (currentAlpha < 0f)
                        {
                            currentAlpha = 0f;
                        }
                        canvasGroup.alpha = currentAlpha;
                    }
                }
            }
            catch (Exception ex)
            {
                GameUtils.LogException3(ex);
            }
        }
    }
    void Start()
    {
        EnsureTimer();
    }
}
