/*
 * Shows a popup whose body is a localized string picked by variant number, and remembers a link;
 * proceeding sends the device id, opens that link and hides the popup. Call Show first, since the
 * link starts empty.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class PopupOnlineResources : MonoBehaviour {

    /// <summary>
    /// Shared by all instances; used whenever Show gets a negative index.
    /// </summary>
    public static int textFlagDefault;

    public AnimatedPopupManager animatedPopupManager;

    public TextMeshProUGUI bodyText;

    private string url = "";

    public void Show(string targetUrl, int bodyIndex = -1) {
        url = targetUrl;
        gameObject.SetActive(true);
        if (bodyIndex < 0) {
            // For example, a default of 2 looks up the key onlineresourcesbody2.
            bodyText.text = LocalizationManager2.Instance.GetLocalizedText("onlineresourcesbody" + textFlagDefault.ToString());
        } else {
            bodyText.text = LocalizationManager2.Instance.GetLocalizedText("onlineresourcesbody" + bodyIndex.ToString());
        }
    }

    public void OnProceedClick() {
        MessageRelay.WriteMessage(Account.Instance2.DeviceId);
        Application.OpenURL(url);
        animatedPopupManager.Hide();
    }

    public void OnCloseClick() {
        animatedPopupManager.Hide();
    }

    public void OnCopyUIDClick() {
        OnProceedClick();
    }

    private void Start() {
    }
}
