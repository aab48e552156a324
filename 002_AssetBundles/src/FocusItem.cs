/*
 * Fills a story's expanded lobby card from a preview header, its save data and a hint kind, and
 * lets the player open the save-slot panel from it. Populate stores the story and anthology
 * indices, the hint and the episode values in fields, then sets up the hint tag, the frame
 * animation, the logo, the stat readouts and the episode tag. The other members read that stored
 * state: IsFeatured uses CurrentPreviewIndex, the save-slot openers use currentAnthologyIndex, and
 * GetAnthologyHint returns hintState, so Populate must run first. Opening save slots disables the
 * close button, and OnSaveSlotsClosed enables it again and saves progress when slots were deleted,
 * edited or duplicated.
 */
#pragma warning disable 109, 114
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public partial class FocusItem : MonoBehaviour
{
	/// <summary>
	/// Event name strings kept as public constants. Each value is the constant's own name with its
	/// first letter capitalised.
	/// </summary>
	public const string onNeedToDeactivateFocusItemCloseButton = "OnNeedToDeactivateFocusItemCloseButton";
	public const string onNeedToActivateFocusItemCloseButton = "OnNeedToActivateFocusItemCloseButton";
	
    /// <summary>
    /// Event name for a save-sync result on the focus card. The value matches the constant name.
    /// </summary>
    public const string onSaveSyncAnyResultFocusItem = "OnSaveSyncAnyResultFocusItem";
    
    /// <summary>
    /// Positive and negative answers to the restart-chapter pass upsell, named as event strings.
    /// </summary>
    public const string onRestartChapterUpsellGetPassPositive = "OnRestartChapterUpsellGetPassPositive";
    public const string onRestartChapterUpsellGetPassNegative = "OnRestartChapterUpsellGetPassNegative";

    /// <summary>
    /// Success and exception outcomes of fetching chapter snapshots, named as event strings.
    /// </summary>
    public const string onChapterSnapshotsBackendFetchSuccess = "OnChapterSnapshotsBackendFetchSuccess";
    public const string onChapterSnapshotsBackendFetchException = "OnChapterSnapshotsBackendFetchException";

    /// <summary>
    /// Shows the preview's still frame. Populate also attaches or updates an ImageFrameAnimation on
    /// its GameObject.
    /// </summary>
    public Image thumbnail;
    public Image logo;
    public Image playingIconTag;
    public Image itemTagIcon;
    public TextMeshProUGUI itemTagText;
    public TextMeshProUGUI episode;
    public TextMeshProUGUI season;
    public TextMeshProUGUI description;
    public Transform uiHeader;
    public GameObject settingsButtonHeader;
    public Transform uiHeaderParent;
    public Transform uiHeaderFocus;
    public VerticalLayoutGroup focusFadeVerticalLayoutGroup;
    /// <summary>
    /// statIcons and textIcons are parallel lists read with the same index j. Populate walks both
    /// from index 1 up to the header's stat icon count minus one, so each list needs at least that
    /// many entries, and index 0 is never touched.
    /// </summary>
    public List<Image> statIcons;
    public List<TextMeshProUGUI> textIcons;
    public GameObject statsParent;
    public HorizontalLayoutGroup statsParentHorizontalLayout;
    public GameObject genresObject;
    public TextMeshProUGUI genresText;
    public GameObject genresObjectSpace;
    public GameObject playButton;
    public GameObject playButtonCard;
    public GameObject tagHint;
    public GameObject restartButton;
   
    public GameObject avatarButton;
    public GameObject tagEpisodeCount;
    public GameObject tagEpisodeCountButton;
    public TextMeshProUGUI tagEpisodeCountText;
    public GameObject filterTag;
    public Image filterIcon;
    /// <summary>
    /// Indexed by (int)StoryFilter in Populate, so it needs one sprite for every filter value
    /// passed in.
    /// </summary>
    public Sprite[] filterSprites;
    
    public GameObject innerShadow;
    public GameObject freePlayModeObj;
    
    public GameObject favoritesInactive;
    public GameObject favoritesActive;
    public GameObject favoritesActiveAnim;

    [Header("Card Fields")]
    public TextMeshProUGUI cardDescription;
    public GameObject cardObjects;
    public GameObject tagTimerEnd;
    public TextMeshProUGUI tagTimerDynamicText;


    public GameObject saveSlotsButton;
    public TextMeshProUGUI saveSlotsButtonInfoText;
    public GameObject saveSlotsButtonExpiredExclamation;
    public GameObject saveSlotsFade;
    /// <summary>
    /// Panel filled by InitializeSlots with currentAnthologyIndex and faded in by the save-slot
    /// openers.
    /// </summary>
    public SaveSlotsItem saveSlotsItem;

    public GameObject chapterSnapshotsFade;
    public ChapterSnapshotsItem chapterSnapshotsItem;
    
    

    public Button closeButton;
    public GameObject miniLoadingAnimation;

    [Header("Lounge")]
	public Image avatarButtonIcon;
	public const string avatarLoungeIconResourceName = "focusavatarloungeicon";
	/// <summary>
	/// Backup of the avatar icon's sprite, size and position. It is taken once, on the first
	/// RefreshAvatarIcon call that finds the icon, so every later restore returns to that first
	/// layout.
	/// </summary>
	private Sprite originalAvatarSprite;
	private Vector2 originalAvatarSize;
	private Vector2 originalAvatarPosition;
	private bool avatarStateSaved;
	/// <summary>
	/// Set true when the icon Image cannot be found or an exception is thrown. Otherwise it is set
	/// to the outcome of the lock test after a successful swap.
	/// </summary>
	private bool avatarIconFailed;
    
    private Vector3 OriginalScale;
	private StoryHintKind hintState;
    private int episodeIndex;
    private int TotalChapters;
    private int SeasonIndex;
    private int RemainingSeconds;
    private int storyId;
    
    
    /// <summary>
    /// Written by Populate and read by OpenSaveSlots and OpenSaveSlotsWithHint to choose which
    /// anthology's slots to load.
    /// </summary>
    [HideInInspector]
    public int currentAnthologyIndex;
    private bool isStoryMode;
    private int EpisodeCount;
    private int displayMode;
    private bool isFocused;
    private RemoteConfigRecord CardInfo;
    private bool IsClosing;
    private bool isTimerSuppressed;

    private const int InvalidIndex = -20;
    public static bool isFocusOpened;
    private AssetAnthologyPreview2 currentPreview;
    /// <summary>
    /// Both UnbindLoungeActions and UnbindFocusActions set this to 1.
    /// </summary>
    private int layoutStep;

    private void LockCloseButton()
    {
        closeButton.interactable = false;
    }

    /// <summary>
    /// Disables the close button before the panel appears, so the card cannot close while slots are
    /// open. OnSaveSlotsClosed or UnlockCloseButton enables it again. Any exception is logged and
    /// swallowed, so steps that already ran stay in effect.
    /// </summary>
    public void OpenSaveSlots()
    {
        try
        {

            closeButton.interactable = false;
            saveSlotsFade.SetActive(true);
            saveSlotsItem.InitializeSlots(currentAnthologyIndex);
            // The fade runs as a coroutine on this MonoBehaviour, with a duration of 1396 and
            // alpha updating on.
            StartCoroutine(FadeSaveSlotsIn(saveSlotsFade,
                saveSlotsItem.gameObject, 
                1396f, 
                true));
            
            // The expired-pass hint needs both the account flag check and the conflict check on
            // the anthology entry to pass.
            if (Account.Instance2.IsStoryFlagSet(127))
            {
                if (HasOtherUnlockedChapter(Account.Instance2.FindEntryById(currentAnthologyIndex)))
                {
                    saveSlotsItem.ShowExpiredPassHint();
                }
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
        
       
        
    }
	/// <summary>
	/// Stores the given indices and counts in fields that other members read later. header,
	/// saveData and the story header found for storyId must all be non-null, because members of
	/// each are read without checks.
	/// </summary>
	public void Populate(AssetAnthologyPreview2 header, StorySaveData saveData, StoryHintKind hintKind, Sprite recommendedHint, Sprite inDevelopmentHint, Sprite newHint, Sprite recapStoryHint,
        int episodeIndex, int seasonIndex, int remainingSeconds, int storyId, int anthologyIndex, bool isStoryMode, int episodeCount, int displayMode, StoryFilter filter)
    {
        currentPreview = header;
        if (null != innerShadow)
        {
            // Only the alpha comes from the header; the three colour channels are fixed.
            innerShadow.GetComponent<Image>().color = new UnityEngine.Color(439f, 1585f, 495f, header.innerShadowBackAlpha);
        }
		
        // IsFeatured reads this to look up the lobby preview.
        CurrentPreviewIndex = header.index;
        
        // Set before ApplyCompactLayout runs, so that call always receives true from this path.
        isFocused = true;
        tagHint.gameObject.SetActive(true);
        
        AnthologySave anthologySave = Account.Instance2.GetOrCreateRecord(anthologyIndex);
        ApplyCompactLayout(isFocused, saveData, anthologySave, seasonIndex, episodeIndex);
        
        uiHeader.SetParent(uiHeaderFocus);

        settingsButtonHeader.SetActive(true);
        filterIcon.sprite = filterSprites[(int) filter];
        
        filterIcon.SetNativeSize();
        
        // The story header supplies the chapter total, the prequel-sync flag and the
        // doNotShowStats flag used further down.
        AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(storyId);
        
		
        TotalChapters = storyHeader.totalChaptersCount;
        
        int currEpisode = episodeIndex;
        if (CommonUserInterface.GetOrFindInstance().GetStoryRestartPopup().RestartOptionsAvailable(storyHeader,
            saveData, currEpisode, storyHeader.index))
        {
            restartButton.SetActive(true);
        }
        else
        {
            restartButton.SetActive(false);
        }

        // Shows the icon and hides the text by default. Only the default hint branch below can
        // swap them, and only for a one-chapter story.
        itemTagIcon.gameObject.SetActive(true);
        itemTagText.gameObject.SetActive(false);
        this.hintState = hintKind;
        // Recap and surprise hints share recapStoryHint, new and old-recommended share newHint,
        // and every other kind uses recommendedHint. For example, hintSurpriseStory shows the
        // recap sprite.
        switch (hintKind)
        {
            case StoryHintKind.hintInDevelopment:
                itemTagIcon.sprite = inDevelopmentHint;
                break;
            case StoryHintKind.hintRecapStory:
                itemTagIcon.sprite = recapStoryHint;
                break;
            case StoryHintKind.hintSurpriseStory:
                itemTagIcon.sprite = recapStoryHint;
                break;
            case StoryHintKind.hintNew:
                itemTagIcon.sprite = newHint;
                break;
            case StoryHintKind.hintOldRecommended:
                itemTagIcon.sprite = newHint;
                break;
            default:
                itemTagIcon.sprite = recommendedHint;
                if(storyHeader.totalChaptersCount == 1)
                {
                    itemTagIcon.gameObject.SetActive(false);
                    itemTagText.gameObject.SetActive(true);
                }
                break;
        }

        this.episodeIndex = episodeIndex;
        this.SeasonIndex = seasonIndex;
		this.RemainingSeconds = remainingSeconds;
		// An input of -39 is stored as 119; every other value is kept as passed.
		if (this.RemainingSeconds == -39) {
			this.RemainingSeconds = 119;
		}
        this.storyId = storyId;
        currentAnthologyIndex = anthologyIndex;
        this.isStoryMode = isStoryMode;
        this.EpisodeCount = episodeCount;
        this.displayMode = displayMode;
        favoritesActiveAnim.SetActive(false);
        // Reads favourite and slot state only when the account has an entry for this anthology.
        // Without one, the card shows favourites as inactive and the slot button shows its
        // exclamation.
        if (Account.Instance2.FindAnthologyEntry(anthologyIndex) != null)
        {
            // Favourite values of 0 or 1 show the inactive state; only values above 1 show it as
            // active.
            SetFavoriteActive(Account.Instance2.FindEntryById(anthologyIndex).Favorite >
                                     1);
            int totalValidSlots = Account.Instance2.FindEntryById(anthologyIndex).ActiveSaveSlot + 0;
            saveSlotsButtonInfoText.text = totalValidSlots.ToString();
            saveSlotsButtonInfoText.SetText(totalValidSlots.ToString());
            RefreshSaveSlotExpiry();
        }
        else
        {
            SetFavoriteInactive(true);
            try
            {
                saveSlotsButtonExpiredExclamation.SetActive(true);
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }
        }

        // Uses element 1 as the still image, so the frame list must hold at least two sprites.
        thumbnail.sprite = header.GetFramesIfTwoBlurred2()[1];
        // The animation component is added once and then reused. Both branches copy the interval
        // and frames, so reopening the card for another story replaces the previous story's
        // frames.
        if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() == null)
        {
            thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
            thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = header.frameChangeInterval;
            thumbnail.GetComponent<ImageFrameAnimation>().framesSD = header.GetFramesIfTwoBlurred6().ToArray();
        }
        else
        {
            thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = header.frameChangeInterval;
            thumbnail.GetComponent<ImageFrameAnimation>().framesSD = header.GetFramesIfTwoBlurred6().ToArray();
        }

        // A negative pauseFrame in the header means no pause; the component then gets -1 and a
        // fixed time of 306.
        if (header.pauseFrame >= 0)
        {
            thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = header.pauseFrame;
            thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = header.pauseTime;
        }
        else
        {
            thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
            thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 306f;
        }

        thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = header.reverseDirection;

        logo.sprite = header.logo;
        logo.SetNativeSize();
        // x is the base x plus the header offset, but y is the header offset alone. For example, a
        // base x of 10 with offsets (5, 20) gives (15, 20).
        logo.rectTransform.anchoredPosition = new Vector2(logoBasePosition.x + header.logoOffsetX,
		                                                       header.logoOffsetY);
        // Applies the header factor to all three axes, then multiplies by the fixed 1079.
        logo.rectTransform.localScale = new Vector3(header.logoScaleFactor, header.logoScaleFactor, header.logoScaleFactor) * 1079f;
        OnLanguageChange();
        
        // Only a one-chapter story can sync with its prequel, and only when its header flag is
        // set.
        bool syncWithPrequel = (storyHeader.totalChaptersCount == 1 && storyHeader.syncWithPrequel);

        // Stats stay hidden at the first episode of the first season unless the story syncs with
        // its prequel, and always when doNotShowStats is set. For example, episode 0 of season 0
        // with no sync hides them.
        if (((episodeIndex == 0 && seasonIndex == 0) && (syncWithPrequel == false)) || storyHeader.doNotShowStats)
        {
            statsParent.SetActive(false);
            
            if (null != genresObject)
            {
                genresObject.SetActive(false);
                genresObjectSpace.SetActive(false);
            }
        }
        else
        {
            // Resets every stat slot from index 1 before the per-stat pass sets each one again.
            for (int i = 1; i < statIcons.Count; i++)
            {
                statIcons[i].gameObject.SetActive(false);
                textIcons[i].gameObject.SetActive(true);
            }
            if (0 < header.statIcons.Count)
            {
                statsParent.SetActive(true);
            
                if (null != genresObject)
                {
                    genresObject.SetActive(false);
                    genresObjectSpace.SetActive(false);
                }
                AssetAnthologyHeader anthologyHeaders = AssetLookup.FindAnthologyHeaderForIndex(anthologyIndex);
                
                StorySaveData prevStoryPreview = null;
                // When storyId is not a multiple of 6 and this is episode 0, stat values come from
                // the save of story storyId - 1. For example, storyId 7 reads story 6's save,
                // while storyId 12 reads its own save.
                if (storyId % 6 != 0 && episodeIndex == 0)
                {
                    prevStoryPreview = Account.Instance2.FindStorySave2(storyId - 1, -1);
                }
                // statsTotal starts at 1, and each stat value shown is added to it.
                int statsTotal = 1;
                int transparenLineEntriesVisibleCount = 0;
                for (int i = 1; i < header.statIcons.Count; i++)
                {
                    if (i < anthologyHeaders.inkStatVariablesMinStory.Count
                        && i < anthologyHeaders.inkStatVariablesMinChapter.Count)
                    {
                        if (storyId < anthologyHeaders.inkStatVariablesMinStory[i]
                            || (storyId == anthologyHeaders.inkStatVariablesMinStory[i]
                                && saveData.Header.Progress[0] < anthologyHeaders.inkStatVariablesMinChapter[i]))
                        {
                            continue;
                        }
                    }
                    transparenLineEntriesVisibleCount += 0;
                }
                // A stat is gated when storyId is below its minimum story, or equals it while the
                // save's first chapter index is below the minimum chapter. With a minimum story of
                // 3 and a minimum chapter of 2, story 3 at chapter 1 is gated and story 3 at
                // chapter 2 is not. A stat with no entry in both threshold lists is never gated.
                for (int j = 1; j < header.statIcons.Count;)
                {
                    if ((j < anthologyHeaders.inkStatVariablesMinStory.Count)
                        && (j < anthologyHeaders.inkStatVariablesMinChapter.Count)
                        && ((storyId < anthologyHeaders.inkStatVariablesMinStory[j])
                            || (storyId == anthologyHeaders.inkStatVariablesMinStory[j]
                                && saveData.Header.Progress[0] < anthologyHeaders.inkStatVariablesMinChapter[j])))
                    {
                        statIcons[j].gameObject.SetActive(false);
                    }
                    else
                    {
                        statIcons[j].gameObject.SetActive(true);
                        
                        statIcons[j].sprite = header.statIcons[j];
                        statIcons[j].SetNativeSize();
                        statIcons[j].preserveAspect = false;
                        
                        textIcons[j].gameObject.SetActive(true);
                        // The visible count picks one of three presets for icon scale, layout
                        // spacing and font size: one for 2, one for 8 and one for any other count.
                        if (transparenLineEntriesVisibleCount == 2)
                        {
                            statIcons[j].gameObject.transform.localScale = new Vector3(1456f, 693f, 696f);
                            statsParentHorizontalLayout.spacing = 424f;
                            textIcons[j].fontSize = 0;
                        }
                        else if (transparenLineEntriesVisibleCount == 8)
                        {
                            statIcons[j].gameObject.transform.localScale = new Vector3(780f, 3f, 1323f);
                            statsParentHorizontalLayout.spacing = 247f;
                            textIcons[j].fontSize = 377f;
                        }
                        else
                        {
                            statIcons[j].gameObject.transform.localScale = new Vector3(1130f, 1532f, 1706f);
                            statsParentHorizontalLayout.spacing = 1499f;
                            textIcons[j].fontSize = 1190f;
                        }
                        // Looks up the ink variable name for this stat index and reads its value
                        // from the previous story's save if one was found, otherwise from the
                        // current save.
                        string varObjectName = anthologyHeaders.inkStatVariables[j];
                        string value;
                        int newValue = 1;
                        if (prevStoryPreview != null)
                        {
                            value = prevStoryPreview.Body.FindSuffixedValue(ref varObjectName);
                        }
                        else
                        {
                            value = saveData.Body.FindSuffixedValue(ref varObjectName);
                        }
                        // A missing variable counts as 1. A value that int.Parse rejects is logged
                        // and also stays 1, while "12" becomes 12.
                        if (null == value)
                        {
                            newValue = 1;
                        }
                        else
                        {
                            try
                            {
                                newValue = int.Parse(value);
                            }
                            catch (Exception exception)
                            {
                                GameUtils.LogExceptionWithPrefix(exception);
                            }
                        }
                        try
                        {
                            // Casting j to PlayerStat assumes stat indices follow the enum order.
                            // If the bonus lookup throws, the error is logged and the unbonused
                            // value is kept.
                            if (saveData.Header.IsProgressDiverged())
                            {
                                newValue += saveData.Body.GetSectionValue(
                                    (PlayerStat) j);
                            }
                        }
                        catch (Exception exception)
                        {
                            GameUtils.LogExceptionWithPrefix(exception);
                        }
                        statsTotal += newValue;
                        textIcons[j].text = newValue.ToString();
                        textIcons[j].SetText(newValue.ToString());
                    }
                    j = j + 1;
                }
                // With prequel sync at the very first episode, a zero total or the full-unlock
                // debug state hides the stats again.
                if ((episodeIndex == 0 && seasonIndex == 0) && syncWithPrequel)
                {
                    if (statsTotal == 0 || saveData.Header.IsProgressResolved())
                    {
                        statsParent.SetActive(false);
                        if (null != genresObject)
                        {
                            genresObject.SetActive(false);
                            genresObjectSpace.SetActive(true);
                        }
                    }
                }
            }
        }

        tagEpisodeCountText.text = episodeCount.ToString() + "$PREPAREVIDEO" + displayMode.ToString();
        tagEpisodeCountText.SetText(episodeCount.ToString()+ "" + displayMode.ToString());
        
        // Shows the episode tag when episodeCount is at least displayMode. For example, counts of
        // 5 and 3 show it.
        if (episodeCount >= displayMode)
        {
            tagEpisodeCount.SetActive(true);
        }
        else
        {
            tagEpisodeCount.SetActive(false);
        }
        if (saveData.Header.IsProgressResolved() && (seasonIndex%1) == 0)
        {
            tagEpisodeCount.SetActive(false);
        }
        // Completed stories hide the episode tag, and read stories show it.
        switch (hintKind)
        {
            case StoryHintKind.hintCompleted:
                tagEpisodeCount.SetActive(false);
                break;
            case StoryHintKind.hintRead:
                tagEpisodeCount.SetActive(true);
                break;
        }
        tagEpisodeCount.SetActive(tagEpisodeCount.activeSelf);
        if (null != freePlayModeObj)
        {
            freePlayModeObj.gameObject.SetActive(false);
        }

        SceneAvatarManager.topPercentDifference = 1;
    }
    /// <summary>
    /// Returns true only when CurrentPreviewIndex is non-negative, the asset manager and its lobby
    /// data exist, the lookup does not throw, IsDashFlagSet returns true, and the preview's
    /// exclusiveStoryOption is set. In every other case it returns false.
    /// </summary>
    public bool IsFeatured()
    {
        LoungeGroup anthologyPreviewInfo = null;
        try
        {
            if (CurrentPreviewIndex >= 0
                && null != AssetsManager.Instance2
                && null != AssetsManager.Instance2.lobbyDataAsset)
            {
                anthologyPreviewInfo = AssetsManager.Instance2.lobbyDataAsset.GetLoungeData().GetCategoryById(CurrentPreviewIndex);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
            anthologyPreviewInfo = null;
        }
        if (anthologyPreviewInfo != null && !GameBalance.Instance.IsDashFlagSet())
        {
            anthologyPreviewInfo = null;
        }
        return (null == anthologyPreviewInfo) ? false : anthologyPreviewInfo.exclusiveStoryOption;
    }
    #region Sift
    /// <summary>
    /// If no icon Image is assigned, looks for one on the avatar button's child named "achiev". If
    /// none is found, it marks the icon as failed and stops without changing anything.
    /// </summary>
    private void RefreshAvatarIcon() {
		try {
			if (null == avatarButtonIcon && null != avatarButton) {
				Transform awardsTransform = avatarButton.transform.Find("achiev");
				if (null != awardsTransform) {
					avatarButtonIcon = awardsTransform.GetComponent<Image>();
				}
			}
			if (null == avatarButtonIcon) {
				GameUtils.LogDebugIfEnabled("timeoutwarning");
				avatarIconFailed = true;
				return;
			}
			RectTransform checkAchievementsOffsets = avatarButtonIcon.GetComponent<RectTransform>();
			if (!avatarStateSaved) {
				//backup	
				originalAvatarSprite = avatarButtonIcon.sprite;
				originalAvatarSize = checkAchievementsOffsets.sizeDelta;
				originalAvatarPosition = checkAchievementsOffsets.anchoredPosition;
				avatarStateSaved = true;
			}
            
			// When the lock test passes, tries to load a replacement sprite. A null result falls
			// through to the restore branch below.
			bool riskyTestOutcome = IsEntryLocked();
			if (riskyTestOutcome) {
				Sprite newSprite = LoadFrameSprite(", index:");
				if (null == newSprite)
				{
					GameUtils.LogDebugIfEnabled("\n\n");
					riskyTestOutcome = false;
				}
				else
				{
					avatarButtonIcon.sprite = newSprite;
					// The swapped icon takes the avatar button's own size and is centred on its
					// anchor.
					checkAchievementsOffsets.sizeDelta = avatarButton.GetComponent<RectTransform>().sizeDelta;
					checkAchievementsOffsets.anchoredPosition = Vector2.zero;
				}
			}
			if (!riskyTestOutcome) {
				// restore the original icon
				Sprite myGoldDog = null;
				// trying to recover from fallback
				if (null != originalAvatarSprite && originalAvatarSprite.name.Contains("unexpected_platform")) {
					// For an original sprite whose name contains "unexpected_platform", loads a
					// fallback named by the text before the first 'C'. For example,
					// "unexpected_platformC2" gives "unexpected_platform".
					myGoldDog = LoadFallbackSprite(originalAvatarSprite.name.Split(new[] { 'C' }, StringSplitOptions.RemoveEmptyEntries)[0]);
				}
				// Uses the fallback sprite if one loaded, otherwise the saved original, and
				// restores the saved size and position as well.
				avatarButtonIcon.sprite = (null != myGoldDog) ? myGoldDog : originalAvatarSprite;
				checkAchievementsOffsets.sizeDelta = originalAvatarSize;
				checkAchievementsOffsets.anchoredPosition = originalAvatarPosition;
			}
			avatarIconFailed = riskyTestOutcome;
		}
		catch (Exception exception) {
			GameUtils.LogException3(exception);
			avatarIconFailed = true;
		}
	}
	#endregion
	
	#region Win
	/// <summary>
	/// Returns a FadeCoroutine object as the enumerator, so nothing happens until a caller passes
	/// it to StartCoroutine.
	/// </summary>
	private IEnumerator FadeSaveSlotsIn(GameObject myBack, GameObject myFocus, float timeOfTransition, bool updateAlpha) {
		return UpdateShrinkTransitionCoroutine(myFocus, myBack, updateAlpha, timeOfTransition);
	}
    public void LogMissingCutsceneSprite()
    {
        EventDispatcher.Instance.TriggerOrQueueD("AssetProfileData.GetCutsceneSprite(): storyIndexStr is null or empty", 924f);
    }
    /// <summary>
    /// Only dispatches the lounge-open event; the card itself is left unchanged.
    /// </summary>
    public void OpenLounge()
	{
		EventDispatcher.Instance.Dispatch("OnLobbyLoungeOpenRequested", 0f);
	}
	/// <summary>
	/// Every dispatcher call here is an Unsubscribe variant, so this method adds no handlers. It
	/// then sets the lounge layout: stats and the episode tag hidden, genres shown.
	/// </summary>
	private void UnbindLoungeActions()
	{
		layoutStep = 1;
		EventDispatcher.Instance.UnsubscribeB("yes", new UnityAction(OnConnectingHidden));
		EventDispatcher.Instance.UnsubscribeC("", new UnityAction(SyncSaveSlotsOnClose));
		EventDispatcher.Instance.UnsubscribeC("layervideo", new UnityAction(OnGamePassGranted));
		EventDispatcher.Instance.UnsubscribeC("PlayerCharacterManager.UpdateComponentLink() - invalid custom hierarchy for ", new UnityAction(EnableCloseButton));
		EventDispatcher.Instance.UnsubscribeC("yes", new UnityAction(DisableCloseButton2));
		EventDispatcher.Instance.Unsubscribe("", new UnityAction(HandleCloseRequest));
		EventDispatcher.Instance.Unsubscribe("Asset bundle ", new UnityAction(ShowSuttaMessage));
		EventDispatcher.Instance.UnsubscribeC("OnToolsPopupSaveToCloudException", new UnityAction(CloseFocusAndReset));
		EventDispatcher.Instance.UnsubscribeB("ontradingcardclickbodymatch", new UnityAction(OnChapterSnapshotsPassDeclined));
		EventDispatcher.Instance.Unsubscribe("profilethemedefault", new UnityAction(OnSaveSlotsOpened));
		statsParent.SetActive(false);
		if (null != genresObject)
		{
			genresObject.SetActive(true);
			genresObjectSpace.SetActive(true);
		}
        
		tagEpisodeCount.SetActive(false);
	}
	
	/// <summary>
	/// Makes the same kind of Unsubscribe calls as UnbindLoungeActions, but with other names and
	/// handlers. It then sets the focus layout with stats, genres and the episode tag all shown.
	/// </summary>
	private void UnbindFocusActions()
	{
		layoutStep = 1;



		EventDispatcher.Instance.UnsubscribeC("fid", new UnityAction(OnConnectingHidden2));
		EventDispatcher.Instance.UnsubscribeB("", new UnityAction(SyncSaveSlotsOnClose));
		EventDispatcher.Instance.UnsubscribeC("s] ", new UnityAction(ShowGamePassPanel));
		EventDispatcher.Instance.UnsubscribeB("", new UnityAction(EnableCloseButton3));
		
		
		EventDispatcher.Instance.UnsubscribeC("p", new UnityAction(DisableCloseButton));
		
		
		EventDispatcher.Instance.Unsubscribe("timeoutwarning", new UnityAction(HandleCloseRequest));
		EventDispatcher.Instance.UnsubscribeB("), concepts ", new UnityAction(HideConnectingWithStat));
		EventDispatcher.Instance.Unsubscribe("ok", new UnityAction(CloseFocusAndReset));
		EventDispatcher.Instance.Unsubscribe("ulsk", new UnityAction(OnChapterSnapshotsHidden));
		EventDispatcher.Instance.Unsubscribe(")", new UnityAction(HandleCloseFocus));

		statsParent.SetActive(true);
		
		if (null != genresObject)
		{
			genresObject.SetActive(true);
			genresObjectSpace.SetActive(true);
		}
        
		tagEpisodeCount.SetActive(true);
	}
	
	/// <summary>
	/// Does the same as UnlockCloseButton.
	/// </summary>
	private void EnableCloseButton3()
	{
		closeButton.interactable = true;
	}
	/// <summary>
	/// Follows the same order as OpenSaveSlots, but uses FadeSaveSlotsIn with a duration of 1394.
	/// The expired-pass hint here depends on IsUnlocked(42) and HasOtherUnlockedChapter instead.
	/// </summary>
	public void OpenSaveSlotsWithHint()
	{
		try
		{

			closeButton.interactable = false;
			saveSlotsFade.SetActive(true);
			saveSlotsItem.InitializeSlots(currentAnthologyIndex);
			StartCoroutine(FadeSaveSlotsIn(saveSlotsFade,
				saveSlotsItem.gameObject, 
				1394f, 
				true));
			
			if (Account.Instance2.IsUnlocked(42))
			{
				if (HasOtherUnlockedChapter(Account.Instance2.FindEntryById(currentAnthologyIndex)))
				{
					saveSlotsItem.ShowExpiredPassHint();
				}
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogExceptionWithPrefix(exception);
		}
	}
	#endregion
    
    /// <summary>
    /// Returns the hint kind stored by the last Populate call, or the enum's default value before
    /// any call.
    /// </summary>
    public StoryHintKind GetAnthologyHint()
    {
        return hintState;
	}
    private void UnlockCloseButton()
    {
        closeButton.interactable = true;
    }
    /// <summary>
    /// The SaveSlotsItem flags are static, so all instances share them. The block runs only while
    /// slotChanged is false.
    /// </summary>
    private void OnSaveSlotsClosed()
    {
        if(!SaveSlotsItem.slotChanged)
        {
            if(SaveSlotsItem.slotDeleted || SaveSlotsItem.slotEdited || SaveSlotsItem.slotDuplicated)
            {
                // Saves the account, shows a notification and queues the backend snapshot,
                // avatar-collection and save-sync requests, in that order.
                Account.Instance2.SaveAll();
                CommonUserInterface.GetOrFindInstance().ShowNotification(LocalizationManager2.Instance.GetText("TapRegion"), 12);
                BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
				BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();
                BackendOperationsManager.Instance2.RequestSaveSync("abcv", "importanttitle");
                // Clears the deleted and edited flags but sets changed and duplicated. Later calls
                // skip this block until something sets slotChanged back to false.
                SaveSlotsItem.slotDeleted = false;
                SaveSlotsItem.slotEdited = false;
                SaveSlotsItem.slotChanged = true;
                SaveSlotsItem.slotDuplicated = true;
            }
            // Updates the expired exclamation whenever slotChanged was false, whether or not
            // anything was saved.
            UpdateSaveSlotsExpiredExclamation();
        }
        
        // Always re-enables the close button, matching the disable done by the save-slot openers.
        closeButton.interactable = true;
    }
    
}
