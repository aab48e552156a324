// Rankings among the server's players: the profile's hall of fame, avatar collections on a second device,
// the avatar screen's "top" panel and the lobby's most-popular tab, played from the start; other players of the server
// are other devices on the same server folder, or players an operator writes into it.
using System;
using System.IO;
using System.Linq;
using System.Text;
using SimpleJSON;
using Xunit;

public class SocialTests
{
    static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    /// <summary>Another player's data on the server, as an operator writes it.</summary>
    static void SetPlayer(GameRun run, string player, string json)
    {
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(Path.Combine(run.DataDir, "server", player + ".json"), json);
    }

    /// <summary>A second device: its own data folder on the first device's server.</summary>
    static GameRun SecondDevice(GameRun first)
    {
        var second = new GameRun();
        Directory.CreateSymbolicLink(Path.Combine(second.DataDir, "server"), Path.Combine(first.DataDir, "server"));
        return second;
    }

    /// <summary>The lobby's settings, a user name and password typed (a second device then restarts on that account).</summary>
    static string[] SignIn(bool restart) => new[] { "tap SceneLobbyManager2.OnSettingsClick", "tap PopupSettingsManager.OnUserpassSignInClick", "wait 30",
        "type PopupUsernameInput.textInput reader-ann-4411", "tap PopupUsernameInput.OnEndEdit", "wait 30",
        "type PopupPasswordInput.textInput rose-garden-2207", "tap PopupPasswordInput.OnEndEdit", "wait 30" }
        .Concat(restart ? new[] { "tap GenericPopupManager.buttonPositive", "wait 600" } : new string[0]).ToArray();

    const string AvatarScreen = "tap ThumbnailItem#3.OpenFocusPanelOnPointerUp";

    [Fact]
    public void TheHallOfFameListsThePublicProfilesOfTheServersPlayersEarliestFirst()
    {
        using var run = new GameRun();
        // two other players: one whose profile went up before the player's, one marked off
        SetPlayer(run, "bob", "{\"prof\":{\"nick\":\"" + Base64("Bob") + "\"},\"acd\":\"2020-01-01T00:00:00Z\"}");
        SetPlayer(run, "eve", "{\"prof\":{\"nick\":\"" + Base64("Eve") + "\",\"off\":1},\"acd\":\"2019-01-01T00:00:00Z\"}");
        // a chapter read, the profile named and closed (it goes up), then opened again and its hall of fame (after its tip)
        run.Play(StoryTests.ToChapter(ProfileTests.Chapter).Concat(new[] { "tap SceneLobbyManager2.OnPublicProfileClick", "wait 60",
            "tap GenericPopupManager.buttonPositive", "wait 60", "tap ProfileItem2.OnPublicProfileNicknameEdit", "wait 20",
            "type PopupProfileNicknameInput.textInput Alice", "tap PopupProfileNicknameInput.OnEndEdit", "wait 20", "tap ProfileItem2.CloseFocus", "wait 30",
            "tap SceneLobbyManager2.OnPublicProfileClick", "wait 60", "tap GenericPopupManager.Hide", "wait 30", "tap ProfileItem2.OnHallOfFameClick", "wait 30",
            "tap GenericPopupManager.buttonPositive", "wait 60", "show ContentHallOfFameItem#1", "show ContentHallOfFameItem#2", "show ContentHallOfFameItem#3",
            "tap ContentHallOfFameItem#1.profileButton", "wait 120", "show /SceneLobbyManager2/profileFade2/profileItem2/avatarHeader/nickNameText", "quit" }));

        string[] rows = run.Log.Where(l => l.StartsWith("show ContentHallOfFameItem")).ToArray();
        Assert.StartsWith("show ContentHallOfFameItem#1: shown | 1 | Bob |", rows[0]);
        Assert.StartsWith("show ContentHallOfFameItem#2: shown | 2 | Alice |", rows[1]);
        Assert.Contains(run.Log, l => l.StartsWith("error:") && l.Contains("no active ContentHallOfFameItem #3"));
        // the first row opens that player's profile
        Assert.Contains("show /SceneLobbyManager2/profileFade2/profileItem2/avatarHeader/nickNameText: shown | Bob", run.Log);
    }

