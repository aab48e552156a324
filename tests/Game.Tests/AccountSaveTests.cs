// Account and story saves: account.json kept across starts of the running game, a story's
// save slots renamed, deleted, switched and duplicated on its focus card, and the save rules they rest on
// (default omission, server and local copies, per-slot story keys, sync marks).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using Xunit;

public class AccountSaveTests
{
    static void Absent(JSONNode json, string key) => Assert.True(json[key] == null, key + " is written");

    static JSONNode Saved(GameRun run) => JSON.Parse(File.ReadAllText(Path.Combine(run.DataDir, Account.AccountFileName)));

    // A new process starts with no Account loaded; the engine stand-in's reset does not reach game statics.
    static void NewProcess() => typeof(Account).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    // A fresh account with the stories given under "sto", loaded the way a pending cloud save is.
    static Account LoadStories(params (int slot, int story)[] stories)
    {
        Account.Instance2.ResetAll();
        var sto = new JSONArray();
        foreach (var (slot, story) in stories)
            sto.Add(JSON.Parse("{\"sslind\":" + slot + ",\"hdr\":{\"ind\":" + story + ",\"syn\":0},\"body\":{}}"));
        var json = new JSONObject();
        json["sto"] = sto;
        Account.Instance2.SetAccountJson(json);
        Account.Instance2.ProcessPendingCloudData();
        return Account.Instance2;
    }

    [Fact]
    public void LobbyCountIsKeptAcrossStartsAndClearProfileWipesIt()
    {
        using var run = new GameRun();
        NewProcess();
        run.Play("wait 300", "quit");
        Assert.True(File.Exists(Path.Combine(run.DataDir, Account.AccountFileName)), string.Join("\n", run.Log));
        Assert.Equal(1, Account.Instance2.CoinCount);

        NewProcess();
        run.Restart("wait 300", "quit");
        Assert.Equal(2, Account.Instance2.CoinCount);

        SceneRestartManager.clearProfile = true;
        NewProcess();
        run.Restart("wait 300", "quit");
        Assert.False(SceneRestartManager.clearProfile);
        Assert.Equal(1, Account.Instance2.CoinCount);
    }

    [Fact]
    public void SaveLeavesDefaultsOutAndAlwaysWritesSlotZero()
    {
        using var run = new GameRun();
        Account.Instance2.ResetAll();
        Account.Instance2.RankPoints = 5;
        Account.Instance2.SaveAll();
        JSONNode saved = Saved(run);
        Assert.Equal(5, saved["gpsfhs"].AsInt);
        foreach (string key in new[] { "not", "apoth", "soci", "gpshub", "fdst", "dceoiv", "sto1", "actshl" })
            Absent(saved, key);
        Assert.Equal(0, saved["sto"].AsArray.Count);
    }

    [Fact]
    public void ServerCopyHoldsServerFieldsTheLocalCopyLeavesOut()
    {
        using var run = new GameRun();
        Account.Instance2.ResetAll();
        Account.Instance2.DailyRewardCount = 4;
        Account.Instance2.SaveAll();
        JSONNode server = Saved(run);
        JSONNode local = Account.Instance2.ToCloudSaveArray()[0];
        Assert.Equal(4, server["ppthu"].AsInt);
        Assert.NotNull(server["psk"]);
        Assert.NotNull(server["tmd"]);
        Absent(local, "ppthu");
        Absent(local, "psk");
        Absent(local, "tmd");
        Assert.Equal(server["uid"].Value, local["uid"].Value);
    }

    [Fact]
    public void StoriesAreSplitIntoSlotKeysOnlyForSlotsThatHoldThem()
    {
        using var run = new GameRun();
        LoadStories((0, 7), (2, 8), (2, 9));
        JSONNode saved = Saved(run);
        Assert.Equal(1, saved["sto"].AsArray.Count);
        Absent(saved, "sto1");
        Assert.Equal(2, saved["sto2"].AsArray.Count);
        Assert.Equal(8, saved["sto2"][0]["hdr"]["ind"].AsInt);
    }

