// The lounge's scenes (packs assetbundleanthology<N>lounge), whose manager AssetsManager registers and
// hides until the lobby shows it, and the story asset packs that bring the lounges' characters
// (scenes SceneStory0AssetPack0 and SceneStory1AssetPack0, folders Anthology1 and Anthology2): their managers list the packs' npcs.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    // the look picker the lounge instantiates (a carousel of its looks, each with a choice button)
    static readonly string[] LoungePrefabs =
    {
        "SceneLoungeManager.extendedChoicePrefab = ChoiceExtendedManager CanvasGroup",
        "ChoiceExtendedManager.choiceStandardPrefab = ChoiceStandardManager Button CanvasGroup",
        "ChoiceExtendedManager.choicePremiumPrefab = ChoicePremiumManager Button CanvasGroup",
        "ChoiceExtendedManager.premiumInfoPrefab = StoryCurrencyInfoManager",
        "ChoiceStandardManager.button = Image",
        // the character each look is shown on (AssetsManager's prefab, as for the story)
        "AssetsManager.nonPlayerCharacterPrefab = NonPlayerCharacterManager CanvasGroup",
    };

    // the lounge's header fades itself in and out as the story's does; its back button taps the header's OnBackClick
    static readonly string[] LoungeHeader =
    {
        "SceneLoungeManager/storyInterfaceHeaderManager = CanvasGroup AnimationCanvasGroupAlpha",
        "AnimationCanvasGroupAlpha.endAlpha = 1",
        "SceneLoungeManager/storyInterfaceHeaderManager/ButtonBack = Image Button",
    };

    static void AddLoungeRows()
    {
        // the skin shop the lounge's shop button opens, hidden until then (its look card is the prefab it lists); it slides
        // and fades (its own AnimatedPopupManager), holds the popups' semaphore while it is shown, and its close button answers the back key
        Add("SceneStart",
            "CommonUserInterface/popupSkinShop = SkinShopItem CanvasGroup AnimatedPopupManager SemaphoreManager",
            "SemaphoreManager.semaphoreTag = popups",
            "CommonUserInterface/popupSkinShop/closeButton = Button SystemBackButtonManager",
            "SkinShopItem.go.active = False");
        // a lounge, shown over the lobby, holds the views' semaphore (the lobby's quit button leaves the back key to it)
        Add("SceneAnthology0Lounge",
            "SceneLoungeManager = SceneLoungeManager SemaphoreManager",
            "SemaphoreManager.semaphoreTag = views",
            "SceneLoungeManager.loungeAnthologyIndex = 0");
        Add("SceneAnthology0Lounge", LoungeHeader);
        Add("SceneAnthology1Lounge",
            "SceneLoungeManager = SceneLoungeManager SemaphoreManager",
            "SemaphoreManager.semaphoreTag = views",
            "SceneLoungeManager.loungeAnthologyIndex = 1");
        Add("SceneAnthology1Lounge", LoungeHeader);
        Add("SceneStory1AssetPack0",
            "SceneStoryAssetPackManager = SceneStoryAssetPackManager");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // the skin shop's close button closes it (faded out; a look chosen closes it at once), as the scene wires it
            if (scene.name == "SceneStart")
                CommonUserInterface.Instance.GetSkinShop().transform.Find("closeButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(CommonUserInterface.Instance.GetSkinShop().GetComponent<AnimatedPopupManager>().Close);
            if (scene.name.StartsWith("SceneAnthology") && scene.name.EndsWith("Lounge"))
            {
                SceneLoungeManager lounge = scene.GetRootGameObjects().Select(root => root.GetComponent<SceneLoungeManager>()).First(manager => manager != null);
                BuildPrefabs(LoungePrefabs, lounge);
                StoryInterfaceHeaderManager header = lounge.storyInterfaceHeaderManager;
                header.transform.Find("ButtonBack").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(header.OnBackClick);
            }
            if (scene.name == "SceneStory0AssetPack0" || scene.name == "SceneStory1AssetPack0")
                scene.GetRootGameObjects().Select(root => root.GetComponent<SceneStoryAssetPackManager>()).First(manager => manager != null).storyNpcAssets.AddRange(
                    AssetBundle.GetAllLoadedAssetBundles().First(b => b.name == "assetbundle" + scene.name.Substring("Scene".Length).ToLowerInvariant()).LoadAllAssets<AssetStoryNpc>());
        };
    }
}
