/*
 * Shows a returning player's reward as two counters, tea and diamonds, each shown as a
 * plus-prefixed amount beside its icon, or hidden with it when zero; closing announces the hide,
 * then animates the popup away.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class PopupReturnRewardManager : MonoBehaviour
{
	public const string onReturnRewardPopupHide = "OnReturnRewardPopupHide";

    public AnimatedPopupManager animatedPopupManager;

    public TextMeshProUGUI diamondsText;
    public GameObject diamondsImage;

    public TextMeshProUGUI teaText;
    public GameObject teaImage;


    private void Start()
    {
    }

	/// <summary>
	/// Each amount turns its text and icon on or off together, so for tea 5 and diamonds 0 only
	/// "+5" and the tea icon stay visible.
	/// </summary>
	public void Show(int aTeaToAdd, int aDiamondsToAdd)
	{
        gameObject.SetActive(true);

        if (aTeaToAdd == 0)
        {
            teaText.gameObject.SetActive(false);
            teaImage.SetActive(false);
        }
        else
        {
            teaText.gameObject.SetActive(true);
            teaImage.SetActive(true);
            teaText.SetText("+" + aTeaToAdd, true);
        }

        if (aDiamondsToAdd == 0)
        {
            diamondsText.gameObject.SetActive(false);
            diamondsImage.SetActive(false);
        }
        else
        {
            diamondsText.gameObject.SetActive(true);
            diamondsImage.SetActive(true);
            diamondsText.SetText("+" + aDiamondsToAdd, true);
        }
    }

    public void OnCloseClick()
    {
		// Listeners of this event name receive 0f as payload before the hide animation starts.
		EventDispatcher.Instance.Dispatch(onReturnRewardPopupHide, 0f);

		animatedPopupManager.Hide();
	}

    public PopupReturnRewardManager()
    {
    }
}
