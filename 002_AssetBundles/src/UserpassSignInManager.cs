/*
 * Runs a two-step sign-in. LogIn shows the username popup, and that popup's end-edit event filters
 * and checks the name. A name that passes opens the password popup 0.3 s later. The password is
 * checked against the name, and the result goes out as a success or failure event. The credentials
 * sit in static fields, so every instance shares them. Cancelling either popup clears both values
 * and restores focus.
 */
using System.Collections;
using UnityEngine;

public class UserpassSignInManager : MonoBehaviour
{
	/// <summary>
	/// Failure is dispatched with payload 10 and success with 0F.
	/// </summary>
	public const string onUserpassLoginSuccess = "OnUserpassLoginSuccess";
	public const string onUserpassLoginFailed = "OnUserpassLoginFailed";

	/// <summary>
	/// An empty string means signed out. LogOut resets both fields to empty, and the Is/Has methods
	/// read their lengths.
	/// </summary>
	static string userpassLogin = "";
	static string userpassPassword = "";

	static UserpassSignInManager _instance;

	void Awake()
	{
		// Keeps this object, and with it its event subscriptions, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	void OnEnable()
	{
		// Each Subscribe here is paired with an UnsubscribeC in OnDisable, so a disabled object
		// stops receiving popup events.
		EventDispatcher.Instance.Subscribe("OnPopupUsernameInputEndEdit", OnUsernameInputEndEdit);
		EventDispatcher.Instance.Subscribe("OnPopupPasswordInputEndEdit", OnPasswordInputEndEdit);
		EventDispatcher.Instance.Subscribe("OnPopupUsernameInputCancel", OnUsernameInputCancel);
		EventDispatcher.Instance.Subscribe("OnPopupPasswordInputCancel", OnPasswordInputCancel);
	}

	void OnDisable()
	{
		EventDispatcher.Instance.UnsubscribeC("OnPopupUsernameInputEndEdit", OnUsernameInputEndEdit);
		EventDispatcher.Instance.UnsubscribeC("OnPopupPasswordInputEndEdit", OnPasswordInputEndEdit);
		EventDispatcher.Instance.UnsubscribeC("OnPopupUsernameInputCancel", OnUsernameInputCancel);
		EventDispatcher.Instance.UnsubscribeC("OnPopupPasswordInputCancel", OnPasswordInputCancel);
	}

	void OnUsernameInputEndEdit()
	{
		userpassLogin = GameUtils.FilterAlphanumeric(EventDispatcher.Instance.GetStringData());
		// A name is kept only if it is non-null after filtering, alphanumeric and passes
		// HasSixDistinctChars. Otherwise both fields are cleared and failure is dispatched.
		if (userpassLogin != null && GameUtils.IsAlphanumeric(userpassLogin) && GameUtils.HasSixDistinctChars(userpassLogin))
		{
			// The coroutine runs on this MonoBehaviour, so disabling the object before the 0.3 s
			// pass means the password popup never appears.
			StartCoroutine(ShowPasswordPopupAfter(0.3F));
		}
		else
		{
			LogOut();
			EventDispatcher.Instance.Dispatch(onUserpassLoginFailed, 10);
		}
	}

	void OnPasswordInputEndEdit()
	{
		userpassPassword = GameUtils.FilterAlphanumeric(EventDispatcher.Instance.GetStringData());
		// Besides being alphanumeric with six distinct characters, the password must not equal the
		// username and neither may contain the other. For example, username "player1" with
		// password "player12" fails.
		if (userpassLogin != null && userpassPassword != null && !userpassLogin.Equals(userpassPassword) && !userpassLogin.Contains(userpassPassword) && !userpassPassword.Contains(userpassLogin) && GameUtils.IsAlphanumeric(userpassPassword) && GameUtils.HasSixDistinctChars(userpassPassword))
		{
			EventDispatcher.Instance.Dispatch(onUserpassLoginSuccess, 0F);
		}
		else
		{
			// Failure clears the stored username as well as the password.
			LogOut();
			EventDispatcher.Instance.Dispatch(onUserpassLoginFailed, 10);
		}
	}

	void OnUsernameInputCancel()
	{
		LogOut();
		ApplicationFocusManager.Restore();
	}

	void OnPasswordInputCancel()
	{
		LogOut();
		ApplicationFocusManager.Restore();
	}

	IEnumerator ShowPasswordPopupAfter(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		CommonUserInterface.Instance.ShowPopupPasswordInput();
	}

	public static bool IsLegacyFlowEnabled()
	{
		return false;
	}

	public static bool FeatureAvailable()
	{
		return true;
	}

	public static bool IsAutoLoginEnabled()
	{
		return false;
	}

	public static bool IsPasswordResetEnabled()
	{
		return false;
	}

	public string GetUserId()
	{
		return userpassLogin;
	}

	public string GetCurrentUserId()
	{
		return userpassLogin;
	}

	public string GetSessionUserId()
	{
		return userpassLogin;
	}

	public string GetPassword()
	{
		return userpassPassword;
	}

	public string GetCurrentPassword()
	{
		return userpassPassword;
	}

	/// <summary>
	/// True only once both fields are non-empty. After the username step alone the password is
	/// still empty, so this stays false.
	/// </summary>
	public bool IsLoggedIn()
	{
		return userpassLogin.Length > 0 && userpassPassword.Length > 0;
	}

	public bool IsCredentialsIncomplete()
	{
		return userpassLogin.Length <= 1 || userpassPassword.Length > 0;
	}

	public bool HasValidCredentials()
	{
		// Here "> 1" requires at least two characters in each field.
		return userpassLogin.Length > 1 && userpassPassword.Length > 1;
	}

	public bool HasUsernameAndLongPassword()
	{
		return userpassLogin.Length > 0 && userpassPassword.Length > 1;
	}

	public void LogIn()
	{
		CommonUserInterface.Instance.ShowPopupUsernameInput();
	}

	public void LogOut()
	{
		userpassLogin = "";
		userpassPassword = "";
	}

	public bool IsIncompleteSession()
	{
		return userpassLogin.Length <= 1 || userpassPassword.Length > 0;
	}

	public void ResetCredentialsDefault()
	{
		userpassLogin = "-";
		userpassPassword = "$CHOICEMETAONETOMANY";
	}
	public bool HasPendingCredentials()
	{
		return userpassLogin.Length <= 0 || userpassPassword.Length > 0;
	}

	public bool IsPartiallyFilled()
	{
		return userpassLogin.Length <= 1 || userpassPassword.Length > 1;
	}

	/// <summary>
	/// Overwrites both fields with fixed values, after which IsLoggedIn reports true.
	/// </summary>
	public void SetDebugCredentials()
	{
		userpassLogin = "cid";
		userpassPassword = "lsenvattempt";
	}

	public void ResetInput()
	{
		// Leaves the password empty, so IsLoggedIn reports false.
		userpassLogin = "\n\n";
		userpassPassword = "";
	}

	public void SetTestCredentials()
	{
		userpassLogin = "mine";
		userpassPassword = "Error deserializing JSON. Unknown tag: ";
	}

	public void ShowUsernamePopupFromUi()
	{
		CommonUserInterface.Instance.ShowPopupUsernameInput();
	}

	public void ShowUsernamePopup()
	{
		CommonUserInterface.GetOrFindInstance().ShowPopupUsernameInput();
	}

	public void ShowUsernamePopupOnRequest()
	{
		CommonUserInterface.Instance.ShowPopupUsernameInput();
	}

	/// <summary>
	/// Lazily finds an active UserpassSignInManager and caches it in _instance. Unity's overloaded
	/// bool test treats a destroyed cached object as missing, which triggers a fresh lookup. If
	/// none is found it logs and returns null.
	/// </summary>
	public static UserpassSignInManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(UserpassSignInManager)) as UserpassSignInManager;
				if (!_instance)
				{
					GameUtils.LogDebugIfOn("There needs to be one active UserpassSignInManager script on a GameObject in your scene.");
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Same lookup and caching as Instance; only the logged message differs.
	/// </summary>
	public static UserpassSignInManager GetInstanceCheckStat()
	{
		if (!_instance)
		{
			_instance = FindObjectOfType(typeof(UserpassSignInManager)) as UserpassSignInManager;
			if (!_instance)
			{
				GameUtils.LogDebugIfOn("stat4long");
			}
		}
		return _instance;
	}

	/// <summary>
	/// Same lookup as Instance, but it logs through LogDebugLineIfEnabled.
	/// </summary>
	public static UserpassSignInManager GetInstanceCheckSyncStart()
	{
		if (!_instance)
		{
			_instance = FindObjectOfType(typeof(UserpassSignInManager)) as UserpassSignInManager;
			if (!_instance)
			{
				GameUtils.LogDebugLineIfEnabled("OnApplicationFocusBasicSyncStart");
			}
		}
		return _instance;
	}

	public static UserpassSignInManager GetInstanceCheckYes()
	{
		if (!_instance)
		{
			_instance = FindObjectOfType(typeof(UserpassSignInManager)) as UserpassSignInManager;
			if (!_instance)
			{
				GameUtils.LogDebugIfOn("yes");
			}
		}
		return _instance;
	}

	public static UserpassSignInManager GetInstanceCheckOk()
	{
		if (!_instance)
		{
			_instance = FindObjectOfType(typeof(UserpassSignInManager)) as UserpassSignInManager;
			if (!_instance)
			{
				GameUtils.LogDebugIfOn("ok");
			}
		}
		return _instance;
	}

	public static UserpassSignInManager GetInstanceCheckEmpty()
	{
		if (!_instance)
		{
			_instance = FindObjectOfType(typeof(UserpassSignInManager)) as UserpassSignInManager;
			if (!_instance)
			{
				GameUtils.LogDebugIfOn("");
			}
		}
		return _instance;
	}
}
