/*
 * Shrinks this object's RectTransform when the display's height-over-width ratio exceeds a
 * critical value, and restores the saved scale and anchored position once it no longer does. Awake
 * captures the starting scale and position. Start, and OnEnable when rescaleOnEnable is set, then
 * run the resize check unless isIdleState is set. The static CalculateNewScaleUtil overloads apply
 * the same threshold and formula to any vector without touching an object. The getters report the
 * values last applied.
 */
using UnityEngine;

public class NarrowScreenScaler : MonoBehaviour {
	public float verticalOffsetFactor = 0f;
	public AnchorPreset verticalOffsetFactorOverride = AnchorPreset.doNotOverride;
	private Vector3 originalScale = new Vector3(1, 1, 1);
	private Vector2 originalAnchoredPosition = new Vector2(0, 0);
	private Vector3 newScale = new Vector3(1, 1, 1);
	private Vector2 newAnchoredPosition = new Vector2(0, 0);
	private RectTransform rt;
	private bool scaleHasBeenChanged = false;
	private float verticalOffsetFactorResolved;
	public float assetWidthHd = 822f;
	public AspectRatioPreset criticalAspectRatioOverride = AspectRatioPreset.doNotOverride;
	public bool rescaleOnEnable = false;
	public bool isIdleState  = false;
	public static bool showLogs = true;

	/// <summary>
	/// The threshold here is 1920 divided by assetWidth, which is about 2.336 for the default 822,
	/// not the fixed 2.333 used by the other methods.
	/// </summary>
	public static bool ScreenIsTooNarrow(float assetWidth = 822f)
	{
		if(DisplayTuning.AspectRatioHeightOverWidthI() > 1920f / assetWidth){ return true; } return false;
	}

	public static float CalculateNewScaleUtil(float assetWidth = 822f, AspectRatioPreset aspectOverride = AspectRatioPreset.doNotOverride)
	{
		return NarrowScreenScaler.CalculateNewScaleUtil(new Vector3(1f, 1f, 1f), assetWidth, aspectOverride).x;
	}

	public static Vector3 CalculateNewScaleUtil(Vector3 vector, float assetWidth = 822f, AspectRatioPreset aspectOverride = AspectRatioPreset.doNotOverride)
	{
		float criticalAspectRatio = 2.333f;
		// An override's integer value is the ratio times 100, so a value of 200 gives a threshold
		// of 2.0.
		if(aspectOverride != AspectRatioPreset.doNotOverride){ criticalAspectRatio = (int)aspectOverride; criticalAspectRatio /= 100; }
		if((aspectOverride == AspectRatioPreset.doNotOverride && DisplayTuning.AspectRatioHeightOverWidthI() > 2.3333333f) || (aspectOverride != AspectRatioPreset.doNotOverride && DisplayTuning.AspectRatioHeightOverWidthI() > criticalAspectRatio)) {
			// Scaling by the asset's own ratio over the screen's: with the default width and a
			// ratio of 2.5, this gives 2.336 / 2.5 ≈ 0.934.
			float scale = Mathf.Abs(1920f / assetWidth / DisplayTuning.AspectRatioHeightOverWidthI());
			// If an override sets the threshold below 1920 / assetWidth, the ratio can pass it
			// while the scale stays at 0.999 or more, and the vector comes back unchanged.
			if(scale < 0.999f) {
				if(showLogs){GameUtils.LogDebugIfEnabled("NarrowScreenScaler.CalculateNewScaleUtil(): returned a " + scale + " scale");}
				return new Vector3(vector.x * scale, vector.y * scale, vector.z);
			}
		}
		return vector;
	}

    void Awake() {
	    rt = this.gameObject.GetComponent<RectTransform>();
        // newScale starts equal to the original, so GetNewScale is meaningful before any resize.
        originalScale = newScale = rt.localScale;
        originalAnchoredPosition = rt.anchoredPosition;
    }

    void Start() {
	    if(isIdleState){return;}
        ResizeIfNecessaryAndFeasible();
    }

