/*
 * Fills a fullscreen dialog that shows one story item: Initialize resolves the item's ID, looks up
 * its asset, and sets the localized title, sprite and animation. The button handler dispatches an
 * event, and OnDestroy drops the sprite reference.
 */
using UnityEngine;
using TMPro;

public class DialogItemShownFullscreenManager : MonoBehaviour
{
    public UnityEngine.UI.Image imageItem;
    public TextMeshProUGUI textAction;
    public TextMeshProUGUI textTitle;

    private void Start()
    {
    }

    public void Initialize(ShowItemCommand command, int index)
    {
        string storyItemId = command.Id8;
        // For a story whose body format version is 2 or above, the command's ID is mapped through
        // an alias before lookup.
        if (Account.Instance2.GetActiveStory2(-1).Body.GetFormatVersion() >= 2)
        {
            storyItemId = Account.Instance2.GetActiveStory2(-1).Body.ResolveItemAlias(command.Id8);
        }
        AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(storyItemId);
        if (null == assetStoryItem)
        {
            GameUtils.LogDebugIfOn("DialogItemShownFullscreenManager.Initialize() - storyItem is null.");
            // Without an asset, the dialog's title and image stay as they were.
            return;
        }
        // The title key is built from the index, so an index of 2 looks up "itemstitle2".
        textTitle.SetText(AssetLookup.LookupLocalizedText(assetStoryItem.id, "itemstitle" + index.ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);
        imageItem.sprite = assetStoryItem.sprite;
        imageItem.SetNativeSize();
        AssetLookup.ApplyStoryItemAnimation(imageItem, assetStoryItem);
    }

    private void OnDestroy()
    {
        imageItem.sprite = null;
    }

    public void OnButtonClick()
    {
        EventDispatcher.Instance.Dispatch("OnCollectableDialogShown", 0f);
    }
}
