// The avatar scene (issue 12): the sample anthology's wardrobe, reached from the lobby's avatar button.
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AvatarTests
{
    static void OpenAvatarScene(GameRun run)
    {
        run.Play("wait 200");
        Account.Instance2.AddSeenId(0);
        Account.Instance2.SaveAll();
        run.Restart("wait 200",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleHeadersPack -1 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleTextPack -1 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleLobbyData 0 -1 startDownloadAndProceed",
            "tap AssetsManager.QueueAssetBundleDownload AssetBundleAnthologyAvatar 0 -1 finishDownloadAndProceed",
            "tap AssetsManager.DownloadQueuedAssetBundles OnOk OnFail", "wait 100",
            "tap SceneLobbyManager2.OnAvatarClickPart2", "wait 30");
    }

    [Fact]
    public void Probe()
    {
        using var run = new GameRun();
        OpenAvatarScene(run);
        File.WriteAllLines("/tmp/avatar2/log.txt", run.Log);
        var fl = new System.Collections.Generic.List<string>();
        foreach (var f in typeof(SceneAvatarManager).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) fl.Add(f.FieldType.Name + " " + f.Name);
        File.WriteAllLines("/tmp/avatar2/fields.txt", fl);
    }
}
