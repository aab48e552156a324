// The avatar scene: the sample anthology's wardrobe (pack assetbundleanthology0avatar and its
// parts in assetbundleavatarpack0, which the anthology header lists), opened from the lobby's avatar
// button on the anthology's card.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AvatarTests
{
    static void Until(GameRun run, Func<bool> done, int frames = 900)
    {
        for (int i = 0; i < frames && !done(); i += 10) EngineHost.Steps(10);
        Assert.True(done(), string.Join("\n", run.Log.TakeLast(30)));
    }

    /// <summary>The game from the start to the lobby (onboarding first for a new player), then anthology 0's card and its avatar button.</summary>
    static SceneAvatarManager OpenAvatarScreen(GameRun run, bool restart = false)
    {
        // a new player (the account object outlives a test run), or the same one again
        if (restart) run.Restart("wait 300"); else { Account.Instance2.ResetAll(); run.Play("wait 300"); }
        if (UnityEngine.Object.FindObjectOfType<SceneOnboardingManager>() != null)
        {
            Player.Execute("tap SceneOnboardingManager.OnGenreClick 1");
            Player.Execute("tap SceneOnboardingManager.OnStep3Continue");
            EngineHost.Steps(30);
            Player.Execute("tap GenericPopupManager.buttonPositive");
        }
        Until(run, () => UnityEngine.Object.FindObjectsOfType<ThumbnailItem>().Any(t => t.index == 0));
        UnityEngine.Object.FindObjectsOfType<ThumbnailItem>().First(t => t.index == 0).OpenFocusPanelOnPointerUp();
        Player.Execute("tap SceneLobbyManager2.OnAvatarClick");
        Until(run, () => AssetsManager.Instance2.GetSceneAvatarManager(0)?.characterPivot.GetComponentInChildren<PlayerCharacterManager>() != null);
        return AssetsManager.Instance2.GetSceneAvatarManager(0);
    }

    /// <summary>The sprites of the character the screen shows (the last one built): body, hair, clothes, face, trinket.</summary>
    static string Character(SceneAvatarManager avatar)
    {
        PlayerCharacterManager c = avatar.characterPivot.GetComponentsInChildren<PlayerCharacterManager>().Last();
        return string.Join(" ", new[] { c.bodyImage, c.hairImage, c.clothesImage, c.faceImageCur, c.trinketImage }.Select(i => i.sprite?.name));
    }

    [Fact]
    public void TheAvatarScreenDressesTheCharacterAndKeepsTheChosenPartsAfterARestart()
    {
        using var run = new GameRun();
        SceneAvatarManager avatar = OpenAvatarScreen(run);
        Assert.Equal(UiScreenId.screenAvatar, ScreenStack.PeekScreen());
        Assert.Equal("body0Sprite hair0Sprite clothes0Sprite face0Sprite trinket0Sprite", Character(avatar));

        // the hair tab, the next hair; the face tab, the next face; then apply, which goes back to the lobby
        foreach (string line in new[] { "tap SceneAvatarManager.OnFilterHairClick", "tap SceneAvatarManager.NextAssetOfComponentType", "wait 20",
            "tap SceneAvatarManager.OnFilterFaceClick", "tap SceneAvatarManager.NextAssetOfComponentType", "wait 20" })
            Player.Execute(line);
        Assert.Equal("body0Sprite hair1Sprite clothes0Sprite face1Sprite trinket0Sprite", Character(avatar));
        Player.Execute("tap SceneAvatarManager.ApplyChanges");
        Until(run, () => ScreenStack.PeekScreen() == UiScreenId.screenLobby);

        avatar = OpenAvatarScreen(run, restart: true);
        Assert.Equal("body0Sprite hair1Sprite clothes0Sprite face1Sprite trinket0Sprite", Character(avatar));
    }

    [Fact]
    public void Story1sAvatarScreenDressesItsCharacterFromItsAnthologysPack()
    {
        using var run = new GameRun();
        string dressed = null;
        run.Play(LobbyTests.Steps(StoryTests.Onboarding.Concat(LoungeTests.Card).Concat(new object[] { "tap SceneLobbyManager2.OnAvatarClick", "wait 300",
            "show SceneAvatarManager.filterClothesCountText", (Action)(() => dressed = Character(UnityEngine.Object.FindObjectOfType<SceneAvatarManager>())), "quit" }).ToArray()));
        Assert.Contains("show SceneAvatarManager.filterClothesCountText: \"2\"", run.Log);
        Assert.Equal("body0Sprite hair0Sprite clothes0Sprite face0Sprite trinket0Sprite", dressed);
    }

    [Fact]
    public void AfterStory0sChapterTheLobbysAvatarScreenHasThePartsOfItsPack()
    {
        using var run = new GameRun();
        // story 0's splash fetched the avatar pack from the story's own folder (Anthology1), which the lobby's avatar screen then takes
        run.Play(StoryTests.ToChapter(ProfileTests.Chapter).Concat(new[] { StoryTests.Play[0], StoryTests.Play[1],
            "tap SceneLobbyManager2.OnAvatarClick", "wait 300", "show SceneAvatarManager", "quit" }));
        Assert.StartsWith("show SceneAvatarManager: shown | 2 | 2 | 2 |", run.Log.Single(l => l.StartsWith("show SceneAvatarManager")));
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void APartThePlayerDoesNotOwnIsLeftOutOfTheWardrobeUntilOwned()
    {
        using var run = new GameRun();
        SceneAvatarManager avatar = OpenAvatarScreen(run);
        // clothes0, clothes1 and clothes2 are in the pack; clothes2 is shown only to players who own it
        Assert.Equal("2", avatar.filterClothesCountText.text);
        Player.Execute("tap SceneAvatarManager.OnFilterClothesClick");
        string Next()
        {
            Player.Execute("tap SceneAvatarManager.NextAssetOfComponentType");
            EngineHost.Steps(20);
            return Character(avatar).Split(' ')[2];
        }
        Assert.Equal(new[] { "clothes1Sprite", "clothes0Sprite" }, new[] { Next(), Next() });

        Account.Instance2.FindAnthologyEntry(0).AddNameWithWeight("clothes2", 0);
        Assert.Equal(new[] { "clothes1Sprite", "clothes2Sprite", "clothes0Sprite" }, new[] { Next(), Next(), Next() });
    }

    [Fact]
    public void TheCollectionsListOpensFromTheAvatarScreenWithItsEntryRowAndCloses()
    {
        using var run = new GameRun();
        const string Shown = "show CommonUserInterface.avatarCollectionsItem";
        run.Play(SyncTests.Lines(SyncTests.ToLobby(), "tap ThumbnailItem.OpenFocusPanelOnPointerUp", "tap SceneLobbyManager2.OnAvatarClick", "wait 300",
            "tap SceneAvatarManager.OpenAvatarCollectionsManagementPopup", "wait 30", Shown, "tap GenericPopupManager.buttonPositive",
            "tap AvatarCollectionsItem.OnCloseClick", "wait 30", Shown));
        var seen = run.Log.Skip(run.IndexOf("> tap SceneAvatarManager.OpenAvatarCollectionsManagementPopup")).ToList();
        // the list's first row is the look the player wears (no collection), on a page of its own
        Assert.Equal(new[] { Shown + ": shown | avatarcollectionsentrytitle_not_found", Shown + ": hidden" },
            seen.Where(l => l.StartsWith("show")).Select(l => string.Join(" | ", l.Split(" | ").Take(2))));
        Assert.Contains(" | 1/1", seen.First(l => l.StartsWith("show")));
        Assert.DoesNotContain(seen, l => l.StartsWith("Exception"));
    }

    static GenericPopupManager Popup() => LobbyTests.ShownPopup();

    [Fact]
    public void ACollectionOfTheLookIsChosenItsNotificationDismissedAndTheFilterCountsFollowIt()
    {
        using var run = new GameRun();
        SceneAvatarManager avatar = OpenAvatarScreen(run);
        Assert.Equal(new[] { "2", "2", "2", "1" }, new[] { avatar.filterFaceCountText.text, avatar.filterHairCountText.text, avatar.filterClothesCountText.text, avatar.filterTrinketsCountText.text });

        // collections are a game-pass feature: without one, adding the look offers the pass
        Player.Execute("tap SceneAvatarManager.AddAllToAvatarCollection");
        Assert.Contains("avatarcollectionssubrequired1", Popup().textBody.text);
        Player.Execute("tap GenericPopupManager.buttonNegative");

        // the player has a game pass (the server's pass table, brought by the next sync)
        WheelTests.SetServerData(run, "passes", SimpleJSON.JSON.Parse("{\"0\":" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 86400000L) + "}"));
        BackendOperationsManager.Instance2.RequestBasicSync("", "", false);
        EngineHost.Steps(5);
        // the collections panel, then the whole look added to a new collection named "Outfit" (after the tutorial's question)
        foreach (string line in new[] { "tap SceneAvatarManager.ShowAvatarCollectionsInterface", "tap SceneAvatarManager.AddAllToAvatarCollection" })
            Player.Execute(line);
        Player.Execute("tap GenericPopupManager.buttonPositive");
        foreach (string line in new[] { "type PopupAvatarCollectionsInput.inputField Outfit", "tap PopupAvatarCollectionsInput.OnEndEdit", "wait 20" })
            Player.Execute(line);
        Assert.Equal("Outfit", avatar.GetAvatarCollectionsForCurrentWardrobe().Single().Tag);
        Assert.False(CommonUserInterface.Instance.avatarCollectionsInput.gameObject.activeInHierarchy);
        Assert.True(avatar.avatarCollectionsNotificationAdd.gameObject.activeInHierarchy);

        // the add notification's "select" chooses the collection (after the tutorial's question): the counts are its parts
        Player.Execute("tap SceneAvatarManager.OnAvatarCollectionsNotificationSelectFilterClick");
        Popup().buttonPositive.onClick.Invoke();
        EngineHost.Steps(10);
        Assert.Equal("Outfit", avatar.GetSelectedAvatarCollectionFilter().Tag);
        Assert.Equal("Outfit", avatar.avatarCollectionsSelectedFilterTitle.text);
        Assert.Equal(new[] { "1", "1", "1", "" }, new[] { avatar.filterFaceCountText.text, avatar.filterHairCountText.text, avatar.filterClothesCountText.text, avatar.filterTrinketsCountText.text });

        // a tap on the notification dismisses it; the collection stays chosen
        Assert.True(avatar.avatarCollectionsNotificationSelected.gameObject.activeInHierarchy);
        avatar.avatarCollectionsNotificationSelected.GetComponent<AvatarCollectionsNotificationDismissOnClick>().OnPointerClick(null);
        EngineHost.Steps(40);
        Assert.False(avatar.avatarCollectionsNotificationSelected.gameObject.activeInHierarchy);
        Assert.Equal("Outfit", avatar.GetSelectedAvatarCollectionFilter().Tag);
    }

    [Fact]
    public void TheAvatarScreensHeaderOpensTheSettingsWhileItIsShown()
    {
        using var run = new GameRun();
        OpenAvatarScreen(run);
        // the header shows as the screen opens: its settings button opens the settings
        foreach (string line in new[] { "wait 70", "tap StoryInterfaceHeaderManager.OnSettingsClick", "wait 30" })
            Player.Execute(line);
        Assert.True(CommonUserInterface.Instance.settingsPopup.gameObject.activeInHierarchy);
        // once the header has faded out, the button does nothing until it shows again
        foreach (string line in new[] { "tap PopupSettingsManager.Hide", "wait 500", "tap StoryInterfaceHeaderManager.OnSettingsClick", "wait 30" })
            Player.Execute(line);
        Assert.False(CommonUserInterface.Instance.settingsPopup.gameObject.activeInHierarchy);
    }
}