    void OnEnable(){
        if(isIdleState){return;}
        if(rescaleOnEnable){ResizeIfNecessaryAndFeasible();}
    }

    void ResizeIfNecessaryAndFeasible() {
        float 	criticalAspectRatio = 2.333f;
        if(criticalAspectRatioOverride != AspectRatioPreset.doNotOverride){ criticalAspectRatio = (int)criticalAspectRatioOverride; criticalAspectRatio /= 100; }
        if((criticalAspectRatioOverride == AspectRatioPreset.doNotOverride && DisplayTuning.AspectRatioHeightOverWidthI() > (2.3333333f)) ||
        ((criticalAspectRatioOverride != AspectRatioPreset.doNotOverride) && DisplayTuning.AspectRatioHeightOverWidthI() > (criticalAspectRatio))) {        	
            float scale = 	Mathf.Abs( 1920f / assetWidthHd / DisplayTuning.AspectRatioHeightOverWidthI());
            if(scale < 0.999f) {
                newScale = new Vector3(originalScale.x * scale, originalScale.y * scale, originalScale.z);
                rt.localScale = new Vector3(newScale.x,  	newScale.y,  	newScale.z);

                // This undoes the offset from an earlier run, which matters when the new resolved
                // factor is near zero and the offset step below is skipped.
                if(Mathf.Abs(verticalOffsetFactorResolved) > 0.001f) {
                    rt.anchoredPosition = originalAnchoredPosition;
                }

                verticalOffsetFactorResolved = verticalOffsetFactor;
                if(verticalOffsetFactorOverride != AnchorPreset.doNotOverride){ verticalOffsetFactorResolved = (int)verticalOffsetFactorOverride; verticalOffsetFactorResolved /= 100;}

                if(Mathf.Abs(verticalOffsetFactorResolved) > 0.001f) {
                    // The offset is factor × 1366 × (1 − scale). For a factor of 0.5 and a scale
                    // of 0.934, that is about 45 units upward. The x position becomes 0.
                    rt.anchoredPosition = new Vector2(0, verticalOffsetFactorResolved * ((1366f * (1 - scale))));
                }

                newAnchoredPosition = rt.anchoredPosition;
                scaleHasBeenChanged = true;

                if(NarrowScreenScaler.showLogs){GameUtils.LogDebugIfEnabled("NarrowScreenScaler(): applied a " + scale + " scale to object " + gameObject.name);}
            } else if(scaleHasBeenChanged) {
                rt.localScale = new Vector3(originalScale.x,   	originalScale.y,  	originalScale.z);
                // The position is restored only if an offset was applied, because otherwise it was
                // never moved.
                if(Mathf.Abs(verticalOffsetFactorResolved) > 0.001f) {
                    rt.anchoredPosition = originalAnchoredPosition;
                }
                newAnchoredPosition = originalAnchoredPosition;
                newScale = originalScale;

                scaleHasBeenChanged = false;

                if(NarrowScreenScaler.showLogs){GameUtils.LogDebugIfEnabled("NarrowScreenScaler(): reverted scale to original");}
            }
        } else if(scaleHasBeenChanged) {
            rt.localScale = new Vector3(originalScale.x,   	originalScale.y,  	originalScale.z);
            if(Mathf.Abs(verticalOffsetFactorResolved) > 0.001f) {
                rt.anchoredPosition = originalAnchoredPosition;
            }
            newAnchoredPosition = originalAnchoredPosition;
            newScale = originalScale;

            scaleHasBeenChanged = false;

            if(NarrowScreenScaler.showLogs){GameUtils.LogDebugIfEnabled("NarrowScreenScaler(): reverted scale to original");}
        }
    }

    /// <summary>
    /// Returns the original scale until a shrink has been applied.
    /// </summary>
    public Vector3 GetNewScale(){
        return newScale;
    }

    public Vector2 GetNewAnchoredPosition(){
        return newAnchoredPosition;
    }
}
