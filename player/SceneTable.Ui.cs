// Scene rows of the UI part. SceneStart's AudioManager refers to assets of the game's audio mixer
// (its groups) and to the audio source player prefab, which rows can't name: they are carried
// here as the scene holds them and filled in once SceneStart has loaded, before its first frame.
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    static partial void AddUiRows()
    {
        // the connecting overlays fade their own CanvasGroup in (to opaque) and out
        Add("SceneStart",
            "CommonUserInterface/connectingAnimation = CanvasGroup AnimationCanvasGroupAlpha",
            "AnimationCanvasGroupAlpha.endAlpha = 1",
            "CommonUserInterface/connectingAnimationTop = CanvasGroup AnimationCanvasGroupAlpha",
            "AnimationCanvasGroupAlpha.endAlpha = 1");
        // the story's header fades itself in and out when the story shows and hides it (hidden at
        // first); its back button (which the header gives the back key when it starts) taps the
        // header's OnBackClick, as the scene wires it. It stands in the story's interface, whose
        // parent the panels the story spawns beside it go to.
        Add("SceneStory0",
            "SceneStoryManager/storyInterface = RectTransform",
            "SceneStoryManager/storyInterface/storyInterfaceHeaderManager = CanvasGroup AnimationCanvasGroupAlpha",
            "AnimationCanvasGroupAlpha.endAlpha = 1",
            "AnimationCanvasGroupAlpha.playOnEnable = False",
            "SceneStoryManager/storyInterface/storyInterfaceHeaderManager/ButtonBack = Image Button");
        // the header is the version its options (game-pass settings, love interests, stats) are written for
        Add("SceneStory0",
            "SceneStoryManager/storyInterface/storyInterfaceHeaderManager = StoryInterfaceHeaderManager",
            "StoryInterfaceHeaderManager.prefabVersion = 2",
            "SceneStoryManager.storyInterfaceHeaderManager = @SceneStoryManager/storyInterface/storyInterfaceHeaderManager");
        // the lobby's music: its AudioContainer holds the track `lobby`, a clip the scene refers to (carried in
        // as the scene loads, as the mixer's groups are), so it starts hidden and wakes with its track
        Add("SceneLobby2",
            "SceneLobbyManager2/audioContainer = AudioContainer",
            "AudioContainer.go.active = False");
        // the settings and game-pass settings popups slide and fade out (their own AnimatedPopupManager), hold the
        // popups' semaphore while they are shown, and their close buttons answer the back key
        Add("SceneStart",
            "CommonUserInterface/settingsPopup = PopupSettingsManager CanvasGroup AnimatedPopupManager SemaphoreManager",
            "PopupSettingsManager.animatedPopupManager = @CommonUserInterface/settingsPopup",
            "SemaphoreManager.semaphoreTag = popups",
            "CommonUserInterface/settingsPopup/closeButton = Button SystemBackButtonManager",
            "CommonUserInterface/gamePassSettingsPopup = PopupGamePassSettingsManager CanvasGroup AnimatedPopupManager SemaphoreManager",
            "SemaphoreManager.semaphoreTag = popups",
            "CommonUserInterface/gamePassSettingsPopup/closeButton = Button SystemBackButtonManager");
        // the generic popups hold the popups' semaphore while they are shown, as the other popups do
        foreach (var popup in typeof(CommonUserInterface).GetFields().Where(f => f.FieldType == typeof(GenericPopupManager)))
            Add("SceneStart", "CommonUserInterface/" + popup.Name + " = SemaphoreManager", "SemaphoreManager.semaphoreTag = popups");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "SceneStart")
            {
                // the close buttons, as the scene wires them: the game-pass settings tell their close once faded out
                PopupSettingsManager settings = CommonUserInterface.Instance.settingsPopup;
                settings.transform.Find("closeButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(settings.Hide);
                PopupGamePassSettingsManager gamePass = CommonUserInterface.Instance.gamePassSettingsPopup;
                gamePass.transform.Find("closeButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                    gamePass.GetComponent<AnimatedPopupManager>().HideAndDispatchEvent(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose));
            }
            if (IsStoryScene(scene.name))
            {
                var story = Object.FindObjectOfType<SceneStoryManager>();
                var header = story.storyInterfaceHeaderManager;
                header.transform.Find("ButtonBack").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(header.OnBackClick);
                // one blank icon for each stat of the anthology header (charm)
                if (story.statsIcons.Count == 0) story.statsIcons.Add(Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)));
            }
            if (scene.name == "SceneTransitionFromLobby") CarryStoryInterfacePrefabs(AssetsManager.Instance2.lobbyDataAsset);
            if (scene.name == "SceneLobby2")
            {
                AudioContainer music = Object.FindObjectOfType<SceneLobbyManager2>().transform.Find("audioContainer").GetComponent<AudioContainer>();
                music.musicList.Add(new AudioClip { name = "lobby", length = 60 });
                music.gameObject.SetActive(true);
            }
            if (scene.name != "SceneStart") return;
            foreach (AudioManager audio in Object.FindObjectsOfType<AudioManager>())
                if (audio.musicMixers.Count == 0) CarryAudioAssets(audio); // the one this scene made
        };
    }

    /// <summary>The lobby data's story interface, which a story puts over its scene's header
    /// (SceneStoryManager.SpawnStoryInterface): the header as the scene's (version 2, its back button,
    /// fade and panel rows) with its pass counters (texts counting up, dimmed by their groups) and its
    /// undo button, and the fast-forward and auto-read panels. The bundle format holds no prefabs, so
    /// they are carried in as the lobby data holds them when the lobby leaves for a story.</summary>
    static void CarryStoryInterfacePrefabs(AssetLobbyData lobbyData)
    {
        if (lobbyData == null || lobbyData.storyInterfaceHeaderManagerPrefabV2 != null) return;
        GameObject undo = EngineHost.NewPrefab("gamePassInterfaceUndoButtonPrefab", true);
        undo.AddComponent<CanvasGroup>();
        undo.AddComponent<StoryInterfaceChoiceUndo>();
        GameObject prefab = EngineHost.NewPrefab("storyInterfaceHeaderManager", true);
        prefab.AddComponent<CanvasGroup>();
        var fade = prefab.AddComponent<AnimationCanvasGroupAlpha>();
        fade.endAlpha = 1;
        fade.playOnEnable = false;
        var back = EngineHost.NewPrefab("ButtonBack", true);
        back.transform.SetParent(prefab.transform, false);
        back.AddComponent<UnityEngine.UI.Image>();
        back.AddComponent<UnityEngine.UI.Button>();
        var header = prefab.AddComponent<StoryInterfaceHeaderManager>();
        header.prefabVersion = 2;
        Object.DestroyImmediate(header.gamePassInterfaceUndoButtonPrefab);
        header.gamePassInterfaceUndoButtonPrefab = undo;
        foreach (TMPro.TextMeshProUGUI counter in new[] { header.gamePassChoicesText, header.gamePassDiscountText, header.gamePassUndoText })
            counter.gameObject.AddComponent<AnimationTextIncrement>();
        foreach (GameObject item in new[] { header.gamePassParent, header.gamePassChoices, header.gamePassDiscount, header.gamePassUndo, header.gamePassEvent })
            item.AddComponent<CanvasGroup>();
        AddHeaderPanelRows(header);
        lobbyData.storyInterfaceHeaderManagerPrefabV2 = prefab;
        lobbyData.storyInterfaceFastForwardManagerPrefab = EngineHost.NewPrefab("storyInterfaceFastForwardManager", true);
        lobbyData.storyInterfaceFastForwardManagerPrefab.AddComponent<CanvasGroup>();
        lobbyData.storyInterfaceFastForwardManagerPrefab.AddComponent<StoryInterfaceFastForwardManager>();
        lobbyData.storyInterfaceAutoReaderManagerPrefab = EngineHost.NewPrefab("storyInterfaceAutoReaderManager", true);
        lobbyData.storyInterfaceAutoReaderManagerPrefab.AddComponent<CanvasGroup>();
        lobbyData.storyInterfaceAutoReaderManagerPrefab.AddComponent<StoryInterfaceAutoReaderManager>();
    }

    /// <summary>The rows of the header's panels, which it fills from the story's values: a love
    /// interest in each love-interest panel, a stat (icon and value) in the first stats row, and the
    /// second row's two slots, which the header checks a first-row stat against.</summary>
    static void AddHeaderPanelRows(StoryInterfaceHeaderManager header)
    {
        T Row<T>(GameObject panel, string name) where T : Component
        {
            var row = new GameObject(name, typeof(RectTransform));
            row.transform.SetParent(panel.transform, false);
            return row.AddComponent<T>();
        }
        if (header.loveInterests.Count > 0) return;
        header.loveInterests.Add(Row<StoryInterfaceLoveInterestManager>(header.loveInterestsParent, "loveInterest"));
        header.loveInterests2.Add(Row<StoryInterfaceLoveInterestManager>(header.loveInterestsParent2, "loveInterest"));
        header.statsIcons.Add(Row<UnityEngine.UI.Image>(header.statsParent, "statIcon"));
        header.statsTexts.Add(Row<TMPro.TextMeshProUGUI>(header.statsParent, "statText"));
        for (int i = 0; i < 2; i++)
        {
            header.statsIcons2.Add(Row<UnityEngine.UI.Image>(header.statsParent2, "statIcon"));
            header.statsTexts2.Add(Row<TMPro.TextMeshProUGUI>(header.statsParent2, "statText"));
        }
    }

    /// <summary>One mixer: Master, Music, Sfx and Ambient groups, each channel list with its own
    /// groups (a fading track keeps its group while the next one plays); the prefab is an
    /// AudioSourcePlayer with an AudioSource child.</summary>
    static void CarryAudioAssets(AudioManager audio)
    {
        var mixer = new AudioMixer { name = "AudioMixer" };
        AudioMixerGroup Group(string name) => new AudioMixerGroup { name = name, audioMixer = mixer };
        audio.masterMixerParent = Group("Master");
        audio.musicMixerParent = Group("Music");
        audio.sfxMixerParent = Group("Sfx");
        audio.ambientMixerParent = Group("Ambient");
        for (int i = 1; i <= 2; i++) audio.musicMixers.Add(Group("Music" + i));
        for (int i = 1; i <= 2; i++) audio.ambientMixers.Add(Group("Ambient" + i));
        for (int i = 1; i <= 4; i++) audio.sfxMixers.Add(Group("Sfx" + i));

        GameObject prefab = audio.audioSourcePlayerPrefab;
        prefab.AddComponent<AudioSourcePlayer>();
        var source = new GameObject("AudioSource");
        source.AddComponent<AudioSource>().playOnAwake = false;
        source.transform.SetParent(prefab.transform, false);
    }
}
