// The lobby's jobs from the start: onboarding on a first start, browsing the catalogue by filter,
// searching it, opening a story's focus card and playing, and the lounge.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>Input lines, with engine calls (an Action) run in between.</summary>
    internal static IEnumerable<string> Steps(params object[] steps)
    {
        foreach (object step in steps)
        {
            if (step is Action action) action();
            else yield return (string)step;
        }
    }

    /// <summary>Plays these lines in the running game.</summary>
    internal static void Do(params string[] lines)
    {
        foreach (string line in lines) Player.Execute(line);
    }

    /// <summary>The generic popup shown last, or none (each popup kind of CommonUserInterface is its own object).</summary>
    internal static GenericPopupManager ShownPopup() =>
        EngineHost.Objects.Select(o => o.GetComponent<GenericPopupManager>()).LastOrDefault(p => p != null && p.gameObject.activeInHierarchy);

    /// <summary>A first start of a new player in a new process (the game statics outlive a run):
    /// onboarding with two genres chosen, then the lobby, and the given steps there.</summary>
    internal static void PlayOnboarded(params object[] then)
    {
        SyncTests.NewProcess();
        AssetLookup.LocalizationTables = new Inventory[10];
        Player.Run(Steps(new object[] { "wait 300",
        "tap SceneOnboardingManager.OnStep0Continue", "wait 60",
        "tap SceneOnboardingManager.OnStep1Continue", "wait 60",
        "tap SceneOnboardingManager.OnStep2Continue", "wait 60",
        "tap SceneOnboardingManager.OnGenreClick 1", "tap SceneOnboardingManager.OnGenreClick 4",
        "tap SceneOnboardingManager.OnStep3Continue", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 300" }.Concat(then).ToArray()));
    }

    /// <summary>The story cards of the lobby's shown rows, row by row (a row: its cover title and caption, and its stories).</summary>
    static List<string> ShownRows() => UnityEngine.Object.FindObjectsOfType<CoverCardItem>()
        .Select(cover => string.Join(" | ", new[] { cover.nameText.text, cover.tagText.text }.Where(text => text.Length > 0)) + ": "
            + string.Join(",", cover.transform.parent.GetComponentsInChildren<ThumbnailItem>()
            .Select(card => card.index))).ToList();

    [Fact]
    public void FirstStartGoesThroughOnboardingThenBackToTheLobby()
    {
        using var run = new GameRun();
        PlayOnboarded("quit");
        int lobby = run.IndexOf("scene loaded: SceneLobby2");
        int onboarding = run.IndexOf("scene loaded: SceneOnboarding", lobby + 1);
        int back = run.IndexOf("scene loaded: SceneLobby2", onboarding + 1);
        Assert.True(lobby >= 0 && onboarding > lobby && back > onboarding, string.Join("\n", run.Log));
        // nothing of the first lobby stands over the onboarding (the profile's chat page asked its question)
        Assert.DoesNotContain(run.Log.Take(onboarding), l => l.StartsWith("popup: "));
        // the two genres chosen (fantasy, contemporary) are the account's preferences now
        Assert.Equal(new[] { (int)StoryFilter.newFilterFantasy, (int)StoryFilter.newFilterContemporary }, Account.Instance2.GetEndedStories());
        Assert.Equal(-1, run.IndexOf("scene loaded: SceneOnboarding", back + 1));
    }

    [Fact]
    public void LobbyShowsTheCatalogueAndAFilterKeepsItsStories()
    {
        using var run = new GameRun();
        List<string> tabs = null, carousel = null, shownNew = null, shownAll = null;
        PlayOnboarded((Action)(() =>
        {
            tabs = UnityEngine.Object.FindObjectsOfType<FilterItem>().Select(tab => tab.id.ToString()).ToList();
            carousel = UnityEngine.Object.FindObjectOfType<SceneLobbyManager2>().largeItemsParent.GetComponentsInChildren<ThumbnailItem>()
                .Select(card => card.index + (card.thumbnail.sprite != null ? " cover" : "")).ToList();
            shownNew = ShownRows();
        }), "tap SceneLobbyManager2.ActivateFilter filterAll", "wait 30", (Action)(() => shownAll = ShownRows()), "quit");
        Assert.Equal(new[] { "filterNew", "filterTopRated", "filterAll" }, tabs);
        Assert.Equal(new[] { "0 cover", "1 cover" }, carousel);
        // New keeps the story the catalogue marks new; All groups every story by release year, latest first, each counting its stories
        Assert.Equal(new[] { "New: 0" }, shownNew);
        Assert.Equal(new[] { "2021 | 1 story: 0", "2019 | 1 story: 1" }, shownAll);
    }

    [Fact]
    public void SettingsCloseAndAfterAnotherLanguageTheRestartedLobbyListsItsStoriesInIt()
    {
        using var run = new GameRun();
        List<string> shownFr = null, titlesFr = null;
        const string Close = "tap /CommonUserInterface/settingsPopup/closeButton";
        PlayOnboarded("tap SceneLobbyManager2.OnSettingsClick", "wait 30", Close, "wait 60", "show CommonUserInterface.settingsPopup",
            "tap SceneLobbyManager2.OnSettingsClick", "wait 30", "tap PopupSettingsManager.OnLanguageClick", Close, "wait 60",
            "tap GenericPopupManager.buttonPositive", "wait 400", (Action)(() => shownFr = ShownRows()),
            (Action)(() => titlesFr = UnityEngine.Object.FindObjectsOfType<ThumbnailItem>().Select(card => card.title.text).Distinct().ToList()), "quit");
        // the first close (nothing changed) asks nothing; the second, after the language changed, asks to restart, and the game restarts
        Assert.Contains("show CommonUserInterface.settingsPopup: hidden", run.Log);
        int restart = run.IndexOf("popup: importanttitle");
        Assert.True(restart > run.IndexOf("> tap PopupSettingsManager.OnLanguageClick") && run.Log[restart].Contains("needtorestartgeneric"), string.Join("\n", run.Log));
        Assert.True(run.IndexOf("scene loaded: SceneRestart", restart) > 0 && run.IndexOf("scene loaded: SceneLobby2", restart) > 0);
        Assert.Equal(LanguageCode.fr, LanguageManager.Instance.GetSelectedLanguage());
        Assert.Equal(new[] { "Nouveautés: 0" }, shownFr);
        Assert.Equal(new[] { "Anthologie exemple", "Ville de nuit" }, titlesFr);
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void SearchBarRanksTheStoriesBestMatchFirst()
    {
        using var run = new GameRun();
        List<string> found = null, none = null;
        PlayOnboarded("tap SceneLobbyManager2.OnSearchButtonClick",
            "type LobbySearchBar.inputField dragon city", "wait 200", (Action)(() => found = ShownRows()),
            "type LobbySearchBar.inputField xylophone", "wait 200", (Action)(() => none = ShownRows()), "quit");
        // story 1 holds both words, story 0 only "dragon": it follows among the other stories
        Assert.Equal(new[] { "Results for dragon city | 1 story: 1", "More stories | 1 story: 0" }, found);
        // no match: the code shows the other stories under its nothing-found cover
        Assert.Equal(new[] { "Nothing found for xylophone | 2 other stories: 0,1" }, none);
    }

    [Fact]
    public void StoryCardOpensItsFocusCardAndPlayStartsTheChapter()
    {
        using var run = new GameRun();
        // story 1's card in the carousel: 1 of its 11 chapters out, so its card shows the count tag; then
        // story 0's card in the New row's grid (after the carousel's two cards)
        PlayOnboarded("tap ThumbnailItem#2.OpenFocusPanelOnPointerUp", "wait 60", "show FocusItem.tagEpisodeCount", "key Escape", "wait 60",
            "tap ThumbnailItem#3.OpenFocusPanelOnPointerUp", "wait 60", "tap FocusItem.OnSaveSlotsClick", "wait 30",
            "show FocusItem.currentAnthologyIndex", "show FocusItem.tagEpisodeCountText",
            "show SaveSlotObject#1.slotText", "show SaveSlotObject#1.selectionButtonActive", "show SaveSlotObject#2.slotText",
            "show SaveSlotObject#2.selectionButtonActive", "show SaveSlotObject#3.slotText", "show SaveSlotObject#3.selectionButtonActive",
            "tap SceneLobbyManager2.OnPlayClick", "wait 300", "quit");
        Assert.Equal(new[] { "show FocusItem.tagEpisodeCount: shown", "show FocusItem.currentAnthologyIndex: 0", "show FocusItem.tagEpisodeCountText: \"1/1\"",
            "show SaveSlotObject#1.slotText: \"Empty slot\"", "show SaveSlotObject#1.selectionButtonActive: shown",
            "show SaveSlotObject#2.slotText: \"Empty slot\"", "show SaveSlotObject#2.selectionButtonActive: hidden",
            "show SaveSlotObject#3.slotText: \"Empty slot\"", "show SaveSlotObject#3.selectionButtonActive: hidden" },
            run.Log.FindAll(l => l.StartsWith("show ")));
        // the server started the chapter: the lobby brings the story's splash, where the chapter goes on
        Assert.True(run.IndexOf("scene loaded: SceneStory0Splash", run.IndexOf("> tap SceneLobbyManager2.OnPlayClick")) > 0);
    }

    [Fact]
    public void AStoryMarkedFavouriteShowsSoWhenItsFocusCardOpensAgain()
    {
        using var run = new GameRun();
        PlayOnboarded("tap ThumbnailItem#3.OpenFocusPanelOnPointerUp", "wait 60", "tap FocusItem.EnableFavorite", "wait 30", "key Escape", "wait 60",
            "tap ThumbnailItem#3.OpenFocusPanelOnPointerUp", "wait 60", "show FocusItem.favoritesActive", "quit");
        Assert.Contains("show FocusItem.favoritesActive: shown", run.Log);
    }
}
