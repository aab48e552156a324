// UI part jobs run from the start: music and sound through the AudioManager, effects by device tier,
// animated screens; then the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using Kino;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;
using VideoGlitches;
using Xunit;

public class UiTests
{
    static float Vol(AudioMixerGroup group) { group.audioMixer.GetFloat(group.name + "Vol", out float v); return v; }

    static AudioSource Playing(string clip) =>
        Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.clip != null && s.clip.name == clip && s.isPlaying);

    [Fact]
    public void LobbyMusicPlaysAfterTheAvatarScreenAndFadesOutWhenItOpensAgain()
    {
        using var run = new GameRun();
        SyncTests.NewProcess();
        var lobbyVolumes = new List<float>();
        System.Action note = () => { AudioSource lobby = Playing("lobby"); lobbyVolumes.Add(lobby == null ? float.NaN : Vol(lobby.outputAudioMixerGroup)); };
        Player.Run(SyncTests.Lines(SyncTests.ToLobby(), "tap ThumbnailItem.OpenFocusPanelOnPointerUp", "tap SceneLobbyManager2.OnAvatarClick", "wait 300",
            // the avatar screen has fetched the keep-alive pack and plays its own looping track from it
            (System.Action)(() => Assert.True(Playing("musavatar")?.loop == true, string.Join("\n", run.Log))),
            "tap SceneAvatarManager.ApplyChanges", "wait 300", (System.Action)(() =>
            {
                // back in the lobby: the avatar track has faded out, the lobby's plays at full volume
                Assert.Null(Playing("musavatar"));
                Assert.Equal(60f, Playing("lobby").clip.length);
                Assert.Equal(0f, Vol(Playing("lobby").outputAudioMixerGroup));
            }),
            "tap SceneLobbyManager2.OnAvatarClick", Enumerable.Range(0, 300).SelectMany(i => new object[] { "wait 1", note }).ToArray()));
        // the lobby's track fades out over frames as the avatar track starts, then ends
        Assert.Contains(lobbyVolumes, v => v < -1f && v > -79f);
        Assert.True(float.IsNaN(lobbyVolumes[^1]));
        Assert.NotNull(Playing("musavatar"));
    }

    [Fact]
    public void TheLobbysTrackPlaysAtANewPlayersFirstLobbyAndAfterAStory()
    {
        using var run = new GameRun();
        var heard = new List<bool>();
        System.Action note = () => heard.Add(Playing("lobby") != null);
        run.Play(SyncTests.Lines(SyncTests.ToLobby(), note, StoryTests.Play, "tap SceneStoryManager.OnScreenTap", "wait 40",
            "tap SceneStoryManager.OnBackClick", "wait 900", note));
        Assert.True(run.IndexOf("scene loaded: SceneLobby2", run.IndexOf("scene loaded: SceneStory0 ")) > 0, string.Join("\n", run.Log));
        Assert.Equal(new[] { true, true }, heard);
    }

    [Fact]
    public void Story1sAvatarScreenPlaysItsTrackFromItsKeepAlivePack()
    {
        using var run = new GameRun();
        run.Play(SyncTests.Lines(SyncTests.ToLobby(), "tap ThumbnailItem#2.OpenFocusPanelOnPointerUp", "wait 60", "tap SceneLobbyManager2.OnAvatarClick", "wait 300",
            (System.Action)(() => Assert.True(Playing("musavatar")?.loop == true, string.Join("\n", run.Log)))));
        Assert.Contains("scene loaded: SceneAnthology1Avatar (Additive)", run.Log);
    }

    [Fact]
    public void LobbyPopupsSlideAndOverlaysFadeOverFramesAndEndHidden()
    {
        using var run = new GameRun();
        SyncTests.NewProcess();
        // the lobby's settings, then its sign-in button opens the user name popup
        Player.Run(SyncTests.Lines(SyncTests.ToLobby(), "tap SceneLobbyManager2.OnSettingsClick", "tap PopupSettingsManager.OnUserpassSignInClick"));
        var popup = CommonUserInterface.Instance.popupUsernameInput;
        var rect = popup.GetComponent<RectTransform>();
        var group = popup.GetComponent<CanvasGroup>();
        // slides in from 90 units right and below its rest point while it fades in (0.75 s)
        Assert.InRange(group.alpha, 0.01f, 0.5f);
        Assert.InRange(rect.anchoredPosition.x, 1f, 89f);
        EngineHost.Steps(10);
        Assert.InRange(group.alpha, 0.3f, 0.99f);
        EngineHost.Steps(20);
        Assert.Equal(Vector2.zero, rect.anchoredPosition);
        Assert.Equal(1f, group.alpha);

        Player.Execute("tap PopupUsernameInput.OnCloseClick"); // slides 60 units away and fades out (0.35 s)
        Assert.True(popup.gameObject.activeSelf);
        EngineHost.Steps(5);
        Assert.InRange(rect.anchoredPosition.y, 1f, 59f);
        Assert.InRange(group.alpha, 0.01f, 0.99f);
        EngineHost.Steps(10);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(0f, group.alpha);

        // the connecting overlay fades in over its second, and a hide fades it out from opaque
        var overlay = CommonUserInterface.Instance.connectingAnimation;
        var overlayGroup = overlay.GetComponent<CanvasGroup>();
        Player.Execute("tap CommonUserInterface.ShowConnectingAnimation");
        Assert.True(overlay.gameObject.activeSelf);
        EngineHost.Steps(14);
        Assert.InRange(overlayGroup.alpha, 0.3f, 0.7f);
        EngineHost.Steps(20);
        Assert.Equal(1f, overlayGroup.alpha);
        Player.Execute("tap CommonUserInterface.HideConnectingAnimation");
        EngineHost.Steps(14);
        Assert.InRange(overlayGroup.alpha, 0.3f, 0.7f);
        EngineHost.Steps(20);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.Equal(0f, overlayGroup.alpha);
    }

    /// <summary>Notes a canvas group's alpha every frame.</summary>
    sealed class AlphaTrace : MonoBehaviour
    {
        public CanvasGroup group;
        public readonly List<float> seen = new List<float>();
        void Update() { if (group != null) seen.Add(group.alpha); }
    }

    [Fact]
    public void StoryHeaderFadesInAndTheBackKeyTapsItsBackButton()
    {
        using var run = new GameRun();
        AlphaTrace trace = null;
        int backs = 0;
        EventDispatcher.Instance.Subscribe(StoryInterfaceHeaderManager.onStoryInterfaceHeaderBackClick, () => backs++);
        UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> loaded = (scene, mode) =>
        {
            if (scene.name != "SceneStory0") return;
            trace = new GameObject("Trace").AddComponent<AlphaTrace>();
            trace.group = Object.FindObjectOfType<SceneStoryManager>().storyInterfaceHeaderManager.GetComponent<CanvasGroup>();
        };
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += loaded;
        var escapes = new List<int>();
        try { StoryTests.OpenChapter(run, "key Escape", "wait 40", (System.Action)(() => escapes.Add(backs)),
            "tap StoryInterfaceHeaderManager.PauseEvents", "key Escape", (System.Action)(() => escapes.Add(backs))); } // the header's own gate
        finally { UnityEngine.SceneManagement.SceneManager.sceneLoaded -= loaded; }
        // the header starts hidden and fades in over frames to opaque when the story shows it (the back key; and out after its time)
        Assert.InRange(trace.seen[0], 0f, 0.1f);
        Assert.Contains(trace.seen, a => a > 0.1f && a < 0.9f);
        Assert.Contains(trace.seen, a => a > 0.95f);
        Assert.Equal(new[] { 1, 1 }, escapes);
    }

    [Fact]
    public void GamePassSettingsOpenFromAChaptersHeaderAndKeepTheirChoice()
    {
        using var run = new GameRun();
        const string Settings = "tap StoryInterfaceHeaderManager.OnGamePassOptionsSettingsClick", LoveInterests = "show PopupGamePassSettingsManager.loveInterestsOn";
        // the header shows at the first tap; the love interests' marker turned on, the settings closed and opened again
        StoryTests.OpenChapter(run, "tap SceneStoryManager.OnScreenTap", "wait 40", Settings, "wait 10", "show CommonUserInterface.gamePassSettingsPopup",
            LoveInterests, "tap PopupGamePassSettingsManager.OnLoveInterestsOffClick", "wait 10", "tap PopupGamePassSettingsManager.Hide", "wait 10", Settings, "wait 10", LoveInterests);
        Assert.Equal(new[] { "show CommonUserInterface.gamePassSettingsPopup: shown", LoveInterests + ": hidden", LoveInterests + ": shown" },
            run.Log.Where(l => l.StartsWith("show")));
        Assert.DoesNotContain(run.Log.Skip(run.IndexOf("> " + Settings)), l => l.StartsWith("Exception"));
    }

    [Fact]
    public void BackKeyInTheLobbyAsksToQuitAndYesEndsTheGame()
    {
        using var run = new GameRun();
        LobbyTests.PlayOnboarded("key Escape", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60", "show SceneLobbyManager2");
        Assert.Contains(run.Log.Skip(run.IndexOf("> key Escape")), l => l.StartsWith("popup: areyousure") && l.Contains("confirmexit"));
        // yes saves and, on the save's reply, ends the game: the lines after it are not played
        Assert.True(run.IndexOf("Application.Quit(0)") > run.IndexOf("> tap GenericPopupManager.buttonPositive", run.IndexOf("> key Escape")));
        Assert.DoesNotContain("> show SceneLobbyManager2", run.Log);
    }

    [Fact]
    public void BackKeyClosesTheScreenOnTopAndAsksToQuitOnlyFromThePlainLobby()
    {
        using var run = new GameRun();
        // each screen opened from the lobby, then the back key, then whether the screen is still shown
        LobbyTests.PlayOnboarded("tap ThumbnailItem#3.OpenFocusPanelOnPointerUp", "wait 60", "key Escape", "wait 30", "show SceneLobbyManager2.focusFade",
            "tap SceneLobbyManager2.OnSearchButtonClick", "wait 60", "key Escape", "wait 60", "show SceneLobbyManager2.lobbySearchBar",
            "tap SceneLobbyManager2.OnSettingsClick", "wait 30", "key Escape", "wait 60", "show CommonUserInterface.settingsPopup",
            "tap CommonUserInterface.ShowGamePassSettings", "wait 30", "key Escape", "wait 60", "show CommonUserInterface.gamePassSettingsPopup",
            "tap SceneLobbyManager2.OnAvatarClick", "wait 300", "key Escape", "wait 200", "scene",
            "key Escape", "wait 30", "quit");
        Assert.Equal(new[] { "show SceneLobbyManager2.focusFade: hidden", "show SceneLobbyManager2.lobbySearchBar: hidden",
            "show CommonUserInterface.settingsPopup: hidden", "show CommonUserInterface.gamePassSettingsPopup: hidden" }, run.Log.Where(l => l.StartsWith("show ")));
        // the avatar screen was left (its scene loaded, its manager gone again)
        int avatar = run.IndexOf("scene loaded: SceneAnthology0Avatar");
        Assert.True(avatar > 0 && UnityEngine.Object.FindObjectOfType<SceneAvatarManager>() == null, string.Join("\n", run.Log));
        // no screen's back key asked to quit: only the last one, over the plain lobby
        int quit = run.IndexOf("popup: areyousure");
        Assert.True(quit > run.IndexOf("> scene", avatar) && run.IndexOf("confirmexit", quit) == quit, string.Join("\n", run.Log));
    }

    static GameObject Camera(params System.Type[] effects)
    {
        var go = new GameObject("Camera", typeof(Camera));
        go.SetActive(false);
        foreach (var type in effects) go.AddComponent(type);
        return go;
    }

    [Fact]
    public void EffectsSelectorSwitchesEffectsByTierPresets()
    {
        using var run = new GameRun();
        run.Play("wait 2");
        Assert.Equal(RiskLevel.High, DisplayTuning.GetHighQualityTier()); // the third preset column
        var go = Camera(typeof(Bloom), typeof(BlurOptimized), typeof(Grayscale), typeof(TealTone));
        var selector = go.AddComponent<ImageEffectsSelector>();
        selector.bloom = new[] { false, false, true };
        selector.blurOptimized = new[] { true, true, false };
        selector.grayscale = new[] { true, true, true };
        selector.grayscaleTag = "menu";
        go.SetActive(true);

        Assert.True(go.GetComponent<Bloom>().enabled);
        Assert.False(go.GetComponent<BlurOptimized>().enabled);
        Assert.True(go.GetComponent<Grayscale>().enabled);
        Assert.False(go.GetComponent<TealTone>().enabled); // no preset column turns it on

        selector.HideAllEffects();
        Assert.False(go.GetComponent<Bloom>().enabled);
        selector.ShowAllEffects();
        Assert.True(go.GetComponent<Bloom>().enabled);
        Assert.True(go.GetComponent<Grayscale>().enabled);
    }

    [Fact]
    public void TierPresetsApplyOnlyToTheTagAskedForAndWaitWithoutShowOnAwake()
    {
        using var run = new GameRun();
        var go = Camera(typeof(AnalogGlitch), typeof(DigitalGlitch), typeof(VideoGlitchOldVHS));
        var selector = go.AddComponent<ImageEffectsSelectorOvr>();
        selector.showOnAwake = false;
        selector.analogGlitch = new[] { false, false, true };
        selector.analogGlitchTag = "flash";
        selector.digitalGlitch = new[] { true, true, false };
        selector.videoGlitchOldVHS = new[] { false, false, true };
        go.SetActive(true);
        Assert.True(go.GetComponent<DigitalGlitch>().enabled); // untouched until a Show call

        selector.ShowAllEffectsWithTag(); // the untagged ones
        Assert.False(go.GetComponent<DigitalGlitch>().enabled);
        Assert.True(go.GetComponent<VideoGlitchOldVHS>().enabled);
        go.GetComponent<AnalogGlitch>().enabled = false;
        selector.ShowAllEffectsWithTag("Flash"); // tags match exactly
        Assert.False(go.GetComponent<AnalogGlitch>().enabled);
        selector.ShowAllEffectsWithTag("flash");
        Assert.True(go.GetComponent<AnalogGlitch>().enabled);

        selector.HideAllEffectsWithTag("flash");
        Assert.False(go.GetComponent<AnalogGlitch>().enabled);
        Assert.True(go.GetComponent<VideoGlitchOldVHS>().enabled);
        selector.HideAllEffects();
        Assert.False(go.GetComponent<VideoGlitchOldVHS>().enabled);
    }

    [Fact]
    public void PeakEasingRisesToOneAtTheMiddleAndOtherCurvesPassThrough()
    {
        var peak = FadeCurve.lerpFadeToZeroAtEndpoints;
        Assert.Equal(0f, EasingCurves.PeakEase3(0f, peak));
        Assert.Equal(0.5f, EasingCurves.PeakEase3(0.25f, peak), 5);
        Assert.Equal(1f, EasingCurves.PeakEase3(0.5f, peak), 5);
        Assert.Equal(0.5f, EasingCurves.PeakEase3(0.75f, peak), 5);
        Assert.Equal(0f, EasingCurves.PeakEase3(1.5f, peak), 5); // clamped to the end
        Assert.Equal(Mathf.Sqrt(0.5f), EasingCurves.PeakEase3(0.75f, peak, 0.5f), 5);
        Assert.Equal(0.3f, EasingCurves.PeakEase3(0.3f, (FadeCurve)1, 0.5f), 5);
    }

    [Fact]
    public void PooledTimersTriggerOnceWhileInThePoolAndAgainWhenReArmed()
    {
        using var run = new GameRun();
        run.Play("wait 2");
        PooledTimer due = PooledTimer.Acquire(-1f);
        PooledTimer later = PooledTimer.Acquire(3600f);
        PooledTimer released = PooledTimer.Acquire(-1f);
        PooledTimer.ReleaseSlot(released);
        EngineHost.Step(); // the app manager sweeps the pool every frame

        Assert.True(due.ConsumeTrigger());
        Assert.False(due.ConsumeTrigger());
        Assert.True(due.IsElapsed());
        Assert.False(later.ConsumeTrigger());
        Assert.False(later.IsInFuture()); // not run out yet
        Assert.False(released.ConsumeTrigger()); // out of the pool: nobody polls it

        EngineHost.Step();
        Assert.False(due.ConsumeTrigger()); // elapsed stays latched
        due.SetFireTime(-1f);
        EngineHost.Step();
        Assert.True(due.ConsumeTrigger());
        PooledTimer.ReleaseSlot(due);
        PooledTimer.ReleaseSlot(later);
    }

    [Fact]
    public void ScaleYoyoReturnsToRestAndButtonFlashesAfterEachIdlePeriod()
    {
        using var run = new GameRun();
        var badge = new GameObject("Badge", typeof(RectTransform));
        badge.SetActive(false);
        var scale = badge.AddComponent<AnimationScale>();
        scale.scaleFactor = 1.2f; scale.animationTime = 0.5f; scale.cycleType = DG.Tweening.LoopType.Yoyo;
        badge.SetActive(true); // grows to 1.2 and back over twice 0.5 s
        EngineHost.Steps(15);
        Assert.Equal(1.2f, badge.transform.localScale.x, 3);
        EngineHost.Steps(8);
        Assert.InRange(badge.transform.localScale.x, 1.01f, 1.19f);
        EngineHost.Steps(10);
        Assert.Equal(Vector3.one, badge.transform.localScale);

        var go = new GameObject("Play");
        var image = go.AddComponent<UnityEngine.UI.Image>();
        Sprite idle = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        Sprite lit = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        image.sprite = idle;
        go.SetActive(false);
        var button = go.AddComponent<UnityEngine.UI.Button>();
        button.image = image;
        button.spriteState = new UnityEngine.UI.SpriteState { highlightedSprite = lit };
        var flash = go.AddComponent<AnimationButtonFlash>();
        flash.idleTime = 1f; flash.flashTime = 0.1f; flash.flashCount = 2;
        go.SetActive(true);
        int Flashes(int frames)
        {
            int count = 0; bool was = false;
            for (int i = 0; i < frames; i++) { EngineHost.Step(); bool on = image.sprite == lit; if (on && !was) count++; was = on; }
            return count;
        }
        Assert.Equal(0, Flashes(25));   // still idle
        Assert.Equal(2, Flashes(20));   // two flashes after the first second
        Assert.Equal(idle, image.sprite);
        button.interactable = false;
        Assert.Equal(0, Flashes(60));
        button.interactable = true;
        flash.StopFlashAnimation();
        Assert.Equal(0, Flashes(60));
        flash.RestartFlashAnimation();
        Assert.Equal(2, Flashes(45));
    }
}
