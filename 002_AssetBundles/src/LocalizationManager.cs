/*
 * Shows a localized string in a Unity Text or, failing that, in every TextMeshProUGUI on this
 * object and its children, and rewrites it when the selected language changes. Awake caches the
 * components and fills them, and OnEnable subscribes to the language-change event and calls
 * ChangeLanguage again. The cached language makes that second call do nothing unless the language
 * changed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationManager : MonoBehaviour
{
	private Text text;

	private TextMeshProUGUI[] textMeshPro;

	public int stringIndex = -1;

	public string stringId = "";

	public ContentSource source;

	/// <summary>
	/// -1 matches no language value, so the first ChangeLanguage always writes.
	/// </summary>
	private int prevSelectedLanguage = -1;

	private void Awake()
	{
		Init();
	}

	private void OnEnable()
	{
		EventDispatcher.Instance.Subscribe("OnLanguageChange", ChangeLanguage);
		ChangeLanguage();
	}

	private void ChangeLanguage()
	{
		if ((int)LanguageManager.Instance.GetSelectedLanguage() == prevSelectedLanguage)
		{
			return;
		}
		// A Text component takes priority, and the TextMeshPro children are then ignored.
		if (null != text)
		{
			prevSelectedLanguage = (int)LanguageManager.Instance.GetSelectedLanguage();
			// stringIndex wins over stringId, and with -1 and an empty id nothing is written.
			if (stringIndex >= 0)
			{
				text.text = GetString(stringIndex);
			}
			else if (stringId.Length > 0)
			{
				text.text = GetString(stringId);
			}
		}
		else if (textMeshPro != null)
		{
			prevSelectedLanguage = (int)LanguageManager.Instance.GetSelectedLanguage();
			for (int i = 0; i < textMeshPro.Length; i++)
			{
				if (stringIndex >= 0)
				{
					textMeshPro[i].text = GetString(stringIndex);
				}
				else if (stringId.Length > 0)
				{
					textMeshPro[i].text = GetString(stringId);
				}
			}
		}
	}

	private void OnDisable()
	{
		if (!AppManager.isQuitting)
		{
			EventDispatcher.Instance.UnsubscribeC("OnLanguageChange", ChangeLanguage);
		}
	}

	private void OnApplicationQuit()
	{
		AppManager.isQuitting = true;
	}

	private void Init()
	{
		text = base.gameObject.GetComponent<Text>();
		textMeshPro = base.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
		ChangeLanguage();
	}

	private string GetString(int id)
	{
		string result = ((source == ContentSource.client) ? LocalizationManager2.Instance.GetLocalizedTextById(id) : AssetLookup.LookupLocalizedText(id, "", LanguageManager.Instance.GetSelectedLanguage()));
		return result;
	}

	private string GetString(string id)
	{
		string result = ((source == ContentSource.client) ? LocalizationManager2.Instance.GetLocalizedText(id) : AssetLookup.LookupLocalizedText(id, "getPurchasingBalance", LanguageManager.Instance.GetSelectedLanguage()));
		return result;
	}
}
