/*
 * Builds the ranked profile list from Account.Instance2.Anthologies and loads more rows as the
 * user scrolls to the end. PopulateContentHallOfFame builds the first rows and hooks the
 * ScrollRect; each scroll change checks whether the last shown row is visible. If so, and the
 * static offset is not 0, it asks the backend for more. The success or failure event then appends
 * rows in a coroutine. Rank numbering, the row list and the last-row marker carry across batches.
 * The language filter hides rows and moves that marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ContentHallOfFamePage : MonoBehaviour
{
	public Transform contentHallOfFameItemsTransform;
	public Transform hallOfFameScrollView;

	[SerializeField] private GameObject hallOfFameItem,
	notificationPanel, languageFilters;

	[SerializeField] private TextMeshProUGUI secondFilter;

	[SerializeField] private Button backHallOfFameButton, openAvatarButton;

	/// <summary>
	/// Restored into the ScrollRect on each populate; 1 is the top of the list.
	/// </summary>
	[HideInInspector] public float verticalNormalizedPositionHallOfFameScroll = 1;

	private List<ContentHallOfFameItem> hallOfFameContentItems = new List<ContentHallOfFameItem>();

	/// <summary>
	/// A value of 0 stops further requests; any other value, including the starting -1, allows them
	/// and is passed to the backend as the offset.
	/// </summary>
	public static int hallOfFameCollectionOffsetBackend = -1;

	public const string onBackendGetPublicProfileHallOfFameMoreSuccess = "OnBackendGetPublicProfileHallOfFameMoreSuccess";
	public const string onBackendGetPublicProfileHallOfFameMoreException = "OnBackendGetPublicProfileHallOfFameMoreException";

	ProfileItem2 profileItem2;
	int hallOfFameRank;
	/// <summary>
	/// The last row still shown; when it becomes visible, the next batch is requested.
	/// </summary>
	GameObject calibrationHallOfFameItem;
	/// <summary>
	/// Guard so one reach to the end triggers at most one request; only NextHallOfFame or a new
	/// populate clears it.
	/// </summary>
	bool onDragPositionHallOfFameTop;

	public void ShowLiveAvatars()
	{
		// The back click runs first, so this page is left before the avatar view opens.
		backHallOfFameButton.onClick.Invoke();
		openAvatarButton.onClick.Invoke();
	}

	public void PopulateContentHallOfFame(ProfileItem2 _profileItem2)
	{
		notificationPanel.SetActive(Account.Instance2.TryClaimNextBonus());
		onDragPositionHallOfFameTop = false;
		// Any earlier registration is removed first, so the listener is registered once.
		hallOfFameScrollView.GetComponent<ScrollRect>().onValueChanged.RemoveListener(ContinueToPopulateHallOfFameItems);
		hallOfFameScrollView.GetComponent<ScrollRect>().onValueChanged.AddListener(ContinueToPopulateHallOfFameItems);
		profileItem2 = _profileItem2;

		hallOfFameContentItems.Clear();
		// Ranks restart at 1 here and keep counting up in NextHallOfFame, so a second batch of 10
		// after 20 rows is numbered 21 to 30.
		hallOfFameRank = 0;

		var margins = _profileItem2.CalculateViewportUpDownMargins(hallOfFameScrollView);
		foreach (var hallOfFameProfile in Account.Instance2.Anthologies)
		{
			// Each lambda captures its own profile through this local copy.
			var profileEntry = hallOfFameProfile;
			hallOfFameRank++;
			var itemObject = Instantiate(hallOfFameItem, contentHallOfFameItemsTransform);
			bool isFavorite = Account.Instance2.Profile.Favorites.ContainsActiveEntry(profileEntry);

			var contentItem = itemObject.GetComponent<ContentHallOfFameItem>();
			contentItem.SetContent(hallOfFameRank, profileEntry, margins, isFavorite);
			contentItem.profileButton.onClick.AddListener(() => _profileItem2.OpenCustomProfileFromHallOfFame(profileEntry));
			contentItem.historicalRankButton.onClick.AddListener(() => _profileItem2.OnHallOfFameHistoricalRankClick(profileEntry));
			hallOfFameContentItems.Add(contentItem);
			// Ends as the last row built; GetSelectedLanguageFilter may move it to the last row
			// still shown.
			calibrationHallOfFameItem = contentItem.gameObject;
		}

		// The filters are shown only when that call returns true for the selected language.
		var button = Account.Instance2.ContainsUserProfile(LanguageManager.Instance.GetSelectedLanguage());

		languageFilters.SetActive(button);
		SetActiveFilter(ProfileItem2.selectedHallOfFameLanguageFilter);

		// The key is "language" followed by the enum's integer value.
		secondFilter.text = LocalizationManager2.Instance.GetLocalizedText("language" + ((int)LanguageManager.Instance.GetSelectedLanguage()));

		LayoutRebuilder.ForceRebuildLayoutImmediate(secondFilter.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(languageFilters.GetComponent<RectTransform>());
		languageFilters.GetComponent<HorizontalLayoutGroup>().SetLayoutHorizontal();

		hallOfFameScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = verticalNormalizedPositionHallOfFameScroll;
	}

	public void ContinueToPopulateHallOfFameItems(Vector2 pos)
	{
		// After a trigger with offset 0, the flag stays set, so later scrolling does nothing until
		// the next populate.
		if (!onDragPositionHallOfFameTop && calibrationHallOfFameItem != null && calibrationHallOfFameItem.GetComponent<ContentHallOfFameItem>().isVisible)
		{
			onDragPositionHallOfFameTop = true;
			if (!LoadNextHallOfFameCondition()) RequestNextHallOfFame();
		}
	}

	private void RequestNextHallOfFame()
	{
		// Checked again because this private method could be called without the scroll check.
		if (!LoadNextHallOfFameCondition())
		{
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintloading"), 96);
			BackendOperationsManager.Instance2.RequestGetHallOfFame(hallOfFameCollectionOffsetBackend, AppConfig.MaxPercent, onBackendGetPublicProfileHallOfFameMoreSuccess, onBackendGetPublicProfileHallOfFameMoreException);
		}
	}

	void OnEnable()
	{
		// Subscribed only while enabled, so replies that arrive while the page is disabled are not
		// handled here.
		EventDispatcher.Instance.Subscribe(onBackendGetPublicProfileHallOfFameMoreSuccess, OnParallelBundleSuccess);
		EventDispatcher.Instance.Subscribe(onBackendGetPublicProfileHallOfFameMoreException, OnParallelBundleFail);
	}

	void OnDisable()
	{
		EventDispatcher.Instance.UnsubscribeC(onBackendGetPublicProfileHallOfFameMoreSuccess, OnParallelBundleSuccess);
		EventDispatcher.Instance.UnsubscribeC(onBackendGetPublicProfileHallOfFameMoreException, OnParallelBundleFail);
	}

	private void OnParallelBundleSuccess()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		LoadNextHallOfFame();
	}

	private void OnParallelBundleFail()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// Setting 0 blocks further requests, but the rows are still appended from whatever
		// Anthologies holds.
		hallOfFameCollectionOffsetBackend = 0;
		LoadNextHallOfFame();
	}

	private void LoadNextHallOfFame() => StartCoroutine(NextHallOfFame());

	private bool LoadNextHallOfFameCondition() => hallOfFameCollectionOffsetBackend == 0;

	private IEnumerator NextHallOfFame()
	{
		var margins = profileItem2.CalculateViewportUpDownMargins(hallOfFameScrollView);
		// Adds rows after the existing ones and does not clear the list or the rank.
		foreach (var item in Account.Instance2.Anthologies)
		{
			hallOfFameRank++;
			var itemObject = Instantiate(hallOfFameItem, contentHallOfFameItemsTransform);
			var profileEntry = item;
			bool isFavorite = Account.Instance2.Profile.Favorites.ContainsActiveEntry(profileEntry);

			var contentItem = itemObject.GetComponent<ContentHallOfFameItem>();
			contentItem.SetContent(hallOfFameRank, profileEntry, margins, isFavorite);
			contentItem.profileButton.onClick.AddListener(() => profileItem2.OpenCustomProfileFromHallOfFame(profileEntry));
			contentItem.historicalRankButton.onClick.AddListener(() => profileItem2.OnHallOfFameHistoricalRankClick(profileEntry));
			hallOfFameContentItems.Add(contentItem);
		}

		// Reapplying the filter hides new rows in other languages and moves the last-row marker to
		// the new end.
		SetActiveFilter(ProfileItem2.selectedHallOfFameLanguageFilter);
		// The flag is cleared only after this one-frame wait, so scroll events in the same frame
		// cannot start another request.
		yield return null;
		onDragPositionHallOfFameTop = false;
	}

	public void SetActiveFilter(int _activeIndex)
	{
		for (int i = 0; i < languageFilters.transform.childCount; i++)
		{
			// Each filter button has two children: 0 is the unselected look and 1 is the selected
			// look. With index 1, button 1 shows child 1 and every other button shows child 0.
			languageFilters.transform.GetChild(i).transform.GetChild(0).gameObject.SetActive(false);
			languageFilters.transform.GetChild(i).transform.GetChild(1).gameObject.SetActive(false);

			if (i == _activeIndex)
			{
				languageFilters.transform.GetChild(i).transform.GetChild(1).gameObject.SetActive(true);
			}
			else
			{
				languageFilters.transform.GetChild(i).transform.GetChild(0).gameObject.SetActive(true);
			}
		}
		// Stored in a static field, so the choice survives repopulation.
		ProfileItem2.selectedHallOfFameLanguageFilter = _activeIndex;
		GetSelectedLanguageFilter();
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentHallOfFameItemsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentHallOfFameItemsTransform.parent.GetComponent<RectTransform>());
	}

	private void GetSelectedLanguageFilter()
	{
		foreach (var item in hallOfFameContentItems)
		{
			// Filter 0 shows every row, so the marker ends on the last row.
			if (ProfileItem2.selectedHallOfFameLanguageFilter == 0)
			{
				item.gameObject.SetActive(true);
				calibrationHallOfFameItem = item.gameObject;
			}
			if (ProfileItem2.selectedHallOfFameLanguageFilter == 1)
			{
				// Matching rows are not reactivated here; they keep their current active state.
				// Filter values other than 0 or 1 change nothing.
				if (LanguageManager.Instance.GetSelectedLanguage() != item.hallOfFameProfile.Language)
				{
					item.gameObject.SetActive(false);
				}

				// If no row stays active, the marker keeps its earlier object.
				if (item.gameObject.activeSelf)
				{
					calibrationHallOfFameItem = item.gameObject;
				}
			}
		}
	}
}
