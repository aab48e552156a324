// The lounge's job from the start: after a chapter of story 1 (whose characters the lounge shows, folder
// Anthology2) the story's focus card opens the lounge, which moves between them, and a look is selected
// only when the player's gems afford its price (the lounge data prices cal's look at tier 2 and dan's at
// tier 1, the server's gems per tier 500 and 20); a look bought stays owned after a restart, and isn't sold again.
// The lounge's back returns to the lobby and it opens again, the focus card it opened from closing again; its shop lists the looks
// and closes before it by the back key; a chapter's header opens its story's lounge.
using System.IO;
using System.Linq;
using Xunit;

public class LoungeTests
{
    /// <summary>Story 1's card in the lobby's rows.</summary>
    internal static readonly string[] Card = { "tap SceneLobbyManager2.ActivateFilter filterAll", "wait 30", "tap ThumbnailItem#4.OpenFocusPanelOnPointerUp", "wait 60" };

    /// <summary>The server's promo codes: the given ones and TEA1, a tea (story 1's chapter costs one, and a new player has none).</summary>
    internal static void PromoCodes(GameRun run, string codes = "")
    {
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(Path.Combine(run.DataDir, "server", "promocodes.json"), "{" + codes + "\"TEA1\":{\"e\":1}}");
    }

    /// <summary>The lobby's promo code popup, the code typed, and the popup of what it gave closed.</summary>
    internal static string[] Code(string code) => new[] { "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput " + code,
        "tap PopupPromoCodes.OnEndEdit", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30" };

    /// <summary>A new player's first start: a tea from the code TEA1 (PromoCodes), story 1's chapter read to its end (its first choice taken), then back to the lobby.</summary>
    internal static readonly string[] Story1Chapter = StoryTests.Onboarding.Concat(Code("TEA1")).Concat(Card).Concat(new[] {
        "tap SceneLobbyManager2.OnPlayClick", "wait 300", "tap SceneStoryManager.OnScreenTap", "wait 40", "tap SceneStoryManager.OnScreenTap", "wait 40",
        StoryTests.Rows + "choiceStandardPrefab(Clone)#1", "wait 40", "tap SceneStoryManager.OnScreenTap", "wait 300",
        "tap SceneRewardManager.OnContinueClick", "wait 900" }).ToArray();

    [Fact]
    public void AfterAChapterTheLoungeMovesBetweenTheStorysCharactersAndSelectsOnlyALookTheGemsAffordAndKeepsItAfterARestart()
    {
        using var run = new GameRun();
        // the server's promo codes: the player's 100 gems come from a code typed in the lobby
        PromoCodes(run, "\"LOOKS100\":{\"sp0\":100},");
        const string Look = "tap /SceneLoungeManager/extendedChoicePivot/extendedChoicePrefab(Clone)/choicePivot/choicePremiumPrefab(Clone)";
        run.Play(Story1Chapter.Concat(new[] {
            "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput LOOKS100", "tap PopupPromoCodes.OnEndEdit", "wait 30" })
            .Concat(Card).Concat(new[] { "tap FocusItem.OpenLounge", "wait 300", "tap GenericPopupManager.buttonPositive", "wait 30", "show SceneLoungeManager",
            // cal's look costs 500 (its tier 2), more than the 100 gems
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

    [Fact]
    public void TheLoungesBackReturnsToTheLobbyAndALookIsBoughtAtItsShownGemsWhenTheLoungeOpensAgain()
    {
        using var run = new GameRun();
        PromoCodes(run, "\"GEMS499\":{\"sp0\":499},\"GEMS1\":{\"sp0\":1},");
        const string Cal = "tap /SceneLoungeManager/extendedChoicePivot/extendedChoicePrefab(Clone)/choicePivot/choicePremiumPrefab(Clone)";
        // one gem short of cal's shown price: the game refuses it; the lounge's back; a gem more, the lounge again, and cal's look is bought
        run.Play(Story1Chapter.Concat(Code("GEMS499")).Concat(Card).Concat(new[] { "tap FocusItem.OpenLounge", "wait 300", "tap GenericPopupManager.buttonPositive", "wait 30",
            "show SceneLoungeManager", Cal, "wait 60", "tap GenericPopupManager.buttonPositive", "wait 30",
            "tap /SceneLoungeManager/storyInterfaceHeaderManager/ButtonBack", "wait 300", "show SceneLobbyManager2" })
            .Concat(Code("GEMS1")).Concat(Card).Concat(new[] { "tap FocusItem.OpenLounge", "wait 300", "show SceneLoungeManager", Cal, "wait 120", "quit" }));

        Assert.Contains("500<sprite", Shown(run)[0]);
        Assert.Contains("notenough", run.Log.Last(l => l.StartsWith("popup:")));
        Assert.StartsWith("show SceneLobbyManager2: shown", run.Log.Single(l => l.StartsWith("show SceneLobbyManager2")));
        Assert.Equal(Shown(run)[0], Shown(run)[1]);
        // cal's look (shop index 10) charged its 500 shown gems, at the game and at the server
        Assert.Equal(new[] { 10 }, Account.Instance2.BannedIds);
        Assert.Equal(0, Account.Instance2.Gems.Value());
        Assert.Equal(0, WheelTests.ServerData(run)["sp0"].AsInt);
    }

    [Fact]
    public void AfterTheFocusCardsLoungeIsLeftTheBackKeyAndTheCardsCloseButtonCloseTheFocusCard()
    {
        using var run = new GameRun();
        PromoCodes(run);
        const string Back = "tap /SceneLoungeManager/storyInterfaceHeaderManager/ButtonBack";
        // the lounge from story 1's focus card (its tutorial popup the first time) and its back: the back key closes the card, then its close button
        run.Play(Story1Chapter.Concat(Card).Concat(new[] { "tap FocusItem.OpenLounge", "wait 300", "tap GenericPopupManager.buttonPositive", "wait 30", Back, "wait 300",
            "key Escape", "wait 60", "show SceneLobbyManager2.focusFade" }).Concat(Card).Concat(new[] { "tap FocusItem.OpenLounge", "wait 300", Back, "wait 300",
            "tap /SceneLobbyManager2/focusFade/focusItem/closeButton", "wait 60", "show SceneLobbyManager2.focusFade" }));

        Assert.Equal(new[] { "hidden", "hidden" }, run.Log.Where(l => l.StartsWith("show SceneLobbyManager2.focusFade")).Select(l => l.Split(": ")[1]));
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheLoungesShopListsTheLooksOfItsCharactersWithTheirGemsAndTheBackKeyClosesItThenTheLounge()
    {
        using var run = new GameRun();
        PromoCodes(run);
        run.Play(Story1Chapter.Concat(Card).Concat(new[] { "tap FocusItem.OpenLounge", "wait 300", "tap GenericPopupManager.buttonPositive", "wait 30",
            "tap SceneLoungeManager.OnLoungeShopButtonClick", "wait 30", "show SkinShopItem",
            "key Escape", "wait 30", "show CommonUserInterface.popupSkinShop", "show SceneLoungeManager", "key Escape", "wait 300", "show SceneLobbyManager2" }));

        string shop = run.Log.Single(l => l.StartsWith("show SkinShopItem"));
        Assert.StartsWith("show SkinShopItem: shown | 1 | dan", shop);
        Assert.Matches("dan .*>20<.* cal .*>500<", shop);
        // the first back key closes the shop over the lounge, the second the lounge
        Assert.Equal("show CommonUserInterface.popupSkinShop: hidden", run.Log.Single(l => l.StartsWith("show CommonUserInterface.popupSkinShop")));
        Assert.StartsWith("show SceneLoungeManager: shown", Shown(run).Single());
        Assert.Equal(UiScreenId.screenLobby, ScreenStack.PeekScreen());
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TheChaptersHeaderOpensEachStorysLoungeWithItsCharactersAndItClosesBackToTheChapter()
    {
        string[] Lounge = { "tap SceneStoryManager.OnScreenTap", "wait 40", "tap StoryInterfaceHeaderManager.OnGamePassOptionsWardrobeClick", "wait 300",
            "tap GenericPopupManager.buttonPositive", "wait 30", "show SceneLoungeManager", "tap SceneLoungeManager.OnNextCharacterClick", "wait 60", "show SceneLoungeManager",
            "tap /SceneLoungeManager/storyInterfaceHeaderManager/ButtonBack", "wait 300", "tap SceneStoryManager.OnScreenTap", "wait 300" };
        using (var run = new GameRun())
        {
            run.Play(StoryTests.Onboarding.Concat(StoryTests.Play).Concat(Lounge));
            Assert.Equal(new[] { "ava", "ben" }, Shown(run).Select(l => l.Split(" | ")[2].Split('>').Last()));
            // the chapter goes on at its next line
            Assert.Contains(run.Log.Skip(run.IndexOf("> tap /SceneLoungeManager/storyInterfaceHeaderManager/ButtonBack")), l => l.StartsWith("story: Anna: Hello there!"));
        }
        using (var run = new GameRun())
        {
            PromoCodes(run);
            run.Play(StoryTests.Onboarding.Concat(Code("TEA1")).Concat(Card).Concat(new[] { "tap SceneLobbyManager2.OnPlayClick", "wait 300" }).Concat(Lounge)
                .Concat(new[] { StoryTests.Rows + "choiceStandardPrefab(Clone)#1", "wait 40", "tap SceneStoryManager.OnScreenTap", "wait 300" }));
            Assert.Equal(new[] { "cal", "dan" }, Shown(run).Select(l => l.Split(" | ")[2].Split('>').Last()));
            // the chapter goes on to its end
            Assert.Contains(run.Log.Skip(run.IndexOf("> tap /SceneLoungeManager/storyInterfaceHeaderManager/ButtonBack")), l => l.StartsWith("scene loaded: SceneAnthology1Reward"));
        }
    }

    /// <summary>The lounge as the show lines printed it.</summary>
    static string[] Shown(GameRun run) => run.Log.Where(l => l.StartsWith("show SceneLoungeManager")).ToArray();
}
