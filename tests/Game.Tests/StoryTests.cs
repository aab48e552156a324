// Reading a chapter: from the start, the lobby's Play brings the sample story's splash
// and chapter (content folder Anthology1); the server stand-in hands out the key at chapter start, the
// chapter's lines show in the ink's order, its choices take their branches and its end the reward scene.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class StoryTests
{
    const string Tap = "tap SceneStoryManager.OnScreenTap";
    internal const string Rows = "tap /SceneStoryManager/playerCharacterPivot/dialogPlayerCharacterPrefab(Clone)/choicesPivot/";
    const string Line = "show DialogPlayerCharacterManager.textBody";

    /// <summary>The card and Play of the sample story in the lobby (its card in the lobby's catalogue rows).</summary>
    internal static readonly string[] Play = { "tap ThumbnailItem#3.OpenFocusPanelOnPointerUp", "wait 60", "tap SceneLobbyManager2.OnPlayClick", "wait 300" };

    /// <summary>A new player's first start to the lobby (README's onboarding lines).</summary>
    internal static readonly string[] Onboarding = { "wait 300",
        "tap SceneOnboardingManager.OnStep0Continue", "tap SceneOnboardingManager.OnStep1Continue", "tap SceneOnboardingManager.OnStep2Continue",
        "tap SceneOnboardingManager.OnGenreClick 1", "tap SceneOnboardingManager.OnStep3Continue", "wait 30",
        "tap GenericPopupManager.buttonPositive", "wait 300" };

    /// <summary>A new player's first start: onboarding, then the sample story's card and Play, and the given lines.</summary>
    internal static IEnumerable<string> ToChapter(params string[] then) => Onboarding.Concat(Play).Concat(then.SelectMany(l => new[] { l, "wait 40" }));

    /// <summary>Plays a new player's first start into the sample chapter, then the given lines and checks.</summary>
    internal static void OpenChapter(GameRun run, params object[] then) => run.Play(LobbyTests.Steps(ToChapter().Concat(then).ToArray()));

    static string[] Seen(GameRun run, string start) => run.Log.Where(l => l.StartsWith(start)).Select(l => l.Trim()).ToArray();

    [Fact]
    public void TheChapterFromTheLobbysPlayReadsItsChoicesKeepsItsPlaceAndEndsInTheReward()
    {
        using var run = new GameRun();
        // the server's promo codes: the player's gems come from a code typed in the lobby
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(Path.Combine(run.DataDir, "server", "promocodes.json"), "{\"GEMS20\":{\"h\":20}}");
        // title, narrator, Anna, me; the free choice (wave, one charm); the ring (15 gems) refused with none, then leaving
        run.Play(ToChapter(Tap, Tap, Tap, Tap, Rows + "choiceStandardPrefab(Clone)#1", Tap, Tap, Rows + "choicePremiumPrefab(Clone)", Line));
        Assert.Contains("d1Ret_d1Board_d1ChaptSt", Seen(run, "FirebaseAnalytics:").Last(l => l.Contains("Chapt")));
        Assert.Contains("nomorediamonds", Seen(run, "popup:").Last());
        Assert.StartsWith("show DialogPlayerCharacterManager.textBody: \"What do I give her?", Seen(run, "show").Last());

        // the next start: 20 gems from the code, the same line again, the ring bought, the stat choice a charm needs, the end
        SyncTests.NewProcess();
        int second = run.Log.Count;
        run.Restart(new[] { "wait 300", "tap GenericPopupManager.buttonPositive", "wait 30", "tap CommonUserInterface.ShowPopupPromoCodes",
            "type PopupPromoCodes.textInput GEMS20", "tap PopupPromoCodes.OnEndEdit", "wait 30", "tap GenericPopupManager.buttonPositive" }
            .Concat(Play).Concat(new[] { Rows + "choicePremiumPrefab(Clone)", "wait 40", Tap, "wait 40", Rows + "choiceStat0Prefab(Clone)", "wait 40",
            Tap, "wait 300", "show SceneRewardManager.textHardCurrencyAmount", "show SceneRewardManager.textStat0Amount",
            // Continue: the server's next sync (the first-clear gems of a milestone chapter, 3, are credited there too)
            "tap SceneRewardManager.OnContinueClick", "wait 600" }));

        Assert.Equal(new[] {
            "story title: A Quiet Evening", "story: ...: The lounge is quiet tonight.", "story: Anna: Hello there!",
            "story: Me: Hi, Anna.", "story: Me: What do I do?", "story: Anna: Nice to see you too.",
            "story: Anna: You seem friendly tonight.", "story: Me: What do I give her?", "story: Me: What do I give her?",
            "story: Anna: It is beautiful!", "story: Me: How do I answer?", "story: ...: The evening ends." }, Seen(run, "story"));
        Assert.Equal(new[] { "show SceneRewardManager.textHardCurrencyAmount: \"8\"", "show SceneRewardManager.textStat0Amount: \"2\"" },
            Seen(run, "show").Skip(1));
        Assert.True(run.IndexOf("scene loaded: SceneLobby2", run.IndexOf("> tap SceneRewardManager.OnContinueClick", second)) > 0);
        Assert.Equal(8, WheelTests.ServerData(run)["h"].AsInt);
        Assert.Equal(8, Account.Instance2.BestScore.Value());
    }

    [Fact]
    public void AChapterThatCannotBeReadShowsItsLoadErrorPopup()
    {
        string ink = File.ReadAllText(Path.Combine(GameRun.ContentDir, "Anthology1", "story0chapter0.ink.json"));
        // encrypted with another key than the server's; the server's key (encrypt-chapter.sh) on a script without its language marker
        foreach ((string key, string script, string error) in new[] { ("a-key", ink, "storyloaderr4"),
            ("IIapoOwBf0AgvE6u5ZxTQp6nBEo5y3Tz", ink.Replace("DEFAULTLANG", "LANG"), "storyloaderr3") })
        {
            using var run = new GameRun();
            string depot = Path.Combine(run.DataDir, "depot");
            foreach (string file in Directory.GetFiles(GameRun.ContentDir, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(depot, Path.GetRelativePath(GameRun.ContentDir, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            File.WriteAllText(Path.Combine(depot, "Anthology1", "assetbundlestory0assetpack0"),
                "{\"bundle\":\"assetbundlestory0assetpack0\",\"assets\":[{\"name\":\"chapterInk\",\"type\":\"TextAsset\",\"text\":\"" + Encrypt(script, key) + "\"}]}");
            Process.Start("sh", Path.Combine(depot, "rebuild-manifests.sh")).WaitForExit();
            Environment.SetEnvironmentVariable("GAME_CONTENT_URL", new Uri(depot).AbsoluteUri + "/");

            run.Play(ToChapter("show GenericPopupManager.textBody"));
            Assert.Contains(error, Seen(run, "show").Last());
            Assert.Empty(Seen(run, "story"));
        }
    }

    [Fact]
    public void PaidChoicesComeFirstAndAStatChoiceNeedsItsPoints()
    {
        using var run = new GameRun();
        float ring = 0, flower = 0;
        // leaving Anna gives no charm, and the mood the ink sets is the one her next line reads
        run.Play(LobbyTests.Steps(ToChapter(Tap, Tap, Tap, Tap, Rows + "choiceStandardPrefab(Clone)#2", Tap, Tap).Cast<object>().Append((Action)(() =>
        {
            Transform rows = UnityEngine.Object.FindObjectsOfType<ChoicePremiumManager>().Single(c => c.transform.parent.name == "choicesPivot").transform.parent;
            ring = rows.GetComponentInChildren<ChoicePremiumManager>().GetComponent<RectTransform>().anchoredPosition.y;
            flower = rows.GetComponentInChildren<ChoiceStandardManager>().GetComponent<RectTransform>().anchoredPosition.y;
        })).Concat(new[] { Rows + "choiceStandardPrefab(Clone)", "wait 40", Tap, "wait 40", Rows + "choiceStat0Prefab(Clone)", "wait 40" }).ToArray()));

        Assert.Contains("story: Anna: You seem cold tonight.", Seen(run, "story"));
        // the paid ring (written second) stands above the free flower
        Assert.True(ring > flower);
        Assert.Contains("notenoughstats", Seen(run, "popup:").Last());
        Assert.Equal("story: Me: How do I answer?", Seen(run, "story").Last());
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
        // a % without its pair stays as written after the placeholders before it
        Assert.Equal("Ann is 100% sure", StoryVariables.ResolvePercentVariables("%name% is 100% sure"));
    }

    [Fact]
    public void ASaveThatMarksNoChapterBeingReadStartsTheChapterAgain()
    {
        using var run = new GameRun();
        int back = 0;
        // two lines read, back to the lobby; the save then marks no chapter being read, and Play again
        run.Play(LobbyTests.Steps(ToChapter(Tap, Tap, "tap SceneStoryManager.OnBackClick", "wait 900").Cast<object>().Append((Action)(() =>
        {
            StorySaveData save = Account.Instance2.GetStorySaveSafe(0, -1);
            save.Header.Progress[1] = save.Header.Progress[0];
            back = run.Log.Count;
        })).Concat(Play).ToArray()));

        Assert.Contains("savecorrupterr", Seen(run, "popup:").Last());
        Assert.Equal("story title: A Quiet Evening", run.Log.Skip(back).First(l => l.StartsWith("story")).Trim());
    }

    [Theory]
    [InlineData(false, 20)] // one of the pass's free choices
    [InlineData(true, 8)] // the player spends gems with the pass: the ring's 15 gems less the pass's 20%
    public void WithAGamePassAPaidChoiceIsChargedAsTheChoiceShowsIt(bool spendGems, int gems)
    {
        using var run = new GameRun();
        run.Play(Onboarding);
        // the player's 20 gems and a game pass running for a day, on the server
        WheelTests.SetServerData(run, "h", 20);
        WheelTests.SetServerData(run, "passes", JSON.Parse("{\"0\":" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 86400000L) + "}"));
        SyncTests.NewProcess();
        string[] settings = { "tap CommonUserInterface.ShowGamePassSettings", "tap PopupGamePassSettingsManager.OnHardSpendOffClick", "wait 10",
            "tap PopupGamePassSettingsManager.Hide", "wait 10" };
        run.Restart(new[] { "wait 300" }.Concat(spendGems ? settings : new string[0]).Concat(Play).Concat(new[] {
            Tap, Tap, Tap, Tap, Rows + "choiceStandardPrefab(Clone)#1", Tap, Tap, Rows + "choicePremiumPrefab(Clone)" }.SelectMany(l => new[] { l, "wait 40" })));

        Assert.Equal("story: Anna: It is beautiful!", Seen(run, "story").Last());
        Assert.Equal(gems, WheelTests.ServerData(run)["h"].AsInt);
        Assert.Equal(gems, Account.Instance2.BestScore.Value());
    }

    [Fact]
    public void TheReplayListOfAFinishedStoryListsItsChapterWhoseRestartAsksAndReplaysIt()
    {
        using var run = new GameRun();
        const string List = "/SceneLobbyManager2/focusFade/focusItem/chapterSnapshotsFade/chapterSnapshotsItem/chapterSnapshotObjectsParent/";
        const string Replay = "tap /SceneLobbyManager2/focusFade/focusItem/restartButton";
        // the chapter read to its end with free choices, then the story's card and its replay button; the back key closes the list, not
        // the card; opened again, the chapter's row restarts it once confirmed
        run.Play(ToChapter(Tap, Tap, Tap, Tap, Rows + "choiceStandardPrefab(Clone)#1", Tap, Tap, Rows + "choiceStandardPrefab(Clone)", Tap,
            Rows + "choiceStat0Prefab(Clone)", Tap, "wait 300", "tap SceneRewardManager.OnContinueClick", "wait 600", Play[0], Play[1],
            Replay, "show ChapterSnapshotObject.snapshotTextActive", "key Escape", "wait 60", "show /SceneLobbyManager2/focusFade/focusItem/chapterSnapshotsFade",
            "show /SceneLobbyManager2/focusFade", Replay, "tap " + List + "chapterSnapshotObjectPrefab(Clone)/restartButton", "tap /CommonUserInterface/genericPopupTwoButtons/buttonPositive", "wait 300"));

        Assert.Equal(new[] { "show ChapterSnapshotObject.snapshotTextActive: \"episode_not_found 1.1\"", "show /SceneLobbyManager2/focusFade/focusItem/chapterSnapshotsFade: hidden" },
            Seen(run, "show").Take(2));
        Assert.StartsWith("show /SceneLobbyManager2/focusFade: shown", Seen(run, "show")[2]);
        int confirm = run.IndexOf("popup: areyousurerestartchapter");
        Assert.True(confirm > 0 && run.IndexOf("story title: A Quiet Evening", confirm) > 0, string.Join("\n", run.Log));
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void Story1sChapterFromTheLobbyCostsATeaAndWithNoneTheNoMoreTeaPopupLeadsToTheStore()
    {
        using var run = new GameRun();
        LoungeTests.PromoCodes(run);
        const string Tea = "show /SceneLobbyManager2/teaText", Start = "tap SceneLobbyManager2.OnPlayClick";
        // a new player has no tea: refused, the popup's yes opens the store; then a tea from a code, and Play again;
        // back in the lobby, the chapter started goes on with no tea
        run.Play(Onboarding.Concat(LoungeTests.Card).Concat(new[] { Start, "wait 300", "tap GenericPopupManager.buttonPositive", "wait 120",
            "show AssetsManager.purchasingViewManager", "tap PurchasingViewManager.OnPurchasingViewLeave", "wait 60" })
            .Concat(LoungeTests.Code("TEA1")).Concat(new[] { Tea, Start, "wait 10", Tea, "wait 300", "tap SceneStoryManager.OnBackClick", "wait 900" })
            .Concat(LoungeTests.Card).Concat(new[] { Start, "wait 300" }));

        Assert.Contains("nomoreenergy", run.Log.First(l => l.StartsWith("popup: holdon")));
        Assert.StartsWith("show AssetsManager.purchasingViewManager: shown", Seen(run, "show")[0]);
        Assert.Equal(new[] { Tea + ": shown | 1", Tea + ": shown | 0" }, Seen(run, "show").Skip(1));
        Assert.Equal(new[] { "story title: Open Doors", "story title: Open Doors" }, Seen(run, "story title"));
        Assert.Single(run.Log, l => l.StartsWith("popup: holdon"));
        Assert.Equal(0, WheelTests.ServerData(run)["e"].AsInt);
    }

    [Fact]
    public void TheServerWaivesAChaptersTeaOnlyWhileAFreeTeaEventRuns()
    {
        using var run = new GameRun();
        run.Play(Onboarding);
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        foreach (long starts in new[] { now + 3 * 3600, now - 3600 })
        {
            // the server's free-tea event (eventType 1): in three hours, then begun an hour ago; the player has no tea
            WheelTests.SetServerData(run, "LiveEvents", JSON.Parse("{\"le\":[{\"eventType\":1,\"liveEventId\":\"tea-day\",\"startsAt\":" + starts
                + ",\"endsAt\":" + (starts + 86400) + "}]}"));
            SyncTests.NewProcess();
            run.Restart(new[] { "wait 300" }.Concat(LoungeTests.Card).Concat(new[] { "tap SceneLobbyManager2.OnPlayClick", "wait 300" }));
        }

        Assert.Single(run.Log, l => l.StartsWith("popup: holdon") && l.Contains("nomoreenergy"));
        Assert.True(run.IndexOf("story title: Open Doors") > run.IndexOf("popup: holdon"));
        Assert.Equal(0, WheelTests.ServerData(run)["e"].AsInt);
    }

    [Fact]
    public void TheFirstBackKeyOpensTheHeaderWhichShowsTheLoveInterestAndStatsTheChaptersChoicesGave()
    {
        using var run = new GameRun();
        const string Header = "show StoryInterfaceHeaderManager";
        LoungeTests.PromoCodes(run);
        // story 1's chapter (a tea from a code): the back key opens the header, love interests and stats switched on in its
        // game-pass settings, a second back key leaves
        run.Play(Onboarding.Concat(LoungeTests.Code("TEA1")).Concat(LoungeTests.Card).Concat(new[] { "tap SceneLobbyManager2.OnPlayClick", "wait 300", "key Escape", "wait 40", Header,
            "tap StoryInterfaceHeaderManager.OnGamePassOptionsSettingsClick", "wait 10", "tap PopupGamePassSettingsManager.OnLoveInterestsOffClick",
            "tap PopupGamePassSettingsManager.OnStatsOffClick", "wait 10", "tap PopupGamePassSettingsManager.Hide", "wait 10", "key Escape", "wait 300" })
            // entered again: the header after the first line, then after the choice that gives a charm (cal's love interest is charm of 2)
            .Concat(LoungeTests.Card).Concat(new[] { "tap SceneLobbyManager2.OnPlayClick", "wait 300", Tap, "wait 40", "key Escape", "wait 40", Header,
            "wait 400", Tap, "wait 40", Tap, "wait 40", Rows + "choiceStandardPrefab(Clone)#1", "wait 40", "key Escape", "wait 40", Header }));

        Assert.Equal(new[] { Header + ": shown", Header + ": shown | 1 | 0% | 0", Header + ": shown | 1 | 50% | 1" }, Seen(run, "show"));
        Assert.True(run.IndexOf("scene loaded: SceneTransitionToLobby") > run.IndexOf("> tap PopupGamePassSettingsManager.Hide"));
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ABackKeyWhileTheHeaderFadesOutAfterItsTimeShowsItAgainSoTheNextOneLeaves()
    {
        using var run = new GameRun();
        // the back key opens the header; once its time is up it fades out, and a back key during the fade brings it back
        run.Play(ToChapter().Concat(new[] { "key Escape", "wait 105", "key Escape", "wait 60", "key Escape", "wait 300" }));

        Assert.True(run.IndexOf("scene loaded: SceneTransitionToLobby", run.IndexOf("> key Escape")) > 0);
    }

    const string Undo = "tap StoryInterfaceChoiceUndo.OnButtonActionClick", UndoYes = "tap /CommonUserInterface/genericPopupTwoButtons/buttonPositive";

    /// <summary>A new player's first start into the sample chapter, the server's data for the player stored (20 gems, and a pass of
    /// a day when asked) and synced as the game comes back to the front, then the given lines.</summary>
    static void OpenChapterHolding(GameRun run, bool pass, params string[] then) => run.Play(LobbyTests.Steps(Onboarding.Cast<object>().Append((Action)(() =>
    {
        WheelTests.SetServerData(run, "h", 20);
        if (pass) WheelTests.SetServerData(run, "passes", JSON.Parse("{\"0\":" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 86400000L) + "}"));
    })).Concat(new[] { "pause", "resume 5", "wait 60" }).Concat(Play).Concat(then).ToArray()));

    [Fact]
    public void WithAPassTheHeaderCountsItsFreeChoicesAutoReadAndFastForwardReadOnAndAPremiumChoicesUndoGivesBackItsCostWhileUndosAreLeft()
    {
        using var run = new GameRun();
        const string Count = "show StoryInterfaceChoiceUndo.textCount";
        // a ring bought with gems and undone, the undo button's count after it
        string[] Undone = { Rows + "choicePremiumPrefab(Clone)", "wait 100", Undo, "wait 30", UndoYes, "wait 300", Count };
        OpenChapterHolding(run, true, new[] { "key Escape", "wait 40", "show StoryInterfaceHeaderManager.gamePassChoicesText",
            // auto-read reads the first line by itself
            "tap StoryInterfaceHeaderManager.OnGamePassOptionsAutoReadClick", "wait 100", "tap StoryInterfaceAutoReaderManager.OnAutoReaderActivate", "wait 300",
            // fast-forward (which stops auto-read) goes on to the first choice, and after it to the next
            "tap StoryInterfaceHeaderManager.OnGamePassOptionsFastForwardClick", "wait 100", "tap StoryInterfaceFastForwardManager.OnFastFowardActivate", "wait 600",
            Rows + "choiceStandardPrefab(Clone)#1", "wait 300",
            // the ring taken with one of the pass's free choices, then undone: back at its choice with the free choice
            Rows + "choicePremiumPrefab(Clone)", "wait 100", Undo, "wait 30", UndoYes, "wait 300", Line, "key Escape", "wait 40",
            "show StoryInterfaceHeaderManager.gamePassChoicesText", "show StoryInterfaceHeaderManager.gamePassUndoText",
            // gems spent with the pass: the ring (12 gems with the pass) bought and undone for each undo left, then once more
            "tap StoryInterfaceHeaderManager.OnGamePassOptionsSettingsClick", "wait 10", "tap PopupGamePassSettingsManager.OnHardSpendOffClick", "wait 10",
            "tap PopupGamePassSettingsManager.Hide", "wait 400" }.Concat(Enumerable.Repeat(Undone, 5).SelectMany(l => l)).ToArray());

        Assert.Equal("show StoryInterfaceHeaderManager.gamePassChoicesText: \"3\"", Seen(run, "show").First());
        // no tap on the screen: the first line read by auto-read, the lines up to each choice by fast-forward
        string[] Read(string from, string to) => run.Log.Skip(run.IndexOf(from)).Take(run.IndexOf(to) - run.IndexOf(from))
            .Where(l => l.StartsWith("story")).Select(l => l.Trim()).ToArray();
        Assert.Equal("story: ...: The lounge is quiet tonight.", Read("> tap StoryInterfaceAutoReaderManager", "> tap StoryInterfaceFastForwardManager").First());
        Assert.Equal("story: Me: What do I do?", Read("> tap StoryInterfaceFastForwardManager", "choiceStandardPrefab").Last());
        Assert.Equal(new[] { "story: Anna: Nice to see you too.", "story: Anna: You seem friendly tonight.", "story: Me: What do I give her?" },
            Read("choiceStandardPrefab", "choicePremiumPrefab"));
        Assert.Contains("story: Anna: It is beautiful!", Seen(run, "story"));
        Assert.StartsWith("show DialogPlayerCharacterManager.textBody: \"What do I give her?", Seen(run, "show")[1]);
        // the free choice's undo gives it back; each ring's names its gems (the popup's shorter text after the third); the
        // header's and the undo button's counts drop by one an undo, and with none left the undo is refused: the last ring stays bought
        string gems = "12" + AppConfig.Asset2EmojiIndex108;
        Assert.Equal(new[] { "Take this choice back? Your pass's free choice comes back to you.", "Take this choice back? Your " + gems + " come back to you.",
            "Take this choice back? Your " + gems + " come back to you.", "Take back? " + gems + " back.", "Take back? " + gems + " back.",
            "Take back? " + gems + " back.", "passnotmoreundos2_not_found" }, run.Log.Skip(run.IndexOf("> " + Undo)).Where(l => l.StartsWith("popup:")).Select(l => l.Trim().Split(" | ")[1]));
        Assert.Equal(new[] { "\"3\"", "\"4\"", "\"3\"", "\"2\"", "\"1\"", "\"0\"", "\"0\"" }, Seen(run, "show").Skip(2).Select(l => l.Split(": ")[1]));
        Assert.Equal("story: Anna: It is beautiful!", Seen(run, "story").Last());
        Assert.Equal(8, WheelTests.ServerData(run)["h"].AsInt);
        Assert.Equal(8, Account.Instance2.BestScore.Value());
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void WithoutAPassAutoReadFastForwardAndUndoOfferTheSubscription()
    {
        using var run = new GameRun();
        OpenChapterHolding(run, false, "tap StoryInterfaceHeaderManager.OnGamePassOptionsAutoReadClick", "wait 30", "tap /CommonUserInterface/genericPopupTwoButtons/buttonNegative",
            "tap StoryInterfaceHeaderManager.OnGamePassOptionsFastForwardClick", "wait 30", "tap /CommonUserInterface/genericPopupTwoButtons/buttonNegative",
            Tap, "wait 40", Tap, "wait 40", Tap, "wait 40", Tap, "wait 40", Rows + "choiceStandardPrefab(Clone)#1", "wait 40", Tap, "wait 40", Tap, "wait 40",
            Rows + "choicePremiumPrefab(Clone)", "wait 100", Undo, "wait 30", "tap /CommonUserInterface/genericPopupTwoButtons/buttonNegative", "wait 100");

        Assert.Equal(new[] { "gpautoreadsubrequired", "gpforwardsubrequired", "passundosubrequired" },
            Seen(run, "popup:").Select(l => l.Split(" | ")[1].Replace("_not_found", "")).Where(b => b.Contains("subrequired")));
        // the ring stays bought
        Assert.Equal("story: Anna: It is beautiful!", Seen(run, "story").Last());
        Assert.Equal(5, WheelTests.ServerData(run)["h"].AsInt);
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
