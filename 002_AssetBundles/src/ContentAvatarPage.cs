/*
 * Builds the list of live avatar theme ids the profile screen can offer, and closes the profile
 * with or without a request to open the prize wheel. Ids come from two data assets and are then
 * trimmed by the lobby's released maximum. The close methods set the static flag first and then
 * click the back and close buttons, so any listener on those buttons sees the new value. The
 * thumbnail reset helpers clear the same image in the same steps and differ only in which
 * ThemedFrameAnimator removal they call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ContentAvatarPage : MonoBehaviour
{
	public Transform contentGridAvatarTransform;
	public Transform contentGridAvatarFramesTransform;
	public Transform avatarScrollView;

	[SerializeField] private Image avatarImageThumb;



	[SerializeField] private GameObject liveAvatarTitle;
	[SerializeField] private GameObject liveAvatarsNotification;
	[SerializeField] private GameObject defaultAvatarTitle;

	[SerializeField] private GameObject gridItem;

	[SerializeField] private List<Transform> allGridItems;
	[SerializeField] private Button moreLiveAvatarsButton;
	[SerializeField] private Button backAvartarButton;
	[SerializeField] private Button closeProfileButton;
	/// <summary>
	/// Static, so one value is shared by every instance and can still be read after this page
	/// closes.
	/// </summary>
	public static bool closeProfileAndOpenWheelOfFortune;

	public void ResetAndCloseProfile()
	{
		closeProfileAndOpenWheelOfFortune = false;
		backAvartarButton.onClick.Invoke();
		closeProfileButton.onClick.Invoke();
	}

	/// <summary>
	/// Maintenance ids, when present, come first; live ids are added only if not already listed.
	/// The result is sorted ascending. If anything throws, the exception is logged and the list
	/// built so far is returned.
	/// </summary>
	private List<int> CollectLiveAvatarIdsFromStart()
	{
		List<int> retList = new List<int>();
		try
		{
			if (null != AssetsManager.Instance2.profileDataAsset6 && AssetsManager.Instance2.profileDataAsset6.IsOnLiveStreamingMaintenance())
			{
				retList = AssetsManager.Instance2.profileDataAsset6.GetMainetenceLiveAvatarThemes();
			}
			var allLiveIndexes = AssetsManager.Instance2.profileDataAsset.GetLiveProfileAvatarThemes();
			for (var i = 0; i < allLiveIndexes.Count; i++)
			{
				var item = allLiveIndexes[i];
				if (null == item)
					continue;
				if (retList.Contains(item.index))
					continue;

				retList.Add(item.index);
			}
			// Example: gathered ids 9, 2, 5 are sorted to 2, 5, 9.
			retList.Sort();
			

			// Stays -1 when there is no lobby asset, which disables the cap below.
			var max_live_profileAvartarId = -1;

			var liveProfileStates = new List<int>();

			if (null != AssetsManager.Instance2.lobbyDataAsset)
			{
				max_live_profileAvartarId = AssetsManager.Instance2.lobbyDataAsset.maxLiveProfileThemeId;
				liveProfileStates = AssetsManager.Instance2.lobbyDataAsset.GetLiveProfileThemeState();
			}
			bool debuger = false;
													
			// Walks backwards so RemoveAt does not shift entries that have not been checked yet.
			// Example: with a maximum of 6, the list 2, 5, 9 becomes 2, 5.
			for (int i = retList.Count - 1; i >= 0; i--)
			{
				if (max_live_profileAvartarId >= 0 && (retList[i]) > max_live_profileAvartarId)
				{
					retList.RemoveAt(i);
					continue;
				}
				else if (debuger && liveProfileStates.Contains(retList[i]))
				{
					retList.RemoveAt(i);
					continue;
				}
			}
			
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
		return retList;
	}

	private void ResetThumbnailSprite()
	{
		ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
		// The sprite is cleared before the frame animation component is removed, so the image does
		// not keep showing its last frame.
		avatarImageThumb.GetComponent<Image>().sprite = null;

		var imageFrameAttached = avatarImageThumb.GetComponent<ImageFrameAnimation>();
		if (imageFrameAttached != null)
		{
			Destroy(imageFrameAttached);
		}
	}
	private void ResetThumbnailFrames()
	{
		ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
		avatarImageThumb.GetComponent<Image>().sprite = null;

		var imageFrameAttached = avatarImageThumb.GetComponent<ImageFrameAnimation>();
		if (imageFrameAttached != null)
		{
			Destroy(imageFrameAttached);
		}
	}
	private void ResetThumbnailImage()
	{
		ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
		avatarImageThumb.GetComponent<Image>().sprite = null;

		var imageFrameAttached = avatarImageThumb.GetComponent<ImageFrameAnimation>();
		if (imageFrameAttached != null)
		{
			Destroy(imageFrameAttached);
		}
	}
	private void ResetThumbnailPlayback()
	{
		ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
		avatarImageThumb.GetComponent<Image>().sprite = null;

		var imageFrameAttached = avatarImageThumb.GetComponent<ImageFrameAnimation>();
		if (imageFrameAttached != null)
		{
			Destroy(imageFrameAttached);
		}
	}

	public void CloseProfileAndOpenWheel3()
	{
		// The flag is set before the button clicks, so handlers triggered by the clicks read true.
		closeProfileAndOpenWheelOfFortune = true;
		backAvartarButton.onClick.Invoke();
		closeProfileButton.onClick.Invoke();
	}

	public void CloseProfileWithoutWheel3()
	{
		closeProfileAndOpenWheelOfFortune = false;
		backAvartarButton.onClick.Invoke();
		closeProfileButton.onClick.Invoke();
	}

	private void ResetThumbnailState()
	{
		ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
		avatarImageThumb.GetComponent<Image>().sprite = null;

		var imageFrameAttached = avatarImageThumb.GetComponent<ImageFrameAnimation>();
		if (imageFrameAttached != null)
		{
			Destroy(imageFrameAttached);
		}
	}
}
