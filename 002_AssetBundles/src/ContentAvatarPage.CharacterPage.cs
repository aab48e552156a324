/*
 * Fills the profile screen's live-frame grid and its plain avatar grid, hooking every spawned tile
 * to one shared AvatarGridContext that carries the profile item for click handling. Which live
 * frames are listed depends on completed chapters, pass ownership and the profile's selection
 * state. The shortcut method sets a static flag and then fires the back and close buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ContentAvatarPage : MonoBehaviour
{
	public void ShowCharacterAvatarPage(LobbyStoryData config, ProfileItem2 profileItem2)
	{
		AvatarGridContext context = new AvatarGridContext();
		context.profileItem2 = profileItem2;
		this.allGridItems.Clear();
		Vector2 vector = profileItem2.CalculateViewportUpDownMargins(this.avatarScrollView);
		this.defaultAvatarTitle.SetActive(true);
		this.liveAvatarTitle.SetActive(true);
		// Candidate ids come from CollectCharacterIds, while the unlocked list starts as the
		// completed chapter ids.
		List<int> allLiveAvatarThemes = this.CollectLiveAvatarIdsFromStart();
		List<int> collection = Account.Instance2.CompletedChapterIds;
		PassProductInfo levelPassItemPurchased = EntryRegistry.FindEntryByKeyAlt(PassCategory.eventPass, true);
		// The flag stays true unless an eventPass entry is found with PassType 0, so having no
		// entry at all still counts as eligible.
		bool flag = true;
		if (levelPassItemPurchased != null && levelPassItemPurchased.PassType == 0)
		{
			flag = false;
		}
		if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsSelectionValid() || flag))
		{
			// Eligible profiles unlock every candidate, through a copy so later changes to either
			// list stay separate.
			collection = new List<int>(allLiveAvatarThemes);
		}
		if (collection.Count > 0)
		{
			this.liveAvatarsNotification.SetActive(false);
			this.contentGridAvatarFramesTransform.gameObject.SetActive(true);
			for (int i = 0; i < allLiveAvatarThemes.Count; i++)
			{
				int num = allLiveAvatarThemes[i];
				// A tile is made only for an unlocked id that has a live theme or a non-null
				// overlay sprite.
				if (collection.Contains(num) && (AssetLookup.HasLiveProfileTheme(num) || !(null == AssetsManager.Instance2.profileDataAsset.GetLiveProfileOverlaySprite(num))))
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.gridItem, this.contentGridAvatarFramesTransform);
					this.allGridItems.Add(gameObject.transform);
					gameObject.GetComponent<ContentGridItem>().SetContentLive(config, num, ContentCategory.Char, vector, this.allGridItems);
					gameObject.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
				}
			}
			// Moves the button behind the tiles spawned above, so it stays last in the grid.
			this.moreLiveAvatarsButton.transform.SetAsLastSibling();
			// The grid is rebuilt before its parent so the parent sizes itself from the updated
			// grid.
			LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentGridAvatarFramesTransform.GetComponent<RectTransform>());
			LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
		}
		else
		{
			this.liveAvatarsNotification.SetActive(true);
			// With no unlocked id, no live tiles are spawned and the thumbnail gets an
			// animator instead.
			ThemedFrameAnimator.CreateAndRegister(this.avatarImageThumb, 1);
		}
		foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.GetAvatarItems())
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(this.gridItem, this.contentGridAvatarTransform);
			this.allGridItems.Add(gameObject2.transform);
			gameObject2.GetComponent<ContentGridItem>().SetContent(config, sprite, ContentCategory.Avatar, vector, this.allGridItems);
			gameObject2.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentGridAvatarTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentGridAvatarTransform.parent.GetComponent<RectTransform>());
		profileItem2.UpdateHeaderStatus(ContentCategory.Char);
	}

	public void OnGetMoreLiveAvatarsClick()
	{
		// The flag is set first because Invoke runs the button handlers at once, and they may read
		// it.
		ContentAvatarPage.closeProfileAndOpenWheelOfFortune = true;
		this.backAvartarButton.onClick.Invoke();
		this.closeProfileButton.onClick.Invoke();
	}
}
