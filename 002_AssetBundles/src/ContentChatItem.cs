/*
 * Fills one chat entry, sizes it once through Unity's layout system, then fixes that size before
 * the base class gets the scroll view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContentChatItem : ContentScrollItemHider{

    [SerializeField]
    Image profileImage;
    [SerializeField]
    TextMeshProUGUI nameText;
    [SerializeField]
    TextMeshProUGUI bubbleText;

    public void SetContent(LobbyStoryData incomingGift, string nickname, string message, bool isContinuation, ScrollRect scrollRect)
    {
        if(!isContinuation)
        {
            // The portrait is looked up by the story data's title text, not by the nickname.
            profileImage.sprite = AssetsManager.Instance2.profileDataAsset.GetProfileSprite(incomingGift.GetTitleText());
            nameText.SetText(nickname, true);
        }
        

        bubbleText.text = message;
        // Rebuilds run innermost first, so each parent measures an already-sized child.
        LayoutRebuilder.ForceRebuildLayoutImmediate(bubbleText.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(containerToHide.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        // Turning these off after sizing keeps later layout passes from changing the measured
        // height.
        GetComponent<VerticalLayoutGroup>().enabled = false;
        GetComponent<ContentSizeFitter>().enabled = false;

        OnSetContent(scrollRect);
        LayoutHelper.ApplyAlignment(GetComponent<RectTransform>(), GridAlignment.MiddleCenter);
    }
}
