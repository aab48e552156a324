// Sync with the server, played through the running game: the account goes to the server
// stand-in at the start, on regaining focus and at chapter start, and the reply is applied; then the
// rules it rests on (focus interval, replies cached per kind, failed replies).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.shephertz.app42.paas.sdk.csharp;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class SyncTests
{
    /// <summary>Input lines, with engine calls (an Action) run at their place between them.</summary>
    internal static IEnumerable<string> Lines(params object[] steps)
    {
        foreach (object step in steps)
        {
            if (step is string line) yield return line;
            else if (step is object[] many) foreach (string inner in Lines(many)) yield return inner;
            else ((Action)step)();
        }
    }

    /// <summary>The user leaves the game for that many seconds and comes back.</summary>
    static object[] Away(int seconds) => new object[] { "pause", "resume " + seconds, "wait 60" };

    /// <summary>A first start: the onboarding's genre chosen, its popup closed, and back in the lobby.</summary>
    internal static object[] ToLobby() => new object[]
    {
        "wait 300", "tap SceneOnboardingManager.OnGenreClick 1", "tap SceneOnboardingManager.OnStep3Continue", "wait 30",
        "tap GenericPopupManager.buttonPositive", "wait 300",
    };

    // A new process starts with no Account loaded, no passes, no event listeners, no credentials typed, no sketch data and not
    // quitting; the engine stand-in's reset does not reach these game statics (an earlier run's
    // managers, destroyed while quitting, would stay subscribed).
    internal static void NewProcess()
    {
        typeof(Account).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(EventDispatcher).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        AppManager.isQuitting = false;
        EntryRegistry.Entries = new List<PassProductInfo>(); // no pass bought in an earlier run
        foreach (Type single in new[] { typeof(BadgeUnlockTracker), typeof(NotificationQueue2) }) // no badges or notices of an earlier run
            single.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // no card tables of an earlier run: the game fetches them again
        typeof(RecordStore).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(JsonRecordTable).GetField("sharedInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string credential in new[] { "userpassLogin", "userpassPassword" })
            typeof(UserpassSignInManager).GetField(credential, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
        // no sketch table, sketches or sketch data of an earlier run
        foreach (Type store in new[] { typeof(SketchStore), typeof(JsonRowStore) })
            store.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        SketchRegistry.ClearCache();
        StepLoader.ClearSketchSteps();
        TextTableLoader.ClearSections12();
        CardImporter.ClearSketchDialogCards();
    }

    static int Count(GameRun run, string text) => run.Log.FindAll(l => l.Contains(text)).Count;

    /// <summary>Records the given EventDispatcher events while the game runs.</summary>
    internal sealed class Events : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        readonly Dictionary<string, UnityAction> listeners = new Dictionary<string, UnityAction>();

        public Events(params string[] names)
        {
            foreach (string name in names)
            {
                listeners[name] = () => Seen.Add(name);
                EventDispatcher.Instance.Subscribe(name, listeners[name]);
            }
        }

        public void Dispose()
        {
            foreach (var l in listeners) EventDispatcher.Instance.UnsubscribeC(l.Key, l.Value);
        }
    }

    [Fact]
    public void StartFocusAndChapterStartSyncTheAccountWithTheServer()
    {
        using var run = new GameRun();
        NewProcess();
        using var events = new Events(ApplicationFocusManager.onApplicationFocusBasicSyncSuccess, "OnChapterStarted", "OnChapterFailed");
        SceneLobbyManager2.startPlayChapterBackendOperationResult = 0;
        App42Log.SetDebug(true);
        Player.Run(Lines(ToLobby(),
            // meanwhile the server credits the player (as another device or the support desk would)
            (Action)(() =>
            {
                string file = Path.Combine(run.DataDir, "server", Account.Instance2.DeviceId + ".json");
                JSONNode stored = JSON.Parse(File.ReadAllText(file));
                stored["h"] = 7;
                stored["e"] = 2;
                File.WriteAllText(file, stored.ToString());
            }),
            // the lobby has turned the focus sync on (SceneLobbyManager2.TransitionToLobby)
            Away(20),
            "tap BackendOperationsManager.RequestStartPlayChapter OnChapterStarted OnChapterFailed 1 0 1 false", "wait 10", "quit"));
        App42Log.SetDebug(false);

        // start: the new device is registered once (the reply's id is kept), with a basicSync in the same call
        Assert.Equal(1, Count(run, "custom code signInOrRegister"));
        Assert.StartsWith("p", Account.Instance2.DeviceId);
        Assert.True(Account.Instance2.IsTimeSynced);
        Assert.InRange(Account.Instance2.ServerTimeOffset, -5, 5);
        // focus regained after 20 s: basicSync, the server's value applied and shown
        Assert.Equal(1, Count(run, "custom code basicSync"));
        Assert.Equal(7, Account.Instance2.BestScore.Value());
        Assert.Contains(run.Log.Skip(run.IndexOf("> resume 20")), l => l.StartsWith("popup: ") && l.Contains("youreceived"));
        // chapter start (story 1's): basicSync, startPlayChapter and getStartedChapters in one call
        Assert.Equal(new[] { "OnApplicationFocusBasicSyncSuccess", "OnChapterStarted" }, events.Seen);
        Assert.Equal(1, SceneLobbyManager2.startPlayChapterBackendOperationResult); // the tea left after the chapter's tea
        Assert.Equal(1, Account.Instance2.CurrentScore.Value());
    }

    [Fact]
    public void TeaRefilledInTheLobbyByItsTimerIsStillThereAfterTheNextSync()
    {
        using var run = new GameRun();
        NewProcess();
        App42Log.SetDebug(true);
        string[] tea = { "show /SceneLobbyManager2/teaText", "show SceneLobbyManager2.energyTimerBlock" };
        Player.Run(Lines(ToLobby(), "show SceneLobbyManager2.textEnergyTimer",
            // meanwhile the server's balance refills a tea in 2 s (the player's stored general balance row "ert"),
            // counted from the next sync
            (Action)(() =>
            {
                JSONObject stored = WheelTests.ServerData(run);
                stored["GeneralBalance"]["generalBalance"] = JSON.Parse("[{\"id\":\"ert\",\"v\":2}]");
                stored.Remove("erf");
                File.WriteAllText(WheelTests.ServerFile(run), stored.ToString());
            }),
            Away(20), tea, (Action)(() => System.Threading.Thread.Sleep(3000)), "wait 5", tea, Away(20), tea, "quit"));
        App42Log.SetDebug(false);

        // a new player has no tea: the lobby counts down the server's refill time (an hour by its balance)
        Assert.Contains(run.Log, l => l.StartsWith("show SceneLobbyManager2.textEnergyTimer: \"00:59:"));
        Assert.Equal(new[] { "shown | 0", "shown", "shown | 1", "hidden", "shown | 1", "hidden" },
            run.Log.Where(l => l.StartsWith("show /SceneLobbyManager2/teaText") || l.StartsWith("show SceneLobbyManager2.energyTimerBlock"))
            .Select(l => l.Substring(l.IndexOf(": ") + 2)));
        Assert.Equal(2, Count(run, "custom code basicSync"));
        Assert.Equal(1, Account.Instance2.CurrentScore.Value());
        Assert.Equal(1, WheelTests.ServerData(run)["e"].AsInt);
    }

    [Fact]
    public void FocusSyncRunsOnlyWhenActiveAndAwayForMoreThanFifteenSeconds()
    {
        using var run = new GameRun();
        NewProcess();
        App42Log.SetDebug(true);
        Player.Run(Lines("wait 300", "tap ApplicationFocusManager.Activate", Away(10),
            "tap ApplicationFocusManager.Deactivate", Away(20), "tap ApplicationFocusManager.Activate", Away(20), "quit"));
        App42Log.SetDebug(false);
        Assert.Equal(1, Count(run, "custom code basicSync"));
        Assert.True(run.IndexOf("custom code basicSync") > run.Log.FindLastIndex(l => l.Contains("> tap ApplicationFocusManager.Activate")));
    }

    [Fact]
    public void RepliesAreCachedPerKindForTheirNumberOfUses()
    {
        JSONObject Reply(string json) => (JSONObject)JSON.Parse(json);
        BackendResponseCache.ClearBackendCache();
        // the general balance turns the cache on (its unnamed entry)
        GameBalance.Instance.SetBalanceData(JSON.Parse("[{\"id\":\"\",\"v\":0}]").AsArray);
        BackendResponseCache.CacheByResponseType(Reply("{\"rt\":\"getGeneralBalance\",\"p\":{\"generalBalance\":[]}}"));
        Assert.False(BackendResponseCache.IsCachedRequestAlive(BackendRequestKind.getGeneralBalance));

        GameBalance.Instance.SetBalanceData(JSON.Parse("[{\"id\":\"\",\"v\":1}]").AsArray);
        BackendResponseCache.CacheByResponseType(Reply("{\"rt\":\"basicSync\",\"p\":{\"h\":1}}"));
        BackendResponseCache.CacheByResponseType(Reply("{\"rt\":\"getGeneralBalance\",\"p\":{\"generalBalance\":[{\"id\":\"mnpd\",\"v\":4}]}}"));
        Assert.False(BackendResponseCache.IsCachedRequestAlive(BackendRequestKind.basicSync));
        // getGeneralBalance: a reply without payload is served from the cache three times
        for (int use = 0; use < 3; use++)
        {
            Assert.True(BackendResponseCache.IsCachedRequestAlive(BackendRequestKind.getGeneralBalance));
            JSONObject reply = Reply("{\"rt\":\"getGeneralBalance\"}");
            BackendResponseCache.CacheByResponseType(reply);
            Assert.Equal(4, reply["p"]["generalBalance"][0]["v"].AsInt);
            Assert.Equal(1, reply["ched"].AsInt);
        }
        Assert.False(BackendResponseCache.IsCachedRequestAlive(BackendRequestKind.getGeneralBalance));
        // getLiveOffers keeps its own entry for ten uses; a new payload starts the count again
        BackendResponseCache.CacheByResponseType(Reply("{\"rt\":\"getLiveOffers\",\"p\":{}}"));
        BackendResponseCache.CacheByResponseType(Reply("{\"rt\":\"getGeneralBalance\",\"p\":{\"generalBalance\":[]}}"));
        for (int use = 0; use < 9; use++) BackendResponseCache.CacheByResponseType(Reply("{\"rt\":\"getLiveOffers\"}"));
        Assert.True(BackendResponseCache.IsCachedRequestAlive(BackendRequestKind.getLiveOffers));
        Assert.True(BackendResponseCache.IsCachedRequestAlive(BackendRequestKind.getGeneralBalance));
        BackendResponseCache.ClearBackendCache();
        Assert.False(BackendResponseCache.IsCachedRequestAlive(BackendRequestKind.getLiveOffers));
        GameBalance.Instance.SetBalanceData(null);
    }

    [Fact]
    public void AFailedSyncReplyTakesTheErrorPath()
    {
        using var run = new GameRun();
        NewProcess();
        using var events = new Events(ApplicationFocusManager.onApplicationFocusBasicSyncSuccess, ApplicationFocusManager.onApplicationFocusBasicSyncEcxeption);
        Player.Run(Lines(ToLobby(),
            // the server can no longer store the player's data: its file is a folder now
            (Action)(() =>
            {
                string file = Path.Combine(run.DataDir, "server", Account.Instance2.DeviceId + ".json");
                File.Delete(file);
                Directory.CreateDirectory(file);
            }),
            Away(20), "quit"));
        Assert.Equal(new[] { "OnApplicationFocusBasicSyncEcxeption" }, events.Seen);
        Assert.NotEqual(OperationResultCode.success, BackendOperationsManager.Instance2.GetLastOperationCode());
    }
}
