/*
 * Sets its GameObject's visibility once, in Awake: shown only when showForStandalone is set and
 * the selected language matches activeLanguage.
 */
using UnityEngine;

public class ShowIfLanguageSelected : MonoBehaviour
{
	public LanguageCode activeLanguage;

	public bool showForIos;

	public bool showForAndroid;

	public bool showForStandalone;

	public int minDaysFromInstallDate;

	private void Start()
	{
    }

	private void Awake()
	{
		_ = showForIos;
		_ = showForAndroid;
		if (showForStandalone)
		{
			if (LanguageManager.Instance.GetSelectedLanguage() == activeLanguage)
			{
				base.gameObject.SetActive(true);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
		else
		{
			base.gameObject.SetActive(false);
		}
		// Runs after the language check, so a recent install hides the item even when the language
		// matches.
		if (Account.Instance2.GetDaysSinceInstall() < minDaysFromInstallDate)
		{
			base.gameObject.SetActive(false);
		}
	}
}
