/*
 * Fills an item-found dialog from a story item asset and reports collection through a game event.
 * Initialize picks the item id, finds the asset, then sets a quantity-keyed title and the image's
 * sprite; with no asset it only logs.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogItemFoundManager : MonoBehaviour
{
	private void Start()
	{
	}

	public void Initialize(GiveItemStep item, int itemQty)
	{
		string text = item.Id12;
		if (Account.Instance2.GetActiveStory2(-1).Body.GetFormatVersion() >= 2)
		{
			text = Account.Instance2.GetActiveStory2(-1).Body.ResolveItemAlias(item.Id12);
		}
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(text);
		if (null == assetStoryItem)
		{
			GameUtils.LogDebugIfEnabled("DialogItemFoundManager.Initialize() - storyItem is null.");
			return;
		}
		// With itemQty 3 the key is "itemstitle3", so each quantity needs its own localized entry.
		this.textItem.SetText(AssetLookup.LookupLocalizedText(assetStoryItem.id, "itemstitle" + itemQty.ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);
		this.imageItem.sprite = assetStoryItem.sprite;
		this.imageItem.SetNativeSize();
		AssetLookup.ApplyStoryItemAnimation(this.imageItem, assetStoryItem);
	}

	private void OnDestroy()
	{
		this.imageItem.sprite = null;
	}

	public void OnButtonClick()
	{
		// Only dispatches the event; any response is left to its listeners.
		EventDispatcher.Instance.Dispatch("OnCollectableDialogCollect", 0f);
	}

	public DialogItemFoundManager()
	{
	}

	public TextMeshProUGUI textTitle;

	public TextMeshProUGUI textAction;

	public TextMeshProUGUI textItem;

	public Image imageItem;
}
