/*
 * Builds a paged list of every chapter in an anthology's seasons from the player's save and the
 * asset headers, and turns a picked chapter into a restart, restore or no-energy event.
 * InitializeSnapshots counts the chapters, grows a pool of row objects, and fills
 * chapterSnapshotsDescs in the same order as the rows. ShowPage then switches on the five rows of
 * one page. Row picks arrive as the "OnChapterSnapshotRestore" event; OnChapterSnapshotRestore
 * reads the row index, dispatches the matching event and closes the popup. When the app regains
 * focus and a game pass entry exists, finished chapters are sent to the backend, and the list is
 * rebuilt after that request succeeds or straight away if there was nothing to send.
 */
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Subscriptions are live only while the object is enabled, so deactivating the parent in
/// PreCloseFocus also stops all event handling.
/// </summary>
public class ChapterSnapshotsItem : MonoBehaviour
{
	// messages
	public const string onChapterSnapshotsItemClose = "OnChapterSnapshotsItemClose";
	/// <summary>
	/// Dispatched when a picked chapter is restorable; GetLastChapterSnapshotRestoreDesc returns
	/// the desc for that pick.
	/// </summary>
	public const string onChapterSnapshotRestoreExecute = "OnChapterSnapshotRestoreExecute";
	
	// backend messages
	public const string onChapterSnapshotsBackendFetchSuccess2 = "OnChapterSnapshotsBackendFetchSuccess2";
	/// <summary>
	/// Both backend names are passed as the callback events of RequestGetChapterSnapshots and are
	/// subscribed in OnEnable.
	/// </summary>
	public const string onChapterSnapshotsBackendFetchException2 = "OnChapterSnapshotsBackendFetchException2";

	// _prefabs
	public GameObject chapterSnapshotObjectPrefab;
	public GameObject chapterSnapshotObjectsParent;

	// buttons
	public Button buttonScrollPrev;
	public Button buttonScrollNext;

	// texts
	public TextMeshProUGUI pageText;

	/// <summary>
	/// The row pool only grows: a later rebuild with fewer chapters leaves the extra rows inactive.
	/// </summary>
	private List<ChapterSnapshotObject> chapterSnapshotObjects = new List<ChapterSnapshotObject>();
	/// <summary>
	/// Indexed in step with chapterSnapshotObjects: desc i is shown by row i.
	/// </summary>
	private List<PlayerProgress> chapterSnapshotsDescs = new List<PlayerProgress>();
	/// <summary>
	/// Stays -1 until a pick arrives through OnChapterSnapshotRestore.
	/// </summary>
	private int chapterSnapshotSelected = -1;
	
	// animation stuff
	private Vector3 scaleVector;

	// private storage
	private AnthologySave anthologySave = null;
	/// <summary>
	/// Total rows across all seasons, used for the page count.
	/// </summary>
	private int chaptersCount = 0;
	/// <summary>
	/// Zero-based; the page text shows it plus one.
	/// </summary>
	private int pageIndex = 0;

	// consts
	private const int chaptersInPage = 5;
	
	// useful methods
	public PlayerProgress GetLastChapterSnapshotRestoreDesc()
	{
		// The index is checked against the row count, not the desc count.
		if (chapterSnapshotSelected < chapterSnapshotObjects.Count)
		{
			return chapterSnapshotsDescs[chapterSnapshotSelected];
		}
		else
		{
			GameUtils.LogDebugIfOn("ChapterSnapshotsItem.GetLastChapterSnapshotRestoreDesc(): null");
			return null;
		}
	}
	
