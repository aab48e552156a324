using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyProbeScratch
{
    [Fact]
    public void Probe()
    {
        using var run = new GameRun(); GameUtils.DebugLogEnabled = true; Environment.SetEnvironmentVariable("CT_PROBE", "1");
        var lines = new List<string> { "wait 300",
            "tap SceneOnboardingManager.OnStep0Continue", "wait 60",
            "tap SceneOnboardingManager.OnStep1Continue", "wait 60",
            "tap SceneOnboardingManager.OnStep2Continue", "wait 60",
            "tap SceneOnboardingManager.OnGenreClick 1",
            "tap SceneOnboardingManager.OnStep3Continue", "wait 30" };
        IEnumerable<string> Steps()
        {
            foreach (var l in lines) yield return l;
            CommonUserInterface.Instance.genericPopup.buttonPositive.onClick.Invoke();
            yield return "wait 300";
            foreach (var l in (Environment.GetEnvironmentVariable("PROBE") ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries)) yield return l;
            var lobby = UnityEngine.Object.FindObjectOfType<SceneLobbyManager2>();
            Dump(lobby);
            yield return "quit";
        }
        Player.Run(Steps());
        int from = Math.Max(0, run.IndexOf("scene loaded: SceneLobby2 (Single)", run.IndexOf("scene loaded: SceneOnboarding")));
        Assert.Fail(string.Join("\n", run.Log.Skip(from).Where(l => !l.StartsWith("Firebase") && !l.StartsWith("AppsFlyer") && !l.StartsWith("Notification"))));
    }

    static void Dump(SceneLobbyManager2 lobby)
    {
        if (lobby == null) { Player.Print("DUMP no lobby"); return; }
        foreach (var f in UnityEngine.Object.FindObjectsOfType<FilterItem>()) Player.Print("DUMP filter " + f.id + " on=" + f.toggle?.isOn + " active=" + f.gameObject.activeInHierarchy);
        foreach (var g in Resources.FindObjectsOfTypeAll<GridController>()) Player.Print("DUMP grid " + g.name + " " + g.filter + " thumbs=" + string.Join(",", g.GetComponentsInChildren<ThumbnailItem>(true).Select(t => t.index)) + " covers=" + g.GetComponentsInChildren<CoverCardItem>(true).Length + " active=" + g.gameObject.activeInHierarchy);
        foreach (var t in Resources.FindObjectsOfTypeAll<ThumbnailItem>()) Player.Print("DUMP thumb " + t.name + " parent=" + t.transform.parent?.name + " " + t.index + " thumb=" + (t.thumbnail?.sprite != null) + " active=" + t.gameObject.activeInHierarchy);
        foreach (var f in new[]{StoryFilter.filterNew, StoryFilter.filterAll, StoryFilter.filterTopRated}) {
            var t = typeof(SceneLobbyManager2); var bf = System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance;
            var items = (System.Collections.IList)t.GetMethod("GetItemsForFilter", bf).Invoke(lobby, new object[]{f});
            var match = t.GetMethod("IsFilterMatch", bf).Invoke(lobby, new object[]{f});
            var coll = (List<int>)t.GetMethod("CollectFilteredAnthologies", bf).Invoke(lobby, new object[]{f});
            Player.Print("DUMP items " + f + " n=" + items.Count + " match=" + match + " coll=" + string.Join(",", coll));
        }
        { var t = typeof(SceneLobbyManager2); var bf = System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Static;
          foreach (var n in new[]{"searchResultIndices","isSearchActive","lastSearchQuery","lobbySearchBar","isReady","searchCandidateIds","lobbyIsLoading","lobbyIsActive","focusFade"}) { var v = t.GetField(n, bf)?.GetValue(lobby); Player.Print("DUMP " + n + "=" + (v is System.Collections.IEnumerable e && !(v is string) ? string.Join(",", e.Cast<object>()) : v)); }
          Player.Print("DUMP focusFadeOn=" + lobby.focusFade?.activeSelf + " focusOpened=" + FocusItem.isFocusOpened + " bar=" + (lobby.lobbySearchBar == null ? "null" : lobby.lobbySearchBar.GetState() + " active=" + lobby.lobbySearchBar.gameObject.activeInHierarchy)); }
        var fi = lobby.focusItem.GetComponent<FocusItem>();
        foreach (var so in fi.saveSlotsItem.saveSlots) Player.Print("DUMP slot " + so.name + " text=" + so.slotText.text + " lock=" + so.lockButton.activeSelf + " fadeOn=" + fi.saveSlotsFade.activeInHierarchy);
        Player.Print("DUMP focus active=" + lobby.focusItem.activeInHierarchy + " idx=" + fi.currentAnthologyIndex + " episode=" + fi.episode.text + " season=" + fi.season.text + " desc=" + fi.description.text + " play=" + fi.playButton.activeInHierarchy + " slotsBtn=" + fi.saveSlotsButton.activeInHierarchy + " slotsInfo=" + fi.saveSlotsButtonInfoText.text + " tagEp=" + fi.tagEpisodeCountText.text);
    }
}
