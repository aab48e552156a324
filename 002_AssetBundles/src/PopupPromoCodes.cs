/*
 * The promo code entry popup. Show opens it with an empty field; when editing ends without being
 * cancelled, OnEndEdit sends the typed text under OnPopupPromoCodesReadInputEndEdit, which
 * PromoCodesManager reads through EventDispatcher.GetStringData, and closes the popup. A cancelled
 * edit or OnCloseClick only closes it.
 */
using UnityEngine;
using TMPro;

public class PopupPromoCodes : MonoBehaviour
{
    public const string onPopupPromoCodesReadInputEndEdit = "OnPopupPromoCodesReadInputEndEdit";

    public TextMeshProUGUI textInput;
    public TMP_InputField inputField;
    public AnimatedPopupManager animatedPopupManager;

    public void Show()
    {
        base.gameObject.SetActive(true);
        textInput.SetText("", true);
        inputField.text = "";
        inputField.ActivateInputField();
    }

    public void OnEndEdit()
    {
        if (!inputField.wasCanceled)
        {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.Dispatch(onPopupPromoCodesReadInputEndEdit, textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        OnCloseClick();
    }

    public void OnCloseClick()
    {
        inputField.DeactivateInputField(false);
        animatedPopupManager.Hide();
    }
}
