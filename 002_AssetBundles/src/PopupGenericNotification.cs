/*
 * Fills a notice popup's logo, title, body and button text, either from caller-supplied strings or
 * from localized update-welcome text, and stores a callback string for the proceed button. Each
 * Show call activates the object and overwrites that string. OnProceedClick dispatches it through
 * EventDispatcher and then hides the popup through the AnimatedPopupManager. OnCloseClick only
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupGenericNotification : MonoBehaviour
{
    public AnimatedPopupManager animatedPopupManager;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI bodyText;
    public TextMeshProUGUI buttonText;
    public Image logoImage;
    public GameObject heartsObject;

    /// <summary>
    /// An empty value means proceed dispatches nothing.
    /// </summary>
    private string m_editCallbackData = "";

    public void ShowGenericNotification(Sprite logo, string title, string body, string button, string callbackData, int fontSize = 28)
    {
        gameObject.SetActive(true);

        m_editCallbackData = callbackData;

        if (null != logo)
        {
            logoImage.gameObject.SetActive(true);
            logoImage.sprite = logo;
            // Resizes the image to the sprite's own pixel size, so each logo keeps its own
            // dimensions.
            logoImage.SetNativeSize();
        }
        else
        {
            logoImage.sprite = null;
            logoImage.gameObject.SetActive(false);
        }

        titleText.SetText(title, true);
        titleText.text = title;

        bodyText.SetText(body, true);
        bodyText.text = body;
        bodyText.fontSize = fontSize;

        buttonText.SetText(button, true);
        buttonText.text = button;

        // The hearts object is shown only by the update-welcome variant.
        heartsObject.SetActive(false);
    }

    public void ShowUpdateWelcomeNotification(AssetLobbyData updateWelcomeData, string button, string callbackData, int fontSize = 28)
    {
        gameObject.SetActive(true);

        m_editCallbackData = callbackData;

        if (null != updateWelcomeData && null != updateWelcomeData.updateWelcomeSprite)
        {
            logoImage.gameObject.SetActive(true);
            logoImage.sprite = updateWelcomeData.updateWelcomeSprite;
            logoImage.SetNativeSize();
        }
        else
        {
            logoImage.sprite = null;
            logoImage.gameObject.SetActive(false);
        }

        // Keys are built as "update" + id + "title" or "body" in the "misc" table, so id 12 gives
        // "update12title" and "update12body".
        if (null != updateWelcomeData)
        {
            titleText.SetText(AssetLookup.LookupLocalizedText("update" + updateWelcomeData.updateWelcomeId + "title", "misc", LanguageManager.Instance.GetSelectedLanguage()), true);
            titleText.text = AssetLookup.LookupLocalizedText("update" + updateWelcomeData.updateWelcomeId + "title", "misc", LanguageManager.Instance.GetSelectedLanguage());

            bodyText.SetText(AssetLookup.LookupLocalizedText("update" + updateWelcomeData.updateWelcomeId + "body", "misc", LanguageManager.Instance.GetSelectedLanguage()), true);
            bodyText.text = AssetLookup.LookupLocalizedText("update" + updateWelcomeData.updateWelcomeId + "body", "misc", LanguageManager.Instance.GetSelectedLanguage());
        }
        else
        {
            titleText.SetText("", true);
            titleText.text = "";

            bodyText.SetText("", true);
            bodyText.text = "";
        }
        bodyText.fontSize = fontSize;

        buttonText.SetText(button, true);
        buttonText.text = button;

        heartsObject.SetActive(true);
    }

    public void OnCloseClick()
    {
        animatedPopupManager.Hide();
    }

    public void OnProceedClick()
    {
        if (!string.IsNullOrEmpty(m_editCallbackData))
        {
            EventDispatcher.Instance.Dispatch(m_editCallbackData, 0f);
        }

        // Hiding happens whether or not anything was dispatched.
        animatedPopupManager.Hide();

        // Cleared after use, so another proceed press without a new Show call dispatches nothing.
        m_editCallbackData = "";
    }

    private void OnDisable()
    {
        // Releases the sprite whenever the popup is disabled; the next Show call assigns a sprite
        // again or leaves the logo hidden.
        logoImage.sprite = null;
    }

    private void Start()
    {

    }
}
