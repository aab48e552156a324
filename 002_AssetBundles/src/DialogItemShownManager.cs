/*
 * Fills a dialog that shows a story item: Initialize resolves the command's item id, looks up the
 * item asset, then sets its localized title, sprite and animation, and the button handler raises a
 * shown event.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DialogItemShownManager : MonoBehaviour
{
	public TextMeshProUGUI textTitle, textAction, textItem;
	public Image imageItem;

	void Start()
	{
	}

	public void Initialize(ShowItemCommand command, int index)
	{
		string itemId = command.Id8;

		// Stories at format version 2 or later map the command's id through an alias first, while
		// older ones use it directly.
		if (Account.Instance2.GetActiveStory2(-1).Body.GetFormatVersion() >= 2)
		{
			itemId = Account.Instance2.GetActiveStory2(-1).Body.ResolveItemAlias(command.Id8);
		}

		AssetStoryItem storyItem = AssetLookup.FindStoryItem(itemId);

		// An unknown id logs an error and returns, leaving the text and image unchanged.
		if (null == storyItem)
		{
			GameUtils.LogError2("DialogItemShownManager.Initialize() - storyItem is null.");
			return;
		}

		// The localization key joins "itemstitle" with index, so index 3 gives "itemstitle3".
		textItem.SetText(AssetLookup.LookupLocalizedText(storyItem.id, "itemstitle" + index.ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);

		imageItem.sprite = storyItem.sprite;
		imageItem.SetNativeSize();
		AssetLookup.ApplyStoryItemAnimation(imageItem, storyItem);
	}

	public void OnButtonClick()
	{
		EventDispatcher.Instance2.Raise("OnCollectableDialogShown", 0f);
	}

	void OnDestroy()
	{
		imageItem.sprite = null;
	}
}
