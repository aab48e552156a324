// The content part's rows: the back environment of the sample story's chapter asset pack (folder
// Anthology1, scene SceneStory0AssetPack0), which a story card names as its environment and which
// can become the loading theme; the pack manager lists it among its back environments. The story's
// asset pack 1 (scene SceneStory0AssetPack1) holds the street environment the sample card shows. The
// lobby's card options popup (PopupCardOptions, which LobbyUserInterface opens) slides and fades itself;
// its "use as loading theme" button (hidden but for a card view no caller opens) taps OnUseAsLoadingThemeClick,
// as the scene wires it, and its view button taps OnViewCardClick, which opens the card's view (SceneCutsceneView,
// named by the Common pack assetbundlecutsceneview); its send-gift button (shown while the card has a gift copy, its
// locked one else) taps OnSendGiftClick (the locked one OnSendGiftLockedClick), its collect button OnCollectGiftClick.
// The cards a player owns are listed in the profile and on its friends page with their card item prefab (ContentCardItem).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    static partial void AddContentRows()
    {
        Add("SceneStory0AssetPack0",
            "SceneStoryAssetPackManager/envStreet = StoryEnvironmentManager",
            "SceneStoryAssetPackManager.environmentsBackList = @SceneStoryAssetPackManager/envStreet");
        Add("SceneStory0AssetPack1",
            "SceneStoryAssetPackManager = SceneStoryAssetPackManager",
            "SceneStoryAssetPackManager/envStreet = StoryEnvironmentManager",
            "SceneStoryAssetPackManager.environmentsBackList = @SceneStoryAssetPackManager/envStreet");
        // a card's view: the scene of the Common pack assetbundlecutsceneview. Shown over the lobby, it holds the views'
        // semaphore; its back button, which the view shows as the card is revealed, closes it and answers the back key;
        // its description and card info fade in, and out as the card is revealed
        Add("SceneCutsceneView",
            "CutsceneView = CutsceneViewManager SemaphoreManager",
            "SemaphoreManager.semaphoreTag = views",
            "CutsceneView/backButton = Button SystemBackButtonManager",
            "SystemBackButtonManager.checkAgainstSemaphoreTag = popups",
            "Button.go.active = False",
            "CutsceneView/descriptionText = CanvasGroup AnimationCanvasGroupAlpha",
            "AnimationCanvasGroupAlpha.endAlpha = 1",
            "CutsceneView/cardInfo = CanvasGroup AnimationCanvasGroupAlpha",
            "AnimationCanvasGroupAlpha.endAlpha = 1");
        Add("SceneLobby2",
            "LobbyUserInterface/popupCardOptions = PopupCardOptions CanvasGroup AnimatedPopupManager",
            "PopupCardOptions.animatedPopupManager = @LobbyUserInterface/popupCardOptions");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // asset pack 1 carries no chapter ink (its bundle holds none), so the story keeps pack 0's
            if (scene.name == "SceneStory0AssetPack1")
                foreach (GameObject root in scene.GetRootGameObjects())
                    if (root.GetComponent<SceneStoryAssetPackManager>() is SceneStoryAssetPackManager pack) pack.chapterInk = null;
            if (scene.name == "SceneCutsceneView")
                foreach (GameObject root in scene.GetRootGameObjects())
                    if (root.GetComponent<CutsceneViewManager>() is CutsceneViewManager view)
                        view.backButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => view.Hide());
            if (scene.name != "SceneLobby2") return;
            PopupCardOptions popup = Object.FindObjectOfType<LobbyUserInterface>().popupCardOptions;
            popup.useAsLoadingTheme.onClick.AddListener(popup.OnUseAsLoadingThemeClick);
            popup.viewCard.onClick.AddListener(popup.OnViewCardClick);
            popup.sendGift.onClick.AddListener(popup.OnSendGiftClick);
            popup.sendGiftLocked.onClick.AddListener(popup.OnSendGiftLockedClick);
            popup.collectCard.onClick.AddListener(popup.OnCollectGiftClick);
            foreach (Transform item in Object.FindObjectOfType<SceneLobbyManager2>().profileItem2.GetComponentsInChildren<Transform>(true))
                if (item.name == "cardItem") item.gameObject.AddComponent<ContentCardItem>();
        };
    }
}
