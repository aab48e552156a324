/*
 * Fills a profile screen header from a LobbyStoryData feed and a ProfileItem2 page descriptor, and
 * handles the do-not-disturb toggle and the profile themes button. UpdateHeaderContent is the main
 * entry point: it stores the feed in suspensionsInformation, lays out the header for the page
 * kind, fills the counters and text, then updates the report button and the suspended/offline
 * tabs. Those tabs can move the profile themes button into a footer slot and retint the tab
 * backgrounds. UpdateFriendsCount and UpdateNickNameText read the stored feed, so
 * UpdateHeaderContent must run first. The theme fields are not assigned in this class;
 * RefreshHeaderSpriteForPage reapplies them after they change.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContentHeader : MonoBehaviour
{
    public TextMeshProUGUI headerTitle;

    public TextMeshProUGUI nickNameText;

    public Image avatarHeaderImage;

    public Sprite headerRandomSprite;

    public Sprite headerSprite;

	/// <summary>
	/// When non-null, replaces headerSprite on the own-profile and friends-page headers. It is not
	/// serialized, so it exists only at runtime.
	/// </summary>
	[System.NonSerialized]
	public Sprite themeHeaderSprite;

	/// <summary>
	/// When non-null, replaces headerRandomSprite on random, hall-of-fame and friend profile
	/// headers.
	/// </summary>
	[System.NonSerialized]
	public Sprite themeHeaderRandomSprite;

    public Button likeButton;

    public Button alreadyLikedButton;

    public TextMeshProUGUI levelText;

    public TextMeshProUGUI friendsCountText;

    public TextMeshProUGUI topText;

    public TextMeshProUGUI likesText;

    public GameObject offlineModeButton;

    public GameObject suspendedModeButton;

    public GameObject reportButton;

    public GameObject reportedIcon;

    public Image avatarImageThumb;

    public Button addFriendButton;

    public Image isFriendImage;

    public Image hallOfFameImage;

    public Image topImage;

    public Sprite defaultLevelSprite;

    public Sprite hallOfFameSprite;

    public GameObject editAvatarNameButton;

    public GameObject avatarButton;

	public GameObject editAvatarImageButton;

	public GameObject profileThemesButton;

	public Image profileThemesBookmark;

	public Image profileThemesBookmarkClassic;

	public Image profileThemesBookmarkIcon;

	/// <summary>
	/// Read only while hasThemeAccent is true. It tints the themes bookmark and the
	/// offline/suspended tab backgrounds.
	/// </summary>
	[System.NonSerialized]
	public Color themeAccentColor = Color.white;

	[System.NonSerialized]
	public bool hasThemeAccent = false;

	/// <summary>
	/// Bookmark tint used only when there is no theme accent and no classic bookmark image is
	/// assigned.
	/// </summary>
	public static readonly Color CLASSIC_ACCENT_COLOR = new Color(0.9529412f, 0.4117647f, 0.7411765f, 1f);

	/// <summary>
	/// Remembers the last includeInHeader request, so SetProfileThemesButtonSuppressed can reapply
	/// it after the suppression flag changes.
	/// </summary>
	private bool profileThemesButtonIncludeInHeaderRuntimeState = false;
	private bool profileThemesButtonRuntimeSuppressed = false;
	/// <summary>
	/// Set on the first SetProfileThemesButtonFooterSlot call, which captures the original layout
	/// once; later calls restore those captured values rather than reading them again.
	/// </summary>
	private bool profileThemesButtonSlotInitialized = false;
	private Vector2 profileThemesButtonOriginalAnchoredPosition = Vector2.zero;
	private RectTransform profileThemesButtonReducedLabelRect;
	private Vector2 profileThemesButtonOriginalLabelSize = Vector2.zero;
	/// <summary>
	/// Anchored position the themes button moves to while an offline or suspended tab is shown.
	/// </summary>
	private static readonly Vector2 ProfileThemeTapFooterSlotAnchoredPosition = new Vector2(46.3f, -99.2f);

    [Header("FriendsPageHeader")]
    public GameObject friendsPageHeaderContainer;

    public TextMeshProUGUI headerFriendsPageTitle;

    public GameObject friendsPlusIcon;

    public Image doNotDisturbButton;

    public Sprite doNotDisturbOnSprite;

    public Sprite doNotDisturbOffSprite;

    /// <summary>
    /// The feed from the last UpdateHeaderContent call. It stays null until then, so
    /// UpdateFriendsCount or UpdateNickNameText called earlier would dereference null.
    /// </summary>
    private LobbyStoryData suspensionsInformation;

    private const string PROFILE_TAB_BKG_DEFAULT = "profilecommonbacksuspendedoffline";

    private const string PROFILE_TAB_BKG_THEMED = "profilethemeplate";

    /// <summary>
    /// Lazily loaded caches, so each tab sprite is read from Resources at most once after a
    /// successful load.
    /// </summary>
    private Sprite profileTabBackgroundDefaultSprite;

    private Sprite profileTabBackgroundThemedSprite;

    /// <summary>
    /// The order matters. The page layout runs first, and SetSuspendedOrOffline runs last so it can
    /// override buttons the layout turned on, such as likeButton and the avatar editing controls. A
    /// page kind not listed leaves the previous header layout in place.
    /// </summary>
    public void UpdateHeaderContent(LobbyStoryData feed, ProfileItem2 item2)
    {
        suspensionsInformation = feed;
        UpdateNickNameText(false);
        if (item2.activePageType == ProfilePageKind.MyProfile)
        {
            ShowMyProfileHeader();
        }
        else if (item2.activePageType == ProfilePageKind.RandomProfile)
        {
            ShowRandomProfileHeader(feed, item2);
        }
        else if (item2.activePageType == ProfilePageKind.HallOfFameProfile)
        {
            ShowRandomProfileHeader(feed, item2);
        }
        else if (item2.activePageType == ProfilePageKind.FriendProfile)
        {
            ShowRandomProfileHeader(feed, item2);
        }
        else if (item2.activePageType == ProfilePageKind.FriendsPage)
        {
            ShowFriendsPageHeader();
        }

        if (feed.HasSocialBadge())
        {
            hallOfFameImage.sprite = hallOfFameSprite;
        }
        else
        {
            hallOfFameImage.sprite = defaultLevelSprite;
        }

        likesText.text = feed.LikeCount.ToString() ?? "";

        SetAvatarIcon(feed);

        // Caps the displayed friends count at a GameBalance limit chosen by game pass ownership.
        // For example, 130 friends with a limit of 100 shows "100". If the limit lookup throws,
        // the exception is logged and the unclamped count is shown.
        int num = suspensionsInformation.GetCompletedCount();
        try
        {
            if (num > GameBalance.Instance.GetBlankKeyIntByFlag(Account.Instance2.OwnsGamePass()))
            {
                num = GameBalance.Instance.GetBlankKeyIntByFlag(Account.Instance2.OwnsGamePass());
                GameUtils.LogDebugIfEnabled("Friends counter is " + suspensionsInformation.GetCompletedCount() + ", clamping to " + num);
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }

        friendsCountText.text = num.ToString() ?? "";

        // Level is stored zero-based, so Level 4 displays as "5". ProfileIconId is used both as
        // the top percentage (12 gives "12%") and as the key for the flag sprite.
        int num2 = suspensionsInformation.Level + 1;
        int num3 = suspensionsInformation.ProfileIconId;
        levelText.SetText(LocalizationManager2.Instance.GetLocalizedText("profilenamelevel") + " " + num2, true);
        topText.SetText(LocalizationManager2.Instance.GetLocalizedText("socialtop") + " " + num3 + "%", true);
        levelText.text =
        LocalizationManager2.Instance.GetLocalizedText("profilenamelevel") + " " + num2;
        topText.text = LocalizationManager2.Instance.GetLocalizedText("socialtop") + " " + num3 + "%";
        topImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetFlagSprite(suspensionsInformation.ProfileIconId);

        UpdateReportButton(feed);
        SetSuspendedOrOffline(feed);
    }

    /// <summary>
    /// If the title key parses to an index of 0 or more, an animated themed frame is registered on
    /// the thumbnail and the method returns without setting a static sprite. Otherwise any themed
    /// entries are removed and the frame animation is disabled, so it no longer drives the image,
    /// before the static theme sprite is assigned.
    /// </summary>
    public void SetAvatarIcon(LobbyStoryData feed)
    {
        string key = feed.GetTitleText();
        ImageFrameAnimation frameAnimation = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        int index = AssetProfileData.TryParseKeyIndexC(key);
        if (index >= 0)
        {
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, index);
            return;
        }
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
        if (frameAnimation != null)
        {
            frameAnimation.enabled = false;
        }
        avatarImageThumb.sprite = AssetsManager.Instance2.profileDataAsset.FindThemeSpriteF(feed.GetTitleText());
    }

    /// <summary>
    /// On the first call (story flag 40 unset), it records flag 40 and shows only a tutorial popup
    /// whose continue button opens the confirm popup; no toggle happens that time. On later calls,
    /// it inverts the state read from IsPremiumActive, updates the button sprite and logs an on or
    /// off event.
    /// </summary>
    public void SetDoNotDisturbButton()
    {
        if (!Account.Instance2.IsStoryFlagSet(40))
        {
            Account.Instance2.AddToBucket(40);
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("socialdonotdisturbtut0"), LocalizationManager2.Instance.GetLocalizedText("continue"), new UnityEngine.Events.UnityAction(ShowDoNotDisturbConfirmPopup), UiScreenId.popupTools, 0f, 28);
            return;
        }

        // The coroutine is started before the toggle, but it waits 0.25 s, so its popup reads the
        // state after the toggle below.
        StartCoroutine(ShowDoNotDisturbStateDelayed());
        bool flag = Account.Instance2.IsPremiumActive();
        Account.Instance2.SetCurrentStoryFlag(!flag);
        doNotDisturbButton.sprite = Account.Instance2.IsPremiumActive() ? doNotDisturbOnSprite : doNotDisturbOffSprite;
        if (Account.Instance2.IsPremiumActive())
        {
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFeatrs.ToString(), ClientEventCode.profNoDistOn.ToString(), "", false, false);
            return;
        }
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFeatrs.ToString(), ClientEventCode.profNoDistOff.ToString(), "", false, false);
    }

    /// <summary>
    /// Chooses the message by the state read after the delay: "socialdonotdisturb1" when on,
    /// "socialdonotdisturb2" when off.
    /// </summary>
    private IEnumerator ShowDoNotDisturbStateDelayed()
    {
        yield return new WaitForSeconds(0.25f);
        if (Account.Instance2.IsPremiumActive())
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("socialdonotdisturb1"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupTools, 0f, 28);
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("socialdonotdisturb2"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupTools, 0f, 28);
        }
    }

    /// <summary>
    /// Yes enables and No disables; closing the popup calls an empty handler, so the setting stays
    /// as it was.
    /// </summary>
    private void ShowDoNotDisturbConfirmPopup()
    {
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialdonotdisturb0"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityEngine.Events.UnityAction(EnableDoNotDisturb), new UnityEngine.Events.UnityAction(DisableDoNotDisturb), new UnityEngine.Events.UnityAction(OnDoNotDisturbPopupClosed), UiScreenId.popupQuitConfirm, 0.25f, 28);
    }

    /// <summary>
    /// Writes the flag, then derives the sprite from the state read back through IsPremiumActive
    /// rather than from the value just written.
    /// </summary>
    private void EnableDoNotDisturb()
    {
        Account.Instance2.SetCurrentStoryFlag(true);
        doNotDisturbButton.sprite = Account.Instance2.IsPremiumActive() ? doNotDisturbOnSprite : doNotDisturbOffSprite;
    }

    private void DisableDoNotDisturb()
    {
        Account.Instance2.SetCurrentStoryFlag(false);
        doNotDisturbButton.sprite = Account.Instance2.IsPremiumActive() ? doNotDisturbOnSprite : doNotDisturbOffSprite;
    }

    private void OnDoNotDisturbPopupClosed()
    {
    }

    /// <summary>
    /// Uses the same game-pass-based cap as UpdateHeaderContent, so a refresh shows the same
    /// clamped value.
    /// </summary>
    public void UpdateFriendsCount()
    {
        int num = suspensionsInformation.GetCompletedCount();
        try
        {
            if (num > GameBalance.Instance.GetBlankKeyIntByFlag(Account.Instance2.OwnsGamePass()))
            {
                num = GameBalance.Instance.GetBlankKeyIntByFlag(Account.Instance2.OwnsGamePass());
                GameUtils.LogDebugIfEnabled("Friends counter is " + suspensionsInformation.GetCompletedCount() + ", clamping to " + num);
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }

        friendsCountText.text = num.ToString() ?? "";
    }

    /// <summary>
    /// Needs a CanvasGroup on nickNameText. An empty nickname shows the localized placeholder in
    /// angle brackets at 75% alpha and returns before any modification tracking.
    /// </summary>
    public void UpdateNickNameText(bool firestoreSuccess)
    {
        if (suspensionsInformation.Nickname.Length == 0)
        {
            nickNameText.SetText("<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">", true);
            nickNameText.text = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            nickNameText.GetComponent<CanvasGroup>().alpha = 0.75f;
            return;
        }

        nickNameText.SetText(suspensionsInformation.Nickname, true);
        nickNameText.text = suspensionsInformation.Nickname;
        nickNameText.GetComponent<CanvasGroup>().alpha = 1f;
        // Only a true argument marks the feed modified and logs an edit event. UpdateHeaderContent
        // passes false, so displaying a profile never marks it modified.
        if (firestoreSuccess)
        {
            GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, UpdateNickNameText()");
            suspensionsInformation.IsModified = true;
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socActiv.ToString(), ClientEventCode.socEdit.ToString(), AnalyticsEventId.socEditName.ToString(), false, false);
        }
    }

    /// <summary>
    /// Own-profile layout: the like and friend controls are hidden, the name and avatar editing
    /// controls are enabled, and the themes button is requested.
    /// </summary>
    private void ShowMyProfileHeader()
    {
        headerTitle.gameObject.SetActive(true);
        friendsPageHeaderContainer.SetActive(false);
        headerTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("profileoption"), true);
        if (themeHeaderSprite != null)
        {
            avatarHeaderImage.sprite = themeHeaderSprite;
        }
        else
        {
            avatarHeaderImage.sprite = headerSprite;
        }

        alreadyLikedButton.gameObject.SetActive(false);
        likeButton.gameObject.SetActive(false);
        isFriendImage.gameObject.SetActive(false);
        addFriendButton.gameObject.SetActive(false);
        editAvatarNameButton.SetActive(true);
        avatarButton.GetComponent<Button>().enabled = true;
        avatarButton.GetComponent<AnimationPress>().enabled = true;
        editAvatarImageButton.SetActive(true);
        SetProfileThemesButtonState(true);
    }

	private void ShowRandomProfileHeader(LobbyStoryData feed, ProfileItem2 item2)
	{
		headerTitle.gameObject.SetActive(true);
		friendsPageHeaderContainer.SetActive(false);
		headerTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("randomprofileoption2"), true);

		if (themeHeaderRandomSprite != null)
		{
			avatarHeaderImage.sprite = themeHeaderRandomSprite;
		}
		else
		{
			avatarHeaderImage.sprite = headerRandomSprite;
		}
		// Like controls are hidden when the feed has no headline or its headline matches the
		// signed-in profile's. Otherwise the liked state chooses between the two buttons.
		if (feed.Headline.Length == 0 || (Account.Instance2.Profile != null && feed.Headline.Equals(Account.Instance2.Profile.Headline)))
		{
			alreadyLikedButton.gameObject.SetActive(false);
			likeButton.gameObject.SetActive(false);
		}
		else if (item2.AlreadyLiked())
		{
			likeButton.gameObject.SetActive(false);
			alreadyLikedButton.gameObject.SetActive(true);
		}
		else
		{
			alreadyLikedButton.gameObject.SetActive(false);
			likeButton.gameObject.SetActive(true);
		}
		// Shows the friend icon instead of the add button when the feed is an active favorite.
		if (Account.Instance2.Profile != null && Account.Instance2.Profile.Favorites.ContainsActiveEntry(feed))
		{
			addFriendButton.gameObject.SetActive(false);
			isFriendImage.gameObject.SetActive(true);
		}
		else
		{
			addFriendButton.gameObject.SetActive(true);
			isFriendImage.gameObject.SetActive(false);
		}
		// A matching Hobbies value also hides the add button, after the friend check, without
		// touching the friend icon.
		if (Account.Instance2.Profile != null && Account.Instance2.Profile.Hobbies.Equals(feed.Hobbies))
		{
			addFriendButton.gameObject.SetActive(false);
		}
		editAvatarNameButton.SetActive(false);
		avatarButton.GetComponent<Button>().enabled = false;
		avatarButton.GetComponent<AnimationPress>().enabled = false;
		editAvatarImageButton.SetActive(false);
		SetProfileThemesButtonState(false);
	}

	/// <summary>
	/// Reuses ShowMyProfileHeader for the header sprite and the hidden social buttons. It must then
	/// turn the editing controls and themes button back off, because that call enabled them.
	/// </summary>
	private void ShowFriendsPageHeader()
	{
		ShowMyProfileHeader();
		headerTitle.gameObject.SetActive(false);
		friendsPageHeaderContainer.SetActive(true);
		headerFriendsPageTitle.SetText(LocalizationManager2.Instance.GetLocalizedText("myfriendspagetitle"), true);
		headerFriendsPageTitle.ForceMeshUpdate(false, false);
		// The plus icon is shown only with the game pass.
		friendsPlusIcon.SetActive(Account.Instance2.OwnsGamePass());
		doNotDisturbButton.sprite = Account.Instance2.IsPremiumActive() ? doNotDisturbOnSprite : doNotDisturbOffSprite;
		editAvatarNameButton.SetActive(false);
		avatarButton.GetComponent<Button>().enabled = false;
		avatarButton.GetComponent<AnimationPress>().enabled = false;
		editAvatarImageButton.SetActive(false);
		SetProfileThemesButtonState(false);
	}

    /// <summary>
    /// The report button starts hidden each call. It is shown only when the headline is non-empty
    /// and differs from the signed-in profile's, IsOwnProfile is true, IsOff is false, and the feed
    /// is not an active favorite. A social badge then hides it again.
    /// </summary>
    private void UpdateReportButton(LobbyStoryData feed)
    {
        reportButton.SetActive(false);
        reportedIcon.SetActive(false);
        if (feed.Headline.Length != 0)
        {
            if (Account.Instance2.Profile == null || !feed.Headline.Equals(Account.Instance2.Profile.Headline))
            {
                if (feed.IsOwnProfile && !feed.IsOff)
                {
                    if (Account.Instance2.Profile == null || !Account.Instance2.Profile.Favorites.ContainsActiveEntry(feed))
                    {
                        reportButton.SetActive(true);
                    }
                    if (feed.HasSocialBadge())
                    {
                        reportButton.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both tabs are reset and the themes button returns to its original slot first, so state from
    /// a previously shown profile does not carry over.
    /// </summary>
    private void SetSuspendedOrOffline(LobbyStoryData feed)
    {
        offlineModeButton.SetActive(false);
        suspendedModeButton.SetActive(false);
        SetProfileThemesButtonFooterSlot(false);
        // Offline tab shows when IsOwnProfile is false and HasNoParts holds; the themes button
        // moves to the footer slot beside it.
        if (!feed.IsOwnProfile && Account.Instance2.HasNoParts())
        {
            offlineModeButton.SetActive(true);
            SetProfileThemesButtonFooterSlot(true);
        }
        // When IsOff is set and IsOwnProfile is false, the suspended tab replaces the offline tab,
        // editing is disabled and the themes button is hidden. When IsOwnProfile is true, only the
        // like button is hidden.
        if (feed.IsOff)
        {
            suspendedModeButton.SetActive(true);
            suspendedModeButton.GetComponent<Button>().enabled = true;
            suspendedModeButton.GetComponent<AnimationPress>().enabled = true;
            if (!feed.IsOwnProfile)
            {
                editAvatarImageButton.SetActive(false);
                avatarButton.GetComponent<Button>().enabled = false;
                avatarButton.GetComponent<AnimationPress>().enabled = false;
                editAvatarNameButton.SetActive(false);
                offlineModeButton.SetActive(false);
                SetProfileThemesButtonFooterSlot(true);
                SetProfileThemesButtonState(false);
            }
            else
            {
                likeButton.gameObject.SetActive(false);
                suspendedModeButton.GetComponent<Button>().enabled = true;
                suspendedModeButton.GetComponent<AnimationPress>().enabled = true;
            }
        }
        // Runs for both tabs, shown or hidden, so their backgrounds always match the current
        // accent.
        UpdateProfileTabsBackground();
    }

    private void UpdateProfileTabsBackground()
    {
        SetProfileTabBackground(offlineModeButton);
        SetProfileTabBackground(suspendedModeButton);
    }

    /// <summary>
    /// With an accent, it loads the themed plate once and tints it; if loading fails, the image is
    /// left as is. Without an accent, it swaps back to the default sprite only if the image
    /// currently shows the themed plate, so any other assigned sprite is kept, and it resets the
    /// tint to white.
    /// </summary>
    private void SetProfileTabBackground(GameObject button)
    {
        if (button == null)
        {
            return;
        }
        Image component = button.GetComponent<Image>();
        if (component == null)
        {
            return;
        }
        if (hasThemeAccent)
        {
            if (profileTabBackgroundThemedSprite == null)
            {
                profileTabBackgroundThemedSprite = LoadResourceSpriteHDSDQuality(PROFILE_TAB_BKG_THEMED);
            }
            if (profileTabBackgroundThemedSprite == null)
            {
                return;
            }
            component.sprite = profileTabBackgroundThemedSprite;
            component.color = themeAccentColor;
        }
        else
        {
            if (profileTabBackgroundThemedSprite != null && component.sprite == profileTabBackgroundThemedSprite)
            {
                if (profileTabBackgroundDefaultSprite == null)
                {
                    profileTabBackgroundDefaultSprite = LoadResourceSpriteHDSDQuality(PROFILE_TAB_BKG_DEFAULT);
                }
                if (profileTabBackgroundDefaultSprite != null)
                {
                    component.sprite = profileTabBackgroundDefaultSprite;
                }
            }
            component.color = Color.white;
        }
    }

    private static Sprite LoadResourceSpriteHDSDQuality(string baseName)
    {
        string arg = "@SD";
        if (DisplayTuning.IsScreenTallerThan1200())
        {
            arg = "@HD";
        }
        Sprite sprite = Resources.Load<Sprite>(baseName + arg);
        if (sprite == null)
        {
            GameUtils.LogDebugIfEnabled("ContentHeader.LoadQualitySprite(): no " + baseName + arg + " in Resources");
        }
        return sprite;
    }

    /// <summary>
    /// Bookmark color and tab backgrounds are refreshed even when item2 or the header image is
    /// null. Random, hall-of-fame and friend pages use the random header; every other page kind
    /// uses the own-profile header.
    /// </summary>
    public void RefreshHeaderSpriteForPage(ProfileItem2 item2)
    {
        RefreshProfileThemesBookmarkColor();
        UpdateProfileTabsBackground();
        if (avatarHeaderImage == null || item2 == null)
        {
            return;
        }
        if (item2.activePageType == ProfilePageKind.RandomProfile || item2.activePageType == ProfilePageKind.HallOfFameProfile || item2.activePageType == ProfilePageKind.FriendProfile)
        {
            if (themeHeaderRandomSprite != null)
            {
                avatarHeaderImage.sprite = themeHeaderRandomSprite;
                return;
            }
            avatarHeaderImage.sprite = headerRandomSprite;
            return;
        }
        if (themeHeaderSprite != null)
        {
            avatarHeaderImage.sprite = themeHeaderSprite;
            return;
        }
        avatarHeaderImage.sprite = headerSprite;
    }

    /// <summary>
    /// The first call captures the button's anchored position and the size of its "TapRegion"
    /// child, if one exists.
    /// </summary>
    private void SetProfileThemesButtonFooterSlot(bool useFooterSlot)
    {
        if (profileThemesButton == null)
        {
            return;
        }

        RectTransform rt = profileThemesButton.GetComponent<RectTransform>();
        if (!profileThemesButtonSlotInitialized)
        {
            profileThemesButtonOriginalAnchoredPosition = rt.anchoredPosition;

            Transform t = profileThemesButton.transform.Find("TapRegion");
            if (t != null)
            {
                profileThemesButtonReducedLabelRect = t.GetComponent<RectTransform>();
                profileThemesButtonOriginalLabelSize = profileThemesButtonReducedLabelRect.sizeDelta;
            }

            profileThemesButtonSlotInitialized = true;
        }

        if (useFooterSlot)
        {
            rt.anchoredPosition = ProfileThemeTapFooterSlotAnchoredPosition;
            if (profileThemesButtonReducedLabelRect != null)
            {
                // Keeps the original label width but matches the button's height; for example, a
                // 200×60 label on a 90-high button becomes 200×90.
                profileThemesButtonReducedLabelRect.sizeDelta = new Vector2(profileThemesButtonOriginalLabelSize.x, rt.sizeDelta.y);
            }
        }
        else
        {
            rt.anchoredPosition = profileThemesButtonOriginalAnchoredPosition;
            if (profileThemesButtonReducedLabelRect != null)
            {
                profileThemesButtonReducedLabelRect.sizeDelta = profileThemesButtonOriginalLabelSize;
            }
        }
    }

    /// <summary>
    /// The request is stored before the null check, so a later suppression change can reapply it.
    /// The button is shown only when requested, GameBalance's IsFdpptSet is not set, and runtime
    /// suppression is off.
    /// </summary>
    private void SetProfileThemesButtonState(bool includeInHeader)
    {
        profileThemesButtonIncludeInHeaderRuntimeState = includeInHeader;
        if (profileThemesButton == null)
        {
            return;
        }

        RefreshProfileThemesBookmarkColor();

        bool enabled = includeInHeader;
        if (enabled && GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
        {
            enabled = false;
        }
        if (profileThemesButtonRuntimeSuppressed)
        {
            enabled = false;
        }

        profileThemesButton.SetActive(enabled);
    }

    /// <summary>
    /// Reapplies the last requested header state under the new suppression flag.
    /// </summary>
    public void SetProfileThemesButtonSuppressed(bool suppress)
    {
        profileThemesButtonRuntimeSuppressed = suppress;
        SetProfileThemesButtonState(profileThemesButtonIncludeInHeaderRuntimeState);
    }

    /// <summary>
    /// With an accent, it tints the main bookmark and shows the icon. With a classic image, it
    /// hides the main bookmark through a clear tint and shows the classic image. With neither, it
    /// falls back to CLASSIC_ACCENT_COLOR.
    /// </summary>
    public void RefreshProfileThemesBookmarkColor()
    {
        if (profileThemesBookmark == null)
        {
            return;
        }

        if (hasThemeAccent)
        {
            profileThemesBookmark.color = themeAccentColor;
            if (profileThemesBookmarkClassic != null)
            {
                profileThemesBookmarkClassic.enabled = false;
            }
            if (profileThemesBookmarkIcon != null)
            {
                profileThemesBookmarkIcon.enabled = true;
            }
            SetProfileThemesButtonBackgroundGraphic(profileThemesBookmark);
        }
        else if (profileThemesBookmarkClassic != null)
        {
            profileThemesBookmark.color = Color.clear;
            profileThemesBookmarkClassic.enabled = true;
            if (profileThemesBookmarkIcon != null)
            {
                profileThemesBookmarkIcon.enabled = false;
            }
            SetProfileThemesButtonBackgroundGraphic(profileThemesBookmarkClassic);
        }
        else
        {
            profileThemesBookmark.color = CLASSIC_ACCENT_COLOR;
        }
    }

    /// <summary>
    /// Points the Button's target graphic at the bookmark that is currently visible, so press
    /// transitions tint the graphic the user sees.
    /// </summary>
    private void SetProfileThemesButtonBackgroundGraphic(Graphic graphic)
    {
        if (profileThemesButton == null || graphic == null)
        {
            return;
        }

        Button btn = profileThemesButton.GetComponent<Button>();
        if (btn == null)
        {
            return;
        }

        btn.targetGraphic = graphic;
    }

    /// <summary>
    /// Clears the thumbnail sprite reference and removes its frame animation component when this
    /// header is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        avatarImageThumb.GetComponent<Image>().sprite = null;
        ImageFrameAnimation frameAnimation = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (frameAnimation != null)
        {
            Destroy(frameAnimation);
        }
    }
}
