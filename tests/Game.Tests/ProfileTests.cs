// The profile part's jobs from the start: the public profile, friends, daily rewards, the rewards
// panel with the live events, and the settings. The server stand-in keeps each player's data in
// GAME_DATA_DIR/server/<player>.json (the player without a sign-in is "player").
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    static void Tap(string target) => Player.Execute("tap " + target);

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
    /// Starts the game as a player who went through the onboarding, in the lobby; what the server keeps
    /// for the player (known after the first start) can be set before the second.
    /// </summary>
    static void StartInTheLobby(GameRun run, Action<JSONObject> onServer = null)
    {
        run.Play("wait 200");
        Account.Instance2.AddSeenId(0);
        Account.Instance2.SaveAll();
        if (onServer != null)
        {
            JSONObject data = Server(run, Me);
            onServer(data);
            SetServer(run, data, Me);
        }
        run.Restart("wait 200");
    }

    /// <summary>The player has read a chapter: a card of story 0 is unlocked (the public profile needs one).</summary>
    static void ReadAChapter()
    {
        var lists = (List<StorySaveData>[])typeof(Account).GetField("ChapterLists", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Account.Instance2);
        var save = new StorySaveData(0);
        save.Header.CachedChoice = 1;
        lists[0].Add(save);
    }

    static ProfileItem2 OpenProfile()
    {
        Tap("SceneLobbyManager2.OnPublicProfileClick");
        EngineHost.Steps(60);
        return UnityEngine.Object.FindObjectOfType<SceneLobbyManager2>().profileItem2.GetComponent<ProfileItem2>();
    }

    static void TypeNickname(string text)
    {
        Tap("ProfileItem2.OnPublicProfileNicknameEdit");
        EngineHost.Steps(20);
        Player.Execute("type PopupProfileNicknameInput.textInput " + text);
        Tap("PopupProfileNicknameInput.OnEndEdit");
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
        });
        ReadAChapter();

        // the first tap explains the profile, the second opens it
        Tap("SceneLobbyManager2.OnPublicProfileClick");
        EngineHost.Steps(30);
        ProfileItem2 profile = OpenProfile();
        var lobby = UnityEngine.Object.FindObjectOfType<SceneLobbyManager2>();
        Assert.True(lobby.profileFade2.activeInHierarchy && ProfileItem2.profileWindowActive);
        Assert.Equal("Rose", profile.avatarHeader.nickNameText.text);
        Assert.Equal("Read every night", profile.credoText.text);

        TypeNickname("Alice");
        Assert.Equal("Alice", profile.avatarHeader.nickNameText.text);
        Tap("ProfileItem2.CloseFocus");
        EngineHost.Steps(30);
        Assert.False(ProfileItem2.profileWindowActive);
        JSONNode sent = Server(run, Me)["prof"];
        Assert.Equal(Base64("Alice"), (string)sent["nick"]);
        Assert.Equal(0, sent["off"].AsInt);

        // an offensive name is kept, but the profile goes up marked off, so others are not shown it
        OpenProfile();
        TypeNickname("you idiot");
        Tap("ProfileItem2.CloseFocus");
        EngineHost.Steps(30);
        Assert.Equal(1, Server(run, Me)["prof"]["off"].AsInt);

        // an empty one clears the name: the header asks for one
        profile = OpenProfile();
        TypeNickname("");
        Assert.Equal("<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">", profile.avatarHeader.nickNameText.text);
        Tap("ProfileItem2.CloseFocus");
        EngineHost.Steps(30);
        Assert.Equal("", (string)Server(run, Me)["prof"]["nick"]);
    }

    [Fact]
    public void FriendsProfileMessageAndGiftGoToTheFriend()
    {
        using var run = new GameRun();
        StartInTheLobby(run, data =>
        {
            data["frds"] = JSON.Parse("[\"bob\"]");
            data["inbox"] = JSON.Parse("[{\"pid\":\"bob\",\"msg64\":\"" + Base64("Hello from Bob") + "\"}]");
            var bob = new JSONObject();
            bob["prof"]["nick"] = Base64("Bob");
            bob["duid"] = "u-bob";
            bob["frds"] = JSON.Parse("[\"" + Me + "\"]");
            SetServer(run, bob, "bob");
        });
        ReadAChapter();
        Tap("SceneLobbyManager2.OnPublicProfileClick");
        EngineHost.Steps(30);
        ProfileItem2 profile = OpenProfile();
        GameUtils.DebugLogEnabled = true; Environment.SetEnvironmentVariable("CT_PROBE", "1"); int from = run.Log.Count;
        try {
        profile.FadeIn(UnityEngine.Object.FindObjectOfType<ContentFriendsPage>(true).gameObject);
        EngineHost.Steps(30);
        var letter = LobbyUserInterface.Instance.friendsLetterPopup;
        ContentFriendItem friend = Array.Find(UnityEngine.Object.FindObjectsOfType<ContentFriendItem>(), i => i.name.EndsWith("(Clone)"));
        Assert.NotNull(friend);
        friend.showFriendRequestOptionsButton.onClick.Invoke();
        EngineHost.Steps(30);
        FriendsPopupManager popup = LobbyUserInterface.Instance.friendsPopup;
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("Bob", popup.friendTitleText.text);

        // the free diamond gift, confirmed
        Tap("FriendsPopupManager.OnSendSimple");
        EngineHost.Steps(10);
        CommonUserInterface.Instance.genericPopup.buttonPositive.onClick.Invoke();
        EngineHost.Steps(30);
        Assert.Equal(1, Server(run, "bob")["inbox"][0]["h"].AsInt);

        // a letter: the history with the friend opens, the letter typed is confirmed and sent
        friend.showFriendRequestOptionsButton.onClick.Invoke();
        EngineHost.Steps(30);
        Tap("FriendsPopupManager.OnSendMessage");
        EngineHost.Steps(30);
        Func<string, object> F = n => typeof(ProfileItem2).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(profile);
        run.Log.Add("PROBE1 " + (F("cachedProfileData") != null) + " " + (F("pendingGiftItem") != null) + " " + UnityEngine.Object.FindObjectOfType<ContentChatPage>(true).gameObject.activeSelf);
        Tap("ProfileItem2.OnFriendsMessageHistorySendMessageClick");
        EngineHost.Steps(30);
        run.Log.Add("PROBE2 " + CommonUserInterface.Instance.popupProfileMessageInput.gameObject.activeInHierarchy);
        Player.Execute("type PopupProfileMessageInput.textInput See you soon");
        Tap("PopupProfileMessageInput.OnEndEdit");
        EngineHost.Steps(30);
        run.Log.Add("PROBE3 " + F("cardOptionsMessage") + " " + CommonUserInterface.Instance.genericPopup.gameObject.activeInHierarchy+ " " + CommonUserInterface.Instance.genericPopup.textBody.text);
        CommonUserInterface.Instance.genericPopup.buttonPositive.onClick.Invoke();
        EngineHost.Steps(30);
        run.Log.Add("PROBE4 " + Server(run, "bob").ToString());
        Assert.Equal(Base64("See you soon"), (string)Server(run, "bob")["inbox"][1]["msg64"]);
        } finally { File.WriteAllText("/tmp/B-profile/dbg3.txt", string.Join("\n", run.Log)); }
    }
}
