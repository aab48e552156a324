// Reading a chapter (issue 11): the sample story's first chapter (content folder Anthology1), started
// with the game's own chapter-start request to the server stand-in, whose key decrypts the chapter's
// ink; its lines run through ChoiceTextRouter into cutscene steps and the story scene's dialogs.
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// Starts the game, brings the lobby's packs, gives the player the gems on the server and starts
    /// story 0 chapter 0 as the lobby's play button does (startPlayChapter, which hands out the key);
    /// then the story's packs arrive as the splash brings them: the chapter asset pack's bundle, the
    /// story scene and the pack's scene.
    /// </summary>
    static void OpenChapter(GameRun run, int gems, Action beforeStoryLoads = null)
    {
        // a new player (the account object outlives a test run)
        Account.Instance2.ResetAll();
        run.Play("wait 300",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleHeadersPack -1 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleTextPack -1 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleLobbyData 0 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundlePurchasingView -1 -1 startDownloadAndProceed",
            "tap AssetsManager.DownloadQueuedAssetBundles OnOk OnFail", "wait 100");
        JSONNode stored = ServerData(run);
        stored["h"] = gems;
        File.WriteAllText(ServerFile(run), stored.ToString());
        Account.Instance2.ActiveAnthologyIndex = 0;
        Do("tap BackendOperationsManager.RequestStartPlayChapter OnChapterStarted OnChapterFailed 0 0 0 false");
        beforeStoryLoads?.Invoke();
        string content = new Uri(Environment.GetEnvironmentVariable("GAME_CONTENT_URL")).LocalPath;
        AssetBundle.LoadFromFile(Path.Combine(content, "Anthology1", "assetbundlestory0assetpack0"));
        LoadStoryScenes();
    }

    static void LoadStoryScenes()
    {
        SceneManager.LoadScene("SceneStory0");
        SceneManager.LoadScene("SceneStory0AssetPack0", LoadSceneMode.Additive);
        EngineHost.Steps(200);
    }

    static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Player.Execute(line);
            EngineHost.Steps(40);
        }
    }

    const string Tap = "tap SceneStoryManager.OnScreenTap";

    static string ServerFile(GameRun run) => Path.Combine(run.DataDir, "server", Account.Instance2.DeviceId + ".json");

    static JSONNode ServerData(GameRun run) => JSON.Parse(File.ReadAllText(ServerFile(run)));

    static string[] StoryLines(GameRun run) => run.Log.Where(l => l.StartsWith("story")).Select(l => l.Trim()).ToArray();

    static string PopupBodies() => string.Join(" | ", EngineHost.Objects.Where(o => o.activeInHierarchy)
        .Select(o => o.GetComponent<GenericPopupManager>()).Where(p => p != null).Select(p => p.textBody.text));

    [Fact]
    public void TheSampleChapterReadsThroughItsChoicesToTheRewardScene()
    {
        using var run = new GameRun();
        OpenChapter(run, 20);
        // title, narrator, Anna, me; the free choice: wave
        Do(Tap, Tap, Tap, Tap, "tap DialogPlayerCharacterManager.OnChoice0Click", Tap, Tap);
        // the premium choice (the ring, 15 gems), then the stat choice that needs 1 charm (waving gave 1)
        Do("tap DialogPlayerCharacterManager.OnChoice1Click", Tap, "tap DialogPlayerCharacterManager.OnChoice1Click", Tap);
        EngineHost.Steps(300);

        Assert.Equal(new[] {
            "story title: A Quiet Evening", "story: ...: The lounge is quiet tonight.", "story: Anna: Hello there!",
            "story: Me: Hi, Anna.", "story: Me: What do I do?", "story: Anna: Nice to see you too.",
            "story: Anna: You seem friendly tonight.", "story: Me: What do I give her?", "story: Anna: It is beautiful!",
            "story: Me: How do I answer?", "story: ...: The evening ends." }, StoryLines(run));
        Assert.Equal(5, ServerData(run)["h"].AsInt);
        Assert.Equal(2, SceneRewardManager.stats[0]);
        Assert.Equal("SceneAnthology0Reward", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void APremiumChoiceTheAccountCannotPayIsRefusedWithThePopup()
    {
        using var run = new GameRun();
        OpenChapter(run, 5);
        Do(Tap, Tap, Tap, Tap, "tap DialogPlayerCharacterManager.OnChoice1Click", Tap, Tap, "tap DialogPlayerCharacterManager.OnChoice1Click");

        Assert.Contains("nomorediamonds", PopupBodies());
        Assert.Equal("story: Me: What do I give her?", StoryLines(run).Last());
        Assert.Equal(5, ServerData(run)["h"].AsInt);
    }

    [Fact]
    public void LeavingAndComingBackShowsTheLineTheReaderWasOn()
    {
        using var run = new GameRun();
        OpenChapter(run, 0);
        Do(Tap, Tap, "tap SceneStoryManager.OnBackClick");
        EngineHost.Steps(100);
        int back = run.Log.Count;
        LoadStoryScenes();
        Do(Tap);

        Assert.Equal(new[] { "story: Anna: Hello there!", "story: Me: Hi, Anna." },
            run.Log.Skip(back).Where(l => l.StartsWith("story")).Select(l => l.Trim()));
    }

    [Fact]
    public void AWrongChapterKeyTakesTheLoadErrorPopup()
    {
        using var run = new GameRun();
        OpenChapter(run, 0, () => SceneStoryManager.chapterSecurityKey = "not-the-chapter-key");

        Assert.Contains("storyloaderr", PopupBodies());
        Assert.Empty(StoryLines(run));
    }
}
