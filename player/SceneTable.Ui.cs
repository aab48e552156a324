// Scene rows of the UI part. SceneStart's AudioManager refers to assets of the game's audio mixer
// (its groups) and to the audio source player prefab, which rows can't name: they are carried
// here as the scene holds them and filled in once SceneStart has loaded, before its first frame.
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
        // the story's header fades itself in and out; its back button (which the header gives the
        // back key when it starts) taps the header's OnBackClick, as the scene wires it
        Add("SceneStory0",
            "SceneStoryManager/storyInterfaceHeaderManager = CanvasGroup AnimationCanvasGroupAlpha",
            "AnimationCanvasGroupAlpha.endAlpha = 1",
            "SceneStoryManager/storyInterfaceHeaderManager/ButtonBack = Image Button");
        // the header is the version its options (game-pass settings, love interests, stats) are written for
        Add("SceneStory0",
            "SceneStoryManager/storyInterfaceHeaderManager = StoryInterfaceHeaderManager",
            "StoryInterfaceHeaderManager.prefabVersion = 2");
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
                var header = Object.FindObjectOfType<SceneStoryManager>().storyInterfaceHeaderManager;
                header.transform.Find("ButtonBack").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(header.OnBackClick);
            }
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