	/// <summary>
	/// Works in two passes: first it sums chapters per season to size the row pool, then it builds
	/// one PlayerProgress per chapter in season order. In each desc Level holds the story index,
	/// Score the season, Lives the chapter within the season and Coins the anthology index.
	/// </summary>
	public void InitializeSnapshots(int anthologySaveSeed_)
	{
		// anthologySave
		anthologySave = Account.Instance2.FindAnthologyEntry(anthologySaveSeed_);

		// With no matching entry nothing is rebuilt and only a debug line is logged.
		if (anthologySave != null)
		{
			// work vars
			StorySaveData chapterSnapshotData = null;
			AssetStoryHeader assetChapter = null;
			AssetAnthologyHeader anthologyHeader = AssetLookup.FindAnthologyHeaderForIndex(anthologySave.AnthologyIndex);
			int firstStoryIndex = AssetLookup.GetFirstStoryIndex(anthologySave.AnthologyIndex);
			int currentStoryIndexToStart = 0;
			chaptersCount = 0;

			// A negative first story index skips both passes, but the UI part below still runs on
			// the descs from any earlier call.
			if (firstStoryIndex >= 0)
			{
				// count snapshots
				for (int i = 0; i < anthologyHeader.maxStories; i++)
				{
					// A season uses its real chapter count when its story header exists, and the
					// planned count otherwise. Example: maxStories 3, two stories of 10 and 8
					// chapters, 12 planned per season gives 10 + 8 + 12 = 30 rows.
					if (i < anthologyHeader.availableStories.Count)
					{
						assetChapter = AssetLookup.FindStoryHeaderByIndex(anthologyHeader.availableStories[i]);
						if (null != assetChapter)
						{
							chaptersCount += assetChapter.totalChaptersCount;
						}
						else
						{
							chaptersCount += anthologyHeader.plannedChaptersPerSeason;
						}
					}
					else
					{
						chaptersCount += anthologyHeader.plannedChaptersPerSeason;
					}
				}

				// extend the chapterSnapshotObjects
				if (chaptersCount > 0)
				{
					// Only the missing rows are instantiated; with 30 needed and 20 pooled, 10 are
					// added.
					if (chapterSnapshotObjects.Count < chaptersCount)
					{
						int count = chapterSnapshotObjects.Count;
						for (int i = 0; i < chaptersCount - count; i++)
						{
							GameObject newItem = GameObject.Instantiate(
								chapterSnapshotObjectPrefab,
								chapterSnapshotObjectsParent.transform,
								false);
							chapterSnapshotObjects.Add(newItem.GetComponent<ChapterSnapshotObject>());
						}
					}
				}
				else
				{
					// Zero chapters leaves the rows, descs and page from the previous build
					// unchanged.
					return;
				}

				// disable all chapterSnapshotObjects
				for (int i = 0; i < chapterSnapshotObjects.Count; i++)
				{
					// Every row starts hidden; ShowPage turns on only the current page.
					chapterSnapshotObjects[i].gameObject.SetActive(false);
				}

				// make all chapter snapshot descs states
				chapterSnapshotsDescs = new List<PlayerProgress>();

				// work vars
				int index = 0;
				// Becomes true once the playable chapter has been added, so only descs up to and
				// including it get IsLocked.
				bool needBeInit = false;

				// iterate all stories
				for (int j = 0; j < anthologyHeader.maxStories; j++)
				{
					// Seasons up to the save's default slot value are built from saved progress;
					// later seasons get bare descs with no flags.
					if (j <= anthologySave.GetDefaultSlotValue(-1))
					{
						chapterSnapshotData = Account.Instance2.FindStorySave(
							firstStoryIndex + j, -1);

						if (null != chapterSnapshotData)
						{
							// try to get asset story header
							assetChapter = AssetLookup.FindStoryHeaderByIndex(chapterSnapshotData.Header.Index);
						}
						else
						{
							assetChapter = null;
						}

						// add all chapter snapshots
						if (chapterSnapshotData != null && null != assetChapter)
						{
							// Each season adds totalChaptersCount descs, so index keeps counting
							// across seasons and becomes the row index.
							for (int i = 0; i < assetChapter.totalChaptersCount; i++)
							{
								PlayerProgress chapterSnapshotDesc = new PlayerProgress();

								// seasons
								chapterSnapshotDesc.Level = chapterSnapshotData.Header.Index;
								chapterSnapshotDesc.Score = j;
								chapterSnapshotDesc.Lives = i;
								chapterSnapshotDesc.Coins = anthologySave.AnthologyIndex;

								//
								if (chapterSnapshotDesc.Score == anthologySave.GetDefaultSlotValue(-1))
								{
									// last available chapter
									if (chapterSnapshotDesc.Lives == chapterSnapshotData.Header.Progress[0] &&
										chapterSnapshotData.Header.Progress[0] != chapterSnapshotData.Header.Progress[1])
									{
										chapterSnapshotDesc.IsVisible = true;
										// Remembered so the popup opens on that chapter's page:
										// row 12 with five rows per page opens page 2.
										currentStoryIndexToStart = index;
									}
									else if (chapterSnapshotDesc.Lives - 1 == chapterSnapshotData.Header.Progress[0] &&
										chapterSnapshotData.Header.Progress[0] == chapterSnapshotData.Header.Progress[1])
									{
										chapterSnapshotDesc.IsVisible = true;
										currentStoryIndexToStart = index;
									}
									else if (chapterSnapshotDesc.Lives < chapterSnapshotData.Header.Progress[0])
									{
										chapterSnapshotDesc.IsEnabled = true;
									}
									else if (
										chapterSnapshotDesc.Lives == chapterSnapshotData.Header.Progress[0] &&
										chapterSnapshotData.Header.Progress[0] == chapterSnapshotData.Header.Progress[1])
									{
										chapterSnapshotDesc.IsEnabled = true;
									}
								}
								else
								{
									// Every chapter of an earlier season is enabled.
									chapterSnapshotDesc.IsEnabled = true;
								}

								//
								if (
									chapterSnapshotDesc.Lives < assetChapter.availableChaptersCount)
								{
									// non empty label
									chapterSnapshotDesc.IsSelected = chapterSnapshotData.HasChapterSnapshot(chapterSnapshotDesc.Lives);

									// first chapter of a season
									if (
										chapterSnapshotDesc.Lives == 0)
									{
										// The first chapter of a season is always flagged as a
										// restart target; the first chapter of the first season
										// also gets IsDirty, which OnChapterSnapshotRestore uses
										// for its no-energy start.
										chapterSnapshotDesc.IsHidden = true;
										if (chapterSnapshotDesc.Score == 0)
										{
											// first chapter of the first season
											chapterSnapshotDesc.IsDirty = true;
										}
									}

									// try cache new label
									if (
										chapterSnapshotDesc.Lives == chapterSnapshotData.Header.Progress[0] &&
										chapterSnapshotData.Header.Progress[0] != chapterSnapshotData.Header.Progress[1])
									{
										// On the current chapter IsHidden is replaced by the
										// save's cache check, so it can be cleared even when the
										// chapter is first.
										chapterSnapshotDesc.IsHidden = chapterSnapshotData.HasPack();
									}
								}

								// page part
								if (
									chapterSnapshotDesc.IsHidden ||
									chapterSnapshotDesc.IsSelected ||
									chapterSnapshotDesc.IsVisible)
								{
									// Labels are one-based: season index 1 and chapter 2 give the
									// localized "episode" word followed by "2.3".
									int labelSeasonIndex = chapterSnapshotDesc.Score + 1;
									int labelStoryIndex = chapterSnapshotDesc.Lives + 1;
									//
									chapterSnapshotDesc.Label =
										LocalizationManager2.Instance.GetLocalizedText("episode") + " " +
										labelSeasonIndex.ToString() + "." + labelStoryIndex.ToString();
								}

								// labels
								if (
									needBeInit == false)
								{
									// the first notification
									chapterSnapshotDesc.IsLocked = true;
								}

								// counter
								if (chapterSnapshotDesc.IsVisible)
								{
									// Set after IsLocked was applied, so the playable chapter
									// itself is still locked.
									needBeInit = true;
								}

								// add
								chapterSnapshotsDescs.Add(chapterSnapshotDesc);
								index++;
							}
						}
						else if (j < anthologyHeader.availableStories.Count)
						{
							// A season inside the saved range but without a save gets default
							// rows, labelled only on its first chapter.
							assetChapter = AssetLookup.FindStoryHeaderByIndex(anthologyHeader.availableStories[j]);
							if (null != assetChapter)
							{
								// Only the first chapter of each such season is flagged, labelled
								// and locked; the rest are plain descs.
								for (int k = 0; k < assetChapter.totalChaptersCount; k++)
								{
									PlayerProgress chapterSnapshotDesc = new PlayerProgress();

									// fill
									chapterSnapshotDesc.Score = j;
									chapterSnapshotDesc.Lives = k;
									chapterSnapshotDesc.Coins = anthologySave.AnthologyIndex;

									// page part
									if (
										chapterSnapshotDesc.Lives == 0)
									{
										chapterSnapshotDesc.IsHidden = true;
										if (chapterSnapshotDesc.Score == 0)
										{
											chapterSnapshotDesc.IsDirty = true;
										}
									}

									// page part
									if (
										chapterSnapshotDesc.Lives == 0)
									{
										int labelSeasonIndex = chapterSnapshotDesc.Score + 1;
										int labelStoryIndex = chapterSnapshotDesc.Lives + 1;
										//
										chapterSnapshotDesc.Label =
											LocalizationManager2.Instance.GetLocalizedText("episode") + " " +
											labelSeasonIndex.ToString() + "." + labelStoryIndex.ToString();
									}

									// labels
									if (
										needBeInit == false)
									{
										// the first notification
										chapterSnapshotDesc.IsLocked = true;
									}

									// add
									chapterSnapshotsDescs.Add(chapterSnapshotDesc);
									index++;
								}
							}
							else
							{
								for (int k = 0; k < anthologyHeader.plannedChaptersPerSeason; k++)
								{
									PlayerProgress chapterSnapshotDesc = new PlayerProgress();

									// fill
									chapterSnapshotDesc.Score = j;
									chapterSnapshotDesc.Lives = k;
									chapterSnapshotDesc.Coins = anthologySave.AnthologyIndex;

									// page part
									if (
										chapterSnapshotDesc.Lives == 0)
									{
										chapterSnapshotDesc.IsHidden = true;
										if (chapterSnapshotDesc.Score == 0)
										{
											chapterSnapshotDesc.IsDirty = true;
										}
									}

									// page part
									if (
										chapterSnapshotDesc.Lives == 0)
									{
										int labelSeasonIndex = chapterSnapshotDesc.Score + 1;
										int labelStoryIndex = chapterSnapshotDesc.Lives + 1;
										//
										chapterSnapshotDesc.Label =
											LocalizationManager2.Instance.GetLocalizedText("episode") + " " +
											labelSeasonIndex.ToString() + "." + labelStoryIndex.ToString();
									}

									// labels
									if (
										needBeInit == false)
									{
										// the first notification
										chapterSnapshotDesc.IsLocked = true;
									}

									// add
									chapterSnapshotsDescs.Add(chapterSnapshotDesc);
									index++;
								}
							}
						}
						else
						{
							for (int k = 0; k < anthologyHeader.plannedChaptersPerSeason; k++)
							{
								PlayerProgress chapterSnapshotDesc = new PlayerProgress();

								// fill
								chapterSnapshotDesc.Score = j;
								chapterSnapshotDesc.Lives = k;
								chapterSnapshotDesc.Coins = anthologySave.AnthologyIndex;

								// page part
								if (
									chapterSnapshotDesc.Lives == 0)
								{
									chapterSnapshotDesc.IsHidden = true;
									if (chapterSnapshotDesc.Score == 0)
									{
										chapterSnapshotDesc.IsDirty = true;
									}
								}

								// page part
								if (
									chapterSnapshotDesc.Lives == 0)
								{
									int labelSeasonIndex = chapterSnapshotDesc.Score + 1;
									int labelStoryIndex = chapterSnapshotDesc.Lives + 1;
									//
									chapterSnapshotDesc.Label =
										LocalizationManager2.Instance.GetLocalizedText("episode") + " " +
										labelSeasonIndex.ToString() + "." + labelStoryIndex.ToString();
								}

								// labels
								if (
									needBeInit == false)
								{
									// the first notification
									chapterSnapshotDesc.IsLocked = true;
								}

								// add
								chapterSnapshotsDescs.Add(chapterSnapshotDesc);
								index++;
							}
						}
					}
					else if (j < anthologyHeader.availableStories.Count)
					{
						// Seasons past the save's range get descs with only their indices filled,
						// so their rows carry no flags, label or lock.
						assetChapter = AssetLookup.FindStoryHeaderByIndex(anthologyHeader.availableStories[j]);
						if (null != assetChapter)
						{
							for (int k = 0; k < assetChapter.totalChaptersCount; k++)
							{
								PlayerProgress chapterSnapshotDesc = new PlayerProgress();

								// fill
								chapterSnapshotDesc.Score = j;
								chapterSnapshotDesc.Lives = k;
								chapterSnapshotDesc.Coins = anthologySave.AnthologyIndex;

								// add
								chapterSnapshotsDescs.Add(chapterSnapshotDesc);
								index++;
							}
						}
						else
						{
							for (int k = 0; k < anthologyHeader.plannedChaptersPerSeason; k++)
							{
								PlayerProgress chapterSnapshotDesc = new PlayerProgress();

								// fill
								chapterSnapshotDesc.Score = j;
								chapterSnapshotDesc.Lives = k;
								chapterSnapshotDesc.Coins = anthologySave.AnthologyIndex;

								// add
								chapterSnapshotsDescs.Add(chapterSnapshotDesc);
								index++;
							}
						}
					}
					else
					{
						for (int k = 0; k < anthologyHeader.plannedChaptersPerSeason; k++)
						{
							PlayerProgress chapterSnapshotDesc = new PlayerProgress();

							// fill
							chapterSnapshotDesc.Score = j;
							chapterSnapshotDesc.Lives = k;
							chapterSnapshotDesc.Coins = anthologySave.AnthologyIndex;

							// add
							chapterSnapshotsDescs.Add(chapterSnapshotDesc);
							index++;
						}
					}
				}
			}

			// The pass state only sets the boolean each row receives in Initialize.
			PassProductInfo gamePassState = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);

			// ui part
			for (int i = 0; i < chapterSnapshotsDescs.Count; i++)
			{
				// Each row is active only while Initialize runs; ShowPage decides which rows stay
				// visible.
				chapterSnapshotObjects[i].gameObject.SetActive(true);
				chapterSnapshotObjects[i].Initialize(
					gamePassState != null, i, chapterSnapshotsDescs[i]);
				// After this loop the page index is reset and the page holding
				// currentStoryIndexToStart is shown, or page 0 if no chapter was marked playable.
				chapterSnapshotObjects[i].gameObject.SetActive(false);
			}

			// page
			pageIndex = 0;

			// ui
			ShowPage(currentStoryIndexToStart / chaptersInPage);
		}
		else
		{
			GameUtils.LogDebugIfOn("ChapterSnapshotsItem.InitializeSnapshots(): anthologySave is null");
		}
	}
	
	/// <summary>
	/// A failed fetch only removes the wait animation; the list keeps its earlier contents.
	/// </summary>
	private void OnChapterSnapshotsBackendFetchException()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
	}

	/// <summary>
	/// Restores the focus manager before the popup is hidden and the close event is sent.
	/// </summary>
	public void CloseFocus()
	{
		ApplicationFocusManager.Restore();
		PreCloseFocus();
	}

	public void PreCloseFocus()
	{
		// The parent's alpha is zeroed and its scale reset to the value captured in Start, so a
		// reopen begins from the original size.
		transform.parent.GetComponent<CanvasGroup>().alpha = 0.0f;

		// The scale reset relies on Start having already run to capture scaleVector.
		transform.GetComponent<RectTransform>().localScale = scaleVector;

		// notify
		EventDispatcher.Instance.Dispatch(onChapterSnapshotsItemClose, 0.01f);

		// close
		transform.parent.gameObject.SetActive(false);
	}

	// Start is called before the first frame update
	void Start()
    {
		// Captured once, before the first frame, as the rest scale restored on every close.
		scaleVector = transform.localScale;
	}

	/// <summary>
	/// The picked row index comes from the dispatcher's int data. Every valid pick ends by closing
	/// the popup, whatever event it sends.
	/// </summary>
	private void OnChapterSnapshotRestore()
	{
		//
		chapterSnapshotSelected = EventDispatcher.Instance.GetIntDataC();

		// An index at or above the row count is only logged, and the popup stays open.
		if (chapterSnapshotSelected < chapterSnapshotObjects.Count)
		{
			// ignore 1-1 chapter start
			if (
				chapterSnapshotsDescs[chapterSnapshotSelected].IsDirty &&
				chapterSnapshotsDescs[chapterSnapshotSelected].Score == 0 &&
				chapterSnapshotsDescs[chapterSnapshotSelected].Lives == 0)
			{
				//
				EventDispatcher.Instance.Dispatch("OnPopupStoryRestartManagerRestartStory0", 0f);

				// close
				CloseFocus();

				// Chapter 1.1 with IsDirty restarts the first season without the energy check
				// below.
				return;
			}

			// regular popup
			if (
				Account.Instance2.CurrentScore.Value() > 0 ||
				LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) ||
				LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory,
					chapterSnapshotsDescs[chapterSnapshotSelected].Level, -1))
			{
				// Energy above zero, an active free-tea event or a free-story event for this story
				// lets the pick go ahead.
				if (chapterSnapshotsDescs[chapterSnapshotSelected].Lives == 0)
				{
					// restart story by season
					if (chapterSnapshotsDescs[chapterSnapshotSelected].Score == 0)
					{
						// Season first chapters map to one restart event per season, covering
						// seasons 0 to 4; any higher season is only logged.
						EventDispatcher.Instance.Dispatch("OnPopupStoryRestartManagerRestartStory0", 0f);
					}
					else if (chapterSnapshotsDescs[chapterSnapshotSelected].Score == 1)
					{
						EventDispatcher.Instance.Dispatch("OnPopupStoryRestartManagerRestartStory1", 0f);
					}
					else if (chapterSnapshotsDescs[chapterSnapshotSelected].Score == 2)
					{
						EventDispatcher.Instance.Dispatch("OnPopupStoryRestartManagerRestartStory2", 0f);
					}
					else if (chapterSnapshotsDescs[chapterSnapshotSelected].Score == 3)
					{
						EventDispatcher.Instance.Dispatch("OnPopupStoryRestartManagerRestartStory3", 0f);
					}
					else if (chapterSnapshotsDescs[chapterSnapshotSelected].Score == 4)
					{
						EventDispatcher.Instance.Dispatch("OnPopupStoryRestartManagerRestartStory4", 0f);
					}
					else
					{
						// Later chapters try restart first, through IsHidden, then restore,
						// through IsSelected.
						GameUtils.LogDebugIfOn("ChapterSnapshotsItem.OnChapterSnapshotRestore(): impossible condition 1");
					}
				}
				else if (chapterSnapshotsDescs[chapterSnapshotSelected].IsHidden)
				{
					// restart chapter
					EventDispatcher.Instance.Dispatch(
						"OnPopupStoryRestartManagerRestartChapter", 0f);
				}
				else if (chapterSnapshotsDescs[chapterSnapshotSelected].IsSelected)
				{
					// restore chapter
					EventDispatcher.Instance.Dispatch(
						onChapterSnapshotRestoreExecute, 0f);
				}
				else
				{
					GameUtils.LogDebugIfOn("ChapterSnapshotsItem.OnChapterSnapshotRestore(): impossible condition 2");
				}
			}
			else
			{
				// Without energy the backend result is set to -1 before the no-energy popup event
				// is sent.
				SceneLobbyManager2.startPlayChapterBackendOperationResult = -1;
				EventDispatcher.Instance.Dispatch("OnNeedToShowNoMoreEnergyPopup", 0.1f);
			}

			//
			CloseFocus();
		}
		else
		{
			GameUtils.LogDebugIfOn("ChapterSnapshotsItem.OnChapterSnapshotRestore(): impossible condition 3");
		}
	}

	/// <summary>
	/// After a successful fetch the wait animation is removed and the list is rebuilt from the
	/// refreshed save.
	/// </summary>
	private void OnChapterSnapshotsBackendFetchSuccess()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();

		// reload
		if (anthologySave != null)
		{
			// The anthology index is passed back as the lookup key for FindAnthologyEntry.
			InitializeSnapshots(anthologySave.AnthologyIndex);
		}
	}

	/// <summary>
	/// Shows rows whose index falls in the five-row window of pageIndex_ and sets the scroll
	/// buttons and the "current/total" text.
	/// </summary>
	public void ShowPage(int pageIndex_)
	{
		// make the page index and page count
		pageIndex = pageIndex_;

		// estimate chapters count
		int maxPage = chaptersCount / chaptersInPage;
		// Ceiling division: 12 chapters give 12 / 5 = 2, plus one for the remainder, so 3 pages.
		if (chaptersCount % chaptersInPage != 0)
		{
			maxPage++;
		}
		
		// ui
		for (int i = 0; i < chapterSnapshotsDescs.Count; i++)
		{
			// Page 1 shows rows 5 to 9; rows beyond the desc count are left as they are.
			if (
				i >= pageIndex_ * chaptersInPage &&
				i < (pageIndex_ + 1) * chaptersInPage)
			{
				chapterSnapshotObjects[i].gameObject.SetActive(true);
			}
			else
			{
				chapterSnapshotObjects[i].gameObject.SetActive(false);
			}
		}

		// scroll buttons
		if (pageIndex_ == 0)
		{
			// On the first page only Next is enabled; on the last page only Prev.
			buttonScrollPrev.interactable = false;
			buttonScrollNext.interactable = true;
		}
		else if (pageIndex_ == maxPage - 1)
		{
			buttonScrollPrev.interactable = true;
			buttonScrollNext.interactable = false;
		}
		else
		{
			buttonScrollPrev.interactable = true;
			buttonScrollNext.interactable = true;
		}

		// page text
		pageIndex_++;
		// The one-based page number is written twice, once through the property and once through
		// SetText.
		pageText.text = pageIndex_.ToString() + "/" + maxPage.ToString();
		pageText.SetText(pageIndex_.ToString() + "/" + maxPage.ToString(), true);
	}

	/// <summary>
	/// Steps back one page without going below 0, then redraws.
	/// </summary>
	public void ScrollPageLeft()
	{
		if (pageIndex - 1 >= 0)
		{
			pageIndex--;
		}

		ShowPage(pageIndex);
	}

	/// <summary>
	/// Subscriptions are paired with the unsubscriptions in OnDisable, so events reach this popup
	/// only while it is shown.
	/// </summary>
	private void OnEnable()
	{
		EventDispatcher.Instance.Subscribe("OnChapterSnapshotRestore", OnChapterSnapshotRestore);
		EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", OnApplicationFocusBasicSyncSuccess);
		EventDispatcher.Instance.Subscribe(onChapterSnapshotsBackendFetchSuccess2, OnChapterSnapshotsBackendFetchSuccess);
		EventDispatcher.Instance.Subscribe(onChapterSnapshotsBackendFetchException2, OnChapterSnapshotsBackendFetchException);
	}
	
	private void OnDisable()
	{
		EventDispatcher.Instance.UnsubscribeC("OnChapterSnapshotRestore", OnChapterSnapshotRestore);
		EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", OnApplicationFocusBasicSyncSuccess);
		EventDispatcher.Instance.UnsubscribeC(onChapterSnapshotsBackendFetchSuccess2, OnChapterSnapshotsBackendFetchSuccess);
		EventDispatcher.Instance.UnsubscribeC(onChapterSnapshotsBackendFetchException2, OnChapterSnapshotsBackendFetchException);
	}

	private void OnDestroy()
	{
	}

	public void OnChapterSnapshotsItemClose()
	{
		// close
		CloseFocus();
	}

	/// <summary>
	/// Shows a localized tutorial popup with a single ok button.
	/// </summary>
	public void OnInfoButtonClick()
	{
		// message box
		CommonUserInterface.Instance.ShowGenericPopup(
			LocalizationManager2.Instance.GetLocalizedText("chaptersnapshotstitle"),
			LocalizationManager2.Instance.GetLocalizedText("chaptersnapshotstutorial"),
			LocalizationManager2.Instance.GetLocalizedText("ok"),
			UiScreenId.popupEnergyHint, 0f, 28);
	}

	/// <summary>
	/// Steps forward one page and stops at the last page, using the same ceiling division as
	/// ShowPage.
	/// </summary>
	public void ScrollPageRight()
	{
		// estimate chapters count
		int maxPage = chaptersCount / 5;
		if (chaptersCount % 5 != 0)
		{
			maxPage++;
		}

		if (pageIndex + 1 < maxPage)
		{
			pageIndex++;
		}

		ShowPage(pageIndex);
	}

	/// <summary>
	/// Runs after the focus sync event. It builds the finished-chapter list and asks the backend
	/// for snapshots when that list is not empty; otherwise it rebuilds the list from local data
	/// right away.
	/// </summary>
	private void OnApplicationFocusBasicSyncSuccess()
	{
		bool newSyncRequired = false;
		
		// A fetch is requested only with a game pass entry and with the active save slot's
		// ExtraSlots value at zero.
		PassProductInfo gamePassState = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
		if (
			anthologySave != null &&
			gamePassState != null &&
			anthologySave.ExtraSlots[anthologySave.ActiveSaveSlot] == 0)
		{
			StorySaveData chapterSnapshotData = null;	// note: no cache
			AssetAnthologyHeader anthologyHeader = AssetLookup.FindAnthologyHeaderForIndex(anthologySave.AnthologyIndex);

			SimpleJSON.JSONArray finishedChaptersArray = new JSONArray();

			// iterate all stories
			for (int j = 0; j < anthologyHeader.maxStories; j++)
			{
				// Only seasons up to the save's default slot value that also have an available
				// story contribute.
				if (
					j <= anthologySave.GetDefaultSlotValue(-1) &&
					j < anthologyHeader.availableStories.Count)
				{
					chapterSnapshotData = Account.Instance2.FindStorySave(
						anthologyHeader.availableStories[j], -1);

					if (chapterSnapshotData != null)
					{
						for (int k = 0; k < chapterSnapshotData.ChapterSnapshots.Count; ++k)
						{
							// Each finished chapter is encoded as season times 50 plus its chapter
							// number: season 2, chapter 7 gives 107.
							finishedChaptersArray.Add(j * 50 + chapterSnapshotData.ChapterSnapshots[k]);
						}
					}
				}
			}

			// The popup is rebuilt later by the success handler, so the local rebuild below is
			// skipped.
			if (finishedChaptersArray.Count > 0)
			{
				//
				newSyncRequired = true;
				
				// wait
				CommonUserInterface.Instance.ShowConnectingAnimationWithHint(
					LocalizationManager2.Instance.GetLocalizedText("serversync"), 96);

				//
				BackendOperationsManager.Instance2.RequestGetChapterSnapshots(
					anthologySave.AnthologyIndex,
					anthologySave.ActiveSaveSlot,
					finishedChaptersArray,
					onChapterSnapshotsBackendFetchSuccess2,
					onChapterSnapshotsBackendFetchException2);
			}
		}

		// Without a request the list is rebuilt at once, so it still reflects the synced save.
		if (!newSyncRequired && anthologySave != null)
		{
			InitializeSnapshots(anthologySave.AnthologyIndex);
		}
	}
}
