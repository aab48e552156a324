/*
 * Toggles the account's Revision between 0 and 1 from two buttons, saving the account and showing
 * the matching indicator. A tap clears sfxMute so later taps are ignored until the delayed
 * UpdateThemesUI runs and sets it back to true.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupProfileThemeSettingsManager : MonoBehaviour
{
	public GameObject otherThemesBlock;

	public GameObject otherThemesOn;

	public GameObject otherThemesOff;

	/// <summary>
	/// True while taps are accepted; false from a tap until the delayed refresh.
	/// </summary>
	private bool sfxMute = true;

	public static string onPopupProfileThemeSettingsManagerClose = "OnPopupProfileThemeSettingsManagerClose";

	private void OnEnable()
	{
		this.sfxMute = true;
		this.UpdateThemesUI();
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		EventDispatcher.Instance.Dispatch(PopupProfileThemeSettingsManager.onPopupProfileThemeSettingsManagerClose, 0f);
		base.gameObject.SetActive(false);
	}

	private void UpdateThemesUI()
	{
		this.sfxMute = true;
		if (null != this.otherThemesBlock)
		{
			this.otherThemesBlock.SetActive(true);
		}
		// Any Revision other than 1, including 0, shows the Off indicator.
		if (Account.Instance2.Revision == 1)
		{
			this.otherThemesOn.SetActive(true);
			this.otherThemesOff.SetActive(false);
		}
		else
		{
			this.otherThemesOn.SetActive(false);
			this.otherThemesOff.SetActive(true);
		}
	}

	public void OnOtherThemesOnClick()
	{
		if (!this.sfxMute)
		{
			return;
		}
		this.sfxMute = false;
		Account.Instance2.Revision = 0;
		Account.Instance2.SaveAll();
		// Invoke finds the method by its string name, so renaming UpdateThemesUI breaks the
		// refresh without a compile error.
		base.Invoke("UpdateThemesUI", 0.1f);
	}

	public void OnOtherThemesOffClick()
	{
		if (!this.sfxMute)
		{
			return;
		}
		this.sfxMute = false;
		Account.Instance2.Revision = 1;
		Account.Instance2.SaveAll();
		base.Invoke("UpdateThemesUI", 0.1f);
	}
}
