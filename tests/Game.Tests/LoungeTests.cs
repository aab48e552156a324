// The lounge's job from the start: after a chapter of story 1 (whose characters the lounge shows, folder
// Anthology2) the story's focus card opens the lounge, which moves between them, and a look is selected
// only when the player's gems afford its price (the lounge data prices cal's look at tier 2 and dan's at
// tier 1, the server's gems per tier 500 and 20); a look bought stays owned after a restart, and isn't sold again.
using System.IO;
using System.Linq;
using Xunit;

public class LoungeTests
{
    /// <summary>Story 1's card in the lobby's rows.</summary>
    internal static readonly string[] Card = { "tap SceneLobbyManager2.ActivateFilter filterAll", "wait 30", "tap ThumbnailItem#4.OpenFocusPanelOnPointerUp", "wait 60" };

    /// <summary>A new player's first start: story 1's chapter read to its end (its first choice taken), then back to the lobby.</summary>
    internal static readonly string[] Story1Chapter = StoryTests.Onboarding.Concat(Card).Concat(new[] {
        "tap SceneLobbyManager2.OnPlayClick", "wait 300", "tap SceneStoryManager.OnScreenTap", "wait 40", "tap SceneStoryManager.OnScreenTap", "wait 40",
        StoryTests.Rows + "choiceStandardPrefab(Clone)#1", "wait 40", "tap SceneStoryManager.OnScreenTap", "wait 300",
        "tap SceneRewardManager.OnContinueClick", "wait 900" }).ToArray();

    [Fact]
    public void AfterAChapterTheLoungeMovesBetweenTheStorysCharactersAndSelectsOnlyALookTheGemsAffordAndKeepsItAfterARestart()
    {
        using var run = new GameRun();
        // the server's promo codes: the player's 100 gems come from a code typed in the lobby
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(Path.Combine(run.DataDir, "server", "promocodes.json"), "{\"LOOKS100\":{\"sp0\":100}}");
        const string Look = "tap /SceneLoungeManager/extendedChoicePivot/extendedChoicePrefab(Clone)/choicePivot/choicePremiumPrefab(Clone)";
        run.Play(Story1Chapter.Concat(new[] {
            "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput LOOKS100", "tap PopupPromoCodes.OnEndEdit", "wait 30" })
            .Concat(Card).Concat(new[] { "tap FocusItem.OpenLounge", "wait 300", "tap GenericPopupManager.buttonPositive", "wait 30", "show SceneLoungeManager",
            // cal's look costs 500 less the 1% discount a look without its own runs: more than 100 gems
            Look, "wait 60", "tap GenericPopupManager.buttonPositive", "wait 30", "tap SceneLoungeManager.OnNextCharacterClick", "wait 60", "show SceneLoungeManager",
            // dan's look costs 20: bought from the gems and selected; previous wraps around the two
            Look, "wait 120", "tap SceneLoungeManager.OnPreviousCharacterClick", "wait 60", "show SceneLoungeManager",
            "tap SceneLoungeManager.OnPreviousCharacterClick", "wait 60", "show SceneLoungeManager" }));

        Assert.Equal(new[] { "cal", "dan", "cal", "dan" }, Shown(run).Select(l => l.Split(" | ")[2].Split('>').Last()));
        Assert.Contains("notenough", run.Log.Last(l => l.StartsWith("popup:")));
        // only dan's look (shop index 11) was bought, for its 20 gems
        Assert.Equal(new[] { 11 }, Account.Instance2.BannedIds);
        Assert.Equal(80, Account.Instance2.Gems.Value());
        Assert.Equal(80, WheelTests.ServerData(run)["sp0"].AsInt);
        // the chapter's first clear (not a milestone) credited the gems of the server's balance row hcfc
        Assert.Equal(2, WheelTests.ServerData(run)["h"].AsInt);
        string bought = Shown(run).Last();

        // the game started again: dan's look is still owned, and tapping it takes no gems
        SyncTests.NewProcess();
        run.Restart(new[] { "wait 300" }.Concat(Card).Concat(new[] { "tap FocusItem.OpenLounge", "wait 300",
            "tap SceneLoungeManager.OnNextCharacterClick", "wait 60", "show SceneLoungeManager", Look, "wait 120", "quit" }));
        Assert.Equal(bought, Shown(run).Last());
        Assert.Equal(new[] { 11 }, Account.Instance2.BannedIds);
        Assert.Equal(80, Account.Instance2.Gems.Value());
        Assert.Equal(80, WheelTests.ServerData(run)["sp0"].AsInt);
    }

    /// <summary>The lounge as the show lines printed it.</summary>
    static string[] Shown(GameRun run) => run.Log.Where(l => l.StartsWith("show SceneLoungeManager")).ToArray();
}
