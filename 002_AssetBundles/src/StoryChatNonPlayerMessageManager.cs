/*
 * Fills one bubble from a SaveRecord: Secondary and Label form the heading, Primary the text,
 * Tertiary the avatar and Detail an optional picture. Asset keys go through the save data's
 * ResolveAssetKey before AssetLookup. The picture step runs last because it can hide the text set
 * just before it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StoryChatNonPlayerMessageManager : MonoBehaviour
{
	public TMPro.TextMeshProUGUI title;
	public TMPro.TextMeshProUGUI body;
	public Image icon;

	public Image bubble;
	public VerticalLayoutGroup bubbleVerticalLayout;
	public Image img;
	/// <summary>
	/// Copied onto bubbleVerticalLayout only when a picture is shown.
	/// </summary>
	public RectOffset imgPaddingForBubbleVerticalLayout;

	void OnDestroy()
	{
		icon.sprite = null;
	}

	public void Initialize(SaveRecord record, ChatMetaStep message, StorySaveData saveData)
	{
		// With names hidden, no timestamp shows even if ShowTimestamps is set.
		if (message.ShowNames)
		{
			string _title = StoryVariables.ResolvePercentVariables(record.Secondary);
			if (message.ShowTimestamps)
			{
				_title += (", " + record.Label);
			}

			title.text = _title;
			title.SetText(_title, true);
		}
		else
		{
			title.gameObject.SetActive(false);
		}

		body.text = StoryVariables.ResolvePercentVariables(record.Primary);
		body.SetText(StoryVariables.ResolvePercentVariables(record.Primary), true);

		// A missing avatar deactivates the icon.
		AssetStoryItem asset = AssetLookup.FindStoryItem(saveData.Body.ResolveItemAlias(record.Tertiary));
		if (null != asset)
		{
			icon.sprite = asset.sprite;
			icon.SetNativeSize();
		}
		else
		{
			icon.gameObject.SetActive(false);
		}

		// Only the picture step is guarded; its errors are logged and earlier steps stay as set.
		try
		{
			// Empty Detail or no img leaves the text bubble unchanged.
			if (record.Detail.Length > 0 && null != img)
			{
				asset = AssetLookup.FindStoryItem(saveData.Body.ResolveItemAlias(record.Detail));
				if (null != asset)
				{
					if (null != bubbleVerticalLayout)
					{
						bubbleVerticalLayout.padding.left = imgPaddingForBubbleVerticalLayout.left;
						bubbleVerticalLayout.padding.right = imgPaddingForBubbleVerticalLayout.right;
						bubbleVerticalLayout.padding.top = imgPaddingForBubbleVerticalLayout.top;
						bubbleVerticalLayout.padding.bottom = imgPaddingForBubbleVerticalLayout.bottom;
					}
					img.gameObject.SetActive(true);
					img.sprite = asset.sprite;
					img.SetNativeSize();
					body.gameObject.SetActive(false);
				}
				else
				{
					img.gameObject.SetActive(false);
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	void Start()
	{

	}

	private void Awake() { }
}
