// The lounge's job from the start: a played story's focus card opens the lounge of its characters,
// whose looks come with the story's asset pack (story 1, folder Anthology2), and the lounge moves
// between them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

public class LoungeTests
{
    /// <summary>The lounge's characters and the one shown (the lounge shows no name of its own).</summary>
    static string Characters(SceneLoungeManager lounge)
    {
        object Field(string name) => typeof(SceneLoungeManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lounge);
        return string.Join(",", ((List<LoungeCharacter>)Field("characterList")).Select(c => c.Name)) + " showing " + ((LoungeCharacter)Field("catalog"))?.Name;
    }

    [Fact]
    public void LoungeOpensWithTheStorysCharactersAndMovesBetweenThem()
    {
        using var run = new GameRun();
        var shown = new List<string>();
        Action note = () => shown.Add(ScreenStack.PeekScreen() + ": " + Characters(AssetsManager.Instance2.GetSceneLoungeManager(0)));
        LobbyTests.PlayOnboarded("tap SceneLobbyManager2.ActivateFilter filterAll", "wait 30", (Action)(() => LobbyTests.TapCard(1)), "wait 60",
            // a save that has been played, as the focus card of a played story holds
            (Action)(() => Account.Instance2.ResolveCurrentStory().Body.ActiveSlot = 0),
            "tap FocusItem.OpenLounge", "wait 300", note,
            "tap SceneLoungeManager.OnNextCharacterClick", "wait 60", note,
            "tap SceneLoungeManager.OnPreviousCharacterClick", "wait 60", note,
            "tap SceneLoungeManager.OnPreviousCharacterClick", "wait 60", note, "quit");
        Assert.True(run.IndexOf("scene loaded: SceneStory1AssetPack0") > 0, string.Join("\n", run.Log));
        // next and previous wrap around the two characters
        Assert.Equal(new[] { "screenLounge: cal,dan showing cal", "screenLounge: cal,dan showing dan",
            "screenLounge: cal,dan showing cal", "screenLounge: cal,dan showing dan" }, shown);
    }
}