    [Fact]
    public void ACollectionNamedOnOneDeviceAppearsOnTheAccountsSecondDeviceAndIsNotSentAgain()
    {
        // device 1: a new player with a pass (the server's, brought by the sync as the game comes back), the avatar screen's
        // collections panel: the look added to a new collection named Outfit (after the tutorials), applied; then the name linked
        using var first = new GameRun();
        first.Play(LobbyTests.Steps(StoryTests.Onboarding.Cast<object>().Append((Action)(() =>
            WheelTests.SetServerData(first, "passes", JSON.Parse("{\"0\":" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 86400000L) + "}"))))
            .Concat(new[] { "pause", "resume 30", "wait 60", AvatarScreen, "wait 60", "tap SceneLobbyManager2.OnAvatarClick",
            "wait 300", "tap SceneAvatarManager.ShowAvatarCollectionsInterface", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 10",
            "tap SceneAvatarManager.AddAllToAvatarCollection", "tap GenericPopupManager.buttonPositive", "type PopupAvatarCollectionsInput.inputField Outfit",
            "tap PopupAvatarCollectionsInput.OnEndEdit", "wait 20", "tap SceneAvatarManager.ApplyChanges", "wait 300" }).Concat(SignIn(false)).ToArray()));
        // the names the server kept are no longer pending, so the next save sends only new ones
        Assert.Empty(Account.Instance2.PendingNames);

        // device 2: signed in to the account, its avatar screen's collections panel and list
        using GameRun second = SecondDevice(first);
        second.Play(StoryTests.Onboarding.Concat(SignIn(true)).Concat(new[] { AvatarScreen, "wait 60", "tap SceneLobbyManager2.OnAvatarClick", "wait 300",
            "tap SceneAvatarManager.ShowAvatarCollectionsInterface", "wait 60", "tap SceneAvatarManager.OpenAvatarCollectionsManagementPopup", "wait 30",
            "show CommonUserInterface.avatarCollectionsItem", "quit" }));
        Assert.Contains("| Outfit |", second.Log.Single(l => l.StartsWith("show CommonUserInterface.avatarCollectionsItem")));
    }

    [Fact]
    public void TheAvatarScreenShowsTheShareOfPlayersWithAtLeastTheAvatarsParts()
    {
        // device 1: a chapter read (the account's save goes up) and the name linked; an operator gives the account's save a part
        // of anthology 0, and another player of the server has none
        using var first = new GameRun();
        first.Play(StoryTests.ToChapter(ProfileTests.Chapter).Concat(SignIn(false)).Append("quit"));
        JSONObject stored = WheelTests.ServerData(first);
        JSONNode anthology = stored["sd"]["ans"].Children.First(a => (string)a["ind"] == "0");
        anthology["acomp"] = JSON.Parse("[\"clothes2\"]");
        anthology["apks"] = JSON.Parse("[0]");
        WheelTests.SetServerData(first, "sd", stored["sd"]);
        SetPlayer(first, "bob", "{\"aec\":{\"0\":0}}");

        // device 2, signed in to the account: the avatar screen of anthology 0 (one part, bob none: the top half)
        using GameRun second = SecondDevice(first);
        second.Play(StoryTests.Onboarding.Concat(SignIn(true)).Concat(new[] { AvatarScreen, "wait 60", "tap SceneLobbyManager2.OnAvatarClick", "wait 300",
            "show SocialStatsAvatarManager", "quit" }));
        Assert.Contains("show SocialStatsAvatarManager: shown | 50%", second.Log);
        Assert.Equal(1, WheelTests.ServerData(second)["aec"]["0"].AsInt);
    }

    [Fact]
    public void TheMostPopularTabListsTheStoriesByThePlayersWhoStartedThem()
    {
        using var run = new GameRun();
        // two other players started story 1's chapter; the player reads story 0's (free) chapter
        SetPlayer(run, "bob", "{\"StartedChapters\":{\"sc\":[\"s1c0\"]}}");
        SetPlayer(run, "eve", "{\"StartedChapters\":{\"sc\":[\"s1c0\"]}}");
        run.Play(StoryTests.ToChapter(ProfileTests.Chapter).Concat(new[] { "tap SceneLobbyManager2.ActivateFilter filterMostPopular", "wait 30",
            "show ThumbnailItem#3.title", "show ThumbnailItem#4.title", "quit" }));
        Assert.Equal(new[] { "show ThumbnailItem#3.title: \"Night City\"", "show ThumbnailItem#4.title: \"Sample Anthology\"" },
            run.Log.Where(l => l.StartsWith("show ThumbnailItem")));
    }
}
