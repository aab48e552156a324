// Reading a chapter: the sample story's first chapter, started as the lobby's play path starts it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class StoryTests
{
    readonly ITestOutputHelper output;
    public StoryTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Scratch()
    {
        using var run = new GameRun();
        run.Play("wait 300",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleHeadersPack -1 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleTextPack -1 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleLobbyData 0 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundlePurchasingView -1 -1 startDownloadAndProceed",
            "tap AssetsManager.DownloadQueuedAssetBundles OnOk OnFail", "wait 100");
        Account.Instance2.ActiveAnthologyIndex = 0;
        string file = Path.Combine(run.DataDir, "server", Account.Instance2.DeviceId + ".json");
        var stored = SimpleJSON.JSON.Parse(File.ReadAllText(file)); stored["h"] = 20; File.WriteAllText(file, stored.ToString());
        output.WriteLine("pcgiftc=" + GameBalance.Instance.GetKeyWithSuffixC("pcgift"));
        BackendOperationsManager.Instance2.RequestStartPlayChapter("OnStartOk", "OnStartFail", 0, 0, 0, false);
        EngineHost.Steps(10);
        output.WriteLine("sk=" + SceneStoryManager.chapterSecurityKey);
        foreach (string line in new[] { "tap AssetsManager.InitializeAssetBundleFolder Anthology1 OnFolderOk OnFolderFail", "wait 30",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleStoryAssetPack 0 0 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleStory 0 -1 finishDownloadAndProceed",
            "tap AssetsManager.DownloadQueuedAssetBundles OnStoryOk OnStoryFail" }) Player.Execute(line);
        EngineHost.Steps(300);
        foreach (string c in new[] { "T", "T", "T", "T", "T", "0", "T", "T", "1", "T", "T", "1", "T", "T", "T", "T", "T", "T", "T", "T" })
        {
            Player.Execute(c == "T" ? "tap SceneStoryManager.OnScreenTap" : "tap DialogPlayerCharacterManager.OnChoice" + c + "Click");
            EngineHost.Steps(40);
        }
        EngineHost.Steps(300);
        for (int i = 0; i < SceneManager.sceneCount; i++) output.WriteLine("scene: " + SceneManager.GetSceneAt(i).name);
        output.WriteLine("am state " + AssetsManager.Instance2.GetState() + " errors=" + AssetBundles.AssetBundleManager.DescribeDownloadingErrors());
        var sm = UnityEngine.Object.FindObjectOfType<SceneStoryManager>();
        var F = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
        output.WriteLine("sm=" + (sm != null));
        if (sm != null) foreach (var n in new[] { "storyLoaded", "isChapterLoadPending", "IsChapterLoadPending", "inkInterpretingIsPaused" }) output.WriteLine(n + "=" + typeof(SceneStoryManager).GetField(n, F)?.GetValue(sm));
        if (sm != null) { var ink = (Ink.Runtime.Story)typeof(SceneStoryManager).GetField("inkStory", F).GetValue(sm); output.WriteLine("ink text=" + ink.currentText + " can=" + ink.canContinue + " entries=" + ((ChoiceTextRouter)typeof(SceneStoryManager).GetField("ScreenOverlay", F).GetValue(sm)).GetCommandCount() + " enabled=" + sm.isActiveAndEnabled); }
        if (sm != null) { var so = (ChoiceTextRouter)typeof(SceneStoryManager).GetField("ScreenOverlay", F).GetValue(sm); var es = (System.Collections.IList)typeof(ChoiceTextRouter).GetField("entries", F).GetValue(so); foreach (QueueEntry e in es) output.WriteLine("entry " + e.GetStep().GetType().Name + " " + e.GetStep().Type + " " + e.GetStep().GetStateName()); }
        output.WriteLine("log count " + run.Log.Count + " gems " + Account.Instance2.BestScore.Value() + " server h " + SimpleJSON.JSON.Parse(File.ReadAllText(file))["h"]);
        foreach (var p in Resources.FindObjectsOfTypeAll<GenericPopupManager>()) if (p.gameObject.activeInHierarchy) output.WriteLine("popup: " + string.Join(" | ", p.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text)));
        lock (run.Log) File.WriteAllLines("/tmp/story-scratch.log", run.Log);
    }
}
