// The story's scenes (part "Story"): the splash, the story scene and its chapter asset pack that the
// story's content packs name (folder Anthology1 of the content depot), the shared client asset scene
// that the story scene loads into itself, the scene that leaving the story goes through, and the
// reward scene of a chapter's end. A scene file also holds what it references: the story scene's
// dialog and choice prefabs (StoryPrefabs: which components each prefab holds, "Type.prefabField =
// Components", a prefab's own prefabs and parts after it), and the chapter asset pack's chapter
// ink, a TextAsset of the pack's bundle named like the field.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    static readonly string[] StoryPrefabs =
    {
        "SceneStoryManager.dialogNarratorPrefab = DialogNarratorManager CanvasGroup",
        "SceneStoryManager.dialogTitlePrefab = DialogTitleManager CanvasGroup",
        "SceneStoryManager.dialogNonPlayerCharacterPrefab = DialogNonPlayerCharacterManager CanvasGroup Image",
        "SceneStoryManager.dialogPlayerCharacterPrefab = DialogPlayerCharacterManager CanvasGroup Image",
        "DialogPlayerCharacterManager.choiceStandardPrefab = ChoiceStandardManager Button CanvasGroup",
        "DialogPlayerCharacterManager.choicePremiumPrefab = ChoicePremiumManager Button CanvasGroup",
        "DialogPlayerCharacterManager.choiceStat0Prefab = ChoiceStatManager Button CanvasGroup",
        "DialogPlayerCharacterManager.premiumInfoPrefab = StoryCurrencyInfoManager",
        "DialogPlayerCharacterManager.stat0InfoPrefab = StatPointInfoManager",
        "ChoiceStandardManager.button = Image",
        "DialogNarratorManager.textBodyTypeAnimation = AnimationTextType",
        "DialogTitleManager.textBodyTypeAnimation = AnimationTextType",
        "DialogNonPlayerCharacterManager.textBodyTypeAnimation = AnimationTextType",
        "DialogPlayerCharacterManager.textBodyTypeAnimation = AnimationTextType",
    };

    static partial void AddStoryRows()
    {
        // the persistent manager the story scene asks whether its shared asset scene has loaded
        Add("SceneStart",
            "SceneManagerUtils = SceneManagerUtils");
        // the tea that falls from the lobby's energy counter when a chapter's start spends energy
        Add("SceneLobby2",
            "SceneLobbyManager2/currencyTeaFallingImage = CanvasGroup AnimationTranslation AnimationCanvasGroupAlpha");
        foreach (int story in new[] { 0, 1 })
            Add("SceneStory" + story + "Splash",
                "StorySplashManager = StorySplashManager");
        // leaving the lobby for a story shows the story's splash
        Add("SceneTransitionFromLobby",
            "SceneTransitionFromLobbyManager = SceneTransitionFromLobbyManager");
        Add("SceneStory0",
            "SceneStoryManager = SceneStoryManager",
            // the story's own fader, drawn by its image as the shared fader is
            "SceneStoryManager/preWarmFader/image = Image",
            // the save-cutscene button, hidden until a chapter offers the save (wired as the scene loads)
            "SceneStoryManager/saveCutsceneButton = SaveCutsceneButtonManager CanvasGroup Button",
            "SceneStoryManager.saveCutsceneButton = @SceneStoryManager/saveCutsceneButton",
            "SaveCutsceneButtonManager.go.active = False");
        // the pack's root comes before the objects other parts place under it
        Rows["SceneStory0AssetPack0"] = new[] { "SceneStoryAssetPackManager = SceneStoryAssetPackManager" }
            .Concat(Rows.TryGetValue("SceneStory0AssetPack0", out string[] packRows) ? packRows : new string[0]).ToArray();
        Add("SceneStoryAssetPackSharedClient");
        // the scenes of the overlay packs of ink revision 1 (story 1's brings nothing)
        Add("SceneStory0AssetPack1");
        Add("SceneStory1AssetPack1");
        // leaving the story restarts the game into the lobby
        Add("SceneTransitionToLobby",
            "SceneTransitionToLobbyManager = SceneTransitionToLobbyManager");
        foreach (int anthology in new[] { 0, 1 })
            Add("SceneAnthology" + anthology + "Reward",
            // the effects wake before the reward manager, which reads their bloom as it wakes
            "ImageEffectsUI2 = ImageEffectsSelector Bloom",
            "SceneRewardManager = SceneRewardManager",
            "SceneRewardManager/candleEffectAlpha = CanvasGroup",
            "SceneRewardManager/textHardCurrencyAmount = AnimationTextIncrement",
            "SceneRewardManager/textHardCurrencyIncrement = AnimationTextIncrement",
            "SceneRewardManager/textStat0Amount = AnimationTextIncrement",
            "SceneRewardManager/textStat0Increment = AnimationTextIncrement");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (IsStoryScene(scene.name)) BuildPrefabs(StoryPrefabs);
            if (IsStoryScene(scene.name))
            {
                SceneStoryManager story = UnityEngine.Object.FindObjectOfType<SceneStoryManager>();
                story.saveCutsceneButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(story.OnSaveCutsceneClick);
            }
            if (scene.name.StartsWith("SceneStory") && scene.name.EndsWith("AssetPack0"))
                LinkPackAssets(UnityEngine.Object.FindObjectOfType<SceneStoryAssetPackManager>(), "assetbundle" + scene.name.Substring("Scene".Length).ToLowerInvariant());
        };
    }

    /// <summary>A story's own scene (SceneStory0, SceneStory1, ...), which holds what story 0's does.</summary>
    static bool IsStoryScene(string name) => System.Text.RegularExpressions.Regex.IsMatch(name, @"^SceneStory\d+$");

    /// <summary>Gives each prefab its components; the owner of a row is the live scene object (or the given one) or a prefab built before.</summary>
    static void BuildPrefabs(string[] rows, Component sceneOwner = null)
    {
        var made = new Dictionary<string, Component>();
        if (sceneOwner != null) made[sceneOwner.GetType().Name] = sceneOwner;
        foreach (string row in rows)
        {
            string[] sides = row.Split('=', 2);
            string[] path = sides[0].Trim().Split('.');
            if (!made.TryGetValue(path[0], out Component owner)) owner = (Component)UnityEngine.Object.FindObjectOfType(FindType(path[0]));
            if (owner == null) continue;
            object value = owner.GetType().GetField(path[1]).GetValue(owner);
            GameObject prefab = value as GameObject ?? ((Component)value).gameObject;
            foreach (string name in sides[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                made[name] = prefab.GetComponent(FindType(name)) ?? prefab.AddComponent(FindType(name));
            // a button drawn by the image beside it (as the editor wires a button added to an image)
            foreach (UnityEngine.UI.Selectable button in prefab.GetComponents<UnityEngine.UI.Selectable>())
                if (button.targetGraphic == null) button.targetGraphic = prefab.GetComponent<UnityEngine.UI.Graphic>();
        }
    }

    /// <summary>The scene object's engine-object fields named like an asset of the pack's bundle reference that asset.</summary>
    static void LinkPackAssets(Component owner, string bundle)
    {
        AssetBundle pack = AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b => b.name == bundle);
        if (owner == null || pack == null) return;
        foreach (var field in owner.GetType().GetFields().Where(f => typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
        {
            UnityEngine.Object asset = pack.LoadAsset(field.Name, field.FieldType);
            if (asset != null) field.SetValue(owner, asset);
        }
    }
}
