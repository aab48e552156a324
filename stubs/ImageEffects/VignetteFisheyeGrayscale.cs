// Stands in for the VignetteFisheyeGrayscale camera image effect (vignette, fisheye and grayscale
// over the story's top-most VFX camera, switched on while the story fast-forwards). Nothing is
// rendered on this machine: the effect is a plain MonoBehaviour that keeps the lerp the game starts
// and reads. Direction 0 lerps the effect in, direction 1 lerps it out; ResetLerp restarts the lerp
// in the given direction.
using UnityEngine;

public class VignetteFisheyeGrayscale : MonoBehaviour
{
    /// <summary>
    /// Seconds a full lerp takes.
    /// </summary>
    public float lerpDuration = 1f;

    /// <summary>
    /// Strength of the effect, 0 (off) to 1 (full).
    /// </summary>
    public float intensity;

    private int lerpDirection;

    public int GetLerpDirection()
    {
        return lerpDirection;
    }

    public void ResetLerp(int direction)
    {
        lerpDirection = direction;
        intensity = direction == 0 ? 0f : 1f;
    }

    private void Update()
    {
        float step = lerpDuration > 0f ? Time.deltaTime / lerpDuration : 1f;
        intensity = Mathf.Clamp01(lerpDirection == 0 ? intensity + step : intensity - step);
    }
}
