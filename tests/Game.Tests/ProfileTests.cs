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
        EngineHost.Steps(30);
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
        File.WriteAllText("/tmp/prof-dbg.txt", Server(run, Me).ToString() + "\n" + Account.Instance2.Profile.Credo + "|" + profile.credoText.text + "|" + string.Join("\n", run.Log));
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
}
