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
}
