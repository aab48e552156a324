// The profile part's jobs from the start: the public profile, friends, daily rewards, the rewards
// panel with the live events, and the settings. The server stand-in keeps each player's data in
// GAME_DATA_DIR/server/<player>.json (the player without a sign-in is "player").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SimpleJSON;
using UnityEngine;
using Xunit;

public partial class ProfileTests
{
    static void Tap(string target) => Player.Execute("tap " + target);

    /// <summary>What the player's show line prints of the target (one value per line, a list's items each).</summary>
    static List<string> Show(GameRun run, string target)
    {
        int from = run.Log.Count;
        Player.Execute("show " + target);
        return run.Log.Skip(from).Where(l => l.StartsWith("show ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToList();
    }

    const string Profile = "/SceneLobbyManager2/profileFade2/profileItem2";
    const string Rewards = "/SceneLobbyManager2/rewardFade/rewardItem";
    const string FriendRow = Profile + "/contentFriendsPage/contentFriendsTransform/friendItem(Clone)";

    static string ServerFile(GameRun run, string player) => Path.Combine(run.DataDir, "server", player + ".json");

    static JSONObject Server(GameRun run, string player = "player") =>
        File.Exists(ServerFile(run, player)) ? (JSONObject)JSON.Parse(File.ReadAllText(ServerFile(run, player))) : new JSONObject();

    static void SetServer(GameRun run, JSONObject data, string player = "player")
    {
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(ServerFile(run, player), data.ToString());
    }

    static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    static string Me => com.shephertz.app42.paas.sdk.csharp.App42API.GetLoggedInUser();

    /// <summary>
    /// Starts the game as a new player, through the onboarding to the lobby (with read, on through the
    /// sample story's first chapter from the lobby's Play and back to the lobby: the public profile needs
    /// a finished chapter), and starts it again; what the server keeps for the player (known after the
    /// first start) can be set before the second.
    /// </summary>
    static void StartInTheLobby(GameRun run, Action<JSONObject> onServer = null, bool read = false)
    {
        run.Play(read ? StoryTests.ToChapter(Chapter) : new[] { "wait 300", "tap SceneOnboardingManager.OnGenreClick 1",
            "tap SceneOnboardingManager.OnStep3Continue", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 300" });
        if (onServer != null)
        {
            JSONObject data = Server(run, Me);
            onServer(data);
            SetServer(run, data, Me);
        }
        run.Restart("wait 200");
    }

    const string Next = "tap SceneStoryManager.OnScreenTap";
    const string Choice = "tap /SceneStoryManager/playerCharacterPivot/dialogPlayerCharacterPrefab(Clone)/choicesPivot/";

    /// <summary>The sample chapter read to its end with free choices (wave, the flower, the charm), then the reward scene's continue.</summary>
    internal static readonly string[] Chapter = { Next, Next, Next, Next, Choice + "choiceStandardPrefab(Clone)#1", Next, Next,
        Choice + "choiceStandardPrefab(Clone)", Next, Choice + "choiceStat0Prefab(Clone)", Next, "wait 300", "tap SceneRewardManager.OnContinueClick", "wait 600" };

    /// <summary>The profile button; the first time, the profile is explained first and the explainer's continue button opens it.</summary>
    static ProfileItem2 OpenProfile()
    {
        LobbyTests.Do("tap SceneLobbyManager2.OnPublicProfileClick", "wait 60");
        if (!ProfileItem2.profileWindowActive) LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 60");
        return UnityEngine.Object.FindObjectOfType<SceneLobbyManager2>().profileItem2.GetComponent<ProfileItem2>();
    }

    static void TypeNickname(string text)
    {
        Tap("ProfileItem2.OnPublicProfileNicknameEdit");
        EngineHost.Steps(20);
        Player.Execute("type PopupProfileNicknameInput.textInput " + text);
        Tap("PopupProfileNicknameInput.OnEndEdit");
        EngineHost.Steps(20);
    }

    [Fact]
    public void PublicProfileOpensWithTheAccountsNameAndKeepsTheTextsTyped()
    {
        using var run = new GameRun();
        // the name the account has on the server
        StartInTheLobby(run, data =>
        {
            data["prof"]["nick"] = Base64("Rose");
            data["prof"]["credo"] = Base64("Read every night");
            // no timed save of the profile on this start: what is sent is what was edited
            data["GeneralBalance"] = JSON.Parse("{\"generalBalance\":[{\"id\":\"spppi\",\"v\":3600}]}");
        }, read: true);

        OpenProfile();
        Assert.StartsWith("shown", Show(run, "/SceneLobbyManager2/profileFade2").Single());
        Assert.Equal("shown | Rose", Show(run, Profile + "/avatarHeader/nickNameText").Single());
        Assert.Equal("\"Read every night\"", Show(run, "ProfileItem2.credoText").Single());

        // a new name and credo: their popups close, and both go to the server and stay for the next start
        TypeNickname("Alice");
        Assert.Equal("shown | Alice", Show(run, Profile + "/avatarHeader/nickNameText").Single());
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/popupProfileNicknameInput").Single());
        LobbyTests.Do("tap ProfileItem2.OnPublicProfileCredoEdit", "wait 20", "type PopupProfileCredoInput.textInput Read every day",
            "tap PopupProfileCredoInput.OnEndEdit", "wait 20");
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/popupProfileCredoInput").Single());
        // the own profile shown again keeps the edits for the save at close
        LobbyTests.Do("tap ProfileItem2.OnProfileClick", "wait 30");
        // the back key closes the profile (and does not ask to quit)
        int back = run.Log.Count;
        LobbyTests.Do("key Escape", "wait 30");
        Assert.Equal("hidden", Show(run, "/SceneLobbyManager2/profileFade2").Single());
        Assert.DoesNotContain(run.Log.Skip(back), l => l.StartsWith("popup: "));
        JSONNode sent = Server(run, Me)["prof"];
        Assert.Equal(Base64("Alice"), (string)sent["nick"]);
        Assert.Equal(0, sent["off"].AsInt);
        SetServerValue(run, "GeneralBalance", new JSONObject());
        SyncTests.NewProcess();
        run.Restart("wait 200");
        OpenProfile();
        Assert.Equal("shown | Alice", Show(run, Profile + "/avatarHeader/nickNameText").Single());
        Assert.Equal("\"Read every day\"", Show(run, "ProfileItem2.credoText").Single());
        LobbyTests.Do("tap ProfileItem2.CloseFocus", "wait 30");

        // an offensive name is kept, but the profile goes up marked off, so others are not shown it
        OpenProfile();
        TypeNickname("you idiot");
        LobbyTests.Do("tap ProfileItem2.CloseFocus", "wait 30");
        Assert.Equal(1, Server(run, Me)["prof"]["off"].AsInt);

        // an empty one clears the name: the header asks for one
        OpenProfile();
        TypeNickname("");
        Assert.Equal("shown | <" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">", Show(run, Profile + "/avatarHeader/nickNameText").Single());
        LobbyTests.Do("tap ProfileItem2.CloseFocus", "wait 30");
        Assert.Equal("", (string)Server(run, Me)["prof"]["nick"]);
    }

    /// <summary>Opens the theme picker (its first preview part downloads) and taps the row of a theme (the last
    /// listed: the page lists its rows anew each time it opens), then goes back.</summary>
    static void ChooseTheme(GameRun run, int theme)
    {
        LobbyTests.Do("tap ProfileItem2.OnProfileThemesButtonClick", "wait 120");
        int row = 0;
        for (int n = 1; Show(run, "ContentProfileThemeItem#" + n + ".themeIndex") is var seen && seen.Count == 1; n++)
            if (seen[0] == theme.ToString()) row = n;
        LobbyTests.Do("tap ContentProfileThemeItem#" + row + ".OnApplyClick", "wait 120", "tap ProfileItem2.OnProfileThemesPageBack", "wait 10");
    }

    [Fact]
    public void ChosenThemeIsAppliedAndCountsAgainstTheMonthlyQuota()
    {
        using var run = new GameRun();
        StartInTheLobby(run, read: true);
        ProfileItem2 profile = OpenProfile();
        // the month's free change, confirmed: the theme downloaded is on the window and kept
        ChooseTheme(run, 0);
        Tap("GenericPopupManager.buttonPositive");
        EngineHost.Steps(30);
        Assert.Equal(0, profile.GetAppliedPublicProfileTheme().index);
        Assert.Equal(0, Account.Instance2.Profile.GetPublicThemeIndex(ThemeVariant.dark));
        Assert.Equal(0, PublicProfileThemeQuota.RemainingFreeChanges());
        Tap("ProfileItem2.CloseFocus");
        EngineHost.Steps(30);
        Assert.Equal("0", Server(run, Me)["prof"]["pptd"].Value);
        Assert.Equal(0, Account.Instance2.DailyRewardCount);

        // back to the classic theme is free; with none left, the theme again is refused with the time to
        // the reset, and yes goes to the pass offer
        OpenProfile();
        Tap("GenericPopupManager.Hide"); // the profile's tip shown on the second visit
        ChooseTheme(run, -1);
        Assert.Equal(-1, Account.Instance2.Profile.GetPublicThemeIndex(ThemeVariant.dark));
        ChooseTheme(run, 0);
        Assert.Contains(LocalizationManager2.Instance.GetLocalizedText("profilethemenochangesbody"), CommonUserInterface.Instance.genericPopupTwoButtons.textBody.text);
        Tap("GenericPopupManager.buttonPositive");
        EngineHost.Steps(60);
        Assert.False(ProfileItem2.profileWindowActive);
        Assert.Null(profile.GetAppliedPublicProfileTheme());
        Assert.Equal(-1, Account.Instance2.Profile.GetPublicThemeIndex(ThemeVariant.dark));
        Assert.Equal(1, Account.Instance2.StoryProgress);
    }

    [Fact]
    public void FriendsProfileMessageAndGiftGoToTheFriend()
    {
        using var run = new GameRun();
        StartInTheLobby(run, data =>
        {
            data["frds"] = JSON.Parse("[\"bob\"]");
            var bob = new JSONObject();
            bob["prof"]["nick"] = Base64("Bob");
            bob["duid"] = "u-bob";
            bob["frds"] = JSON.Parse("[\"" + Me + "\"]");
            SetServer(run, bob, "bob");
        }, read: true);
        OpenProfile();
        // the friends tab opens the friends page, where the friend's row opens the friend's options
        LobbyTests.Do("tap " + Profile + "/friends", "wait 30", "tap " + FriendRow + "/showFriendRequestOptionsButton", "wait 30");
        Assert.Equal("\"Bob\"", Show(run, "FriendsPopupManager.friendTitleText").Single());

        // the free diamond gift, confirmed
        LobbyTests.Do("tap FriendsPopupManager.OnSendSimple", "wait 10", "tap GenericPopupManager.buttonPositive", "wait 30");
        Assert.Equal(1, Server(run, "bob")["inbox"][0]["gft"]["h"].AsInt);
        LobbyTests.Do("tap GenericPopupManager.Hide", "wait 30");

        // a letter: the history with the friend opens, the letter typed is confirmed and sent
        LobbyTests.Do("tap " + FriendRow + "/showFriendRequestOptionsButton", "wait 30", "tap FriendsPopupManager.OnSendMessage", "wait 30",
            "tap ProfileItem2.OnFriendsMessageHistorySendMessageClick", "wait 30",
            "type PopupProfileMessageInput.textInput See you soon", "tap PopupProfileMessageInput.OnEndEdit", "wait 30",
            "tap GenericPopupManager.buttonPositive", "wait 30");
        Assert.Equal(Base64("See you soon"), (string)Server(run, "bob")["inbox"][1]["msg64"]);

        // the friend's own profile
        LobbyTests.Do("tap " + FriendRow + "/openCustomProfileButton", "wait 60");
        Assert.Equal("shown | Bob", Show(run, Profile + "/avatarHeader/nickNameText").Single());
    }

    [Fact]
    public void AFriendsProfileAndAHallOfFamePlayersGoBackToTheirPageByTheFooterAndTheBackKey()
    {
        using var run = new GameRun();
        // friends with bob, whose profile is up on the server (in the hall of fame)
        StartInTheLobby(run, data =>
        {
            data["frds"] = JSON.Parse("[\"bob\"]");
            var bob = new JSONObject();
            bob["prof"]["nick"] = Base64("Bob");
            bob["frds"] = JSON.Parse("[\"" + Me + "\"]");
            bob["acd"] = "2020-01-01T00:00:00Z";
            SetServer(run, bob, "bob");
        }, read: true);
        OpenProfile();
        // bob's profile from the hall of fame opened by its tab (after its tip), then from the friends page; each back by the
        // back key, then by its footer, to its page; the next back key to the own profile, and the one after closes it
        var ways = new[] { (new[] { "tap ProfileItem2.OnHallOfFameClick", "tap GenericPopupManager.buttonPositive" },
                "ContentHallOfFameItem#1.profileButton", "contentHallOfFamePage", "hallOfFameFooter"),
            (new[] { "tap " + Profile + "/friends" }, FriendRow + "/openCustomProfileButton", "contentFriendsPage", "friendFooter") };
        foreach (var (open, row, page, footer) in ways)
        {
            LobbyTests.Do(open.SelectMany(l => new[] { l, "wait 30" }).ToArray());
            foreach (string back in new[] { "key Escape", "tap " + Profile + "/" + footer + "/backButton" })
            {
                LobbyTests.Do("tap " + row, "wait 120");
                Assert.Equal("shown | Bob", Show(run, Profile + "/avatarHeader/nickNameText").Single());
                Assert.Equal("hidden", Show(run, Profile + "/" + page).Single());
                LobbyTests.Do(back, "wait 30");
                Assert.Matches("^shown .*Bob", Show(run, Profile + "/" + page).Single());
            }
            LobbyTests.Do("key Escape", "wait 30");
            Assert.Equal(new[] { "hidden", "shown" }, new[] { page, "closeButton" }.Select(o => Show(run, Profile + "/" + o).Single()));
        }
        LobbyTests.Do("key Escape", "wait 30");
        Assert.Equal("hidden", Show(run, "/SceneLobbyManager2/profileFade2").Single());
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ACardGiftsConfirmAnsweredNoSendsNothingAndLeavesTheFriendsPage()
    {
        using var run = new GameRun();
        // friends with bob on the server; the player holds one gift copy of the card, as an operator sets it
        StartInTheLobby(run, data =>
        {
            data["frds"] = JSON.Parse("[\"bob\"]");
            data["gftcds"] = JSON.Parse("[0]");
            var bob = new JSONObject();
            bob["prof"]["nick"] = Base64("Bob");
            bob["frds"] = JSON.Parse("[\"" + Me + "\"]");
            SetServer(run, bob, "bob");
        }, read: true);
        OpenProfile();
        string options = "tap " + FriendRow + "/showFriendRequestOptionsButton";
        LobbyTests.Do("tap " + Profile + "/friends", "wait 30", options, "wait 30", "tap FriendsPopupManager.OnSendPrem", "wait 60",
            "tap PopupCardOptions.sendGift", "wait 30", "tap GenericPopupManager.buttonNegative", "wait 30");
        // no: nothing sent, the copy kept, back on the friends page, whose friend's options open again
        Assert.Equal("[0]", Server(run, Me)["gftcds"].ToString());
        Assert.Equal(0, Server(run, "bob")["inbox"].Count);
        Assert.StartsWith("shown | Bob", Show(run, Profile + "/contentFriendsPage").Single());
        LobbyTests.Do(options, "wait 30");
        Assert.Equal("\"Bob\"", Show(run, "FriendsPopupManager.friendTitleText").Single());
    }

    [Fact]
    public void AFriendRequestFromAnotherPlayersProfileReachesThemAndIsAcceptedOnANewServer()
    {
        // device A: a new player who has read a chapter, named Alice on the server
        using var a = new GameRun();
        a.Play(StoryTests.ToChapter(Chapter));
        string alice = Me;
        JSONObject named = Server(a, alice);
        named["prof"]["nick"] = Base64("Alice");
        SetServer(a, named, alice);
        // device B, on the same server (no friends limit stored): the profile's shuffle shows Alice, whose header asks her friendship
        using var b = new GameRun();
        Directory.CreateSymbolicLink(Path.Combine(b.DataDir, "server"), Path.Combine(a.DataDir, "server"));
        StartInTheLobby(b, read: true);
        string bob = Me;
        OpenProfile();
        LobbyTests.Do("tap ProfileItem2.OnShuffleClick", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60");
        Assert.Equal("shown | Alice", Show(b, Profile + "/avatarHeader/nickNameText").Single());
        LobbyTests.Do("tap " + Profile + "/avatarHeader/addFriendButton", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60");
        Assert.Equal("[\"" + bob + "\"]", Server(b, alice)["freq"].ToString());
        Assert.Equal(LocalizationManager2.Instance.GetLocalizedText("socialrequestfriendconfirm"), LobbyTests.ShownPopup().textBody.text);
        Assert.Equal("hidden", Show(b, Profile + "/avatarHeader/addFriendButton").Single());

        // A again: the request is on the friends page and accepted, a friend of both
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", a.DataDir);
        SyncTests.NewProcess();
        a.Restart("wait 200");
        OpenProfile();
        LobbyTests.Do("tap " + Profile + "/friends", "wait 30",
            "tap " + Profile + "/contentFriendsPage/contentIncomingFriendsTransform/friendItem(Clone)/showFriendRequestOptionsButton", "wait 30",
            "tap FriendsPopupManager.OnAcceptFriend", "wait 60");
        Assert.Equal("[\"" + bob + "\"]", Server(a, alice)["frds"].ToString());
        Assert.Equal("[\"" + alice + "\"]", Server(a, bob)["frds"].ToString());
        Assert.StartsWith("shown | <profilenametitleshort> |", Show(a, Profile + "/contentFriendsPage/contentFriendsTransform").Single());
    }

    [Fact]
    public void EachProfilePageOpensFromItsTabWithItsRows()
    {
        using var run = new GameRun();
        // the server holds an achievement of the sample anthology for the player (a0id0 of a0id0 and a0id1), as an operator stores it
        StartInTheLobby(run, data => data["ach"] = JSON.Parse("[\"0001\"]"), read: true);
        OpenProfile();
        string Row(string list, string row, int n) => Show(run, Profile + "/" + list + "/" + row + "(Clone)#" + n).Single();
        // the main page: the achievement's row, and the refresh goes on to the credo
        Assert.Equal("shown", Row("anthologyAchievements", "anthologyAchievementItem", 1));
        Assert.Equal("a0id0", Show(run, "ContentAnthologyAchievementsItem.id").Single());
        Assert.StartsWith("shown | <", Show(run, Profile + "/credoText").Single());
        // the achievements' title: a cell for each, the one held with its picture, the other locked
        LobbyTests.Do("tap " + Profile + "/anthologyAchievementsTitle", "wait 30");
        Assert.StartsWith("shown", Show(run, Profile + "/contentAnthologyAchievementsPage").Single());
        Assert.Equal(new[] { "achieva0id0", "achievementlockeddark" },
            UnityEngine.Object.FindObjectsOfType<ContentAnthologyAchievementGridItem>().Select(cell => cell.imageThumb.sprite.name));
        LobbyTests.Do("tap ProfileItem2.CloseFocus", "wait 30", "tap SceneLobbyManager2.OnPublicProfileClick", "wait 60");
        // the header's avatar: the avatar page with the default avatar
        LobbyTests.Do("tap " + Profile + "/avatarHeader/avatarButton", "wait 30");
        Assert.StartsWith("shown", Show(run, Profile + "/contentAvatarPage").Single());
        Assert.Equal("shown", Row("contentAvatarPage/contentGridAvatarTransform", "gridItem", 1));
        // the stories' title: a row for each of the two stories; the wished cards' title: the sample card
        LobbyTests.Do("tap ProfileItem2.CloseFocus", "wait 30", "tap SceneLobbyManager2.OnPublicProfileClick", "wait 60",
            "tap " + Profile + "/titleFavoriteStories", "wait 30");
        Assert.StartsWith("shown", Show(run, Profile + "/contentStoriesPage").Single());
        Assert.Equal("shown", Row("contentStoriesTransform", "gridItem", 2));
        LobbyTests.Do("tap ProfileItem2.CloseFocus", "wait 30", "tap SceneLobbyManager2.OnPublicProfileClick", "wait 60",
            "tap " + Profile + "/titleWishedCards", "wait 30");
        Assert.StartsWith("shown", Show(run, Profile + "/contentWishedCardsPage").Single());
        Assert.Equal("shown", Row("contentWishedCardsPageTransform", "cardItem", 1));
        // the sample card's info, asked on the own profile, is put together without an error
        LobbyTests.Do("tap ProfileItem2.OnChallengeModePlayedBySelectedFriend 0", "wait 30");
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception") || l.StartsWith("error:"));
    }

    [Fact]
    public void ACutsceneSavedInAChapterWithTheStorysButtonIsARowOfTheCutscenesPage()
    {
        using var run = new GameRun();
        // the chapter offers the save at Anna's greeting: its button, the save explained the first time, the name typed; the chapter read on
        run.Play(StoryTests.ToChapter(Chapter.Take(2).Concat(new[] { "tap /SceneStoryManager/saveCutsceneButton", "tap GenericPopupManager.buttonPositive",
            "type PopupProfileSaveCutsceneInput.textInput The quiet lounge", "tap PopupProfileSaveCutsceneInput.OnEndEdit",
            "show /SceneStoryManager/saveCutsceneButton" }).Concat(Chapter.Skip(2)).ToArray()));
        Assert.Contains("show /SceneStoryManager/saveCutsceneButton: hidden", run.Log);
        OpenProfile();
        LobbyTests.Do("tap " + Profile + "/titleFavoriteCutscenes", "wait 30");
        // the story's anthology with its one cutscene, named as typed
        Assert.Equal("shown | 1 | Sample Anthology | 0 | : | \"The quiet lounge\"", Show(run, Profile + "/contentCutscenesTransform/cutsceneItem(Clone)").Single());
    }

    [Fact]
    public void AFriendsLetterAndCardGiftsReachThePlayerWhoReadsTheLetterAndCollectsTheGiftsOneAfterAnother()
    {
        // device A: a new player who has read a chapter
        using var a = new GameRun();
        a.Play(StoryTests.ToChapter(Chapter));
        string alice = Me;
        // device B, on the same server (its server folder is A's), friends with A (named Alice) on the server;
        // B holds one gift copy of the card, as an operator sets it
        using var b = new GameRun();
        Directory.CreateSymbolicLink(Path.Combine(b.DataDir, "server"), Path.Combine(a.DataDir, "server"));
        StartInTheLobby(b, data =>
        {
            data["frds"] = JSON.Parse("[\"" + alice + "\"]");
            data["gftcds"] = JSON.Parse("[0]");
            JSONObject other = Server(b, alice);
            other["frds"] = JSON.Parse("[\"" + Me + "\"]");
            other["prof"]["nick"] = Base64("Alice");
            SetServer(b, other, alice);
        }, read: true);
        string bob = Me;
        OpenProfile();
        // B's letter, then B's card with a letter (the card options' message, typed in the same input popup)
        // from the card options' send button: the copy is taken, and the options show the lock
        string options = "tap " + FriendRow + "/showFriendRequestOptionsButton";
        LobbyTests.Do("tap " + Profile + "/friends", "wait 30", options, "wait 30",
            "tap FriendsPopupManager.OnSendMessage", "wait 30", "tap ProfileItem2.OnFriendsMessageHistorySendMessageClick", "wait 30",
            "type PopupProfileMessageInput.textInput See you soon", "tap PopupProfileMessageInput.OnEndEdit", "wait 30",
            "tap GenericPopupManager.buttonPositive", "wait 60", "tap ProfileItem2.OnFriendsPageBackButtonClick", "wait 30",
            "tap " + Profile + "/friends", "wait 30", options, "wait 30",
            "tap FriendsPopupManager.OnSendPrem", "wait 60", "tap PopupCardOptions.OnButtonEditClick", "wait 30",
            "type PopupProfileMessageInput.textInput A card for you", "tap PopupProfileMessageInput.OnEndEdit", "wait 30",
            "tap PopupCardOptions.sendGift", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60", "tap GenericPopupManager.Hide", "wait 30",
            options, "wait 30", "tap FriendsPopupManager.OnSendPrem", "wait 60");
        Assert.Equal("shown", Show(b, "PopupCardOptions.lockZone").Single());
        Assert.Equal("[]", Server(b, bob)["gftcds"].ToString());
        // the profile again (its tip on the second visit)
        LobbyTests.Do("tap PopupCardOptions.OnCloseClick", "wait 30", "tap ProfileItem2.CloseFocus", "wait 30");
        OpenProfile();
        LobbyTests.Do("tap GenericPopupManager.Hide", "wait 30", "tap ProfileItem2.CloseFocus", "wait 30");

        // A again: the friends tab shows B's letter, which A reads
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", a.DataDir);
        SyncTests.NewProcess();
        a.Restart("wait 200");
        OpenProfile();
        LobbyTests.Do("tap " + Profile + "/friends", "wait 120");
        Assert.EndsWith("| See you soon", Show(a, "FriendsLetterPopupManager").Single());
        LobbyTests.Do("tap FriendsLetterPopupManager.OnProceedClick", "wait 120");
        Assert.Single(Server(a, alice)["inbox"].Children);
        // B's gift on the page's gift icon: its popup, then the card with B's letter, collected: the card is A's
        // on the server, the overlay goes and the icon with it
        const string Gifts = Profile + "/contentFriendsPage/incommingGifts";
        Assert.Equal("\"1\"", Show(a, "ContentFriendsPage.incommingGiftsCountText").Single());
        LobbyTests.Do("tap " + Gifts, "wait 60");
        Assert.StartsWith("shown", Show(a, "FriendsMessagePopupManager").Single());
        LobbyTests.Do("tap FriendsMessagePopupManager.OnProceedClick", "wait 120");
        Assert.Equal("\"\"A card for you\"\"", Show(a, "PopupCardOptions.messageToFriend").Single());
        LobbyTests.Do("tap PopupCardOptions.collectCard", "wait 120");
        Assert.Equal(0, Server(a, alice)["inbox"].Count);
        Assert.Equal("[0,0]", Server(a, alice)["colcds"].ToString());
        Assert.Equal("hidden", Show(a, "/CommonUserInterface/connectingAnimation").Single());
        Assert.Equal("hidden", Show(a, Gifts).Single());

        // B again, given two more copies: the daily gift, then a card to A's user id; one to a nickname no player
        // has is refused (the copy kept), one to A's nickname goes
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", b.DataDir);
        SyncTests.NewProcess();
        JSONObject copies = Server(b, bob);
        copies["gftcds"] = JSON.Parse("[0,0]");
        SetServer(b, copies, bob);
        b.Restart("wait 200");
        OpenProfile();
        string[] ByIdOrNickname(string button, string name) => new[] { "tap ProfileItem2.OnSendGiftByUID", "wait 60", "tap PopupCardOptions.sendGift", "wait 60",
            "tap GenericPopupManager." + button, "wait 60", "type PopupProfileUIDInput.textInput " + name, "tap PopupProfileUIDInput.OnEndEdit", "wait 30",
            "tap GenericPopupManager.buttonPositive", "wait 60" };
        LobbyTests.Do("tap " + Profile + "/friends", "wait 30", options, "wait 30", "tap FriendsPopupManager.OnSendSimple", "wait 10",
            "tap GenericPopupManager.buttonPositive", "wait 30", "tap GenericPopupManager.Hide", "wait 30",
            // the gifts' tip, the first time
            "tap ProfileItem2.OnSendGiftByUID", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30", "tap PopupCardOptions.OnCloseClick", "wait 30");
        LobbyTests.Do(ByIdOrNickname("buttonPositive", alice));
        LobbyTests.Do("tap GenericPopupManager.Hide", "wait 30");
        LobbyTests.Do(ByIdOrNickname("buttonNegative", "nobody"));
        Assert.Equal(LocalizationManager2.Instance.GetLocalizedText("socialrequestsharegr10"), LobbyTests.ShownPopup().textBody.text);
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 30");
        LobbyTests.Do(ByIdOrNickname("buttonNegative", "Alice"));
        Assert.Equal("[]", Server(b, bob)["gftcds"].ToString());
        Assert.Equal(new[] { "0", "1", "1" }, Server(b, alice)["inbox"].Children.Select(g => (string)g["gft"]["type"]));

        // A again: the three gifts one after another in the same session, the diamond and both cards
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", a.DataDir);
        SyncTests.NewProcess();
        a.Restart("wait 200");
        OpenProfile();
        LobbyTests.Do("tap GenericPopupManager.Hide", "wait 30", "tap " + Profile + "/friends", "wait 120");
        Assert.Equal("\"3\"", Show(a, "ContentFriendsPage.incommingGiftsCountText").Single());
        LobbyTests.Do("tap " + Gifts, "wait 60", "tap FriendsMessagePopupManager.OnProceedClick", "wait 120");
        for (int card = 0; card < 2; card++)
            LobbyTests.Do("tap FriendsMessagePopupManager.OnProceedClick", "wait 120", "tap PopupCardOptions.collectCard", "wait 120");
        Assert.Equal(0, Server(a, alice)["inbox"].Count);
        Assert.Equal("[0,0,0,0]", Server(a, alice)["colcds"].ToString());
        Assert.Equal("hidden", Show(a, Gifts).Single());
        Assert.DoesNotContain(a.Log.Concat(b.Log), l => l.StartsWith("Exception"));
    }

    [Fact]
    public void FriendRequestAcceptedMakesAFriendAndOneRejectedIsDropped()
    {
        using var run = new GameRun();
        // two requests received, carol's and dave's; the server's general balance holds the friends limit
        // under the blank key the game reads it by
        StartInTheLobby(run, data =>
        {
            data["GeneralBalance"] = JSON.Parse("{\"generalBalance\":[{\"id\":\"\",\"v\":10}]}");
            data["freq"] = JSON.Parse("[\"carol\", \"dave\"]");
            foreach (string name in new[] { "carol", "dave" })
            {
                var other = new JSONObject();
                other["prof"]["nick"] = Base64(name);
                other["duid"] = "u-" + name;
                SetServer(run, other, name);
            }
        }, read: true);
        OpenProfile();
        const string Requests = Profile + "/contentFriendsPage/contentIncomingFriendsTransform";
        string request = "tap " + Requests + "/friendItem(Clone)#1/showFriendRequestOptionsButton";
        LobbyTests.Do("tap " + Profile + "/friends", "wait 30", request, "wait 30");
        Assert.Equal("\"carol\"", Show(run, "FriendsPopupManager.friendTitleText").Single());

        // accepted: a friend of both on the server, and in the friends list
        LobbyTests.Do("tap FriendsPopupManager.OnAcceptFriend", "wait 60");
        Assert.Equal("[\"dave\"]", Server(run, Me)["freq"].ToString());
        Assert.Equal("[\"carol\"]", Server(run, Me)["frds"].ToString());
        Assert.Equal("[\"" + Me + "\"]", Server(run, "carol")["frds"].ToString());
        Assert.StartsWith("shown | carol |", Show(run, Profile + "/contentFriendsPage/contentFriendsTransform").Single());

        // rejected: gone from the server's requests and the page, no friend added
        LobbyTests.Do(request, "wait 30", "tap FriendsPopupManager.OnRejectFriend", "wait 60");
        Assert.Equal("[]", Server(run, Me)["freq"].ToString());
        Assert.Equal("[\"carol\"]", Server(run, Me)["frds"].ToString());
        Assert.Equal(0, Server(run, "dave")["frds"].Count);
        Assert.Equal("hidden", Show(run, Profile + "/contentFriendsPage/contentIncomingFriendsTitle").Single());
    }

    [Fact]
    public void PassesScreenShowsEachPassAndABuyClosesItAndOpensThePassLink()
    {
        using var run = new GameRun();
        StartInTheLobby(run);
        LobbyTests.Do("tap SceneLobbyManager2.OnPassesClick", "wait 30");
        // each pass not bought: its own description and its buy button
        Assert.Equal("\"" + LocalizationManager2.Instance.GetLocalizedText("passpremiumlockeddescX1") + "\"", Show(run, "PassThumbnail#1.textDescription").Single());
        Assert.Equal("\"" + LocalizationManager2.Instance.GetLocalizedText("passgoldlockeddescX1") + "\"", Show(run, "PassThumbnail#2.textDescription").Single());
        Assert.StartsWith("shown", Show(run, "/CommonUserInterface/popupGamePasses/premiumGamePass/buttonAction").Single());
        // the buy takes the web path: the screen closes and the pass's web product (the "gpsku" row + its
        // pass type) gives the link, which the online resources popup opens for this player
        LobbyTests.Do("tap PassThumbnail#1.OnActionClick", "wait 30");
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/popupGamePasses").Single());
        LobbyTests.Do("tap PopupOnlineResources.OnProceedClick", "wait 30");
        Assert.Equal(new[] { "https://shop.example/gamepass?uid=" + Account.Instance2.DeviceId }, EngineHost.OpenedUrls);
    }

    [Fact]
    public void APassRunningOnTheServerShowsAsOwnedWithItsTimerAndNoBuy()
    {
        using var run = new GameRun();
        StartInTheLobby(run, data => data["passes"] = JSON.Parse("{\"0\":" + (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 10 * 86400000L) + "}"));
        LobbyTests.Do("tap SceneLobbyManager2.OnPassesClick", "wait 30");
        Assert.Equal("\"" + LocalizationManager2.Instance.GetLocalizedText("passpremiumunlockeddescX1") + "\"", Show(run, "PassThumbnail#1.textDescription").Single());
        Assert.Matches(@"\d\d:\d\d:\d\d""$", Show(run, "PassThumbnail#1.textTimer").Single());
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/popupGamePasses/premiumGamePass/buttonAction").Single());
    }

    [Fact]
    public void PassesScreenClosesByItsCloseAndByTheBackKey()
    {
        using var run = new GameRun();
        StartInTheLobby(run);
        LobbyTests.Do("tap SceneLobbyManager2.OnPassesClick", "wait 30", "tap /CommonUserInterface/popupGamePasses/closeButton", "wait 30");
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/popupGamePasses").Single());
        // the back key closes it too, and does not ask to quit from under it
        int back = run.Log.Count;
        LobbyTests.Do("tap SceneLobbyManager2.OnPassesClick", "wait 30", "key Escape", "wait 30");
        Assert.Equal("hidden", Show(run, "/CommonUserInterface/popupGamePasses").Single());
        Assert.DoesNotContain(run.Log.Skip(back), l => l.StartsWith("popup: "));
    }

    /// <summary>
    /// The player's own collected cards: a tap shows the card's info popup; its open shows the card options as a collected
    /// card, whose view opens; its break takes a copy for the break's special currency, and is refused for a card with no
    /// copy left; a card whose volume is not sold is made a gift card from an upgrade credit, or with none opens the
    /// upgrade's web link.
    /// </summary>
    [Fact]
    public void OwnCollectedCardOpensBreaksACopyAndIsMadeAGiftCard()
    {
        using var run = new GameRun();
        // two copies of card 0, as an operator sets them
        StartInTheLobby(run, data => data["colcds"] = JSON.Parse("[0,0]"), read: true);
        string player = Me;
        const string Card = "tap " + Profile + "/cards/cardItem(Clone)/onCardPressButton";
        string[] Buttons() => new[] { "Positive", "Optional1", "Optional2", "Optional3" }.Select(b => Show(run, "GenericPopupManager.textButton" + b).Single()).ToArray();
        string[] Texts(params string[] keys) => keys.Select(k => "\"" + LocalizationManager2.Instance.GetLocalizedText(k) + "\"").ToArray();
        OpenProfile();
        LobbyTests.Do(Card, "wait 30");
        Assert.Equal(Texts("socialcollectedcardopenv2", "cardoptionssendasgift", "socialcollectedcardbreakv2", "socialmaketradeable"), Buttons());
        // open: the card options show the card as collected (no gift to send), and its view opens and closes back to them
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 120");
        Assert.Equal(new[] { "shown", "hidden" }, new[] { "viewCard", "sendGift" }.Select(b => Show(run, "PopupCardOptions." + b).Single()));
        int view = run.Log.Count;
        LobbyTests.Do("tap PopupCardOptions.viewCard", "wait 400", "tap /CutsceneView/backButton", "wait 100", "tap PopupCardOptions.OnCloseClick", "wait 30");
        Assert.Contains("scene loaded: SceneCutsceneView (Additive)", run.Log.Skip(view));

        // break, confirmed: a copy is taken, the rarity's special currency credited and shown with the result
        LobbyTests.Do(Card, "wait 30", "tap GenericPopupManager.buttonOptional2", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60");
        Assert.Equal("[0]", Server(run, player)["colcds"].ToString());
        Assert.Equal(5, Server(run, player)["sp0"].AsInt);
        Assert.Equal("\"5\"", Show(run, "ProfileItem2.sp0Text").Single());
        Assert.EndsWith("5" + AppConfig.Asset2EmojiIndex109, LobbyTests.ShownPopup().textBody.text);
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 30");
        // the last copy gone on the server meanwhile: the break is refused, nothing credited, no result
        JSONObject data = Server(run, player);
        data["colcds"] = new JSONArray();
        SetServer(run, data, player);
        LobbyTests.Do(Card, "wait 30", "tap GenericPopupManager.buttonOptional2", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60");
        Assert.Equal(5, Server(run, player)["sp0"].AsInt);
        Assert.Null(LobbyTests.ShownPopup());

        // a card whose volume is not sold, with no upgrade credit: make gift card opens the upgrade's web link
        data = Server(run, player);
        data["colcds"] = JSON.Parse("[0]");
        data["CardVolumesBalance"]["cardVolumesBalance"] = JSON.Parse("[{\"rev\":0,\"cbp\":0}]");
        SetServer(run, data, player);
        SyncTests.NewProcess();
        run.Restart("wait 200");
        OpenProfile();
        LobbyTests.Do("tap GenericPopupManager.Hide", "wait 30", Card, "wait 30");
        Assert.Equal(Texts("socialcollectedcardopenv2", "socialcollectedcardbreakv2", "socialmakegiftcard", "socialmaketradeable"), Buttons());
        LobbyTests.Do("tap GenericPopupManager.buttonOptional2", "wait 60", "tap PopupOnlineResources.OnProceedClick", "wait 30");
        Assert.Equal(new[] { "https://shop.example/cardupgrade0?uid=" + Account.Instance2.DeviceId }, EngineHost.OpenedUrls);
        // with a credit of its rarity, set by an operator: a gift copy is made, which the card options offer to send
        data = Server(run, player);
        data["upgcds"] = JSON.Parse("[0]");
        SetServer(run, data, player);
        SyncTests.NewProcess();
        run.Restart("wait 200");
        OpenProfile();
        LobbyTests.Do("tap GenericPopupManager.Hide", "wait 30", Card, "wait 30", "tap GenericPopupManager.buttonOptional2", "wait 60");
        Assert.Equal("[0]", Server(run, player)["gftcds"].ToString());
        Assert.Equal("[]", Server(run, player)["upgcds"].ToString());
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 60", "tap GenericPopupManager.buttonOptional1", "wait 120");
        Assert.Equal(new[] { "shown", "hidden" }, new[] { "sendGift", "sendGiftLocked" }.Select(b => Show(run, "PopupCardOptions." + b).Single()));
        Assert.DoesNotContain(run.Log, l => l.StartsWith("Exception"));
    }

    static int Today => (int)(DateTime.UtcNow.Date - new DateTime(1970, 1, 1)).TotalDays;

    [Fact]
    public void TodaysCalendarRewardIsClaimedOnceAndAReturningPlayerGetsTheirs()
    {
        using var run = new GameRun();
        StartInTheLobby(run, data =>
        {
            data["first"] = Today - 1;
            data["last"] = Today - 1;
        });
        LobbyTests.Do("wait 100");
        // today's calendar reward (the first of the week: 5 tea) waits, with the time to the next one, in its
        // week (the server's table: each day and its amount, today's marked)
        Assert.StartsWith("shown", Show(run, "/SceneLobbyManager2/dailyReturnRewardsManager").Single());
        Assert.Equal(new[] { "\"1\"", "\"2\"", "\"3\"", "\"4\"", "\"5\"", "\"6\"", "\"7\"" }, Show(run, "DailyReturnRewardsManager.dayTexts"));
        Assert.Equal(new[] { "\"+5\"", "\"+10\"", "\"+2\"", "\"+15\"", "\"+1\"", "\"+20\"", "\"+10\"" }, Show(run, "DailyReturnRewardsManager.amountTexts"));
        Assert.Equal(new[] { "shown" }.Concat(Enumerable.Repeat("hidden", 6)), Show(run, "DailyReturnRewardsManager.currentDayMarks"));
        TimeSpan left = TimeSpan.Parse(Show(run, "DailyReturnRewardsManager.timerText").Single().Trim('"'));
        LobbyTests.Do("wait 90");
        Assert.True(TimeSpan.Parse(Show(run, "DailyReturnRewardsManager.timerText").Single().Trim('"')) < left);
        int energy = Account.Instance2.CurrentScore.Value();
        LobbyTests.Do("tap DailyReturnRewardsManager.collectButton", "wait 60");
        Assert.Equal(energy + 5, Account.Instance2.CurrentScore.Value());
        Assert.Equal("hidden", Show(run, "/SceneLobbyManager2/dailyReturnRewardsManager").Single());
        // once only: not offered again at the next start of the day
        run.Restart("wait 300");
        Assert.Equal("hidden", Show(run, "/SceneLobbyManager2/dailyReturnRewardsManager").Single());
        Assert.Equal(energy + 5, Account.Instance2.CurrentScore.Value());

        // a week away: the returning player's reward (20 tea, 5 diamonds) is shown and granted
        var server = Server(run, Me);
        server["last"] = Today - 8;
        SetServer(run, server, Me);
        run.Restart("wait 200");
        Assert.Equal("\"+20\"", Show(run, "PopupReturnRewardManager.teaText").Single());
        Assert.Equal("\"+5\"", Show(run, "PopupReturnRewardManager.diamondsText").Single());
        Assert.Equal(energy + 25, Account.Instance2.CurrentScore.Value());
        LobbyTests.Do("tap PopupReturnRewardManager.OnCloseClick", "wait 60");
        Assert.Equal("hidden", Show(run, "/SceneLobbyManager2/returnRewardManager").Single());
    }

    [Fact]
    public void LiveEventsLoadAndTheFreePassStartedFromTheRewardsPanelShowsTheEventsTimer()
    {
        using var run = new GameRun();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        StartInTheLobby(run, data => data["LiveEvents"]["le"] = JSON.Parse("[{\"eventType\":1,\"liveEventId\":\"free-pass-week\",\"freePassIndex\":\"1\","
            + "\"startsAt\":" + (now - 60) + ",\"endsAt\":" + (now + 86400) + "},{\"eventType\":2,\"liveEventId\":\"gone\",\"endsAt\":" + (now - 60) + "}]"));
        // the event that has not ended is loaded, and its card in the lobby counts down to its end
        Assert.Single(Show(run, "LiveEventsManager.liveEvents"));
        Assert.Matches(@"^""2[34]:\d\d:\d\d""$", Show(run, "CardItem.tagTimerText").Single());

        // the rewards panel offers the event's free pass; starting it restarts the game
        LobbyTests.Do("tap SceneLobbyManager2.OnRewardsButtonClick", "wait 30");
        Assert.Equal("hidden", Show(run, Rewards + "/rewardFreePass/timerBlock").Single());
        LobbyTests.Do("tap " + Rewards + "/rewardFreePass/button", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 400");
        Assert.Equal("1", (string)Server(run, Me)["cfp"][0]);

        // the pass started (the server's answer): its option shows the time left of the event
        LobbyTests.Do("tap SceneLobbyManager2.OnRewardsButtonClick", "wait 30");
        Assert.Matches(@"^shown \| 2[34]:\d\d:\d\d$", Show(run, "RewardsItem.rewardFreePass").Single());
        Assert.StartsWith("shown", Show(run, Rewards + "/specialOffers").Single());
        LobbyTests.Do("tap RewardsItem.CloseFocus", "wait 30");
        Assert.Equal("hidden", Show(run, "/SceneLobbyManager2/rewardFade").Single());

        // the footer's rewards popover: the back key closes it and does not ask to quit; its Rewards row opens the panel
        LobbyTests.Do("tap SceneLobbyManager2.OnFooterRewardsClick", "wait 10");
        Assert.Equal("True", Show(run, "LobbyRewardsPopover.isOpen").Single());
        int back = run.Log.Count;
        LobbyTests.Do("key Escape", "wait 30");
        Assert.Equal("False", Show(run, "LobbyRewardsPopover.isOpen").Single());
        Assert.DoesNotContain(run.Log.Skip(back), l => l.StartsWith("popup: "));
        LobbyTests.Do("tap SceneLobbyManager2.OnFooterRewardsClick", "wait 10", "tap LobbyRewardsPopover.rewardsRowButton", "wait 30");
        Assert.StartsWith("shown", Show(run, "/SceneLobbyManager2/rewardFade").Single());
    }

    /// <summary>The live event card's locked, popup and focus buttons, shown or hidden.</summary>
    static string[] CardButtons(GameRun run) => new[] { "liveEventLocked", "openPopUpButton", "openFocusButton" }.Select(b => Show(run, "CardItem." + b).Single()).ToArray();

    static JSONNode FreeTea(long startsAt, long endsAt) => JSON.Parse("[{\"eventType\":1,\"liveEventId\":\"tea\",\"freePassIndex\":\"1\",\"startsAt\":"
        + startsAt + ",\"endsAt\":" + endsAt + "}]");

    [Fact]
    public void AFreeTeaEventWaivesTheChaptersTeaOnlyWhileItRuns()
    {
        using var run = new GameRun();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // an event starting in 3 h: its card counts down to its start and offers only its locked button, which says it is soon;
        // story 1's chapter costs its tea
        StartInTheLobby(run, data => data["LiveEvents"]["le"] = FreeTea(now + 10800, now + 21600));
        Assert.Matches(@"^""02:59:\d\d""$", Show(run, "CardItem.openPopUpTimerText").Single());
        Assert.Equal(new[] { "shown", "hidden", "hidden" }, CardButtons(run));
        LobbyTests.Do("tap CardItem.liveEventLocked", "wait 10");
        Assert.Contains("eventsoon", LobbyTests.ShownPopup().textBody.text);
        LobbyTests.Do("tap GenericPopupManager.buttonPositive");
        // its free pass is not given before it starts: refused, nothing kept, no success and no restart
        LobbyTests.Do("tap SceneLobbyManager2.OnRewardsButtonClick", "wait 30", "tap " + Rewards + "/rewardFreePass/button", "wait 30");
        Assert.Null(LobbyTests.ShownPopup());
        Assert.Equal(0, Server(run, Me)["cfp"].Count);
        LobbyTests.Do("tap RewardsItem.CloseFocus", "wait 30");
        LobbyTests.Do(LoungeTests.Card);
        Assert.Equal("\"1\"", Show(run, "SceneLobbyManager2.teaTextCost").Single());

        // the event running (for 30 s more): the chapter is free
        long end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 30;
        JSONObject server = Server(run, Me);
        server["LiveEvents"]["le"] = FreeTea(now - 60, end);
        SetServer(run, server, Me);
        run.Restart(new[] { "wait 200" }.Concat(LoungeTests.Card).ToArray());
        Assert.Equal("(hidden) \"\"", Show(run, "SceneLobbyManager2.teaTextCost").Single());
        Assert.Equal(new[] { "hidden", "hidden", "shown" }, CardButtons(run));

        // after its end: the card says so, and the chapter costs its tea again
        while (DateTimeOffset.UtcNow.ToUnixTimeSeconds() <= end) System.Threading.Thread.Sleep(250);
        LobbyTests.Do("wait 10");
        Assert.Contains("eventended", Show(run, "CardItem.tagTimerEndText").Single());
        LobbyTests.Do(LoungeTests.Card);
        Assert.Equal("\"1\"", Show(run, "SceneLobbyManager2.teaTextCost").Single());
    }

    [Fact]
    public void AMessageEventsCardRunsNoTimerOnceItsStartComes()
    {
        using var run = new GameRun();
        long starts = 0;
        // a message event starting in 10 s: its card counts down to its start and offers only its locked button
        StartInTheLobby(run, data => data["LiveEvents"]["le"] = JSON.Parse("[{\"eventType\":0,\"liveEventId\":\"news\",\"startsAt\":"
            + (starts = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 10) + ",\"endsAt\":" + (starts + 3600) + "}]"));
        Assert.Equal(new[] { "shown", "hidden", "hidden" }, CardButtons(run));
        // its start comes while the card is shown: the card opens, and a message has no timer
        while (DateTimeOffset.UtcNow.ToUnixTimeSeconds() <= starts) System.Threading.Thread.Sleep(250);
        LobbyTests.Do("wait 10");
        Assert.Equal(new[] { "hidden", "hidden", "shown" }, CardButtons(run));
        Assert.Equal("hidden", Show(run, "CardItem.tagTimerCurrentValue").Single());
    }

    [Fact]
    public void PromoOptionOfTheRewardsPanelTakesACodeAndTheLobbyShowsTheGemsItGave()
    {
        using var run = new GameRun();
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(Path.Combine(run.DataDir, "server", "promocodes.json"), "{\"GEMS25\":{\"h\":25}}");
        // the server's general balance offers promo codes in the rewards panel (epcb)
        StartInTheLobby(run, data => data["GeneralBalance"] = JSON.Parse("{\"generalBalance\":[{\"id\":\"epcb\",\"v\":1}]}"));
        Assert.Equal("shown | 0", Show(run, "SceneLobbyManager2.diamondsText").Single());
        LobbyTests.Do("tap SceneLobbyManager2.OnRewardsButtonClick", "wait 30", "tap " + Rewards + "/rewardPromoCodes/button", "wait 30");
        Assert.StartsWith("shown", Show(run, "CommonUserInterface.popupPromoCodes").Single());
        LobbyTests.Do("type PopupPromoCodes.textInput gems25", "tap PopupPromoCodes.OnEndEdit", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 120");
        Assert.Equal("shown | 25", Show(run, "SceneLobbyManager2.diamondsText").Single());
    }

    [Fact]
    public void SettingsAreStoredInTheAccountAndShownAgain()
    {
        using var run = new GameRun();
        StartInTheLobby(run);
        Assert.Equal(ThemeVariant.dark, Account.Instance2.Theme);
        Assert.Equal(LanguageCode.en, LanguageManager.Instance.GetSelectedLanguage());
        Tap("CommonUserInterface.ShowGamePassSettings");
        Tap("PopupGamePassSettingsManager.OnUndoOffClick");
        EngineHost.Steps(30);
        PopupGamePassSettingsManager gamePass = CommonUserInterface.Instance.gamePassSettingsPopup;
        Assert.True(gamePass.undoOn.activeSelf && !gamePass.undoOff.activeSelf);
        Tap("PopupGamePassSettingsManager.Hide");
        Tap("CommonUserInterface.ShowProfileThemeSettings");
        Tap("PopupProfileThemeSettingsManager.OnOtherThemesOnClick");
        Tap("CommonUserInterface.ShowSettings true true false");
        Tap("PopupSettingsManager.OnThemeClick");
        Tap("PopupSettingsManager.OnLanguageClick");
        Assert.Equal(ThemeVariant.bright, Account.Instance2.Theme);
        Assert.Equal(LanguageCode.fr, LanguageManager.Instance.GetSelectedLanguage());

        // all kept for the next start
        run.Restart("wait 200", "tap CommonUserInterface.ShowGamePassSettings", "tap CommonUserInterface.ShowProfileThemeSettings", "wait 10");
        Assert.Equal(1, Account.Instance2.WinCount);
        gamePass = CommonUserInterface.Instance.gamePassSettingsPopup;
        Assert.True(gamePass.undoOn.activeSelf && !gamePass.undoOff.activeSelf);
        PopupProfileThemeSettingsManager themes = CommonUserInterface.Instance.profileThemeSettingsPopup;
        Assert.True(themes.otherThemesOff.activeSelf && !themes.otherThemesOn.activeSelf);
        Assert.Equal(ThemeVariant.bright, Account.Instance2.Theme);
        Assert.Equal(LanguageCode.fr, LanguageManager.Instance.GetSelectedLanguage());
    }

    [Fact]
    public void BadgesGridMarksTheLockedBadgesAndANewBadgesNoticeShowsOnce()
    {
        using var run = new GameRun();
        StartInTheLobby(run, read: true);
        OpenProfile();
        LobbyTests.Do("wait 60");
        // the lobby data's badges in the grid: the account year's badge and badge 3 held, the others locked
        Assert.Equal(Enumerable.Range(0, 11).Select(i => "socialbadge" + (i == 1 ? "1" + DateTime.UtcNow.Year : i == 3 ? "3" : i + "locked")),
            UnityEngine.Object.FindObjectsOfType<ContentBadgeItem>().Select(slot => slot.imageThumb.sprite.name));
        // a notice for each badge newly held, one after the other
        foreach (int badge in new[] { 1, 3 })
        {
            Assert.Contains("socialbadgetitle" + badge, Show(run, "CommonUserInterface.popupGenericNotification").Single());
            LobbyTests.Do("tap PopupGenericNotification.OnProceedClick", "wait 60");
        }
        Assert.Equal("hidden", Show(run, "CommonUserInterface.popupGenericNotification").Single());
        // not again: the profile opened anew, and after the next start
        LobbyTests.Do("tap ProfileItem2.CloseFocus", "wait 30");
        OpenProfile();
        LobbyTests.Do("wait 60", "tap ProfileItem2.CloseFocus", "wait 30");
        SyncTests.NewProcess();
        run.Restart("wait 200");
        OpenProfile();
        LobbyTests.Do("wait 60");
        Assert.Equal("hidden", Show(run, "CommonUserInterface.popupGenericNotification").Single());
        Assert.Equal("socialbadge3", UnityEngine.Object.FindObjectsOfType<ContentBadgeItem>()[3].imageThumb.sprite.name);
    }

    [Fact]
    public void ARepeatedFriendRequestIsRefusedAndTheLevelBadgesAndStreakTheServerKeepsStayInTheProfile()
    {
        using var run = new GameRun();
        // on the server Alice, a friend, and Eve; as an operator stores them, the player's level 4 and a streak going on today to 7 days
        StartInTheLobby(run, data =>
        {
            foreach (string name in new[] { "Alice", "Eve" })
            {
                SetServer(run, (JSONObject)JSON.Parse("{\"prof\":{\"nick\":\"" + Base64(name) + "\"},\"frds\":[\"" + (name == "Alice" ? Me : "") + "\"]}"), name);
            }
            data["frds"] = JSON.Parse("[\"Alice\"]");
            data["lvl"] = 4;
            data["last"] = data["last"].AsInt - 1;
            data["streak"] = 5;
        }, read: true);
        OpenProfile();
        string Popup(params string[] lines)
        {
            LobbyTests.Do(lines);
            return run.Log.Last(l => l.StartsWith("popup: "));
        }
        string Badge(int slot) => Popup("tap " + Profile + "/badges/badge" + slot, "wait 30");
        // locked badges 0 and 10 at their real percent, badge 9 held by the streak
        LobbyTests.Do("wait 60", "tap " + Profile + "/badges/badge1", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 30");
        Assert.Contains("socialbadgetitle0_not_found (0%)", run.Log.Last(l => l.StartsWith("popup: ")));
        Assert.Contains("socialbadgetitle10_not_found (0%)", Badge(11));
        Assert.StartsWith("popup: socialbadgetitle9_not_found | ", Badge(10));
        // the profile sent (a new name); Eve asked once, then refused as asked, Alice refused as a friend: nothing changes
        TypeNickname("Bob");
        string[] ask(string nick) => new[] { "tap CommonUserInterface.ShowPopupProfileUIDInput 2", "wait 30", "type PopupProfileUIDInput.textInput " + nick,
            "tap PopupProfileUIDInput.OnEndEdit", "wait 60" };
        LobbyTests.Do("tap ProfileItem2.CloseFocus", "wait 30");
        OpenProfile();
        LobbyTests.Do("tap " + Profile + "/friends", "wait 30");
        Assert.Contains("socialrequestfriendconfirm", Popup(ask("Eve")));
        Assert.Contains("socialfriendrequestfailed2", Popup(new[] { "tap GenericPopupManager.buttonPositive", "wait 30" }.Concat(ask("Eve")).ToArray()));
        Assert.Contains("socialfriendrequestfailed1", Popup(new[] { "tap GenericPopupManager.buttonPositive", "wait 30" }.Concat(ask("alice")).ToArray()));
        Assert.Equal("[\"" + Me + "\"]", Server(run, "Eve")["freq"].ToString());
        Assert.Equal(0, Server(run, "Alice")["freq"].Count);
        // a diamond sent to Alice unlocks badge 2
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 30", "tap " + FriendRow + "/showFriendRequestOptionsButton", "wait 30",
            "tap FriendsPopupManager.OnSendSimple", "wait 10", "tap GenericPopupManager.buttonPositive", "wait 30", "tap GenericPopupManager.Hide", "wait 30");

        // the next start: badge 2 still held, the level in the header and first in the hall of fame
        SyncTests.NewProcess();
        run.Restart("wait 200");
        OpenProfile();
        Assert.StartsWith("popup: socialbadgetitle2_not_found | ", Badge(3));
        Assert.Contains("profilenamelevel_not_found 5 |", Show(run, Profile + "/avatarHeader").Single());
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 30", "tap ProfileItem2.OnHallOfFameClick", "wait 30", "tap GenericPopupManager.buttonPositive", "wait 60");
        Assert.StartsWith("shown | 1 | Bob | profilenamelevellong_not_found 5", Show(run, "ContentHallOfFameItem#1").Single());
    }

    [Fact]
    public void EachPageGoesBackToTheProfileByItsBackButtonOrTheBackKeyButNotUnderAPopup()
    {
        using var run = new GameRun();
        StartInTheLobby(run, read: true);
        OpenProfile();
        // a page's tab, its back (the back key or its back button), then the page and the profile's close as shown;
        // the friends page's first visit explains it in a popup, which holds the back key until it is closed
        var seen = new List<string>();
        foreach (var (tab, page, back) in new[] { ("friends", "contentFriendsPage", "key Escape"), ("titleFavoriteStories", "contentStoriesPage", "tap " + Profile + "/contentStoriesPage/backButton"),
            ("avatarHeader/avatarButton", "contentAvatarPage", "key Escape"), ("titleWishedCards", "contentWishedCardsPage", "key Escape") })
        {
            LobbyTests.Do("tap " + Profile + "/" + tab, "wait 30");
            if (run.Log.Last().StartsWith("popup: "))
            {
                LobbyTests.Do("key Escape", "wait 30");
                seen.Add(Show(run, Profile + "/" + page).Single());
                LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 30");
            }
            LobbyTests.Do(back, "wait 30");
            seen.AddRange(new[] { page, "closeButton" }.Select(o => Show(run, Profile + "/" + o).Single()));
        }
        Assert.Equal(new[] { "shown | 1 | 1", "hidden", "shown", "hidden", "shown", "hidden", "shown", "shown", "hidden", "shown" }, seen);
        // the hall of fame and the themes through their handlers: the back key, the back button
        LobbyTests.Do("tap ProfileItem2.ShowHallOfFame", "wait 60", "key Escape", "wait 30", "tap ProfileItem2.OnProfileThemesButtonClick", "wait 120",
            "tap " + Profile + "/contentProfileThemesPage/backButton", "wait 30");
        Assert.Equal(new[] { "hidden", "hidden", "shown" }, new[] { "contentHallOfFamePage", "contentProfileThemesPage", "closeButton" }.Select(o => Show(run, Profile + "/" + o).Single()));
        // a popup over the profile (no cutscene saved) holds the back key; once it is closed the back key closes the profile
        LobbyTests.Do("tap " + Profile + "/titleFavoriteCutscenes", "wait 30", "key Escape", "wait 30");
        Assert.StartsWith("shown", Show(run, "/SceneLobbyManager2/profileFade2").Single());
        LobbyTests.Do("tap GenericPopupManager.buttonPositive", "wait 30", "key Escape", "wait 30");
        Assert.Equal("hidden", Show(run, "/SceneLobbyManager2/profileFade2").Single());
    }
}
