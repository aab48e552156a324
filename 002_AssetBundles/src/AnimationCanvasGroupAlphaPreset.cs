/*
 * Drives a CanvasGroup's alpha from a time-based formula chosen by preset, recomputed at most once
 * per logicUpdateInterval. Awake caches the CanvasGroup and can pick a phase seed spaced from the
 * previous instance's. Update starts from baselineIntensity, adds a preset offset scaled by
 * intensityCoefficient, then snaps and clamps the sum into alpha.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimationCanvasGroupAlphaPreset : MonoBehaviour
{
	private void Update()
	{
		// With an interval of 0 this never returns early, so the value is recomputed every frame.
		this.updateTimer += Time.deltaTime;
		if (this.updateTimer < this.logicUpdateInterval)
		{
			return;
		}
		this.updateTimer = 0f;
		this.currentValue = this.baselineIntensity;
		this.offset = 0f;
		if (this.preset == LightingPreset.presetDynamicSwirly)
		{
			// Six weighted waves, each remapped to 0..1, add up to an offset of roughly -0.02 to
			// 0.98.
			this.offset += 0.15f * (Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * 25f * this.speedCoefficient) + 1f) / 2f;
			this.offset += 0.25f * (Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * 10f * this.speedCoefficient) + 1f) / 2f;
			this.offset += 0.2f * (Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * 5f * this.speedCoefficient) + 1f) / 2f;
			this.offset += 0.3f * (Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * 1.5f * this.speedCoefficient) + 1f) / 2f;
			this.offset += 0.05f * (Mathf.Cos(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * 1f * this.speedCoefficient) + 1f) / 2f;
			this.offset += 0.05f * (Mathf.Cos(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * 1f * this.speedCoefficient) + 0.15f) / 2f;
		}
		else if (this.preset == LightingPreset.presetLightRay)
		{
			// Elapsed time here is not multiplied by speedCoefficient, so speed only shifts the
			// phase.
			this.offset += (Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup) + 1f) / 2f;
		}
		else if (this.preset == LightingPreset.presetLightRayCorrected)
		{
			this.offset += (Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * this.speedCoefficient) + 1f) / 2f;
		}
		else if (this.preset == LightingPreset.presetStarFlicker)
		{
			this.offset += (Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * this.speedCoefficient) + 1f) / 2f;
			// The fourth power keeps the wave near zero with brief peaks; for example, 0.5 becomes
			// 0.0625.
			this.offset = Mathf.Pow(this.offset, 4f);
		}
		else if (this.preset == LightingPreset.presetWindowFlicker)
		{
			if (Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * this.speedCoefficient) < 0f)
			{
				// Cancels the baseline, so with intensityCoefficient 1 the light is at 0 for half
				// of each cycle.
				this.offset = -this.baselineIntensity;
			}
		}
		else if (this.preset == LightingPreset.presetDoorOpenClose)
		{
			float num = Mathf.Sin(this.phaseSeed * this.speedCoefficient + this.timeOffsetAtStart + Time.realtimeSinceStartup * this.speedCoefficient);
			if (num < -0.1f)
			{
				this.offset = -this.baselineIntensity;
			}
			else if (num < 0.1f)
			{
				// A linear ramp while the wave is between -0.1 and 0.1: num -0.1 gives 0, 0 gives
				// 0.5, and 0.1 gives 1.
				this.offset = 1f - (0.1f - num) / 0.2f - this.baselineIntensity;
			}
			else
			{
				this.offset = 1f - this.baselineIntensity;
			}
		}
		else if (this.preset == LightingPreset.presetRandomValue)
		{
			this.offset = GameUtils.RandomFloatRangeAlt(0f, 1f);
		}
		else if (this.preset == LightingPreset.presetTranslationFadeToZeroAtEndpointsOnXAxis && null != this.animationTranslation)
		{
			// With no AnimationTranslation assigned, the offset stays 0 and the alpha stays at the
			// baseline.
			this.offset = EasingCurves.PeakEase3(this.animationTranslation.GetLerp(), FadeCurve.lerpFadeToZeroAtEndpoints, 0.5f);
		}
		this.offset *= this.intensityCoefficient;
		this.currentValue += this.offset;
		// Totals below floorAtValueLessOrEqual snap to 0 and totals above
		// ceilAtValueHeigherOrEqual snap to 1.
		if (this.currentValue < this.floorAtValueLessOrEqual)
		{
			this.currentValue = 0f;
		}
		else if (this.currentValue > this.ceilAtValueHeigherOrEqual)
		{
			this.currentValue = 1f;
		}
		// Only the alpha is clamped; currentValue and the getters keep the snapped, unclamped sum.
		this.canvasGroup.alpha = Mathf.Clamp01(this.currentValue);
	}

	public float GetBlendedValue()
	{
		return this.currentValue;
	}

	private void Awake()
	{
		this.canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
		if (this.randomSeed)
		{
			// Up to ten draws try to land more than 2.0734513 radians from the previous instance's
			// phase; if none does, the last draw is kept.
			for (int i = 0; i < 10; i++)
			{
				this.phaseSeed = GameUtils.RandomFloatRangeAlt(0f, 6.2831855f);
				if (Mathf.Abs(AnimationCanvasGroupAlphaPreset.lastPhaseSeed - this.phaseSeed) > 2.0734513f)
				{
					break;
				}
			}
			// Static, so each randomized instance is spaced from the one initialized just before
			// it.
			AnimationCanvasGroupAlphaPreset.lastPhaseSeed = this.phaseSeed;
		}
		// In play mode, a zero interval for the random preset becomes 0.0333 seconds, so the value
		// does not jump every frame.
		if (this.preset == LightingPreset.presetRandomValue && this.logicUpdateInterval <= 0.0001f && Application.isPlaying)
		{
			this.logicUpdateInterval = 0.033333335f;
		}
	}

	public float GetAccumulatedValue()
	{
		return this.currentValue;
	}

	public float GetCurrentValue()
	{
		return this.currentValue;
	}

	public float GetValueSnapshot()
	{
		return this.currentValue;
	}

	public float ReadCurrentValue()
	{
		return this.currentValue;
	}

	public float GetAlpha()
	{
		return this.currentValue;
	}

	public LightingPreset preset;

	public AnimationTranslation animationTranslation;

	public float baselineIntensity;

	public float speedCoefficient = 1f;

	public float intensityCoefficient = 1f;

	public bool randomSeed;

	public float logicUpdateInterval;

	public float floorAtValueLessOrEqual;

	public float ceilAtValueHeigherOrEqual = 1f;

	public float timeOffsetAtStart;

	private CanvasGroup canvasGroup;

	private float currentValue;

	private float offset;

	private float phaseSeed;

	private static float lastPhaseSeed;

	private float updateTimer;
}