    [Fact]
    public void MarkAllStoriesAsSyncedMarksEveryStoryWhenNoneIsReported()
    {
        using var run = new GameRun();
        Account account = LoadStories((0, 7), (1, 8));
        Assert.Equal(0, Saved(run)["sto1"][0]["hdr"]["syn"].AsInt);
        account.MarkAllStoriesAsSynced(JSON.Parse("[-1]").AsArray);
        account.SaveAll();
        JSONNode saved = Saved(run);
        Assert.Equal(1, saved["sto"][0]["hdr"]["syn"].AsInt);
        Assert.Equal(1, saved["sto1"][0]["hdr"]["syn"].AsInt);
    }

    /// <summary>The save slot rows of the focus card as shown: name, and the active one marked.</summary>
    static List<string> Slots() => UnityEngine.Object.FindObjectOfType<SaveSlotsItem>().saveSlots
        .Select(slot => slot.slotText.text + (slot.selectionButtonActive.activeSelf ? " (on)" : "")).ToList();

    [Fact]
    public void SaveSlotsAreRenamedDeletedAndSwitchedAndKeptAfterARestart()
    {
        using var run = new GameRun();
        List<string> named = null, kept = null;
        // story 0's card in the lobby's grid (after the two carousel cards)
        LobbyTests.PlayOnboarded("tap ThumbnailItem#3.OpenFocusPanelOnPointerUp", "wait 60", "tap FocusItem.OnSaveSlotsClick", "wait 60",
            "tap GenericPopupManager.buttonPositive", // the slots' info, shown once
            "tap SaveSlotObject#2.OnEditButtonClick", "wait 60", "type PopupSaveSlotInput.textInput Castle run", "tap PopupSaveSlotInput.OnEndEdit", "wait 60",
            "tap SaveSlotObject#3.OnEditButtonClick", "wait 60", "type PopupSaveSlotInput.textInput Keep me", "tap PopupSaveSlotInput.OnEndEdit", "wait 60",
            // an empty name leaves the slot's name as it was
            "tap SaveSlotObject#3.OnEditButtonClick", "wait 60", "type PopupSaveSlotInput.textInput", "tap PopupSaveSlotInput.OnEndEdit", "wait 60",
            (Action)(() => named = Slots()),
            // the second slot's options: delete, are you sure: yes, deleted: ok
            "tap SaveSlotObject#2.OnMoreButtonClick", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30",
            "tap GenericPopupManager.buttonPositive", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30",
            // the third slot taken as the active one: the panel closes
            "tap SaveSlotObject#3.OnSelectionButtonClick", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60",
            "show /SceneLobbyManager2/focusFade/focusItem/saveSlotsFade", "quit");
        Assert.Equal(new[] { "Empty slot (on)", "Castle run", "Keep me" }, named);
        Assert.Contains("show /SceneLobbyManager2/focusFade/focusItem/saveSlotsFade: hidden", run.Log);

        SyncTests.NewProcess();
        run.Restart(LobbyTests.Steps("wait 300", "tap ThumbnailItem#3.OpenFocusPanelOnPointerUp", "wait 60", "tap FocusItem.OnSaveSlotsClick", "wait 60",
            (Action)(() => kept = Slots()), "quit"));
        Assert.Equal(new[] { "Empty slot", "Empty slot", "Keep me (on)" }, kept);
    }

    [Fact]
    public void APlayedSlotIsDuplicatedIntoAnEmptySlot()
    {
        using var run = new GameRun();
        // two lines of the sample chapter read in slot 1, then back to the lobby
        run.Play(StoryTests.ToChapter("tap SceneStoryManager.OnScreenTap", "tap SceneStoryManager.OnScreenTap", "tap SceneStoryManager.OnBackClick", "quit"));
        SyncTests.NewProcess();
        run.Restart("wait 300", "tap ThumbnailItem#3.OpenFocusPanelOnPointerUp", "wait 60", "tap FocusItem.OnSaveSlotsClick", "wait 60", "tap GenericPopupManager.buttonPositive",
            // slot 1's options: copy (marked: ok), then slot 2's: duplicate slot 1 here (done: ok)
            "tap SaveSlotObject#1.OnMoreButtonClick", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30",
            "tap SaveSlotObject#2.OnMoreButtonClick", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30",
            "show SaveSlotObject#2.slotText", "quit");
        Assert.Contains("show SaveSlotObject#2.slotText: \"Copy of Slot 1\"", run.Log);
    }
}
