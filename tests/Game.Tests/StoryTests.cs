// Reading a chapter (issue 11): the sample story's first chapter (content folder Anthology1), started
// with the game's own chapter-start request to the server stand-in, whose key decrypts the chapter's
// ink; its lines run through ChoiceTextRouter into cutscene steps and the story scene's dialogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// Starts the game, brings the lobby's packs, gives the player the gems on the server (and the
    /// balance's first-clear gems of a milestone chapter) and starts story 0 chapter 0.
    /// </summary>
    internal static void OpenChapter(GameRun run, int gems, Action beforeStoryLoads = null, string pack = null)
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
        stored["GeneralBalance"] = JSON.Parse("{\"generalBalance\":[{\"id\":\"facr\",\"v\":3}]}");
        File.WriteAllText(ServerFile(run), stored.ToString());
        StartChapter(beforeStoryLoads, pack);
    }

    /// <summary>
    /// Starts story 0 chapter 0 as the lobby's play button does (startPlayChapter, which hands out
    /// the key); then the story's packs arrive as the splash brings them: the chapter asset pack's
    /// bundle, the story scene and the pack's scene.
    /// </summary>
    static void StartChapter(Action beforeStoryLoads = null, string pack = null)
    {
        Account.Instance2.ActiveAnthologyIndex = 0;
        Do("tap BackendOperationsManager.RequestLoadDefaultBundlesAndStartPlayChapter 0 0 0 OnChapterStarted OnChapterFailed");
        beforeStoryLoads?.Invoke();
        if (!AssetBundle.GetAllLoadedAssetBundles().Any(b => b.name == "assetbundlestory0assetpack0"))
            AssetBundle.LoadFromFile(pack ?? Path.Combine(GameRun.ContentDir, "Anthology1", "assetbundlestory0assetpack0"));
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
        Do("tap DialogPlayerCharacterManager.OnChoice1Click", Tap, "tap DialogPlayerCharacterManager.OnChoice1Click");
        Assert.Equal(5, Account.Instance2.BestScore.Value());
        // the chapter's end grants the first-clear gems of a milestone chapter (balance "facr")
        Do(Tap);
        EngineHost.Steps(300);

        Assert.Equal(new[] {
            "story title: A Quiet Evening", "story: ...: The lounge is quiet tonight.", "story: Anna: Hello there!",
            "story: Me: Hi, Anna.", "story: Me: What do I do?", "story: Anna: Nice to see you too.",
            "story: Anna: You seem friendly tonight.", "story: Me: What do I give her?", "story: Anna: It is beautiful!",
            "story: Me: How do I answer?", "story: ...: The evening ends." }, StoryLines(run));
        Assert.Equal(5, ServerData(run)["h"].AsInt);
        Assert.Equal(5 + 3, Account.Instance2.BestScore.Value());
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
        // back to the lobby (the game restarts into it), then the same chapter again
        Do(Tap, Tap, "tap SceneStoryManager.OnBackClick");
        EngineHost.Steps(300);
        int back = run.Log.Count;
        StartChapter();
        Do(Tap);

        Assert.Equal(new[] { "story: Anna: Hello there!", "story: Me: Hi, Anna." },
            run.Log.Skip(back).Where(l => l.StartsWith("story")).Select(l => l.Trim()));
    }

    [Fact]
    public void AChapterThatCannotBeReadTakesItsLoadErrorPopup()
    {
        using (var run = new GameRun())
        {
            OpenChapter(run, 0, () => SceneStoryManager.chapterSecurityKey = "not-the-chapter-key");
            Assert.Contains("storyloaderr4", PopupBodies());
            Assert.Empty(StoryLines(run));
        }
        // the chapter's script without its language marker, encrypted with the key it is opened with
        using (var run = new GameRun())
        {
            string ink = File.ReadAllText(Path.Combine(GameRun.ContentDir, "Anthology1", "story0chapter0.ink.json")).Replace("DEFAULTLANG", "LANG");
            string pack = Path.Combine(run.DataDir, "pack");
            File.WriteAllText(pack, "{\"bundle\":\"assetbundlestory0assetpack0\",\"assets\":[{\"name\":\"chapterInk\",\"text\":\"" + Encrypt(ink, "a-key") + "\"}]}");
            OpenChapter(run, 0, () => SceneStoryManager.chapterSecurityKey = "a-key", pack);
            Assert.Contains("storyloaderr3", PopupBodies());
            Assert.Empty(StoryLines(run));
        }
    }

    [Fact]
    public void PaidChoicesComeFirstAndAStatChoiceNeedsItsPoints()
    {
        using var run = new GameRun();
        OpenChapter(run, 20);
        // leaving Anna gives no charm, and the mood the ink sets is the one her next line reads
        Do(Tap, Tap, Tap, Tap, "tap DialogPlayerCharacterManager.OnChoice1Click", Tap, Tap);
        Assert.Contains("story: Anna: You seem cold tonight.", StoryLines(run));
        // the paid ring (written second) stands above the free flower
        ChoicePremiumManager ring = EngineHost.Objects.Where(o => o.activeInHierarchy && o.transform.parent?.name == "choicesPivot")
            .Select(o => o.GetComponent<ChoicePremiumManager>()).Single(c => c != null);
        ChoiceStandardManager flower = ring.transform.parent.GetComponentInChildren<ChoiceStandardManager>();
        Assert.True(ring.GetComponent<RectTransform>().anchoredPosition.y > flower.GetComponent<RectTransform>().anchoredPosition.y);
        Do("tap DialogPlayerCharacterManager.OnChoice0Click", Tap, Tap, "tap DialogPlayerCharacterManager.OnChoice1Click");

        Assert.Contains("notenoughstats", PopupBodies());
        Assert.Equal("story: Me: How do I answer?", StoryLines(run).Last());
    }

    [Fact]
    public void ALineIsTheStepOfItsFirstKeywordOrElseOfItsTags()
    {
        // the game's language settings, which the dialogue lines read
        using var run = new GameRun();
        run.Play("wait 300");
        var router = new ChoiceTextRouter();
        var none = new List<string>();
        router.ParseAndQueue("$CHOICEMETAONETOMANY id(a)", none, null, false, false, false, false);
        router.ParseAndQueue("$ENVMOVEV bar", none, null, false, false, false, false);
        router.ParseAndQueue("$ENVMOVE bar", none, null, false, false, false, false);
        router.ParseAndQueue("$en Anna: Hi", new List<string> { "story0char0", "narrator" }, new List<Ink.Runtime.Choice>(), false, false, false, false);
        router.ParseAndQueue("$en Anna: Hi", new List<string> { "story0char0" }, null, false, false, false, false);
        router.ParseAndQueue("$en Me: Hi", none, new List<Ink.Runtime.Choice>(), false, false, false, false);
        router.FlushPendingCommands();

        Assert.Equal(new[] { typeof(StoryChoiceMeta), typeof(StoryCommand2), typeof(MoveCommand), typeof(StoryDialogue), typeof(AcompStep), typeof(DialogueStep) },
            Enumerable.Range(0, router.EntryCount()).Select(i => router.GetEntry(i).GetStep().GetType()));
    }

    [Fact]
    public void ABundleChoiceCostsTheOtherPaidChoicesLessTheBulkDiscount()
    {
        using var run = new GameRun();
        run.Play("wait 300");
        GameBalance.Instance.SetBalanceData(JSON.Parse("[{\"id\":\"pcgiftc\",\"v\":10},{\"id\":\"pcringc\",\"v\":20},{\"id\":\"bulkd\",\"v\":5}]").AsArray);
        int quality = LocalizationTextParser.GetQualityValue("pcgift");

        var meta = new StoryStepChoiceMeta("$CHOICEMETA id(s0id1,s0id2,s0id3,s0id4) cost(free,pcgift,pcring,$$$)");
        GameBalance.Instance.SetBalanceData(null);

        Assert.Equal(new[] { 0, 10 + quality, 20 + quality, 10 - 2 + 20 - 4 + 2 * quality }, meta.Costs);
    }

    [Fact]
    public void APlaceholderShowsTheInkVariableOfItsName()
    {
        StoryVariables.AssignStoryAlt2(new Ink.Runtime.Story("{\"inkVersion\":21,\"root\":[[\"done\"],\"done\",{\"global decl\":"
            + "[\"ev\",\"str\",\"^Ann\",\"/str\",{\"VAR=\":\"name\"},5,{\"VAR=\":\"gold\"},\"/ev\",\"end\",null]}],\"listDefs\":{}}"));

        // a number reads as its digits, a name the story lacks as nothing
        Assert.Equal("Hi Ann, Ann has 5 gold", StoryVariables.ResolvePercentVariables("Hi %name%, %name% has %gold% gold%lost%"));
        // a % without its pair leaves the line as written
        Assert.Equal("%name% is 100% sure", StoryVariables.ResolvePercentVariables("%name% is 100% sure"));
    }

    [Fact]
    public void ASaveThatMarksNoChapterBeingReadStartsTheChapterAgain()
    {
        using var run = new GameRun();
        OpenChapter(run, 0);
        Do(Tap, Tap, "tap SceneStoryManager.OnBackClick");
        EngineHost.Steps(300);
        StorySaveData save = Account.Instance2.GetStorySaveSafe(0, -1);
        save.Header.Progress[0] = save.Header.Progress[1];
        int back = run.Log.Count;
        StartChapter();

        Assert.Contains("savecorrupterr", PopupBodies());
        Assert.Equal("story title: A Quiet Evening", run.Log.Skip(back).First(l => l.StartsWith("story")).Trim());
    }

    /// <summary>Encrypts a chapter script as encrypt-chapter.sh does.</summary>
    static string Encrypt(string text, string key)
    {
        using var aes = Aes.Create();
        byte[] derived = Rfc2898DeriveBytes.Pbkdf2(key, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"), 1000, HashAlgorithmName.SHA1, 48);
        aes.Key = derived[..32];
        aes.IV = derived[32..];
        byte[] plain = Encoding.Unicode.GetBytes(text);
        return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
    }
}
