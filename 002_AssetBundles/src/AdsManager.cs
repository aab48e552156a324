/*
 * Keeps one persistent ads object reachable through a lazily found singleton and answers readiness
 * queries with fixed values. On start it may poll each frame until tracking-dependent SDKs are
 * allowed to start.
 */
using System.Collections;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	private static AdsManager instance;

	public static AdsManager Instance
	{
		get
		{
			if (!instance)
			{
				// Searches the scene only while no instance is cached. If none exists, the getter
				// logs and returns null.
				instance = Object.FindObjectOfType(typeof(AdsManager)) as AdsManager;
				if (!instance)
				{
					GameUtils.LogDebugIfOn("There needs to be one active AdsManager script on a GameObject in your scene.");
				}
			}
			return instance;
		}
	}

	public bool IsInitialized()
	{
		return true;
	}

	public bool IsReadyNonRewarded()
	{
		return false;
	}

	public bool IsRewardedEnabled()
	{
		return true;
	}

	public bool IsReadyRewarded()
	{
		return false;
	}

	public void ShowAdNonRewarded(string evName, string evNameAdWatch, string evNameAdFail)
	{
	}

	public void RefreshAdUnits()
	{
	}

	private void Awake()
	{
		// Keeps the object alive across scene loads so the cached instance stays valid.
		Object.DontDestroyOnLoad(base.gameObject);
	}

	public void ShowAdBanner(string evName, string evNameAdWatch, string evNameAdFail)
	{
	}

	private void OnDestroy()
	{
	}

	public bool IsBannerReady()
	{
		return false;
	}

	public bool IsTrackingReady()
	{
		return true;
	}

	private void Start()
	{
		if (PlatformChecks.IsNeverAllowed())
		{
			StartCoroutine(WaitForTracking());
		}
	}

	public void ShowAdInterstitial(string evName, string evNameAdWatch, string evNameAdFail)
	{
	}

	private IEnumerator WaitForTracking()
	{
		// Checks once per frame, at end of frame, until the tracking check allows it.
		while (!AppTrackingTransparency.CanStartIDFADependantSDKs())
		{
			yield return new WaitForEndOfFrame();
		}
	}

	public void ShowAdRewarded(string evName, string evNameAdWatch, string evNameAdFail)
	{
	}

	public void ReleaseAds()
	{
	}
}
