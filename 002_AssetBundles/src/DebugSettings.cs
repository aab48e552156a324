/*
 * Scales a multiplier by the shared static speed factor only when that factor is below 0.99.
 */
using System;
using UnityEngine;

[Serializable]
public class DebugSettings : ScriptableObject
{
	public float GetSpeedBelow099OrOne(float multiplier = 1f)
	{
		bool flag = DebugSettings.customSpeedFactor < 0.99f;
		float result;
		if (flag)
		{
			result = DebugSettings.customSpeedFactor * multiplier;
		}
		else
		{
			// At 0.99 or above, the multiplier is ignored as well.
			result = 1f;
		}
		return result;
	}

	public static float customSpeedFactor = 1f;

	// The timed code scales its durations through this one factor under several names.
	public float GetWalkthroughDelayCoefficient(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float GetTimeMultiplier(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float ScaleDuration(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float GetAnimationSpeedMultiplier(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float GetStoryLogoFadeAnimationMultiplier(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float GetSpeedMultiplier(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float GetDurationMultiplier(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float TimeScale(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float GetTimeScale(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
	public float GetDelayMultiplier(float multiplier = 1f) { return GetSpeedBelow099OrOne(multiplier); }
}
