/*
 * Builds and maintains a profile page that lists pending friend requests, accepted friends, gift
 * counters and collected cards inside one scroll view. PopulateContentFriends clears the lists,
 * creates the first batch of each friend list and hooks the ScrollRect so that scrolling loads
 * further batches once the last created item reports itself visible. Accept, reject and delete
 * handlers move or destroy single items and repair the last-loaded index and item that the batch
 * loader depends on. A separate coroutine sends friends' headlines to the backend in chunks,
 * waiting on event-dispatcher callbacks through a shared state field, and rebuilds the page when
 * done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SimpleJSON;
using UnityEngine.Events;

public class ContentFriendsPage : MonoBehaviour
{
	/// <summary>
	/// Scroll view whose ScrollRect drives lazy loading: its onValueChanged event is hooked to both
	/// batch loaders in PopulateContentFriends and cleared in OnDisable.
	/// </summary>
	public Transform friendsScrollView;

	/// <summary>
	/// Parent of all sections; it is rebuilt last after any child list changes so it picks up their
	/// new heights.
	/// </summary>
	[SerializeField] private Transform	contentFriendsSections;

	[SerializeField] private GameObject	friendsPlus;
	[SerializeField] private GameObject	friendsOutOfDate;

	[SerializeField] private GameObject			titleIncommingGifts;
	[SerializeField] private GameObject			incommingGifts;
	[SerializeField] private Image				incommingGiftsThumbAnimation;
	[SerializeField] private TextMeshProUGUI	incommingGiftsCountText;

	[SerializeField] private GameObject	contentIncomingFriendsTitle;
	[SerializeField] private Transform	contentIncomingFriendsTransform;

	[SerializeField] private GameObject	contentFriendsTitle;
	[SerializeField] private Transform	contentFriendsTransform;

	[SerializeField] private GameObject	resetSearchButton;

	[SerializeField] private GameObject			titleReceivedGifts;
	[SerializeField] private GameObject			receivedGifts;
	[SerializeField] private TextMeshProUGUI	receivedGiftsCountText;

	[SerializeField] private GameObject			titleCards;
	[SerializeField] private GameObject			cards;

	[SerializeField] private GameObject			cardsHidden;
	[SerializeField] private TextMeshProUGUI	cardsHiddenText;
	[SerializeField] private Image				cardsHiddenTextDropDown;
	[SerializeField] private Button				cardsExpandButton;

	[SerializeField] private GameObject	friendItem;
	[SerializeField] private GameObject	cardItem;

	private LobbyStoryData	_profile;
	private ProfileItem2	_profileItem2;

	/// <summary>
	/// Up and down viewport margins computed once per populate and handed to every friend item,
	/// which uses them together with its own visibility state.
	/// </summary>
	private Vector2	_viewportMargins;

	/// <summary>
	/// Index into _sortedFriends of the most recently created friend item, paired with that item's
	/// GameObject; the next batch starts at this index plus one.
	/// </summary>
	private int			_lastVisibleFriendLocation;
	private GameObject	_lastVisibleFriend;

	/// <summary>
	/// Same pair as above for the pending-request list, indexing _sortedIncomingFriends.
	/// </summary>
	private int			_lastVisibleIncomingFriendLocation;
	private GameObject	_lastVisibleIncomingFriend;

	/// <summary>
	/// Snapshot of the pending list in display order, so batch loading can keep indexing it between
	/// scroll events.
	/// </summary>
	private List<LobbyStoryData>	_sortedIncomingFriends;
	private	int						_sortedIncomingFriendsCount;

	/// <summary>
	/// Snapshot of the friends list, either active friends or search results, in display order.
	/// </summary>
	private List<LobbyStoryData>	_sortedFriends;
	private	int						_sortedFriendsCount;

	/// <summary>
	/// Set when a batch coroutine starts and cleared one frame after it has added its items, so
	/// repeated scroll events cannot start overlapping batches.
	/// </summary>
	private	bool	_isBusyPopulatingContentIncomingFriends	= false;
	private	bool	_isBusyPopulatingContentFriends			= false;

	/// <summary>
	/// Progress of one backend request during UpdateFriendsData: 1 while waiting, 2 after the
	/// success event, 3 after the exception event, 0 when idle or reset for the next chunk.
	/// </summary>
	private int		_updateFriendsDataState = 0;

	/// <summary>
	/// Event names this page subscribes to; the backend request in RequestUpdateFriends receives
	/// them so its reply reaches the matching handler.
	/// </summary>
	public const string onBackendUpdateFriendsDataSuccess		= "OnBackendUpdateFriendsDataSuccess";
	public const string onBackendUpdateFriendsDataException		= "OnBackendUpdateFriendsDataException";

	public const string onFriendsPlusUnlockContinueToPurchasingScreen	= "OnFriendsPlusUnlockContinueToPurchasingScreen";

	public const string onFriendPlusUpgradeClick		= "OnFriendPlusUpgradeClick";

	/// <summary>
	/// The first populate creates indices 0 through 10, so eleven items when the list is long
	/// enough; each later batch stops at the next index divisible by 5, so after index 10 the next
	/// batch adds 11 to 15, then 16 to 20.
	/// </summary>
	private int		_friendsInitialBatch	= 10;
	private int		_friendsBatchSize		= 5;

	/// <summary>
	/// Full rebuild of the page for a profile; it must run before any batch, refresh or search
	/// method, because those read the profile, header helper and sorted lists stored here.
	/// </summary>
	public void PopulateContentFriends(LobbyStoryData myProfile, ProfileItem2 profileItem2)
	{
		// Old items are destroyed immediately so the child counts used below and in the refresh
		// handlers start from zero.
		HideAndDestroyContentFriends();

		_profile			= myProfile;
		_profileItem2		= profileItem2;
		// A normalized vertical position of 1 puts the scroll view at its top, so the first batch
		// is what the user sees.
		friendsScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		// Both loaders listen to every scroll change; each one decides on its own whether its last
		// item has become visible.
		friendsScrollView.GetComponent<ScrollRect>().onValueChanged.AddListener(ContinueToPopulateIncomingFriends);
		friendsScrollView.GetComponent<ScrollRect>().onValueChanged.AddListener(ContinueToPopulateFriends);

		_viewportMargins	= profileItem2.CalculateViewportUpDownMargins(friendsScrollView);

		_profileItem2.PopulateHeaderContent(myProfile);

		// The upgrade banner shows only while the account reports itself as not complete, and the
		// out-of-date banner while the friends collection has an active unlocked entry.
		friendsPlus.SetActive(Account.Instance2.IsNotComplete());
		friendsOutOfDate.SetActive(myProfile.Favorites.HasActiveUnlocked());

		PopulateContentIncomingFriends(myProfile, profileItem2);

		PopulateFriendsContent(myProfile, profileItem2, false);

		UpdateIncommingGifts(myProfile);
		UpdateReceivedGifts(myProfile);

		PopulateCardsOnFriends(myProfile, profileItem2);

		// Inner lists are rebuilt before the sections container so the container measures their
		// final sizes.
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentIncomingFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());

		// A full populate always shows active friends, never search results, so the reset button
		// starts hidden.
		resetSearchButton.SetActive(false);
	}

	/// <summary>
	/// Backend, purchasing and focus-sync events are only handled while the page is enabled.
	/// </summary>
	private void OnEnable()
	{
		EventDispatcher.Instance.Subscribe(onBackendUpdateFriendsDataSuccess, OnFriendsBackendUpdateSuccess);
		EventDispatcher.Instance.Subscribe(onBackendUpdateFriendsDataException, OnFriendsBackendUpdateException);

		EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", OnPurchasingViewLeave);
		EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", OnApplicationFocusBasicSyncSuccess);

		EventDispatcher.Instance.Subscribe(onFriendPlusUpgradeClick, OnFriendPlusUpgradeClick);
	}

	/// <summary>
	/// Scroll listeners are removed here as well, so after re-enabling, lazy loading only works
	/// again once PopulateContentFriends has re-added them.
	/// </summary>
	private void OnDisable()
	{
		friendsScrollView.GetComponent<ScrollRect>().onValueChanged.RemoveAllListeners();
		EventDispatcher.Instance.UnsubscribeC(onBackendUpdateFriendsDataSuccess, OnFriendsBackendUpdateSuccess);
		EventDispatcher.Instance.UnsubscribeC(onBackendUpdateFriendsDataException, OnFriendsBackendUpdateException);
		EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", OnPurchasingViewLeave);
		EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", OnApplicationFocusBasicSyncSuccess);

		EventDispatcher.Instance.UnsubscribeC(onFriendPlusUpgradeClick, OnFriendPlusUpgradeClick);
	}

	/// <summary>
	/// Drops the sprite and frame references held by the gift animation; any exception during
	/// teardown is logged instead of thrown.
	/// </summary>
	private void OnDestroy()
	{
		try
		{
			if (null != incommingGiftsThumbAnimation)
			{
				incommingGiftsThumbAnimation.sprite = null;
				if (null != incommingGiftsThumbAnimation.GetComponent<ImageFrameAnimation>())
				{
					incommingGiftsThumbAnimation.GetComponent<ImageFrameAnimation>().framesSD = null;
				}
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	/// <summary>
	/// Ends the polling loop in UpdateFriendsData, which continues with the next chunk.
	/// </summary>
	private void OnFriendsBackendUpdateSuccess()
	{
		_updateFriendsDataState = 2;
	}

	/// <summary>
	/// Shows the error popup and sets state 3, which makes UpdateFriendsData stop after its current
	/// wait and apply whatever was staged so far.
	/// </summary>
	private void OnFriendsBackendUpdateException()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		SceneLobbyManager2.doNotUpdatePercent = false;
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
		_updateFriendsDataState = 3;
	}

	/// <summary>
	/// Puts the price label from GetLocalizedCostData in place of the XXX marker in the
	/// description, then offers the upgrade; confirming runs OnFriendPlusUpgradeContinueToUnlock,
	/// cancelling does nothing.
	/// </summary>
	public void OnFriendPlusUpgradeClick()
	{
		string descCopy = LocalizationManager2.Instance.GetLocalizedText("OnFriendPlusUpgradeClick_Desc");
		descCopy = descCopy.Replace("XXX", GetLocalizedCostData());
		CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("OnFriendPlusUpgradeClick_Title"),
			descCopy, LocalizationManager2.Instance.GetLocalizedText("restore"),
			OnFriendPlusUpgradeContinueToUnlock, OnFriendPlusUpgradeCancel,
			UiScreenId.popupQuitConfirm, 0.15f, 28);
		ContentChatPage.showingUpgradeToFriendsPlus = false;
	}

	/// <summary>
	/// Both the purchase-manager product data and the ranking entry are looked up by the same
	/// product key; only when both exist does it build a label, using BuildRubLabel when
	/// CanShowCoverCard is true and otherwise "USD " followed by the entry's Suffix. If either is
	/// missing it logs and returns an empty string.
	/// </summary>
	public static string GetLocalizedCostData()
	{
		LocalizedTextResolver	productData		= PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetFpsku());
		ProductInfo				productInfo		= EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetFpsku());
		if (productData != null && productInfo != null)
		{
			if (productInfo.CanShowCoverCard())
				return productInfo.BuildRubLabel();
			return "USD " + productInfo.Suffix;
		}
		else
			GameUtils.LogDebugIfOn("ContentFriendsPage.GetLocalizedCostData() - productData is null.");
		return "";
	}

	/// <summary>
	/// The purchase manager is initialized before the product lookup in PurchaseProductWeb.
	/// </summary>
	public void OnFriendPlusUpgradeContinueToUnlock()
	{
		PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
		PurchaseProductWeb();
	}

	public void OnFriendPlusUpgradeCancel()
	{
	}

	/// <summary>
	/// Opens the product's online resource with the device id appended as a uid query parameter;
	/// the same two lookups as GetLocalizedCostData must both succeed, otherwise only a debug
	/// message is logged.
	/// </summary>
	public void PurchaseProductWeb()
	{
		LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetFpsku());
		ProductInfo productInfo = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetFpsku());

		if (productData != null && productInfo != null)
		{
			CommonUserInterface.Instance.ShowPopupOnlineResources(productInfo.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId, 2);
		}
		else
		{
			GameUtils.LogDebugIfOn("ContentFriendsPage.PurchaseProductWeb(): productData or productBalanceData is null");
		}
	}

	/// <summary>
	/// Moves an item to the position its friend has in the sorted order, then rebuilds the layouts
	/// from the inner lists outward.
	/// </summary>
	public void SetSiblingIndexInSortedFriendsList(LobbyStoryData myProfile, LobbyStoryData friend, GameObject friendGO)
	{
		int index = GetSiblingIndexInSortedFriendsList(myProfile, friend);
		friendGO.transform.SetSiblingIndex(index);
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentIncomingFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());
	}

	/// <summary>
	/// Uses the same ordering as GetFriendsSorted for active friends: friends for which HasKey is
	/// true first, then by descending MatchPercent. For A (false, 90), B (true, 50), C (true, 70)
	/// the order is C, B, A, so B gets index 1. Matching is by reference, and the result is -1 when
	/// the friend is not in the active list.
	/// </summary>
	public int GetSiblingIndexInSortedFriendsList(LobbyStoryData myProfile, LobbyStoryData friend)
	{
		var list1 = myProfile.Favorites.Active.OrderByDescending(f => myProfile.Favorites.HasKey(f)).ThenByDescending(f => f.MatchPercent).ToList();
		return list1.FindIndex(item => (object)item == (object)friend);
	}

	/// <summary>
	/// Always removes the first child until none remain; DestroyImmediate detaches it at once, so
	/// childCount shrinks each pass.
	/// </summary>
	private void HideAndDestroyContentFriends()
	{
		while (contentIncomingFriendsTransform.childCount > 0)
		{
			DestroyImmediate(contentIncomingFriendsTransform.GetChild(0).gameObject);
		}
		while (contentFriendsTransform.childCount > 0)
		{
			DestroyImmediate(contentFriendsTransform.GetChild(0).gameObject);
		}
		while (cards.transform.childCount > 0)
		{
			DestroyImmediate(cards.transform.GetChild(0).gameObject);
		}
	}

	/// <summary>
	/// Starts another batch only when the last created friend item exists and reports itself
	/// visible and no batch is running; the scroll value itself is ignored, so refresh handlers
	/// call this with Vector2.zero.
	/// </summary>
	public void ContinueToPopulateFriends(Vector2 singleValue)
	{
		if (_lastVisibleFriendLocation < _sortedFriendsCount && _isBusyPopulatingContentFriends == false && _lastVisibleFriend != null && _lastVisibleFriend.GetComponent<ContentFriendItem>().isVisible == true)
		{
			_isBusyPopulatingContentFriends = true;
			StartCoroutine(PopulateNextFriendsBatch());
		}
	}

	/// <summary>
	/// Same check as ContinueToPopulateFriends, applied to the pending-request list.
	/// </summary>
	public void ContinueToPopulateIncomingFriends(Vector2 singleValue)
	{
		if (_lastVisibleIncomingFriendLocation < _sortedIncomingFriendsCount && _isBusyPopulatingContentIncomingFriends == false && _lastVisibleIncomingFriend != null && _lastVisibleIncomingFriend.GetComponent<ContentFriendItem>().isVisible == true)
		{
			_isBusyPopulatingContentIncomingFriends = true;
			StartCoroutine(PopulateNextIncomingFriendsBatch());
		}
	}

	#region contentIncomingFriends

	/// <summary>
	/// With 7 pending requests all 7 are created; with 30, indices 0 to 10 are created and the
	/// return stops the loop, leaving the rest to scroll-triggered batches. With none, the
	/// section's title and list are left unchanged.
	/// </summary>
	private void PopulateContentIncomingFriends(LobbyStoryData myProfile, ProfileItem2 profileItem2)
	{
		_sortedIncomingFriends = GetIncomingFriendsSorted(myProfile);
		_sortedIncomingFriendsCount = _sortedIncomingFriends.Count;
		if (_sortedIncomingFriendsCount != 0)
		{
			contentIncomingFriendsTitle.SetActive(true);
			contentIncomingFriendsTransform.gameObject.SetActive(true);

			for (int i = 0; i < _sortedIncomingFriends.Count; i++)
			{
				if (i == _friendsInitialBatch)
				{
					AddIncomingFriendItem(myProfile, profileItem2, i);
					return;
				}
				AddIncomingFriendItem(myProfile, profileItem2, i);
			}
		}
	}

	/// <summary>
	/// Each item's button handlers capture this friend and GameObject, so later reordering or
	/// reparenting still targets the right entry; recording the index and object here is what the
	/// batch loader resumes from.
	/// </summary>
	private GameObject AddIncomingFriendItem(LobbyStoryData myProfile, ProfileItem2 profileItem2, int j)
	{
		LobbyStoryData sortedIncomingFriend = _sortedIncomingFriends[j];
		var incomingFriendGO = Instantiate(friendItem, contentIncomingFriendsTransform);
		incomingFriendGO.GetComponent<ContentFriendItem>().SetContent(myProfile, sortedIncomingFriend, _viewportMargins);
		incomingFriendGO.GetComponent<ContentFriendItem>().showFriendRequestOptionsButton.onClick.AddListener(() =>
		{
			profileItem2.ShowFriendOptions(sortedIncomingFriend, incomingFriendGO);
		});
		incomingFriendGO.GetComponent<ContentFriendItem>().openCustomProfileButton.onClick.AddListener(() =>
		{
			profileItem2.OpenCustomProfileFromFriends(sortedIncomingFriend);
		});
		_lastVisibleIncomingFriendLocation = j;
		_lastVisibleIncomingFriend = incomingFriendGO;
		return incomingFriendGO;
	}

	/// <summary>
	/// Pending requests are ordered only by descending MatchPercent.
	/// </summary>
	private List<LobbyStoryData> GetIncomingFriendsSorted(LobbyStoryData myProfile)
	{
		var list2 = myProfile.Favorites.Pending.OrderByDescending(f => f.MatchPercent).ToList();
		return list2;
	}

	/// <summary>
	/// From last index 10 this adds 11 to 15 and stops at 15 because 15 % 5 is 0; with 18 entries,
	/// a later run adds 16 and 17, stopping at the final index. The busy flag is cleared only after
	/// a frame has passed.
	/// </summary>
	private IEnumerator PopulateNextIncomingFriendsBatch()
	{
		for (int i = _lastVisibleIncomingFriendLocation + 1; i < _sortedIncomingFriends.Count; i++)
		{
			if (i % _friendsBatchSize == 0 || i == _sortedIncomingFriends.Count - 1)
			{
				AddIncomingFriendItem(_profile, _profileItem2, i);
				break;
			}
			AddIncomingFriendItem(_profile, _profileItem2, i);
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());

		yield return null;
		_isBusyPopulatingContentIncomingFriends = false;
	}

	/// <summary>
	/// The gift block is shown only when QueuedCount is above zero; the frame animation receives a
	/// fresh array of the asset's small gift sprites each time.
	/// </summary>
	public void UpdateIncommingGifts(LobbyStoryData myProfile)
	{
		int incomingGiftsCount = myProfile.Favorites.QueuedCount();
		if (incomingGiftsCount > 0)
		{
			titleIncommingGifts.SetActive(true);
			incommingGifts.SetActive(true);
			incommingGiftsThumbAnimation.GetComponent<ImageFrameAnimation>().framesSD = AssetsManager.Instance2.profileDataAsset3.smallGiftSprites.ToArray();
			incommingGiftsCountText.text = incomingGiftsCount.ToString();
		}
		else
		{
			titleIncommingGifts.SetActive(false);
			incommingGifts.SetActive(false);
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());
	}

	/// <summary>
	/// The received-gifts block follows CompletedCount the same way, without an animation.
	/// </summary>
	public void UpdateReceivedGifts(LobbyStoryData myProfile)
	{
		int receivedGiftsCount = myProfile.Favorites.CompletedCount();
		if (receivedGiftsCount > 0)
		{
			titleReceivedGifts.SetActive(true);
			receivedGifts.SetActive(true);
			receivedGiftsCountText.text = receivedGiftsCount.ToString();
		}
		else
		{
			titleReceivedGifts.SetActive(false);
			receivedGifts.SetActive(false);
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());
	}
	#endregion

	#region contentFriends

	/// <summary>
	/// Returns the number of entries in the chosen list rather than the number of items created, so
	/// search handling can tell an empty result. The loop breaks after index 10, mirroring the
	/// pending list's first batch.
	/// </summary>
	private int PopulateFriendsContent(LobbyStoryData myProfile, ProfileItem2 profileItem2, bool searchResults = false)
	{
		_sortedFriends = GetFriendsSorted(_profile, searchResults);
		_sortedFriendsCount = _sortedFriends.Count;
		if (_sortedFriendsCount != 0)
		{
			contentFriendsTitle.SetActive(true);
			contentFriendsTransform.gameObject.SetActive(true);

			for (int i = 0; i < _sortedFriends.Count; i++)
			{
				if (i == _friendsInitialBatch)
				{
					AddFriendItem(myProfile, profileItem2, i);
					break;
				}
				AddFriendItem(myProfile, profileItem2, i);
			}
		}
		return _sortedFriendsCount;
	}

	/// <summary>
	/// Same batch boundaries as PopulateNextIncomingFriendsBatch, applied to the friends list.
	/// </summary>
	private IEnumerator PopulateNextFriendsBatch()
	{
		for (int i = _lastVisibleFriendLocation + 1; i < _sortedFriends.Count; i++)
		{
			if (i % _friendsBatchSize == 0 || i == _sortedFriends.Count - 1)
			{
				AddFriendItem(_profile, _profileItem2, i);
				break;
			}
			AddFriendItem(_profile, _profileItem2, i);
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());

		yield return null;
		_isBusyPopulatingContentFriends = false;
	}

	/// <summary>
	/// Only shows a coming-soon popup.
	/// </summary>
	public void OnFriendsSearchCardClick()
	{	
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("comingsoontitle"), LocalizationManager2.Instance.GetLocalizedText("comingsoondesc"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
	}

	/// <summary>
	/// Replaces the friends list with the search results held in ArchivedItems; the reset button
	/// appears only when that list is not empty.
	/// </summary>
	public void OnFriendsSearchCardComplete()
	{
		GameUtils.LogDebugIfOn("OnFriendsSearchCardComplete");
		while (contentFriendsTransform.childCount > 0)
		{
			DestroyImmediate(contentFriendsTransform.GetChild(0).gameObject);
		}
		if (PopulateFriendsContent(_profile, _profileItem2, true) > 0)
		{
			resetSearchButton.SetActive(true);
		}
		else
		{
			resetSearchButton.SetActive(false);
		}
	}

	/// <summary>
	/// Empties the search results and repopulates active friends; clearing first makes any later
	/// search-mode populate start from an empty list.
	/// </summary>
	public void OnFriendsSearchClearFilter()
	{
		GameUtils.LogDebugIfOn("OnFriendsSearchClearFilter");
		_profile.Favorites.ArchivedItems.Clear();
		while (contentFriendsTransform.childCount > 0)
		{
			DestroyImmediate(contentFriendsTransform.GetChild(0).gameObject);
		}
		PopulateFriendsContent(_profile, _profileItem2, false);
		resetSearchButton.SetActive(false);
	}

	/// <summary>
	/// In search mode the list is ArchivedItems, otherwise Active; both are ordered with HasKey
	/// entries first and then by descending MatchPercent, as in GetSiblingIndexInSortedFriendsList.
	/// </summary>
	private List<LobbyStoryData> GetFriendsSorted(LobbyStoryData myProfile, bool searchResults = false)
	{
		List<LobbyStoryData> friends = new List<LobbyStoryData>();
		if (searchResults == true)
		{
			friends = myProfile.Favorites.ArchivedItems;
		}
		else
		{
			friends = myProfile.Favorites.Active;
		}
		var list = friends.OrderByDescending(f => myProfile.Favorites.HasKey(f)).ThenByDescending(f => f.MatchPercent).ToList();
		return list;
	}

	/// <summary>
	/// Same wiring as AddIncomingFriendItem, but parented under the friends list and recording the
	/// friends-list resume point.
	/// </summary>
	private GameObject AddFriendItem(LobbyStoryData myProfile, ProfileItem2 profileItem2, int j)
	{
		LobbyStoryData sortedFriend = _sortedFriends[j];
		var friendGO = Instantiate(friendItem, contentFriendsTransform);
		friendGO.GetComponent<ContentFriendItem>().SetContent(myProfile, sortedFriend, _viewportMargins);
		friendGO.GetComponent<ContentFriendItem>().showFriendRequestOptionsButton.onClick.AddListener(() =>
		{
			profileItem2.ShowFriendOptions(sortedFriend, friendGO);
		});
		friendGO.GetComponent<ContentFriendItem>().openCustomProfileButton.onClick.AddListener(() =>
		{
			profileItem2.OpenCustomProfileFromFriends(sortedFriend);
		});
		_lastVisibleFriendLocation = j;
		_lastVisibleFriend = friendGO;
		return friendGO;
	}
	#endregion
	#region layoutRebuilding

	/// <summary>
	/// Both sorted lists are rebuilt first so later batches index the data after acceptance. When
	/// this was the last pending request and the only friend, it waits one second before moving
	/// items; otherwise WaitForSeconds receives zero.
	/// </summary>
	public IEnumerator RefreshContentFriendsOnAcceptFriend(GameObject incomingGiftObject, LobbyStoryData incomingGift, bool isNewFriend)
	{
		_sortedFriends = GetFriendsSorted(_profile, false);
		_sortedIncomingFriends = GetIncomingFriendsSorted(_profile);

		int delay = 0;
		if (_profile.Favorites.Pending.Count == 0 && _profile.Favorites.Active.Count == 1)
		{
			delay = 1;
		}
		yield return new WaitForSeconds(delay);

		contentFriendsTitle.SetActive(true);
		contentFriendsTransform.gameObject.SetActive(true);

		// A new friend whose sorted index is at most one past the last loaded item is moved into
		// the friends list and placed. With items 0 to 10 loaded, index 11 makes it the new last
		// item, while index 4 shifts the loaded range by one, so the last index rises to 11. A
		// later index destroys the object and leaves that friend to a future batch.
		if (isNewFriend)
		{
			int index = GetSiblingIndexInSortedFriendsList(_profile, incomingGift);
			if (index <= _lastVisibleFriendLocation + 1)
			{
				incomingGiftObject.transform.SetParent(contentFriendsTransform);
				SetSiblingIndexInSortedFriendsList(_profile, incomingGift, incomingGiftObject);
				if (index == _lastVisibleFriendLocation + 1)
				{
					_lastVisibleFriendLocation = index;
					_lastVisibleFriend = incomingGiftObject;
				}
				else
				{
					_lastVisibleFriendLocation++;
				}
			}
			else
			{
				DestroyImmediate(incomingGiftObject);
			}
		}
		else
		{
			DestroyImmediate(incomingGiftObject);
		}

		// SetParent and DestroyImmediate have already taken the accepted item out of the pending
		// list, so its last remaining child becomes the resume point, and its sibling index gives
		// the matching position in the re-sorted pending list.
		if (_profile.Favorites.Pending.Count == 0)
		{
			contentIncomingFriendsTitle.SetActive(false);
			contentIncomingFriendsTransform.gameObject.SetActive(false);
		}
		else
		{
			var lastChild = contentIncomingFriendsTransform.GetChild(contentIncomingFriendsTransform.childCount - 1).gameObject;
			_lastVisibleIncomingFriend = lastChild;
			_lastVisibleIncomingFriendLocation = _lastVisibleIncomingFriend.transform.GetSiblingIndex();
		}
		_profileItem2.avatarHeader.UpdateFriendsCount();
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentIncomingFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());

		// Loads more pending requests at once if the new last item is already on screen, without
		// waiting for a scroll.
		ContinueToPopulateIncomingFriends(Vector2.zero);
	}

	/// <summary>
	/// Destroys the rejected item and repairs the pending resume point from the remaining children;
	/// an empty pending collection hides the whole section.
	/// </summary>
	public void RefreshContentFriendsOnRejectFriend(GameObject activeFriendOptionsGO)
	{
		_sortedIncomingFriends = GetIncomingFriendsSorted(_profile);

		DestroyImmediate(activeFriendOptionsGO);

		int childs = _profile.Favorites.Pending.Count;
		if (childs == 0)
		{
			contentIncomingFriendsTitle.SetActive(false);
			contentIncomingFriendsTransform.gameObject.SetActive(false);
		}
		else
		{
			var lastChild = contentIncomingFriendsTransform.GetChild(contentIncomingFriendsTransform.childCount - 1).gameObject;

			_lastVisibleIncomingFriend = lastChild;
			_lastVisibleIncomingFriendLocation = _lastVisibleIncomingFriend.transform.GetSiblingIndex();
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentIncomingFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());

		ContinueToPopulateIncomingFriends(Vector2.zero);
	}

	/// <summary>
	/// Same repair as for rejection, applied to the friends list after a deletion; the header's
	/// friends count is refreshed because the active list shrank.
	/// </summary>
	public void RefreshContentFriendsOnDeleteFriend(GameObject activeFriendOptionsGO)
	{
		_sortedFriends = GetFriendsSorted(_profile, false);

		DestroyImmediate(activeFriendOptionsGO);

		int childs = _profile.Favorites.Active.Count;
		if (childs == 0)
		{
			contentFriendsTitle.SetActive(false);
			contentFriendsTransform.gameObject.SetActive(false);
		}
		else
		{
			var lastChild = contentFriendsTransform.GetChild(contentFriendsTransform.childCount - 1).gameObject;
			_lastVisibleFriend = lastChild;
			_lastVisibleFriendLocation = _lastVisibleFriend.transform.GetSiblingIndex();
		}
		_profileItem2.avatarHeader.UpdateFriendsCount();
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentIncomingFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());

		ContinueToPopulateFriends(Vector2.zero);
	}

	#endregion

	/// <summary>
	/// Rebuilds the card grid from GetChapterIds. While collapsed, only the first maxShownItems
	/// cards are created: with maxShownItems 6 and 9 cards, cards 0 to 5 appear plus the note and
	/// an active expand button. When the static expand flag is set, all 9 are created and the note
	/// stays with a disabled button and a dimmed arrow.
	/// </summary>
	public void PopulateCardsOnFriends(LobbyStoryData myProfile, ProfileItem2 profileItem2)
	{
		Vector2 viewportMargins = profileItem2.CalculateViewportUpDownMargins(friendsScrollView);

		cardsHidden.SetActive(false);

		Transform cardsTransform = cards.transform;

		while (cardsTransform.childCount > 0)
		{
			DestroyImmediate(cardsTransform.GetChild(0).gameObject);
		}

		// The arrow returns to full opacity on every rebuild; the expanded branches below set it
		// back to 25 percent.
		cardsHiddenTextDropDown.color = new Color(1f, 1f, 1f, 1f);

		List<int> wonCardIds = myProfile.GetChapterIds();
		if(wonCardIds.Count != 0)
		{
		titleCards.SetActive(true);
		cards.SetActive(true);
	
		for (int i = 0; i < wonCardIds.Count; i++)
		{
			if (i == profileItem2.maxShownItems && ProfileItem2.expandCollectedCardsByDefault == false)
			{
				cardsHidden.SetActive(true);
				string text = profileItem2.GetCollectedCardsNoteText();
				cardsHiddenText.SetText(text, true);
				cardsHiddenText.text = text;
				cardsExpandButton.GetComponent<AnimationPress>().enabled = true;
				cardsExpandButton.GetComponent<Button>().enabled = true;
				// Listeners are cleared before adding, so repeated populates leave exactly one
				// expand handler.
				cardsExpandButton.onClick.RemoveAllListeners();
				cardsExpandButton.onClick.AddListener(() =>
				{
					ExpandCollectedCards(myProfile);
				});
				break;
			}
			int id = wonCardIds[i];
			GameObject cardItemGO = Instantiate(cardItem, cardsTransform);
			cardItemGO.GetComponent<ContentCardItem>().SetContent(id, false, viewportMargins, false, false);
			cardItemGO.GetComponent<ContentCardItem>().onCardPressButton.onClick.AddListener(() => { profileItem2.OnCardClickFromFriends(id); });
		}

		if (wonCardIds.Count > profileItem2.maxShownItems && ProfileItem2.expandCollectedCardsByDefault == true)
		{
			cardsHidden.SetActive(true);
			string text = profileItem2.GetCollectedCardsNoteText();
			cardsHiddenText.SetText(text, true);
			cardsHiddenText.text = text;
			cardsExpandButton.onClick.RemoveAllListeners();
			cardsExpandButton.GetComponent<AnimationPress>().enabled = false;
			cardsExpandButton.GetComponent<Button>().enabled = false;
			cardsHiddenTextDropDown.color = new Color(1f, 1f, 1f, 0.25f);
		}

		LayoutRebuilder.ForceRebuildLayoutImmediate(cards.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());
		}
		else
		{
		titleCards.SetActive(false);
		cards.SetActive(false);
				
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());
		}
		
	}

	/// <summary>
	/// Appends only cards from maxShownItems onward, relying on the collapsed populate having
	/// created the earlier ones. The static flag it sets makes every later PopulateCardsOnFriends
	/// call create all cards at once.
	/// </summary>
	private void ExpandCollectedCards(LobbyStoryData myProfile)
	{
		ProfileItem2.expandCollectedCardsByDefault = true;

		Vector2 viewportMargins = _profileItem2.CalculateViewportUpDownMargins(friendsScrollView);

		Transform cardsTransform = cards.transform;

		var wonCardIds = myProfile.GetChapterIds();
		for (int i = _profileItem2.maxShownItems; i < wonCardIds.Count; i++)
		{
			int id = wonCardIds[i];
			GameObject cardItemGO = Instantiate(cardItem, cardsTransform);
			cardItemGO.GetComponent<ContentCardItem>().SetContent(id, myProfile.IsOwnProfile, viewportMargins, false, false);
			cardItemGO.GetComponent<ContentCardItem>().onCardPressButton.onClick.AddListener(() =>
			{
				_profileItem2.OnCardClickFromFriends(id);
			});
		}
		// The button is disabled after one use, so the extra cards cannot be appended twice.
		cardsExpandButton.onClick.RemoveAllListeners();
		cardsExpandButton.GetComponent<AnimationPress>().enabled = false;
		cardsExpandButton.GetComponent<Button>().enabled = false;
		LayoutRebuilder.ForceRebuildLayoutImmediate(cards.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentFriendsSections.GetComponent<RectTransform>());

		cardsHiddenTextDropDown.color = new Color(1f, 1f, 1f, 0.25f);
	}

	/// <summary>
	/// The state is reset before asking, so a leftover value from an earlier run cannot end the
	/// first wait early.
	/// </summary>
	public void OnUpdateFriendsDataClick()
	{
		_updateFriendsDataState = 0;
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("friendsoutofdatetutor"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), StartCoroutine_OnFriendsDataUpdateClick, OnUpdateFriendsDataCancel, UiScreenId.popupQuitConfirm, 0.15f, 28);
	}

	/// <summary>
	/// Only the coroutine start is guarded; exceptions thrown later inside UpdateFriendsData are
	/// outside this try.
	/// </summary>
	private void StartCoroutine_OnFriendsDataUpdateClick()
	{
		try
		{
			StartCoroutine(UpdateFriendsData());
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	private void OnUpdateFriendsDataCancel()
	{
	}

	/// <summary>
	/// Sends the headlines of active friends in chunks of GameBalance.Instance.GetFubs(). With a
	/// chunk size of 10 and 25 friends, chunks start at 0, 10 and 20 and show 40%, 80% and 100%
	/// (30/25 is clamped to 1); only the third is flagged as the last batch.
	/// </summary>
	private IEnumerator UpdateFriendsData()
	{
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFeatrs.ToString(), ClientEventCode.profUpdFriends.ToString(), "", false, false);
		CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);
		// The staged array starts empty, so the count check on failure only sees entries added
		// during this run.
		Account.Instance2.Profile.Favorites.StagedJson = new JSONArray();

		for (int i = 0; i < Account.Instance2.Profile.Favorites.Active.Count; i += GameBalance.Instance.GetFubs())
		{
			List<LobbyStoryData> friends = Account.Instance2.Profile.Favorites.Active;
			JSONArray headlines = new JSONArray();
			SceneLobbyManager2.doNotUpdatePercent = true;
			float progress = (float)(i + GameBalance.Instance.GetFubs()) / (float)friends.Count;
			if (progress > 1f)
			{
				progress = 1f;
			}
			CommonUserInterface.Instance.UpdateConnectionAnimationProgress((progress * 100f).ToString("0") + "%");
			for (int n = i; n < i + GameBalance.Instance.GetFubs(); n++)
			{
				// Null friends and empty headlines are skipped; a chunk with no headlines sends no
				// request and does not wait.
				if (n < friends.Count && friends[n] != null && friends[n].Headline.Length > 0)
				{
					headlines.Add(friends[n].Headline);
				}
			}
			if (headlines.Count > 0)
			{
				RequestUpdateFriends(headlines, i + GameBalance.Instance.GetFubs() >= friends.Count);
				// Polls every quarter second until the success or exception handler changes the
				// state.
				while (_updateFriendsDataState == 1)
				{
					yield return new WaitForSeconds(0.25f);
				}
				// On failure the loop stops; anything already staged is still applied through
				// OnFriendsDataUpdateFinished before the coroutine ends.
				if (_updateFriendsDataState == 3)
				{
					_updateFriendsDataState = 0;
					CommonUserInterface.Instance.HideConnectingAnimation();
					SceneLobbyManager2.doNotUpdatePercent = false;
					if (Account.Instance2.Profile.Favorites.StagedJson.Count > 0)
					{
						OnFriendsDataUpdateFinished();
					}
					yield break;
				}
				_updateFriendsDataState = 0;
			}
		}

		// Both popup buttons apply the staged data, so the page is rebuilt however the popup is
		// closed; the out-of-date banner is refreshed after the unrestricted flag is cleared.
		CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("friendsoutofdatesuccess"), LocalizationManager2.Instance.GetLocalizedText("continue"), OnFriendsDataUpdateFinished, OnFriendsDataUpdateFinished, UiScreenId.popupEnergyHint, 0.25f, 28);
		Account.Instance2.Profile.Favorites.IsUnrestricted = false;
		friendsOutOfDate.SetActive(Account.Instance2.Profile.Favorites.HasActiveUnlocked());
		CommonUserInterface.Instance.HideConnectingAnimation();
		SceneLobbyManager2.doNotUpdatePercent = false;
		yield return null;
	}

	/// <summary>
	/// The state must be set to 1 before the request, since the polling loop in UpdateFriendsData
	/// waits on that value.
	/// </summary>
	private void RequestUpdateFriends(JSONArray headlines, bool isLastBatch)
	{
		_updateFriendsDataState = 1;
		BackendOperationsManager.Instance2.RequestUpdateUserPublicProfileFriends(headlines, isLastBatch, onBackendUpdateFriendsDataSuccess, onBackendUpdateFriendsDataException);
	}

	/// <summary>
	/// Reloads the staged friend data into the profile, then rebuilds the whole page from the
	/// stored profile.
	/// </summary>
	private void OnFriendsDataUpdateFinished()
	{
		Account.Instance2.Profile.Favorites.ReloadStaged();
		OnFriendsDataUpdateSuccess();
	}

	public void OnFriendsDataUpdateSuccess()
	{
		PopulateContentFriends(_profile, _profileItem2);
	}

	/// <summary>
	/// Hides the upgrade banner and shows the header's friends-plus icon.
	/// </summary>
	public void OnFriendsPlusUpgradeSuccess()
	{
		friendsPlus.SetActive(false);
		_profileItem2.avatarHeader.friendsPlusIcon.SetActive(true);
	}

	/// <summary>
	/// Checked after leaving the purchasing view and after a focus sync, since a purchase can
	/// complete outside this page.
	/// </summary>
	public void CheckForFriendsPlusUpgrade()
	{
		if (Account.Instance2.OwnsGamePass())
		{
			OnFriendsPlusUpgradeSuccess();
		}
	}

	public void OnPurchasingViewLeave()
	{
		CheckForFriendsPlusUpgrade();
	}

	public void OnApplicationFocusBasicSyncSuccess()
	{
		CheckForFriendsPlusUpgrade();
	}
}
