// The lounge's job from the start: a played story's focus card opens the lounge of its characters,
// whose looks come with the story's asset pack (story 1, folder Anthology2), the lounge moves between
// them, and a look is selected only when the player's gems afford its price (the lounge data prices
// cal's look at tier 2 and dan's at tier 1, the server's gems per tier 500 and 20).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

public class LoungeTests
{
    static object Field(SceneLoungeManager lounge, string name) =>
        typeof(SceneLoungeManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lounge);

    static SceneLoungeManager Lounge() => AssetsManager.Instance2.GetSceneLoungeManager(0);

    /// <summary>The lounge's characters and the one shown (the lounge shows no name of its own).</summary>
    static string Characters(SceneLoungeManager lounge) =>
        string.Join(",", ((List<LoungeCharacter>)Field(lounge, "characterList")).Select(c => c.Name)) + " showing " + ((LoungeCharacter)Field(lounge, "catalog"))?.Name;

    /// <summary>Taps the shown character's look in the lounge's look picker.</summary>
    static void TapLook() => ((ChoiceExtendedManager)Field(Lounge(), "activeChoiceExtended")).choicePivot
        .GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();

    [Fact]
    public void LoungeMovesBetweenTheStorysCharactersAndSelectsOnlyALookTheGemsAfford()
    {
        using var run = new GameRun();
        LobbyTests.PlayOnboarded("quit");
        // the player's gems, as the server hands them out at the next start
        WheelTests.SetServerData(run, "sp0", 100);
        var shown = new List<string>();
        Action note = () => shown.Add(ScreenStack.PeekScreen() + ": " + Characters(Lounge()));
        string refusal = null;
        run.Restart(LobbyTests.Steps("wait 300", "tap SceneLobbyManager2.ActivateFilter filterAll", "wait 30", (Action)(() => LobbyTests.TapCard(1)), "wait 60",
            // a save that has been played, as the focus card of a played story holds
            (Action)(() => Account.Instance2.ResolveCurrentStory().Body.ActiveSlot = 0),
            "tap FocusItem.OpenLounge", "wait 300", (Action)LobbyTests.TapPopupButton, note,
            // cal's look costs 500 less the 1% discount a look without its own runs: more than 100 gems
            (Action)TapLook, "wait 60", (Action)(() => refusal = CommonUserInterface.Instance.genericPopup.textBody.text), (Action)LobbyTests.TapPopupButton,
            "tap SceneLoungeManager.OnNextCharacterClick", "wait 60", note,
            // dan's look costs 20: bought from the gems and selected
            (Action)TapLook, "wait 120",
            "tap SceneLoungeManager.OnPreviousCharacterClick", "wait 60", note,
            "tap SceneLoungeManager.OnPreviousCharacterClick", "wait 60", note, "quit"));
        Assert.True(run.IndexOf("scene loaded: SceneStory1AssetPack0") > 0, string.Join("\n", run.Log));
        // next and previous wrap around the two characters
        Assert.Equal(new[] { "screenLounge: cal,dan showing cal", "screenLounge: cal,dan showing dan",
            "screenLounge: cal,dan showing cal", "screenLounge: cal,dan showing dan" }, shown);
        Assert.Contains("notenough", refusal);
        // only dan's look (shop index 11) was bought, for its 20 gems
        Assert.Equal(new[] { 11 }, Account.Instance2.BannedIds);
        Assert.Equal(80, Account.Instance2.Gems.Value());
        Assert.Equal(80, WheelTests.ServerData(run)["sp0"].AsInt);
    }
}
