// Content download job: from the start, the lobby's packs are fetched from the content address
// (the server's depot), checked against their manifest hash, kept in the cache and looked up; a pack that is
// missing or doesn't match takes the lobby's retry popup; a card's view fetches its packs. Then the rules they rest on: when a theme's packs
// count as cached, and how texts are looked up.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ContentTests
{
    /// <summary>A copy of the shipped depot in the run's folder, which the run then fetches from.</summary>
    static string CopyDepot(GameRun run)
    {
        string depot = Path.Combine(run.DataDir, "depot");
        foreach (string file in Directory.GetFiles(GameRun.ContentDir, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(depot, Path.GetRelativePath(GameRun.ContentDir, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Environment.SetEnvironmentVariable("GAME_CONTENT_URL", new Uri(depot).AbsoluteUri + "/");
        return depot;
    }

    /// <summary>A new process: the game statics a start finds empty, text tables of the text pack among them.</summary>
    static void NewProcess()
    {
        SyncTests.NewProcess();
        AssetLookup.LocalizationTables = new Inventory[10];
    }

    /// <summary>A new player: start, sign-in, onboarding (one genre), then the lobby loads its packs; then the given steps.</summary>
    static void StartToLobby(GameRun run, params object[] then)
    {
        NewProcess();
        run.Play(SyncTests.Lines(SyncTests.ToLobby(), then));
    }

    /// <summary>The same player opens the game again.</summary>
    static int Restart(GameRun run)
    {
        int from = run.Log.Count;
        NewProcess();
        run.Restart("wait 300");
        return from;
    }

    static string CachedFile(GameRun run, string bundle, string hash) => Path.Combine(run.DataDir, "UnityCache", bundle, hash, "__data");

    static string Md5(string file) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();

    [Fact]
    public void StartFetchesTheLobbyPacksFromTheDepotAndTheirAssetsAnswerLookups()
    {
        using var run = new GameRun();
        StartToLobby(run);
        string log = string.Join("\n", run.Log);
        Assert.True(run.IndexOf("cdnActiv_dldCompl_cdnLbyLoadPt2") > run.IndexOf("scene loaded: SceneOnboarding"), log);
        Assert.Equal(LoadState.Success, AssetsManager.Instance2.GetState());
        Assert.NotNull(AssetsManager.Instance2.lobbyDataAsset);
        // the headers pack's anthology and story, and the text pack's tables
        Assert.Equal(1, AssetLookup.FindStoryHeaderByIndex(0).chapterAssetPacks[0].inkRevisions[0].revision);
        Assert.Equal(0, AssetLookup.GetAnthologyByStoryUnsafe(0).header.index);
        Assert.Equal("Sample Anthology", AssetLookup.LookupLocalizedText("anthology0", "anthologiestitle", LanguageCode.en));
        // kept in the cache under the manifest's hash of the pack (the MD5 of its file)
        string headers = Path.Combine(GameRun.ContentDir, "Common", "assetbundleheaderspack");
        Assert.True(File.Exists(CachedFile(run, "assetbundleheaderspack", Md5(headers))), log);
    }

    [Fact]
    public void SecondStartTakesUnchangedPacksFromTheCache()
    {
        using var run = new GameRun();
        string depot = CopyDepot(run);
        StartToLobby(run);
        Assert.Equal(LoadState.Success, AssetsManager.Instance2.GetState());
        // the depot now holds only the manifest hash, which is fetched anew at each start
        foreach (string file in Directory.GetFiles(Path.Combine(depot, "Common")).Where(f => Path.GetFileName(f) != "asset_manifest_hash"))
            File.Delete(file);
        int second = Restart(run);
        string log = string.Join("\n", run.Log.Skip(second));
        Assert.True(run.IndexOf("cdnActiv_dldCompl_cdnLbyLoadPt2", second) > 0 && run.IndexOf("cdnActiv_dldFail", second) < 0, log);
        Assert.Equal(LoadState.Success, AssetsManager.Instance2.GetState());
        Assert.Equal("Sample Anthology", AssetLookup.LookupLocalizedText("anthology0", "anthologiestitle", LanguageCode.en));
    }

    [Theory]
    [InlineData("missing")]
    [InlineData("changed")]
    public void LobbyPackMissingOrNotMatchingItsHashEndsInTheRetryPopup(string fault)
    {
        using var run = new GameRun();
        string pack = Path.Combine(CopyDepot(run), "Common", "assetbundlelobbydata");
        string hash = Md5(pack);
        if (fault == "missing") File.Delete(pack);
        else File.AppendAllText(pack, " ");
        StartToLobby(run, (Action)(() =>
        {
            string log = string.Join("\n", run.Log);
            // the lobby retries the download, then offers the retry popup; nothing is kept of the pack
            Assert.True(run.IndexOf("cdnActiv_dldFail_cdnLbyLoad") > 0, log);
            GenericPopupManager popup = CommonUserInterface.Instance.genericPopup;
            Assert.True(popup.gameObject.activeInHierarchy, log);
            Assert.Equal(LocalizationManager2.Instance.GetLocalizedText("cdnerror"), popup.textBody.text);
            Assert.Equal(LocalizationManager2.Instance.GetLocalizedText("retry"), popup.textButtonPositive.text);
            Assert.False(Directory.Exists(Path.Combine(run.DataDir, "UnityCache", "assetbundlelobbydata")), log);
            Assert.Null(AssetsManager.Instance2.lobbyDataAsset);
            // with the pack back in place, the popup's retry loads the lobby
            File.Copy(Path.Combine(GameRun.ContentDir, "Common", "assetbundlelobbydata"), pack, true);
            popup.buttonPositive.onClick.Invoke();
        }), "wait 300");
        Assert.True(AssetsManager.Instance2.lobbyDataAsset != null, string.Join("\n", run.Log));
        Assert.True(File.Exists(CachedFile(run, "assetbundlelobbydata", hash)));
    }

    [Fact]
    public void ACardsViewOpensFromTheLobbysCardOptionsWithItsEnvironmentAndClosesByItsBackButtonAndTheBackKey()
    {
        using var run = new GameRun();
        bool shown = false;
        // the wheel button fetches the card tables (the server's sample card, which a new player owns); the card options open on it;
        // once its back button shows, the back key closes the view; opened again, it closes by its back button
        StartToLobby(run, "tap SceneLobbyManager2.OnWheelOfFortuneClick", "wait 100", "tap GenericPopupManager.buttonPositive", "wait 30",
            "tap SceneLobbyManager2.ShowCardOptionsOrDownload", "wait 100", "tap PopupCardOptions.viewCard", "wait 200", (Action)(() =>
            {
                CutsceneViewManager view = AssetsManager.Instance2.cutsceneViewManager;
                shown = view.gameObject.activeInHierarchy && view.content.activeSelf
                    && view.environmentsBackPivot.transform == UnityEngine.Object.FindObjectOfType<StoryEnvironmentManager>().transform.parent;
            }), "wait 200", "key Escape", "wait 100", "show PopupCardOptions",
            "tap PopupCardOptions.viewCard", "wait 400", "tap /CutsceneView/backButton", "wait 100", "show PopupCardOptions");
        string log = string.Join("\n", run.Log);
        // the view's pack and the card's asset pack are fetched, and the view shows the card's environment
        int view = run.IndexOf("scene loaded: SceneCutsceneView (Additive)", run.IndexOf("> tap PopupCardOptions.viewCard"));
        Assert.True(view > 0 && run.IndexOf("scene loaded: SceneStory0AssetPack1 (Additive)", view) > 0, log);
        Assert.True(shown, log);
        // each close leaves the view, and the card options come back; the lobby asks nothing
        Assert.Equal(2, run.Log.Count(l => l.StartsWith("show PopupCardOptions: shown")));
        Assert.DoesNotContain(run.Log, l => l.StartsWith("popup: areyousure"));
        Assert.DoesNotContain(run.Log, l => l.Contains("Exception"));
    }

    [Fact]
    public void AThemesPacksCountAsCachedOnlyWhenEachIsCachedUnderItsHashOrAlreadyLoaded()
    {
        using var run = new GameRun();
        string a = new string('a', 32), b = new string('b', 32);
        void Cache(string pack, string hash)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CachedFile(run, pack, hash)));
            File.WriteAllText(CachedFile(run, pack, hash), "");
        }
        var entry = new LoadingEnvironmentRegistryEntry();
        entry.chainNames.AddRange(new[] { "packa", "packb" });
        entry.chainHashes.AddRange(new[] { a, b });
        entry.chainUrls.AddRange(new[] { "file:///depot/Anthology1/packa", "file:///depot/Anthology1/packb" });
        Cache("packa", a);
        Cache("packb", new string('c', 32)); // another version of packb
        Assert.False(LoadingEnvironmentCache.IsEntryCached(entry, null));
        Assert.True(LoadingEnvironmentCache.IsEntryCached(entry, new System.Collections.Generic.List<string> { "packb" }));
        Cache("packb", b);
        Assert.True(LoadingEnvironmentCache.IsEntryCached(entry, null));
        entry.chainHashes[0] = "";
        Assert.False(LoadingEnvironmentCache.IsEntryCached(entry, null));
    }

    [Fact]
    public void TextLookupFallsBackToEnglishAndFindsANamedTableOnlyInTheCategoryItsNameStartsWith()
    {
        Inventory[] loaded = AssetLookup.LocalizationTables;
        AssetLookup.LocalizationTables = new Inventory[10];
        try { LookUpTexts(); }
        finally { AssetLookup.LocalizationTables = loaded; }
    }

    static void LookUpTexts()
    {
        AssetLookup.LoadLocalizationAsset(LoadingTextCategory.misc,
            new TextAsset("{\"cardsbodies\":[{\"id\":\"k\",\"en\":\"Hello\",\"fr\":\"Bonjour\"},{\"id\":\"only\",\"en\":\"Only\"}]}") { name = "cardsbodies" });
        Assert.Equal("Bonjour", AssetLookup.GetLocalizedString("k", "", LanguageCode.fr));
        Assert.Equal("Only", AssetLookup.GetLocalizedString("only", "", LanguageCode.fr));
        Assert.Equal("string_not_found", AssetLookup.GetLocalizedString("none", "", LanguageCode.fr));
        // by name, "cardsbodies" is looked for among the cards tables only
        Assert.Equal("string_not_found", AssetLookup.GetLocalizedString("k", "cardsbodies", LanguageCode.en));
        AssetLookup.LoadLocalizationAsset(LoadingTextCategory.cards,
            new TextAsset("{\"cardsbodies\":[{\"id\":\"k\",\"en\":\"Hi\"}]}") { name = "cardsbodies" });
        Assert.Equal("Hi", AssetLookup.GetLocalizedString("k", "cardsbodies", LanguageCode.en));
    }
}
