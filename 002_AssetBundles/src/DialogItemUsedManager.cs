/*
 * Fills one dialog row from an action step's item id, then broadcasts an event when its button is
 * pressed. From story progress level 2 up, the id is first resolved through story progress. The
 * matching story item supplies a localized caption, a sprite shown at native size and an
 * animation. If no item matches, it logs and leaves the row unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogItemUsedManager : MonoBehaviour
{
	private void OnDestroy()
	{
		this.imageItem.sprite = null;
	}

	private void Start()
	{
	}

	public void Initialize(UseItemStep step, int index)
	{
		string text = step.Id5;
		if (Account.Instance2.GetActiveStory2(-1).Body.GetFormatVersion() >= 2)
		{
			text = Account.Instance2.GetActiveStory2(-1).Body.ResolveItemAlias(step.Id5);
		}
		AssetStoryItem assetStoryItem = AssetLookup.FindStoryItem(text);
		if (null == assetStoryItem)
		{
			GameUtils.LogDebugIfOn("DialogItemUsedManager.Initialize() - storyItem is null.");
			return;
		}
		// The caption key is "itemstitle" plus the index, so index 2 looks up "itemstitle2" under
		// the item's id in the selected language.
		this.textItem.SetText(AssetLookup.LookupLocalizedText(assetStoryItem.id, "itemstitle" + index.ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);
		this.imageItem.sprite = assetStoryItem.sprite;
		this.imageItem.SetNativeSize();
		AssetLookup.ApplyStoryItemAnimation(this.imageItem, assetStoryItem);
	}

	public void OnButtonClick()
	{
		// Listeners of this event decide what follows.
		EventDispatcher.Instance.Dispatch("OnCollectableDialogUsed", 0f);
	}

	public TextMeshProUGUI textTitle;

	public TextMeshProUGUI textAction;

	public TextMeshProUGUI textItem;

	public Image imageItem;
}
