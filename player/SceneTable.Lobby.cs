// The lobby part's scenes: SceneLobby2's panels (focus card, filter tabs, search bar, story cards)
// and SceneOnboarding. The prefabs the lobby instantiates, the objects two components share and
// the object lists a scene's component holds are linked as the scene finishes loading (before the
// first Start), from the scene's own objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static partial class SceneTable
{
    // the prefabs SceneLobby2 instantiates: filter tabs, story grids and their story cards
    static readonly string[] LobbyPrefabs =
    {
        "SceneLobbyManager2.filterItemPrefab = FilterItem Toggle HDTrigger ThemeManager",
        "SceneLobbyManager2.smallItemParentPrefab = GridController",
        "SceneLobbyManager2.smallItemPrefab = ThumbnailItem CanvasGroup",
        "ThumbnailItem.innerShadow = Image",
        "SceneLobbyManager2.largeItemPrefab = ThumbnailItem CanvasGroup",
        "ThumbnailItem.innerShadow = Image",
        "SceneLobbyManager2.cardItemPrefab = CardItem CanvasGroup",
        "CardItem.innerShadow = Image",
        "CardItem.tagTimerCurrentValue = CanvasGroup",
        // a chapter's row of the replay list, with its status marks' fades and its buttons
        "ChapterSnapshotsItem.chapterSnapshotObjectPrefab = ChapterSnapshotObject",
        "ChapterSnapshotObject.otherChapterCompleted = CanvasGroup",
        "ChapterSnapshotObject.otherChapterIncompleted = CanvasGroup",
        "ChapterSnapshotObject.infoButton = Button",
        "ChapterSnapshotObject.restartButton = Button",
        "ChapterSnapshotObject.snapshotButton = Button",
        // the row's buttons tap its handlers, as the prefab wires them
        "ChapterSnapshotsItem.chapterSnapshotObjectPrefab = ChapterSnapshotRowButtons",
    };

    // scene objects that two components of SceneLobby2 share ("Type.field = Type.field" or "= Type" itself)
    static readonly string[] LobbyLinks =
    {
        "SceneLobbyManager2.filterItems = SceneLobbyManager2.filterItemsParent",
        "ScrollView1Controller.largeItemsParent = SceneLobbyManager2.largeItemsParent",
        "ScrollView1Controller.pageIndicatorsParent = SceneLobbyManager2.pageIndicatorsParent",
        "ScrollView1Controller.scrollView1 = ScrollView1Controller",
        "ScrollView1Controller.scrollView0 = SceneLobbyManager2.scrollView0Controller",
        "ScrollView2Controller.scrollView2 = ScrollView2Controller",
        "ScrollView2Controller.scrollView0 = SceneLobbyManager2.scrollView0Controller",
        "ScrollView2Controller.scrollView0Content = SceneLobbyManager2.scrollView0Content",
        "ScrollView2Controller.filterItemsParent = SceneLobbyManager2.filterItemsParent",
    };

    static partial void AddLobbyRows()
    {
        Add("SceneLobby2",
            "Main Camera = Camera",
            // the filter tabs sit in the tab scroller (ScrollView2Controller finds them among its children)
            "SceneLobbyManager2/scrollView2Controller/filterItemsParent = HorizontalLayoutGroup",
            "SceneLobbyManager2.filterItemsParent = @SceneLobbyManager2/scrollView2Controller/filterItemsParent",
            // the focus card sits in its backdrop, which the card shows and hides with it
            "SceneLobbyManager2/focusFade = CanvasGroup",
            "SceneLobbyManager2/focusFade/focusItem = FocusItem",
            "SceneLobbyManager2.focusItem = @SceneLobbyManager2/focusFade/focusItem",
            // the focus card's save slots: three rows over a backdrop
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsFade = CanvasGroup",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem = SaveSlotsItem",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot0 = SaveSlotObject",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot0/inactivityImage = CanvasGroup",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot0/moreButton = Button",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot1 = SaveSlotObject",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot1/inactivityImage = CanvasGroup",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot1/moreButton = Button",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot2 = SaveSlotObject",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot2/inactivityImage = CanvasGroup",
            "SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot2/moreButton = Button",
            "SaveSlotsItem.saveSlots = @SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot0, @SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot1, @SceneLobbyManager2/focusFade/focusItem/saveSlotsItem/slot2",
            // the focus card's replay list over its backdrop
            "SceneLobbyManager2/focusFade/focusItem/chapterSnapshotsFade = CanvasGroup",
            "SceneLobbyManager2/focusFade/focusItem/chapterSnapshotsItem = ChapterSnapshotsItem",
            // its close button, which answers the back key unless a popup is open over it (the focus card's is off while the list is open)
            "SceneLobbyManager2/focusFade/focusItem/chapterSnapshotsItem/closeButton = Button SystemBackButtonManager",
            "SystemBackButtonManager.checkAgainstSemaphoreTag = popups",
            "SceneLobbyManager2/playButton = Button Image CanvasGroup HorizontalLayoutGroup AnimationButtonFlash",
            "Button.targetGraphic = @SceneLobbyManager2/playButton",
            "SceneLobbyManager2/logoBackgroundMask = AnimationTranslation AnimationCanvasGroupAlpha",
            "SceneLobbyManager2/logoBackgroundNew = AnimationTranslation",
            "SceneLobbyManager2/scrollView0Content = VerticalLayoutGroup",
            // the tea and gem counters: the number is the text on the counter's own object
            "SceneLobbyManager2/teaText = AnimationTextIncrement TextMeshProUGUI",
            "SceneLobbyManager2/diamondsText = AnimationTextIncrement TextMeshProUGUI",
            "SceneLobbyManager2/focusFade/focusItem/innerShadow = Image",
            // the side panel the catalogue's scroll fades (its CanvasGroup), and the quit button, which the back key presses
            "SceneLobbyManager2/recommendedSetupButton = CanvasGroup",
            "SceneLobbyManager2/quitButtonAvailable = Button SystemBackButtonManager",
            // the rewards popover: its rows go back to the lobby, and it turns the quit button's back key off while it is open
            "SceneLobbyManager2/rewardsPopover = LobbyRewardsPopover",
            "LobbyRewardsPopover.lobby = @SceneLobbyManager2",
            "LobbyRewardsPopover.quitBackListener = @SceneLobbyManager2/quitButtonAvailable",
            // its dark catcher closes it when tapped, and takes the back key while it is open
            "SceneLobbyManager2/rewardsPopover/catcher = Button SystemBackButtonManager",
            "LobbyRewardsPopover.catcherBackListener = @SceneLobbyManager2/rewardsPopover/catcher");
        // the back key: the quit button answers it only over the plain lobby (no view and no popup holds its
        // semaphore); the focus card's backdrop and the search bar hold the views' semaphore while they are
        // shown, and their close buttons answer the back key unless a popup is open over them
        Add("SceneLobby2",
            "SceneLobbyManager2/quitButtonAvailable = SystemBackButtonManager",
            "SystemBackButtonManager.checkAgainstSemaphoreTag = views",
            "SystemBackButtonManager.checkAgainstSemaphoreTag2 = popups",
            "SceneLobbyManager2/focusFade = SemaphoreManager",
            "SemaphoreManager.semaphoreTag = views",
            "SceneLobbyManager2/focusFade/focusItem/closeButton = SystemBackButtonManager",
            "SystemBackButtonManager.checkAgainstSemaphoreTag = popups",
            "SceneLobbyManager2/focusFade/focusItem/restartButton = Button",
            "SceneLobbyManager2/lobbySearchBar = SemaphoreManager",
            "SemaphoreManager.semaphoreTag = views",
            "SceneLobbyManager2/lobbySearchBar/closeButton = Button SystemBackButtonManager",
            "SystemBackButtonManager.checkAgainstSemaphoreTag = popups");
        // the rewards popover's exchange tiles in their row: each a button over its own fade, its tokens, gems and crown
        const string tiles = "SceneLobbyManager2/rewardsPopover/exchangeTilesRow/tile";
        string Tiles(string part) => string.Join(", ", Enumerable.Range(0, 4).Select(tile => "@" + tiles + tile + part));
        foreach (int tile in Enumerable.Range(0, 4))
            Add("SceneLobby2", tiles + tile + " = CanvasGroup Button", tiles + tile + "/amount = TextMeshProUGUI", tiles + tile + "/cost = TextMeshProUGUI",
                tiles + tile + "/crown = TextMeshProUGUI");
        Add("SceneLobby2", "LobbyRewardsPopover.exchangeTiles = " + Tiles(""), "LobbyRewardsPopover.exchangeTileGroups = " + Tiles(""),
            "LobbyRewardsPopover.exchangeButtons = " + Tiles(""), "LobbyRewardsPopover.exchangeAmounts = " + Tiles("/amount"),
            "LobbyRewardsPopover.exchangeCosts = " + Tiles("/cost"), "LobbyRewardsPopover.exchangeCrowns = " + Tiles("/crown"));
        // the save slot's name popup slides and fades itself (its own AnimatedPopupManager), hidden until a slot is renamed
        Add("SceneStart",
            "CommonUserInterface/popupSaveSlotInput = PopupSaveSlotInput CanvasGroup AnimatedPopupManager",
            "PopupSaveSlotInput.animatedPopupManager = @CommonUserInterface/popupSaveSlotInput",
            "PopupSaveSlotInput.go.active = False");
        Add("SceneOnboarding",
            "SceneOnboardingManager = SceneOnboardingManager",
            "SceneOnboardingManager/buttonPositiveParent = CanvasGroup AnimationCanvasGroupAlpha");
        SceneManager.sceneLoaded += LinkLobbyObjects;
        AddLoungeRows();
    }

    static void LinkLobbyObjects(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "SceneStart")
        {
            // a popup's diamonds and tea icons sit each in its own row of the popup, which the popup hides as a whole
            foreach (GenericPopupManager popup in Resources.FindObjectsOfTypeAll<GenericPopupManager>())
            {
                if (popup.imageDiamonds != null && popup.imageDiamonds.transform.parent == popup.transform)
                    popup.imageDiamonds.transform.SetParent(Child(popup.transform, "diamondsRow").transform, false);
                if (popup.imageEnergy != null && popup.imageEnergy.transform.parent == popup.transform)
                    popup.imageEnergy.transform.SetParent(Child(popup.transform, "energyRow").transform, false);
            }
        }
        if (scene.name == "SceneLobby2")
        {
            BuildPrefabs(LobbyPrefabs);
            LinkFields(LobbyLinks);
            var lobby = Object.FindObjectOfType<SceneLobbyManager2>();
            // the focus card's backdrop is shown only while a focus card is open
            lobby.focusFade.SetActive(false);
            // the quit button asks to quit, as the scene wires it
            lobby.quitButtonAvailable.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(lobby.OnQuitClick);
            // the rewards popover's rows and its catcher, as the scene wires them
            LobbyRewardsPopover popover = lobby.rewardsPopover;
            popover.rewardsRowButton.onClick.AddListener(popover.OnRewardsRowClick);
            popover.saleRowButton.onClick.AddListener(popover.OnSaleRowClick);
            popover.offerwallEarnRowButton.onClick.AddListener(popover.OnOfferwallEarnRowClick);
            popover.catcher.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(popover.OnCatcherClick);
            var tileClicks = new UnityEngine.Events.UnityAction[] { popover.OnExchangeTile0Click, popover.OnExchangeTile1Click, popover.OnExchangeTile2Click, popover.OnExchangeTile3Click };
            for (int tile = 0; tile < tileClicks.Length; tile++) popover.exchangeButtons[tile].onClick.AddListener(tileClicks[tile]);
            // the focus card's close button closes it, the search bar's closes the search (the search button's second press)
            FocusItem focus = lobby.focusItem.GetComponent<FocusItem>();
            focus.closeButton.onClick.AddListener(focus.CloseFocus);
            // its replay button opens the replay list
            focus.restartButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(lobby.OnRestartClick);
            focus.chapterSnapshotsItem.transform.Find("closeButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(focus.chapterSnapshotsItem.OnChapterSnapshotsItemClose);
            lobby.lobbySearchBar.transform.Find("closeButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(lobby.OnSearchButtonClick);
            // the save slots panel and the replay list sit in their backdrops, which the focus card shows as they open
            focus.saveSlotsItem.transform.SetParent(focus.saveSlotsFade.transform, false);
            focus.saveSlotsFade.SetActive(false);
            focus.chapterSnapshotsItem.transform.SetParent(focus.chapterSnapshotsFade.transform, false);
            focus.chapterSnapshotsFade.SetActive(false);
            // a filter tab's toggle is the tab's own; the filter icons are one sprite per StoryFilter
            var tab = lobby.filterItemPrefab.GetComponent<FilterItem>();
            tab.toggle = tab.GetComponent<UnityEngine.UI.Toggle>();
            tab.sprites = FilterSprites();
            lobby.smallItemPrefab.GetComponent<ThumbnailItem>().filterSprites = FilterSprites();
            lobby.largeItemPrefab.GetComponent<ThumbnailItem>().filterSprites = FilterSprites();
            lobby.focusItem.GetComponent<FocusItem>().filterSprites = FilterSprites();
            // a live event's card shows its buttons as its event stands (the lock before it starts, the focus once it runs)
            CardItem card = lobby.cardItemPrefab.GetComponent<CardItem>();
            foreach (UnityEngine.UI.Button button in new[] { card.openPopUpButton, card.openFocusButton, card.liveEventLocked }) button.gameObject.SetActive(false);
            // the grouped tabs' row container and cover card, which the lobby loads from Resources
            Resources.Registered["SmallCoverCardItemParent"] = Prefab(lobby.smallItemParentPrefab, "SmallCoverCardItemParent", "GridController");
            Resources.Registered["SmallCoverCardItem"] = Prefab(lobby.smallItemParentPrefab, "SmallCoverCardItem", "CoverCardItem");
            // a story grid lays out its cover and cards on its own object, which is its grid panel (no child of its own)
            foreach (GameObject grid in new[] { lobby.smallItemParentPrefab, (GameObject)Resources.Registered["SmallCoverCardItemParent"] })
            {
                GridController controller = grid.GetComponent<GridController>();
                Object.DestroyImmediate(controller.filteredItemsPanel.gameObject);
                controller.filteredItemsPanel = (RectTransform)grid.transform;
                grid.AddComponent<UnityEngine.UI.GridLayoutGroup>();
            }
            // a page dot of the story carousel lights its child when its page is shown
            Child(lobby.pageIndicatorPrefab.transform, "active");
        }
        if (scene.name == "SceneOnboarding")
        {
            // one object per genre button (10) in each of the onboarding's parallel lists
            SceneOnboardingManager onboarding = Object.FindObjectOfType<SceneOnboardingManager>();
            var lists = new Dictionary<string, List<GameObject>> { ["anim"] = onboarding.animList, ["selection"] = onboarding.selectionList,
                ["active"] = onboarding.activeList, ["inactive"] = onboarding.inactiveList };
            foreach (var list in lists)
                for (int i = list.Value.Count; i < 10; i++)
                    list.Value.Add(Child(onboarding.transform, list.Key + i));
        }
    }

    static void LinkFields(string[] rows)
    {
        const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        foreach (string row in rows)
        {
            string[] sides = row.Split('=', 2);
            string[] to = sides[0].Trim().Split('.'), from = sides[1].Trim().Split('.');
            var owner = (Component)Object.FindObjectOfType(FindType(to[0]));
            object value = Object.FindObjectOfType(FindType(from[0]));
            if (from.Length > 1) value = value.GetType().GetField(from[1], all).GetValue(value);
            System.Reflection.FieldInfo field = owner.GetType().GetField(to[1], all);
            GameObject go = value as GameObject ?? ((Component)value).gameObject;
            field.SetValue(owner, field.FieldType == typeof(GameObject) ? go : go.GetComponent(field.FieldType));
        }
    }

    /// <summary>A new prefab: an object made under another prefab becomes an asset too, and stays one on its own.</summary>
    static GameObject Prefab(GameObject besidePrefab, string name, params string[] components)
    {
        GameObject prefab = Child(besidePrefab.transform, name);
        prefab.transform.SetParent(null, false);
        foreach (string component in components) prefab.AddComponent(FindType(component));
        return prefab;
    }

    static Sprite[] FilterSprites()
    {
        var sprites = new Sprite[Enum.GetValues(typeof(StoryFilter)).Length];
        for (int i = 0; i < sprites.Length; i++) sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        return sprites;
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }
}

/// <summary>A replay row's buttons tap the row's own handlers, as the prefab wires them; a row cloned from it carries this too.</summary>
public class ChapterSnapshotRowButtons : MonoBehaviour
{
    void Awake()
    {
        var row = GetComponent<ChapterSnapshotObject>();
        row.restartButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(row.OnRestartButtonClick);
        row.infoButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(row.OnInfoButtonClick);
        row.snapshotButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(row.OnSelectionButtonClick);
    }
}
