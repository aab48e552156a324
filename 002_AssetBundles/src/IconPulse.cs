/*
 * Plays one pulse on a UI icon: it swells and shrinks while wobbling about Z with a fading swing,
 * on unscaled time, then returns to its rest pose.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 最简加载转圈：缩放 + 绕 Z 轴摇摆
/// </summary>
public static class IconPulse
{
    /// <summary>一个动作周期时长（秒）</summary>
    public const float PulseDuration = 0.45f;

    /// <summary>缩放幅度（在 1±此值 之间变化）</summary>
    public const float PulseScaleAmount = 0.35f;

    /// <summary>摇摆角度最大值（度）</summary>
    public const float PulseAngle = 14f;

    /// <summary>
    /// Caps each frame's advance, so a 0.2 s hitch counts as only 1/30 s.
    /// </summary>
    public const float MaxDeltaTime = 1f / 30f;

    public static IEnumerator PulseRoutine(RectTransform icon)
    {
        float elapsed = 0f;
        while (elapsed < PulseDuration)
        {
            // Stops without a reset if the icon is destroyed mid-pulse.
            if (null == icon)
                yield break;
            elapsed += Mathf.Min(Time.unscaledDeltaTime, MaxDeltaTime);
            float t = Mathf.Clamp01(elapsed / PulseDuration);
            float raw = 1f + PulseScaleAmount * Mathf.Sin(t * Mathf.PI);
            // At t = 0.25 the scale is about 1.25 and the angle 10.5 degrees; at t = 0.5 the scale
            // peaks at 1.35 and the angle is 0.
            float angle = PulseAngle * Mathf.Sin(t * Mathf.PI * 2f) * (1f - t);
            icon.localScale = new Vector3(raw, raw, 1f);
            icon.localRotation = Quaternion.Euler(0f, 0f, angle);
            yield return null;
        }
        ResetTransform(icon);
    }

    public static void ResetTransform(RectTransform icon)
    {
        if (null == icon)
            return;
        icon.localScale = Vector3.one;
        icon.localRotation = Quaternion.identity;
    }
}
