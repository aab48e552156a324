/*
 * For curve value 0, maps t to a peak: 0 at both ends, 1 at the midpoint; other curves return t
 * unchanged.
 */
using UnityEngine;
using DG.Tweening;

public class EasingCurves
{
    public static float PeakEase3(float t, FadeCurve curve, float power = 1f)
    {
        if ((int)curve == 0)
        {
            t = Mathf.Clamp01(t);
            if (t < 0.5f)
            {
                t /= 0.5f;
            }
            else
            {
                // t = 0.75 gives 0.5.
                t = (1f - t) / 0.5f;
            }
            t = Mathf.Pow(t, power);
        }
        return t;
    }
}
