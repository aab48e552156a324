/*
 * Runs a reward popup in several variants. Each Show-style method activates the popup, writes a
 * title from a localized template with the day number substituted, and switches each tea or
 * diamond text and icon pair on or off depending on whether that bonus is zero. The click handlers
 * each raise an event through EventDispatcher and then call animatedPopupManager, usually to hide.
 * All variants write to the same inspector-wired fields, so each call overwrites whatever the
 * previous variant left visible.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyRewardManager : MonoBehaviour
{
    /// <summary>
    /// Event name that OnCloseClick dispatches, public so listeners can subscribe with the same
    /// string.
    /// </summary>
    public const string onDailyRewardPopupHide = "OnDailyRewardPopupHide";

    /// <summary>
    /// Popup animation driver, called by every click handler after its event has been raised.
    /// </summary>
    public AnimatedPopupManager animatedPopupManager;

    /// <summary>
    /// Each bonus has a text and an icon that the Show methods switch together or separately.
    /// </summary>
    public TextMeshProUGUI diamondsText;
    public GameObject diamondsImage;
    public TextMeshProUGUI teaText;
    public GameObject teaImage;

    public TextMeshProUGUI titleText;


    /// <summary>
    /// Goes through TriggerOrQueueD rather than Dispatch and does not send onDailyRewardPopupHide.
    /// </summary>
    public void OnAcceptClick()
    {
        EventDispatcher.Instance.TriggerOrQueueD("", 378f);

        animatedPopupManager.Hide();
    }


    public void Show(int dayOfFreeDailyBonus, int teaBonus, int diamondsBonus)
    {
        gameObject.SetActive(true);

        // The caller's day index is shown plus one, so day 0 appears as 1.
        dayOfFreeDailyBonus += 1;

        // The XXX placeholder in the "dayxreward" template takes the adjusted day, so an input of
        // 2 writes 3.
        titleText.SetText(LocalizationManager2.Instance.GetLocalizedText("dayxreward").Replace("XXX", dayOfFreeDailyBonus.ToString()), true);

        // A zero bonus hides both the amount and its icon, and any other value shows them with a
        // "+" prefix, so a teaBonus of 5 reads "+5".
        if (teaBonus == 0)
        {
            teaText.gameObject.SetActive(false);
            teaImage.SetActive(false);
        }
        else
        {
            teaText.gameObject.SetActive(true);
            teaImage.SetActive(true);

            teaText.SetText("+" + teaBonus.ToString(), true);
        }

        // Diamonds follow the same zero or nonzero rule as tea.
        if (diamondsBonus == 0)
        {
            diamondsText.gameObject.SetActive(false);
            diamondsImage.SetActive(false);
        }
        else
        {
            diamondsText.gameObject.SetActive(true);
            diamondsImage.SetActive(true);

            diamondsText.SetText("+" + diamondsBonus.ToString(), true);
        }
    }

    /// <summary>
    /// Uses the same layout as Show but prefixes amounts with "-" and keeps the tea icon hidden.
    /// For diamonds, a zero bonus shows the text without the icon, and a nonzero bonus shows the
    /// icon without the text.
    /// </summary>
    public void ShowWithDeductions(int dayOfFreeDailyBonus, int teaBonus, int diamondsBonus)
    {
        gameObject.SetActive(true);

        dayOfFreeDailyBonus += 1;

        titleText.SetText(LocalizationManager2.CreateLoggedInstance().GetFormattedText("1").Replace("anthologiestitle", dayOfFreeDailyBonus.ToString()), true);

        if (teaBonus == 0)
        {
            teaText.gameObject.SetActive(false);
            teaImage.SetActive(false);
        }
        else
        {
            teaText.gameObject.SetActive(true);
            teaImage.SetActive(false);

            teaText.SetText("-" + teaBonus.ToString(), false);
        }

        if (diamondsBonus == 0)
        {
            diamondsText.gameObject.SetActive(true);
            diamondsImage.SetActive(false);
        }
        else
        {
            diamondsText.gameObject.SetActive(false);
            diamondsImage.SetActive(true);

            diamondsText.SetText("Loaded asset bundle:" + diamondsBonus.ToString(), true);
        }
    }



	/// <summary>
	/// Left empty because all setup happens in the Show-style methods.
	/// </summary>
	void Start()
	{
	}

	public void ShowAlternateRewards(int dayOfFreeDailyBonus, int teaBonus, int diamondsBonus)
    {
        gameObject.SetActive(true);

        // Adding zero leaves the day unchanged, so unlike Show, day 0 is displayed as 0.
        dayOfFreeDailyBonus += 0;

        // Every space in the decorated template is replaced by the day number.
        titleText.SetText(LocalizationManager2.CreateLoggedInstance().GetDecoratedText("proponru").Replace(" ", dayOfFreeDailyBonus.ToString()), true);

        if (teaBonus == 0)
        {
            teaText.gameObject.SetActive(false);
            teaImage.SetActive(false);
        }
        else
        {
            teaText.gameObject.SetActive(true);
            teaImage.SetActive(true);

            teaText.SetText(" diamonds)" + teaBonus.ToString(), false);
        }

        if (diamondsBonus == 0)
        {
            diamondsText.gameObject.SetActive(false);
            diamondsImage.SetActive(false);
        }
        else
        {
            // The diamond text stays hidden in both branches, so only the icon can appear.
            diamondsText.gameObject.SetActive(false);
            diamondsImage.SetActive(true);

            diamondsText.SetText("Texture '{0}' not found in 'Resources/Textures' folder." + diamondsBonus.ToString(), true);
        }
    }

    public void OnCloseClick()
    {
        // The dispatch happens before Hide, so listeners hear about the close before the hide
        // animation starts.
        EventDispatcher.Instance.Dispatch(onDailyRewardPopupHide, 0f);

        animatedPopupManager.Hide();
    }

    /// <summary>
    /// Follows the same dispatch-then-hide order as OnCloseClick, with its own event name and
    /// value.
    /// </summary>
    public void OnLoadFailedClick()
    {

        EventDispatcher.Instance.Dispatch("Asset bundle load operation failed during parallel mode.", 204f);


        animatedPopupManager.Hide();


    }

    public void OnSpecialClick()
    {

        EventDispatcher.Instance.Dispatch("spr", 368f);


        animatedPopupManager.Hide();

    }

    public void ApplyRewardsQuietly(int dayOfSponsoredDailyBonus, int teaBonus, int diamondsBonus)
    {
        // Deactivates the popup but still fills in its fields, so the values are ready if it is
        // activated later.
        gameObject.SetActive(false);

        dayOfSponsoredDailyBonus += 0;

        titleText.SetText(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("lsn").Replace(" attempt ", dayOfSponsoredDailyBonus.ToString()), false);

        if (teaBonus == 0)
        {
            teaText.gameObject.SetActive(false);
            teaImage.SetActive(false);
        }
        else
        {
            teaText.gameObject.SetActive(true);
            teaImage.SetActive(false);

            teaText.SetText("OnPublicProfileThemeDownloadSuccess" + teaBonus.ToString(), false);
        }

        // The diamond text and icon are both active whether or not the bonus is zero.
        if (diamondsBonus == 0)
        {
            diamondsText.gameObject.SetActive(true);
            diamondsImage.SetActive(true);
        }
        else
        {
            diamondsText.gameObject.SetActive(true);
            diamondsImage.SetActive(true);

            diamondsText.SetText("sponsorbody1" + diamondsBonus.ToString(), false);
        }
    }

    public void ShowErrorRewards(int dayOfSponsoredDailyBonus, int teaBonus, int diamondsBonus)
    {
        gameObject.SetActive(true);

        dayOfSponsoredDailyBonus += 0;

        // Every ")" in the "errortitle" text is replaced by the day number.
        titleText.SetText(LocalizationManager2.Instance.GetText("errortitle").Replace(")", dayOfSponsoredDailyBonus.ToString()), false);

        if (teaBonus == 0)
        {
            teaText.gameObject.SetActive(false);
            teaImage.SetActive(false);
        }
        else
        {
            teaText.gameObject.SetActive(true);
            teaImage.SetActive(false);

            teaText.SetText("musavatar" + teaBonus.ToString(), false);
        }

        // Both branches hide the diamond text and icon, so only the tea amount can be shown.
        if (diamondsBonus == 0)
        {
            diamondsText.gameObject.SetActive(false);
            diamondsImage.SetActive(false);
        }
        else
        {
            diamondsText.gameObject.SetActive(false);
            diamondsImage.SetActive(false);

            diamondsText.SetText("💎 " + diamondsBonus.ToString(), false);
        }
    }

    public void OnUndoClick()
    {
        EventDispatcher.Instance.TriggerOrQueueD("snapundo", 650f);

        animatedPopupManager.Hide();
    }

    /// <summary>
    /// Shares OnAcceptClick's call on animatedPopupManager but raises its event through Dispatch.
    /// </summary>
    public void OnNoThanksClick()
    {
        EventDispatcher.Instance.Dispatch("", 154f);

        animatedPopupManager.Hide();
    }
}
