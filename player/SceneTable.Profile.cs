// The profile part's objects in the lobby scene: the public profile panel and the rewards panel,
// each inside its backdrop (the lobby shows the backdrop and scales the panel in; the panel closes by
// hiding its parent), and the daily reward popups, all hidden until the lobby opens them. Rows can
// only add components, so the panels are put into their backdrops and hidden when the scene has
// loaded, as the scene file holds them; the friends tab's button and the friends page's gift icon get
// their press then too. The popups that slide in carry their own CanvasGroup and AnimatedPopupManager
// (the input popups start hidden), the scroll views their viewport, and the start scene's language
// manager the reading languages the game ships. The friend row and the theme row that the pages clone
// are prefabs, not rows of the pages.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    static partial void AddProfileRows()
    {
        Add("SceneStart",
            "CommonUserInterface/popupProfileMessageInput = PopupProfileMessageInput CanvasGroup AnimatedPopupManager",
            "PopupProfileMessageInput.animatedPopupManager = @CommonUserInterface/popupProfileMessageInput",
            "PopupProfileMessageInput.go.active = False",
            "CommonUserInterface/popupProfileNicknameInput = PopupProfileNicknameInput CanvasGroup AnimatedPopupManager",
            "PopupProfileNicknameInput.animatedPopupManager = @CommonUserInterface/popupProfileNicknameInput",
            "PopupProfileNicknameInput.go.active = False",
            "CommonUserInterface/popupProfileCredoInput = PopupProfileCredoInput CanvasGroup AnimatedPopupManager",
            "PopupProfileCredoInput.animatedPopupManager = @CommonUserInterface/popupProfileCredoInput",
            "PopupProfileCredoInput.go.active = False",
            "CommonUserInterface/popupOnlineResources = PopupOnlineResources CanvasGroup AnimatedPopupManager",
            "PopupOnlineResources.animatedPopupManager = @CommonUserInterface/popupOnlineResources",
            "CommonUserInterface/popupProfileUIDInput = PopupProfileUIDInput CanvasGroup AnimatedPopupManager",
            "PopupProfileUIDInput.animatedPopupManager = @CommonUserInterface/popupProfileUIDInput",
            "PopupProfileUIDInput.go.active = False",
            "CommonUserInterface/popupSketchesInput = PopupSketchesInput CanvasGroup AnimatedPopupManager",
            "PopupSketchesInput.animatedPopupManager = @CommonUserInterface/popupSketchesInput",
            "PopupSketchesInput.go.active = False",
            "CommonUserInterface/popupProfileLoveInput = PopupProfileLoveInput CanvasGroup AnimatedPopupManager",
            "PopupProfileLoveInput.animatedPopupManager = @CommonUserInterface/popupProfileLoveInput",
            "PopupProfileLoveInput.go.active = False",
            "CommonUserInterface/popupProfileSaveCutsceneInput = PopupProfileSaveCutsceneInput CanvasGroup AnimatedPopupManager",
            "PopupProfileSaveCutsceneInput.animatedPopupManager = @CommonUserInterface/popupProfileSaveCutsceneInput",
            "PopupProfileSaveCutsceneInput.go.active = False",
            // the notice popup the profile's message queue shows
            "CommonUserInterface/popupGenericNotification = PopupGenericNotification CanvasGroup AnimatedPopupManager",
            "PopupGenericNotification.animatedPopupManager = @CommonUserInterface/popupGenericNotification",
            // the passes screen (the profile's pass offer) with its two pass thumbnails
            "CommonUserInterface/popupGamePasses = PassesItem CanvasGroup AnimatedPopupManager",
            "PassesItem.animatedPopupManager = @CommonUserInterface/popupGamePasses",
            "CommonUserInterface/popupGamePasses/premiumGamePass = PassThumbnail",
            "PassThumbnail.passType = premiumGamePass",
            "PassesItem.premiumGamePass = @CommonUserInterface/popupGamePasses/premiumGamePass",
            "CommonUserInterface/popupGamePasses/goldGamePass = PassThumbnail",
            "PassThumbnail.passType = goldGamePass",
            "PassesItem.goldGamePass = @CommonUserInterface/popupGamePasses/goldGamePass");
        Add("SceneLobby2",
            "SceneLobbyManager2/profileFade2 = CanvasGroup",
            "SceneLobbyManager2/profileItem2 = ProfileItem2",
            "SceneLobbyManager2/profileItem2/mainScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/mainScrollView",
            "SceneLobbyManager2/profileItem2/charactersScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/charactersScrollView",
            "SceneLobbyManager2/profileItem2/storiesScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/storiesScrollView",
            "SceneLobbyManager2/profileItem2/cutscenesScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/cutscenesScrollView",
            "SceneLobbyManager2/profileItem2/anthologyAchievementsScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/anthologyAchievementsScrollView",
            "SceneLobbyManager2/profileItem2/wishedCardScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/wishedCardScrollView",
            "SceneLobbyManager2/profileItem2/contentHallOfFamePage/hallOfFameScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/contentHallOfFamePage/hallOfFameScrollView",
            "SceneLobbyManager2/profileItem2/contentAvatarPage/avatarScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/contentAvatarPage/avatarScrollView",
            "SceneLobbyManager2/profileItem2/contentProfileThemesPage/themesScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/contentProfileThemesPage/themesScrollView",
            "SceneLobbyManager2/profileItem2/contentFriendsPage/friendsScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/contentFriendsPage/friendsScrollView",
            "SceneLobbyManager2/profileItem2/contentChatPage/chatScrollView = ScrollRect",
            "ScrollRect.viewport = @SceneLobbyManager2/profileItem2/contentChatPage/chatScrollView",
            "SceneLobbyManager2/profileItem2/avatarHeader/nickNameText = CanvasGroup",
            "SceneLobbyManager2/profileItem2/avatarHeader/avatarButton = Button AnimationPress",
            "SceneLobbyManager2/profileItem2/avatarHeader/suspendedModeButton = Button AnimationPress",
            "SceneLobbyManager2/profileItem2/avatarHeader/avatarImageThumb = ImageFrameAnimation",
            "SceneLobbyManager2/profileItem2/cardsExpandButton = AnimationPress",
            "SceneLobbyManager2/profileItem2/badgesExpandButton = AnimationPress",
            "SceneLobbyManager2/profileItem2/anthologyAchievementsExpandButton = AnimationPress",
            "SceneLobbyManager2/profileItem2/topMatchItemsParent = GridLayoutGroup",
            "SceneLobbyManager2/profileItem2/topMatchOngoingItemsParent = GridLayoutGroup",
            "SceneLobbyManager2/profileItem2/contentFriendsPage/incommingGiftsThumbAnimation = ImageFrameAnimation",
            // the gifts received: the icon with their count, a button that opens them (wired as the scene loads)
            "SceneLobbyManager2/profileItem2/contentFriendsPage/incommingGifts = Button",
            // the friends events counter sits on its own badge, which the profile shows and hides
            "SceneLobbyManager2/profileItem2/friendsEventsBadge = CanvasGroup",
            "SceneLobbyManager2/profileItem2/friendsEventsBadge/friendsEventsCountText = TextMeshProUGUI",
            "ProfileItem2.friendsEventsCountText = @SceneLobbyManager2/profileItem2/friendsEventsBadge/friendsEventsCountText",
            "SceneLobbyManager2/profileItem2/credoText = CanvasGroup",
            "SceneLobbyManager2/profileItem2/loveText = CanvasGroup",
            "SceneLobbyManager2/profileItem2/contentProfileThemesPage = CanvasGroup",
            "SceneLobbyManager2/profileItem2/contentProfileThemesPage/ribbonItem = ContentProfileThemeItem",
            // the friends tab: a button that fades the friends page in (wired as the scene loads); the page starts hidden
            "SceneLobbyManager2/profileItem2/friends = Button",
            "SceneLobbyManager2/profileItem2/contentFriendsPage = CanvasGroup",
            "CanvasGroup.go.active = False",
            "SceneLobbyManager2/profileItem2/contentFriendsPage/friendItem = ContentFriendItem",
            "SceneLobbyManager2/profileItem2/contentFriendsPage/friendItem/nameText = ContentFlexibleText HorizontalLayoutGroup ContentSizeFitter",
            "SceneLobbyManager2/profileItem2/contentChatPage = CanvasGroup",
            // the chat page is hidden until a friend's chat opens it
            "CanvasGroup.go.active = False",
            "SceneLobbyManager2/profileItem2/contentHallOfFamePage = CanvasGroup",
            "SceneLobbyManager2/profileItem2/contentAvatarPage = CanvasGroup",
            "SceneLobbyManager2/rewardFade = CanvasGroup",
            "SceneLobbyManager2/rewardItem = RewardsItem",
            // the reward popups and the friends popups slide and fade themselves (their own AnimatedPopupManager)
            "SceneLobbyManager2/dailyRewardManager = PopupDailyRewardManager CanvasGroup AnimatedPopupManager",
            "PopupDailyRewardManager.animatedPopupManager = @SceneLobbyManager2/dailyRewardManager",
            "SceneLobbyManager2/returnRewardManager = PopupReturnRewardManager CanvasGroup AnimatedPopupManager",
            "PopupReturnRewardManager.animatedPopupManager = @SceneLobbyManager2/returnRewardManager",
            "SceneLobbyManager2/dailyReturnRewardsManager = DailyReturnRewardsManager CanvasGroup AnimatedPopupManager",
            "DailyReturnRewardsManager.animatedPopupManager = @SceneLobbyManager2/dailyReturnRewardsManager",
            "LobbyUserInterface/friendsPopup = FriendsPopupManager CanvasGroup AnimatedPopupManager",
            "FriendsPopupManager.animatedPopupManager = @LobbyUserInterface/friendsPopup",
            "LobbyUserInterface/friendsMessagePopup = FriendsMessagePopupManager CanvasGroup AnimatedPopupManager",
            "FriendsMessagePopupManager.animatedPopupManager = @LobbyUserInterface/friendsMessagePopup",
            "LobbyUserInterface/friendsLetterPopup = FriendsLetterPopupManager CanvasGroup AnimatedPopupManager",
            "FriendsLetterPopupManager.animatedPopupManager = @LobbyUserInterface/friendsLetterPopup");
        // the friends popups hold the popups' semaphore while they are shown, as the other popups do
        foreach (string popup in new[] { "friendsPopup", "friendsMessagePopup", "friendsLetterPopup" })
            Add("SceneLobby2", "LobbyUserInterface/" + popup + " = SemaphoreManager", "SemaphoreManager.semaphoreTag = popups");
        // each option of the rewards panel is an object of its own (the engine's placeholders would wire
        // the first one to every field) of its own type, named as the option (the free spins: the wheel's);
        // the free pass is the one of anthology 1
        foreach (var option in typeof(RewardsItem).GetFields().Where(f => f.FieldType == typeof(RewardOption)))
            Add("SceneLobby2", "SceneLobbyManager2/rewardItem/" + option.Name + " = RewardOption", "RewardsItem." + option.Name + " = @SceneLobbyManager2/rewardItem/" + option.Name,
                "RewardOption.rewardType = " + (option.Name == "rewardFreeSpins" ? nameof(RewardSource.rewardSpinWheel) : option.Name));
        Add("SceneLobby2", "SceneLobbyManager2/rewardItem/rewardFreePass = RewardOption", "RewardOption.extraData = 1");
        // the calendar window's week: a row per day (its day text, its amount and its current-day mark)
        const string calendar = "SceneLobbyManager2/dailyReturnRewardsManager/";
        string Week(string name) => string.Join(", ", Enumerable.Range(1, 7).Select(day => "@" + calendar + name + day));
        foreach (int day in Enumerable.Range(1, 7))
            Add("SceneLobby2", calendar + "day" + day + " = TextMeshProUGUI", calendar + "amount" + day + " = TextMeshProUGUI", calendar + "currentDayMark" + day + " =");
        Add("SceneLobby2", "DailyReturnRewardsManager.dayTexts = " + Week("day"), "DailyReturnRewardsManager.amountTexts = " + Week("amount"),
            "DailyReturnRewardsManager.currentDayMarks = " + Week("currentDayMark"));
        // the back key: the profile's backdrop holds the views' semaphore while it is shown, and its close button
        // answers the back key unless a popup is open over it
        Add("SceneLobby2",
            "SceneLobbyManager2/profileFade2 = SemaphoreManager",
            "SemaphoreManager.semaphoreTag = views",
            "SceneLobbyManager2/profileItem2/closeButton = Button SystemBackButtonManager",
            "SystemBackButtonManager.checkAgainstSemaphoreTag = popups");
        // the badges grid's slots, as many as it shows folded (a button with the badge's image each), which
        // the profile fills with the lobby data's badges
        foreach (int slot in Enumerable.Range(1, 12))
            Add("SceneLobby2", "SceneLobbyManager2/profileItem2/badges/badge" + slot + " = Button ContentBadgeItem");
        // the passes screen holds the popups' semaphore while it is shown, and its close button answers the back key
        Add("SceneStart",
            "CommonUserInterface/popupGamePasses = SemaphoreManager",
            "SemaphoreManager.semaphoreTag = popups",
            "CommonUserInterface/popupGamePasses/closeButton = Button SystemBackButtonManager");
        // the hall of fame page (hidden until the profile fades it in): its language filters' row, and its player row, the
        // prefab the page clones (its name a flexible text, as the friend row's)
        const string hallOfFame = "SceneLobbyManager2/profileItem2/contentHallOfFamePage";
        Add("SceneLobby2",
            hallOfFame + " = CanvasGroup",
            "CanvasGroup.go.active = False",
            hallOfFame + "/languageFilters = HorizontalLayoutGroup",
            hallOfFame + "/hallOfFameItem = ContentHallOfFameItem",
            hallOfFame + "/hallOfFameItem/nameText = ContentFlexibleText HorizontalLayoutGroup ContentSizeFitter");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Transform row = scene.name == "SceneLobby2" ? Object.FindObjectOfType<SceneLobbyManager2>()?.profileItem2.transform.Find("contentHallOfFamePage/hallOfFameItem") : null;
            row?.SetParent(EngineHost.NewPrefab(row.name, true).transform, false);
            row?.SetParent(null, false);
        };
        // the profile's pages (avatar, characters, stories, cutscenes, achievements, wished cards): each fades in and out
        // (its CanvasGroup) and starts hidden; the tab of each is a button (wired as the scene loads): the header's
        // avatar, the title of its section on the main page; the rows the pages and sections clone are prefabs
        string[] pages = { "contentCharactersPage", "contentStoriesPage", "contentCutscenesPage", "contentAnthologyAchievementsPage", "contentWishedCardsPage" };
        string[] tabs = { "titleFavoriteChars", "titleFavoriteStories", "titleFavoriteCutscenes", "anthologyAchievementsTitle", "titleWishedCards" };
        foreach (string page in pages) Add("SceneLobby2", "SceneLobbyManager2/profileItem2/" + page + " = CanvasGroup");
        foreach (string tab in tabs) Add("SceneLobby2", "SceneLobbyManager2/profileItem2/" + tab + " = Button");
        Add("SceneLobby2",
            "SceneLobbyManager2/profileItem2/cutsceneItem = ContentCutsceneItem",
            "SceneLobbyManager2/profileItem2/anthologyAchievementItem = ContentAnthologyAchievementsItem Button",
            "SceneLobbyManager2/profileItem2/anthologyAchievementGridItem = ContentAnthologyAchievementGridItem",
            "SceneLobbyManager2/profileItem2/gridItem = ContentGridItem",
            "SceneLobbyManager2/profileItem2/contentAvatarPage/gridItem = ContentGridItem");
        // each page's back button answers the back key while its page is shown, unless a popup is open over it: the
        // avatar page's is its backAvartarButton, the cutscenes page's the profile's closeButtonCutscenes (which the
        // profile turns on as a page opens); the avatar page's close methods press it and then the profile's close.
        // Another player's profile shows the footer of the way it was opened (the close is hidden): the friend's and the
        // hall of fame's hold a back button (wired as the scene loads), which answers the back key the same way. The
        // listeners answer in this order, so that a page shown by one (the chat page's back shows the friend's options,
        // a footer's its page) doesn't answer the same key
        foreach (string back in pages.Where(p => p != "contentCutscenesPage").Select(p => p + "/backButton").Concat(new[] { "contentCutscenesPage/closeButtonCutscenes",
            "contentAvatarPage/backAvartarButton", "contentChatPage/backButton", "contentFriendsPage/backButton", "contentHallOfFamePage/backButton", "contentProfileThemesPage/backButton",
            "friendFooter/backButton", "hallOfFameFooter/backButton" }))
            Add("SceneLobby2", "SceneLobbyManager2/profileItem2/" + back + " = Button SystemBackButtonManager", "SystemBackButtonManager.checkAgainstSemaphoreTag = popups");
        Add("SceneLobby2",
            "SceneLobbyManager2/profileItem2 = ProfileItem2",
            "ProfileItem2.closeButtonCutscenes = @SceneLobbyManager2/profileItem2/contentCutscenesPage/closeButtonCutscenes",
            "SceneLobbyManager2/profileItem2/contentAvatarPage = ContentAvatarPage",
            "ContentAvatarPage.closeProfileButton = @SceneLobbyManager2/profileItem2/closeButton");
        // each page's header status lays its counts out in a row
        foreach (string status in new[] { "Avatar", "Characters", "Stories", "Cutscenes", "AnthologyAchievements", "WishedCards" })
            Add("SceneLobby2", "SceneLobbyManager2/profileItem2/content" + status + "HeaderStatus = HorizontalLayoutGroup");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            ProfileItem2 item = scene.name == "SceneLobby2" ? Object.FindObjectOfType<SceneLobbyManager2>().profileItem2.GetComponent<ProfileItem2>() : null;
            if (item == null) return;
            // the cutscene row's fold arrow: its sprites (unfolded, folded), blank art
            typeof(ContentCutsceneItem).GetField("dropSprites", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(item.transform.Find("cutsceneItem").GetComponent<ContentCutsceneItem>(), FilterSprites().Take(2).ToArray());
            foreach (string row in new[] { "cutsceneItem", "anthologyAchievementItem", "anthologyAchievementGridItem", "gridItem", "contentAvatarPage/gridItem" })
            {
                Transform prefab = item.transform.Find(row);
                prefab.SetParent(EngineHost.NewPrefab(prefab.name, true).transform, false);
                prefab.SetParent(null, false);
            }
            // the wished-cards page's card row (the cards' cardItem): its selection border sits in a frame of its own,
            // which the row shows and hides, and its press, turned off for an owned card, has its AnimationPress
            ContentCardItem card = item.transform.Find("cardItem").GetComponent<ContentCardItem>();
            var frame = new GameObject("selectedFrame", typeof(RectTransform));
            frame.transform.SetParent(card.transform, false);
            card.transform.Find("selectedBorder").SetParent(frame.transform, false);
            card.onCardPressButton.gameObject.AddComponent<AnimationPress>();
            GameObject avatarPage = item.transform.Find("contentAvatarPage").gameObject;
            item.avatarHeader.avatarButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => item.FadeIn(avatarPage));
            avatarPage.transform.Find("backAvartarButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => item.FadeOut(avatarPage));
            avatarPage.SetActive(false);
            // the pages' and footers' back buttons, as the scene wires them: the friends, hall of fame, themes and chat pages' to their own handlers
            UnityEngine.UI.Button Back(string page) => item.transform.Find(page + "/backButton").GetComponent<UnityEngine.UI.Button>();
            Back("contentFriendsPage").onClick.AddListener(item.OnFriendsPageBackButtonClick);
            Back("contentHallOfFamePage").onClick.AddListener(item.OnHallOfFamePageBackButtonClick);
            Back("contentProfileThemesPage").onClick.AddListener(item.OnProfileThemesPageBack);
            Back("contentChatPage").onClick.AddListener(item.OnFriendsMessageHistoryBackButtonClick);
            // the footers' back: to the page the profile was opened from (FadeIn keeps the hall of fame's rows for a profile
            // opened from them), the footer hidden under it, so its back doesn't answer the page's key
            foreach (var (footer, page) in new[] { ("friendFooter", "contentFriendsPage"), ("hallOfFameFooter", "contentHallOfFamePage") })
                Back(footer).onClick.AddListener(() => { item.FadeIn(item.transform.Find(page).gameObject); item.transform.Find(footer).gameObject.SetActive(false); });
            for (int i = 0; i < pages.Length; i++)
            {
                GameObject page = item.transform.Find(pages[i]).gameObject;
                item.transform.Find(tabs[i]).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => item.FadeIn(page));
                (page.transform.Find("backButton")?.GetComponent<UnityEngine.UI.Button>() ?? item.closeButtonCutscenes.GetComponent<UnityEngine.UI.Button>()).onClick.AddListener(() => item.FadeOut(page));
                page.SetActive(false);
            }
        };
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // the reading languages the game ships (the environment settings asset the language manager holds)
            LanguageManager languages = scene.name == "SceneStart" ? Object.FindObjectOfType<LanguageManager>() : null;
            if (languages != null && languages.environmentSettings.supportedLanguages.Count == 0)
                languages.environmentSettings.supportedLanguages.AddRange(new[] { LanguageCode.en, LanguageCode.fr, LanguageCode.es });
            // the passes screen's close button closes it, as the scene wires it
            if (scene.name == "SceneStart")
                CommonUserInterface.Instance.popupGamePasses.transform.Find("closeButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(CommonUserInterface.Instance.popupGamePasses.OnCloseClick);
            SceneLobbyManager2 lobby = scene.name == "SceneLobby2" ? Object.FindObjectOfType<SceneLobbyManager2>() : null;
            if (lobby == null) return;
            Transform profile = lobby.profileItem2.transform;
            // the friend row and the theme row are the prefabs their pages clone, not rows of the pages
            foreach (string row in new[] { "contentFriendsPage/friendItem", "contentProfileThemesPage/ribbonItem" })
            {
                Transform prefab = profile.Find(row);
                prefab.SetParent(EngineHost.NewPrefab(prefab.name, true).transform, false);
                prefab.SetParent(null, false);
            }
            profile.Find("friends").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                profile.GetComponent<ProfileItem2>().FadeIn(profile.Find("contentFriendsPage").gameObject));
            profile.Find("contentFriendsPage/incommingGifts").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(profile.GetComponent<ProfileItem2>().CollectIncomingGifts);
            // the header's add-friend button, shown on another player's profile, asks for that player's friendship
            profile.GetComponent<ProfileItem2>().avatarHeader.addFriendButton.onClick.AddListener(profile.GetComponent<ProfileItem2>().OnFriendRequestClick);
            profile.SetParent(lobby.profileFade2.transform, false);
            profile.Find("closeButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(profile.GetComponent<ProfileItem2>().CloseFocus);
            lobby.rewardItem.transform.SetParent(lobby.rewardFade.transform, false);
            // each option of the rewards panel: its button and its second button (a started free pass)
            foreach (RewardOption option in lobby.rewardItem.GetComponentsInChildren<RewardOption>(true))
            {
                option.button.onClick.AddListener(option.OnActionClick);
                option.buttonSecondary.onClick.AddListener(option.OnActionSecondaryClick);
            }
            foreach (GameObject hidden in new[] { lobby.profileFade2, lobby.rewardFade, lobby.dailyRewardManager.gameObject,
                lobby.returnRewardManager.gameObject, lobby.dailyReturnRewardsManager.gameObject })
            {
                hidden.SetActive(false);
            }
        };
    }
}
