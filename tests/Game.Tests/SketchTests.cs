// The lobby's sketches screen from the start: its button opens it on the server's two sample sketches,
// the locked one shows its hint and the free one plays in the sketch view and comes back; a copy of it is made in
// the editor, retitled and deleted; publishing is refused without the gems and charged with them; the back key
// closes the screen; a second device on the same server lists the published sketch and its creator.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SketchTests
{
    const string Item = "/SceneLobbyManager2/sketchesFade/sketchesItem/";
    const string Home = "tap " + Item + "homeScrollRect/homeContentRoot/sketchThumbnailPrefab(Clone)";
    const string Editor = "tap " + Item + "editorInProgressScrollRect/editorInProgressContenRoot/sketchThumbnailPrefab(Clone)/";
    const string Yes = "tap GenericPopupManager.buttonPositive";
    static readonly string[] Open = { "tap /SceneLobbyManager2/sketchesButton", "wait 300" };

    static string[] Shown(GameRun run, string field) => run.Log.Where(l => l.StartsWith("show " + field)).Select(l => l.Split(": ", 2)[1]).ToArray();

    static bool Playing(string clip) => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.clip != null && s.clip.name == clip && s.isPlaying);

    [Fact]
    public void TheSketchesScreenPlaysCopiesAndPublishesTheFreeSketchWhichASecondDeviceListsWithItsCreator()
    {
        using var run = new GameRun();
        LoungeTests.PromoCodes(run, "\"GEMS50\":{\"sp0\":50},");
        bool viewed = false;
        run.Play(LobbyTests.Steps(StoryTests.Onboarding.Concat(Open).Concat(new object[] {
            "show SketchesItem.homeScrollRect", Home + "#2/homeLockButton", "wait 30", Yes, "wait 30",
            Home + "#1/homePlayButton", "wait 600",
            (Action)(() => viewed = Playing("musstreet")
                && UnityEngine.Object.FindObjectOfType<SketchViewManager>().environmentsBackPivot.transform.Find("envStreet").gameObject.activeInHierarchy),
            "tap /SketchView/backButton", "wait 300", "show SketchesItem.homeScrollRect",
            Home + "#1/homeDuplicateButton", "wait 30", Yes, "wait 60",
            Editor + "editorEditButton", "wait 30", "type PopupSketchesInput.textInput A walk down the night street", "tap PopupSketchesInput.OnEndEdit", "wait 60",
            "show SketchesItem.editorInProgressScrollRect", Editor + "editorEditButton", "wait 30", "type PopupSketchesInput.textInput Night walk",
            "tap PopupSketchesInput.OnEndEdit", "wait 60", "show SketchesItem.editorInProgressScrollRect", Editor + "editorDeleteButton", "wait 30", Yes, "wait 60", "show SketchesItem.editorInProgressScrollRect",
            "tap SketchesItem.OnHomeClick", Home + "#1/homeDuplicateButton", "wait 30", Yes, "wait 60",
            Editor + "editorPublishButton", "wait 30", Yes, "wait 30", Yes, "wait 30",
            "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput GEMS50", "tap PopupPromoCodes.OnEndEdit", "wait 30",
            Editor + "editorPublishButton", "wait 30", Yes, "wait 60", Yes, "wait 60", "show SketchesItem.editorPublishedScrollRect",
            "key Escape", "wait 60", "show SceneLobbyManager2.sketchesFade" }).ToArray()));

        Assert.Equal(new[] { "shown | Street Walk | Street Night", "shown | Street Walk | Street Night" }, Shown(run, "SketchesItem.homeScrollRect"));
        Assert.True(viewed, string.Join("\n", run.Log));
        Assert.Equal(new[] { "shown | A walk down the night street", "shown | Night walk", "shown" }, Shown(run, "SketchesItem.editorInProgressScrollRect"));
        // the hint, the copy, the deletion, the first publishing refused, the second one done
        Assert.Equal(new[] { "onboardingthankyoutitle", "energyhinttitle", "areyousure", "areyousure", "areyousure", "areyousure", "importanttitle", "areyousure", "energyhinttitle" },
            run.Log.Where(l => l.StartsWith("popup: ")).Select(l => l.Substring(7).Split('_')[0]));
        Assert.Contains("skpublishsuccess", run.Log.Last(l => l.StartsWith("popup: ")));
        Assert.Equal("shown | Street Walk", Shown(run, "SketchesItem.editorPublishedScrollRect").Single());
        Assert.Equal(30, Account.Instance2.Gems.Value());
        Assert.Equal(30, WheelTests.ServerData(run)["sp0"].AsInt);
        Assert.Equal("hidden", Shown(run, "SceneLobbyManager2.sketchesFade").Single());

        // a second device on the same server: the sketch in explore, its creator among the creators; the screen's close
        using var second = new GameRun();
        Directory.CreateSymbolicLink(Path.Combine(second.DataDir, "server"), Path.Combine(run.DataDir, "server"));
        second.Play(StoryTests.Onboarding.Concat(Open).Concat(new[] { "tap SketchesItem.OnExploreClick", "wait 30", "show SketchesItem.exploreLatestScrollRect",
            "tap SketchesItem.OnCreatorsClick", "wait 30", "show SketchesItem.creatorsContentRoot", "tap " + Item + "closeButton", "wait 60",
            "show SceneLobbyManager2.sketchesFade" }).ToArray());
        Assert.Equal("shown | Street Walk", Shown(second, "SketchesItem.exploreLatestScrollRect").Single());
        Assert.Single(Shown(second, "SketchesItem.creatorsContentRoot"));
        Assert.Equal("hidden", Shown(second, "SceneLobbyManager2.sketchesFade").Single());
    }
}
