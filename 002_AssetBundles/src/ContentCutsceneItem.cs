/*
 * Fills one gallery row for a single anthology from a packed tuple, then keeps it current.
 * SetContent stores the tuple, fills the thumbnail, title and counts, and builds the nested
 * cutscene list only when the row starts unfolded. FoldToogleCutscenes builds that list lazily on
 * the first unfold, and it reports each fold change to the shared LobbyStoryData. The two public
 * update methods recompute or decrement the counts and then invoke the change callback held in the
 * tuple.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContentCutsceneItem : MonoBehaviour
{
	[SerializeField]
	private Image thumbImage;

	[SerializeField]
	private TextMeshProUGUI cutsceneCountText;

	[SerializeField]
	private TextMeshProUGUI anthologyTitleText;

	[SerializeField]
	private TextMeshProUGUI favCutsceneCountText;

	[SerializeField]
	private TextMeshProUGUI favCutsceneText;

	[SerializeField]
	private Transform cutsceneSmallItems;

	[SerializeField]
	private ContentCusceneSmallItem cutsceneSmallItemPrefab;

	[SerializeField]
	private Image dropButtonImage;

	[SerializeField]
	private Sprite[] dropSprites;

	private bool isFolded;

	private int favCount;

	/// <summary>
	/// Item1 is the anthology index, Item2 the cutscene count, Item3 the story data and Item4 to
	/// Item6 the handlers passed to each small item. Item7 runs after every count change,
	/// Rest.Item1 is the scroll viewport and Rest.Item2 is the starting fold state.
	/// </summary>
	private ValueTuple<int, int, LobbyStoryData, UnityAction<GameObject>, UnityAction<TextRecord, GameObject, GameObject>, UnityAction<TextRecord>, UnityAction, ValueTuple<RectTransform, bool>> contentData;

	/// <summary>
	/// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that order, so x
	/// holds the viewport's top world y and y holds its bottom world y.
	/// </summary>
	private Vector2 GetVerticalBounds(RectTransform viewport)
	{
		Vector3[] array = new Vector3[4];
		viewport.GetWorldCorners(array);
		Vector3 vector = array[0];
		return new Vector2(array[1].y, vector.y);
	}

	public void SetContent(ValueTuple<int, int, LobbyStoryData, UnityAction<GameObject>, UnityAction<TextRecord, GameObject, GameObject>, UnityAction<TextRecord>, UnityAction, ValueTuple<RectTransform, bool>> newContent)
	{
		this.contentData = newContent;
		this.thumbImage.sprite = AssetsManager.Instance2.profileDataLocalizedAsset.FindSpriteEndingWithIndex01(this.contentData.Item1);
		this.cutsceneCountText.text = this.contentData.Item2.ToString();
		this.anthologyTitleText.text = AssetLookup.LookupLocalizedText("anthology" + this.contentData.Item1.ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage());
		// Titles longer than 17 characters are cut to 15 plus "...", so a 20-character title ends
		// up as 18 characters.
		if (this.anthologyTitleText.text.Length > 17)
		{
			this.anthologyTitleText.text = this.anthologyTitleText.text.Substring(0, 15) + "...";
		}
		TextMeshProUGUI textMeshProUGUI = this.favCutsceneText;
		textMeshProUGUI.text += ":";
		this.UpdateFavCount(this.contentData.Item3);
		// A row that starts folded spawns no small items; they are created on its first unfold.
		this.isFolded = this.contentData.Rest.Item2;
		if (!this.isFolded)
		{
			this.dropButtonImage.sprite = this.dropSprites[0];
			this.cutsceneSmallItems.gameObject.SetActive(true);
			this.SpawnCutsceneSmallItems(this.contentData.Item3, this.contentData.Item4, this.contentData.Item5, this.contentData.Item6, this.contentData.Rest.Item1);
		}
		// The child container is rebuilt before the row, so the row's size already reflects the
		// new children in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(this.cutsceneSmallItems.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(base.transform.GetComponent<RectTransform>());
	}

	private void SpawnCutsceneSmallItems(LobbyStoryData storyData, UnityAction<GameObject> onItemAction, UnityAction<TextRecord, GameObject, GameObject> onItemOpen, UnityAction<TextRecord> onItemFavorite, RectTransform viewport)
	{
		Vector2 min = this.GetVerticalBounds(viewport);
		foreach (TextRecord textRecord in storyData.GetEntries())
		{
			// Only entries whose BaseIndex matches this anthology's index get a small item.
			if (textRecord.BaseIndex == this.contentData.Item1)
			{
				UnityEngine.Object.Instantiate<ContentCusceneSmallItem>(this.cutsceneSmallItemPrefab, this.cutsceneSmallItems).SetContent(textRecord, base.gameObject, storyData, onItemAction, onItemOpen, onItemFavorite, min);
			}
		}
	}

	public void UpdateFavCutsceneCount()
	{
		this.UpdateFavCount(this.contentData.Item3);
	}

	private void UpdateFavCount(LobbyStoryData storyData)
	{
		this.favCount = 0;
		// Each entry of this anthology counts once for every name in GetCutsceneNames equal to its
		// Header. For example, if 3 entries are present and 2 of their headers are listed, the
		// count is 2.
		foreach (TextRecord textRecord in storyData.GetEntries())
		{
			if (textRecord.BaseIndex == this.contentData.Item1)
			{
				foreach (string b in storyData.GetCutsceneNames())
				{
					if (b == textRecord.Header)
					{
						this.favCount++;
					}
				}
			}
		}
		this.favCutsceneCountText.text = this.favCount.ToString();
		// Every count change ends by invoking Item7.
		this.contentData.Item7();
	}

	public void UpdateCutsceneCountOnRemove()
	{
		// Only the stored copy inside the tuple is decremented, which keeps later SetContent-free
		// updates consistent.
		this.contentData.Item2--;
		this.cutsceneCountText.text = this.contentData.Item2.ToString();
		this.contentData.Item7();
	}

	public void FoldToogleCutscenes()
	{
		if (this.isFolded)
		{
			this.isFolded = false;
			// The children are spawned only when the container is empty, so repeated unfolds reuse
			// the existing small items instead of duplicating them.
			if (this.cutsceneSmallItems.childCount == 0)
			{
				this.dropButtonImage.sprite = this.dropSprites[0];
				this.cutsceneSmallItems.gameObject.SetActive(true);
				this.SpawnCutsceneSmallItems(this.contentData.Item3, this.contentData.Item4, this.contentData.Item5, this.contentData.Item6, this.contentData.Rest.Item1);
				this.contentData.Item3.HideStory(this.contentData.Item1);
			}
			else
			{
				this.dropButtonImage.sprite = this.dropSprites[0];
				this.cutsceneSmallItems.gameObject.SetActive(true);
				this.contentData.Item3.HideStory(this.contentData.Item1);
			}
		}
		else
		{
			this.isFolded = true;
			this.dropButtonImage.sprite = this.dropSprites[1];
			this.cutsceneSmallItems.gameObject.SetActive(false);
			// Folding calls AddLockedId with this anthology's index, while unfolding calls
			// HideStory with the same index.
			this.contentData.Item3.AddLockedId(this.contentData.Item1);
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(this.cutsceneSmallItems.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(base.transform.GetComponent<RectTransform>());
	}
}
