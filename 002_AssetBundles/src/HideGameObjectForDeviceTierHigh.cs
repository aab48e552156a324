/*
 * Deactivates its GameObject once, at Start, when PlatformChecks reports the High device tier.
 */
using UnityEngine;

public class HideGameObjectForDeviceTierHigh : MonoBehaviour
{
	private void Start()
	{
		if (PlatformChecks.GetCurrentTier() == DeviceTier.highEnd)
		{
			base.gameObject.SetActive(false);
		}
	}

	public HideGameObjectForDeviceTierHigh()
	{
	}
}
