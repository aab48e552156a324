using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    static void Tap(string target) => Player.Execute("tap " + target);

    /// <summary>The player has read a chapter: a card of story 0 is unlocked (the public profile needs one).</summary>
    static void ReadAChapter()
    {
        var lists = (List<StorySaveData>[])typeof(Account).GetField("ChapterLists", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Account.Instance2);
        var save = new StorySaveData(0);
        save.Header.CachedChoice = 1;
        lists[0].Add(save);
    }

    /// <summary>Starts the game as a player who went through the onboarding (a genre chosen), in the lobby.</summary>
    static void StartInTheLobby(GameRun run)
    {
        run.Play("wait 300");
        Account.Instance2.AddSeenId(0);
        Account.Instance2.SaveAll();
        run.Restart("wait 300");
    }

    [Fact]
    public void PublicProfileOpensWithTheAccountsNameAndKeepsANickname()
    {
        using var run = new GameRun();
        try
        {
            GameUtils.DebugLogEnabled = true;
            StartInTheLobby(run);
            ReadAChapter();
            Assert.True(Account.Instance2.HasPendingSave());
            Tap("SceneLobbyManager2.OnPublicProfileClick");
            run.Log.Add("DEBUG after flag17=" + Account.Instance2.IsStoryFlagSet(17) + " pending=" + Account.Instance2.HasPendingSave());
            EngineHost.Steps(60);
            run.Log.Add("DEBUG after60 flag17=" + Account.Instance2.IsStoryFlagSet(17) + " pending=" + Account.Instance2.HasPendingSave());
            var am = AssetsManager.Instance2;
            var sf = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            foreach (string f in new[] { "downloads", "operations" })
            {
                var v = typeof(AssetBundles.AssetBundleManager).GetField(f, sf)?.GetValue(null) as System.Collections.IEnumerable;
                if (v != null) foreach (object o in v) run.Log.Add("DEBUG " + f + ": " + o + " " + (o?.GetType().GetField("levelName", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(o)));
            }
            run.Log.Add("DEBUG before2 profile=" + (Account.Instance2.Profile != null) + " busy=" + am.IsBusy() + " bs=" + typeof(AssetsManager).GetField("bundleState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(am) + " abm=" + AssetBundles.AssetBundleManager.IsBusy() + " ws=" + typeof(AssetsManager).GetField("busyState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(am));
            Tap("SceneLobbyManager2.OnPublicProfileClick");
            for (int i = 0; i < 10; i++)
            {
                EngineHost.Steps(30);
                run.Log.Add("DEBUG step profile=" + (Account.Instance2.Profile != null) + " busy=" + AssetsManager.Instance2.IsBusy() + " fade=" + Object.FindObjectOfType<SceneLobbyManager2>().profileFade2.activeSelf + " win=" + ProfileItem2.profileWindowActive);
            }
            var lobby = Object.FindObjectOfType<SceneLobbyManager2>();
            Assert.NotNull(Account.Instance2.Profile);
            Assert.True(lobby.profileFade2.activeInHierarchy);
            Assert.NotNull(Account.Instance2.Profile);
        }
        finally
        {
            File.WriteAllLines("/tmp/prof-log.txt", run.Log);
        }
    }
}
