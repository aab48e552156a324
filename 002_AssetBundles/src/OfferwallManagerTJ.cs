/*
 * A scene object that persists across loads and exposes an offerwall API whose calls do nothing.
 * Its queries return fixed answers: enabled, availability and currency checks report true, while
 * content, showing, visibility and SDK checks report false. Exists, Instance and IsRewardPending
 * find the single instance lazily with FindObjectOfType, and OnDestroy clears that cached
 * instance.
 */
using UnityEngine;

public class OfferwallManagerTJ : MonoBehaviour
{
	public const string onOfferwallContentDismissed = "OnOfferwallContentDismissed";

	/// <summary>
	/// These dismissal statics start at -1 and false and are not written anywhere in this class.
	/// </summary>
	public static int lastDismissedCurrencyIndex = -1;

	public static bool lastDismissWasRecovery = false;

	/// <summary>
	/// Unity's bool test treats a destroyed object as missing, so the lookups search the scene
	/// again after the cached object is destroyed.
	/// </summary>
	private static OfferwallManagerTJ _instance = null;

	public static void NotifyInboxId(string inboxId)
	{
	}

	private void Awake()
	{
		// Keeps the object alive across scene loads, so later lookups still find it.
		DontDestroyOnLoad(gameObject);
	}

	public void SetInboxId(string inboxId)
	{
	}

	public bool IsSdkConnected()
	{
		return false;
	}

	void OnDestroy()
	{
		// The cache is cleared only when this object is the cached one, so destroying a second
		// copy leaves the cached instance intact.
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public static bool Exists()
	{
		if (!_instance)
		{
			_instance = FindObjectOfType(typeof (OfferwallManagerTJ)) as OfferwallManagerTJ;
		}

		if (_instance)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns null when no such object is in the scene. Exists runs the same lookup and reports
	/// the result as a bool.
	/// </summary>
	public static OfferwallManagerTJ Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof (OfferwallManagerTJ)) as OfferwallManagerTJ;
			}

			return _instance;
		}
	}

	public static void NotifyPayerSegment(bool isPayer)
	{
	}

	public void SetPayerSegment(bool isPayer)
	{
	}

	public void SetPayerStatus(bool isPayer)
	{
	}

	public bool CanShowCurrency(int index)
	{
		return true;
	}

	public bool IsCurrencyReady(int index)
	{
		return true;
	}

	public bool IsCurrencyEnabled(int index)
	{
		return true;
	}

	public bool IsContentAvailable(int index)
	{
		return false;
	}

	public bool Show(int index)
	{
		return false;
	}

	public bool IsContentShowing()
	{
		return false;
	}

	public bool IsVisible()
	{
		return false;
	}

	public static void SetUserIdentifier(string userId)
	{
	}

	public static void SetCustomParameter(string appContext)
	{
	}

	public static void SetExtraData(string ignoredUserId)
	{
	}

	public static void SetSdkKey(string ignoredUserId)
	{
	}

	public void SetPlacementName(string placementName)
	{
	}

	public void SetTrackingConsent(bool policyGranted, bool regionRestricted)
	{
	}

	public void SetAdsConsent(bool policyGranted, bool regionRestricted)
	{
	}

	public void SetDataConsent(bool policyGranted, bool regionRestricted)
	{
	}

	public bool IsEnabled()
	{
		return true;
	}

	public bool IsContentReady(int index)
	{
		return false;
	}

	public bool IsContentLoading(int index)
	{
		return false;
	}

	public bool IsAvailable()
	{
		return true;
	}

	public static bool IsRewardPending()
	{
		if (!_instance)
		{
			_instance = FindObjectOfType(typeof (OfferwallManagerTJ)) as OfferwallManagerTJ;
		}

		// Always returns false, although the lookup still runs and can fill the cache.
		return _instance && false;
	}

	public void ApplyPrivacy(bool policyGranted, bool regionRestricted)
	{
	}

	public void ApplyPrivacyRegionUnknown(bool regionRestricted)
	{
	}
}
