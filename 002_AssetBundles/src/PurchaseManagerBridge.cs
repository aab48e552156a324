/*
 * Keeps one scene-persistent bridge to the purchase manager, found lazily and cached in a static
 * field, and defines event-name strings for purchase, restore and backend-validation results.
 * Awake keeps the object alive across scene loads and activates the Unity purchase manager's
 * object. The static accessors search the scene only when the cache is empty or holds a destroyed
 * object.
 */
using UnityEngine;

public class PurchaseManagerBridge : MonoBehaviour {
	public PurchaseManagerUnity purchasingManagerUnity;
	public PurchaseManagerSteam purchasingManagerSteam;
	public PurchaseManagerXiaomi purchasingManagerXiaomi;

	public const string onPurchaseFailed ="OnPurchaseFailed";
	public const string onPurchaseSuccess = "OnPurchaseSuccess";
	public const string onRestorePurchasesZeroResult = "OnRestorePurchasesZeroResult";
	public const string onRestorePurchasesFailedInvalidPlatform = "OnRestorePurchasesFailedInvalidPlatform";
	public const string onRestorePurchasesFailedUnknown = "OnRestorePurchasesFailedUnknown";
	public const string onValidatePendingProcessed = "OnValidatePendingProcessed";
	public const string onPurchasingNotInitialized = "OnPurchasingNotInitialized";


    public const string onBackendValidateTransactionSuccess = "OnBackendValidateTransactionSuccess";
    public const string onBackendValidateTransactionFailed = "OnBackendValidateTransactionFailed";
    public const string onBackendValidateTransactionException = "OnBackendValidateTransactionException";

    public const string onNeedToShowConnectingAnimation = "OnNeedToShowConnectingAnimation";

    /// <summary>
    /// Awake does not set this; the first accessor call fills it. Unity's overloaded truth test
    /// treats a destroyed bridge as missing, so the next call searches again.
    /// </summary>
    private static PurchaseManagerBridge _instance;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        purchasingManagerUnity.gameObject.SetActive(true);

    }

    public static PurchaseManagerBridge GetInstance()
    {
		if (!_instance)
        {
            _instance = FindObjectOfType(typeof (PurchaseManagerBridge)) as PurchaseManagerBridge;
            if (!_instance)
                Debug.LogError("sto");
        }
        return _instance;
    }
    public static PurchaseManagerBridge Instance
    {
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof (PurchaseManagerBridge)) as PurchaseManagerBridge;
				if (!_instance)
					Debug.LogError("PurchaseManagerBridge.Instance() - there needs to be one active PurchaseManager script on a GameObject in your scene.");
			}

			return _instance;
        }
    }
    /// <summary>
    /// Both getters return the Unity manager field, so callers get the same object from either one.
    /// </summary>
    public IPurchaseManager GetPurchaseManager()
    {
        return purchasingManagerUnity;
    }

    public IPurchaseManager GetUnityPurchaseManager()
    {
		return purchasingManagerUnity;
    }

	private void OnDestroy()
	{
		// Only the cached bridge clears the cache, so destroying a duplicate leaves the live one
		// in place.
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private void OnEnable()
	{
	}

    /// <summary>
    /// Same lookup as GetInstance and Instance, but with its own log message; it returns null when
    /// no bridge exists.
    /// </summary>
    public static PurchaseManagerBridge GetInstanceOrFind()
    {
		if (!_instance)
        {
            _instance = FindObjectOfType(typeof (PurchaseManagerBridge)) as PurchaseManagerBridge;
            if (!_instance)
                Debug.LogError("OnStoryChoiceClick");
        }
        return _instance;
    }
}
