// Sign-in, promo-code and forget-account flows, played through the running game.
using System;
using System.IO;
using System.Linq;
using com.shephertz.app42.paas.sdk.csharp;
using Xunit;

public class SignInTests
{
    [Fact]
    public void SixDistinctCharactersRuleNeedsTwelveCharactersAndSixDifferent()
    {
        Assert.True(GameUtils.HasSixDistinctChars("abcdefabcdef"));
        Assert.False(GameUtils.HasSixDistinctChars("aaaaaabbbbbb"));
        Assert.False(GameUtils.HasSixDistinctChars("abcdef"));
        Assert.Equal("player1", GameUtils.FilterAlphanumeric("pl-ay er_1!"));
    }

    [Fact]
    public void UserPasswordSignInFromTheLobbyReachesTheServerAndShowsTheOutcome()
    {
        using var run = new GameRun();
        SyncTests.NewProcess();
        using var events = new SyncTests.Events(UserpassSignInManager.onUserpassLoginSuccess, UserpassSignInManager.onUserpassLoginFailed,
            "OnAccountSignInRequestSuccess", "OnAccountSignInRequestException");
        // the lobby's settings button, then the settings popup's sign-in button
        Player.Run(SyncTests.Lines(SyncTests.ToLobby(), "tap SceneLobbyManager2.OnSettingsClick",
            "tap PopupSettingsManager.OnUserpassSignInClick", "wait 30", "show /CommonUserInterface/popupUsernameInput",
            "type PopupUsernameInput.textInput", "tap PopupUsernameInput.OnEndEdit", "wait 30",
            "tap PopupSettingsManager.OnUserpassSignInClick",
            "type PopupUsernameInput.textInput player-one-2024", "tap PopupUsernameInput.OnEndEdit", "wait 30",
            "type PopupPasswordInput.textInput secret pw 98765", "tap PopupPasswordInput.OnEndEdit", "wait 30",
            // signed out, the same name with another password is refused by the server
            "tap UserpassSignInManager.LogOut", "tap PopupSettingsManager.OnUserpassSignInClick",
            "type PopupUsernameInput.textInput player-one-2024", "tap PopupUsernameInput.OnEndEdit", "wait 30",
            "type PopupPasswordInput.textInput other-pass-456", "tap PopupPasswordInput.OnEndEdit", "wait 30", "quit"));
        Assert.StartsWith("show /CommonUserInterface/popupUsernameInput: shown", run.Log.Find(l => l.StartsWith("show ")));
        // the device's own registration at the start, the empty name refused, the name and password signed in, the wrong password
        Assert.Equal(new[] { "OnAccountSignInRequestSuccess", "OnUserpassLoginFailed", "OnUserpassLoginSuccess", "OnAccountSignInRequestSuccess",
            "OnUserpassLoginSuccess", "OnAccountSignInRequestException" }, events.Seen);
        Assert.Contains("signinlinkuserpass", LastPopup(run, run.IndexOf("> tap UserpassSignInManager.LogOut")));
        Assert.Equal(OperationResultCode.AuthorizationFailed, BackendOperationsManager.Instance2.GetLastOperationCode());
        Assert.Contains("unknownerror", LastPopup(run, run.Log.Count));
        Assert.DoesNotContain(run.Log, l => l.StartsWith("error:"));
    }

    /// <summary>The lobby's settings, then a user name and password typed in their popups.</summary>
    static string[] SignIn(string name, string password) => new[] { "tap SceneLobbyManager2.OnSettingsClick",
        "tap PopupSettingsManager.OnUserpassSignInClick", "wait 30", "type PopupUsernameInput.textInput " + name, "tap PopupUsernameInput.OnEndEdit", "wait 30",
        "type PopupPasswordInput.textInput " + password, "tap PopupPasswordInput.OnEndEdit", "wait 30" };

    [Fact]
    public void ASecondDeviceSignedInWithTheNameAndPasswordComesBackOnTheFirstDevicesAccountAndSave()
    {
        // the first device: story 1's chapter read (its save goes to the server), then a name linked to the account
        using var first = new GameRun();
        LoungeTests.PromoCodes(first);
        string[] shown = { "show /SceneLobbyManager2/diamondsText" }, card = LoungeTests.Card.Append("show FocusItem").ToArray();
        first.Play(LoungeTests.Story1Chapter.Concat(shown).Concat(card).Concat(SignIn("reader-abc-7788", "tea-garden-5190")).Append("quit"));
        string account = Account.Instance2.DeviceId;
        Assert.Contains("signinlinkuserpass", LastPopup(first, first.Log.Count));
        string[] seen = first.Log.Where(l => l.StartsWith("show ")).ToArray();

        // the second device: its own data folder, the same server (its server folder is the first device's)
        using var second = new GameRun();
        Directory.CreateSymbolicLink(Path.Combine(second.DataDir, "server"), Path.Combine(first.DataDir, "server"));
        second.Play(StoryTests.Onboarding.Concat(SignIn("reader-abc-7788", "wrong-pass-4321")).Append("quit"));
        Assert.Contains("unknownerror", LastPopup(second, second.Log.Count));
        Assert.NotEqual(account, Account.Instance2.DeviceId);

        // started again, the right password: the game restarts on the first device's account and save
        SyncTests.NewProcess();
        int from = second.Log.Count;
        second.Restart(new[] { "wait 300" }.Concat(SignIn("reader-abc-7788", "tea-garden-5190"))
            .Concat(new[] { "tap GenericPopupManager.buttonPositive", "wait 600" }).Concat(shown).Concat(card).Append("quit"));
        Assert.Contains("signinsuccessrestart", LastPopup(second, second.IndexOf("> tap GenericPopupManager.buttonPositive", from)));
        Assert.Equal(account, Account.Instance2.DeviceId);
        // the same gems and the same story card (its chapter played) as on the first device
        Assert.Equal(seen, second.Log.Skip(from).Where(l => l.StartsWith("show ")));
    }

    /// <summary>The generic popup shown last before that line of the log ("popup: title | body").</summary>
    static string LastPopup(GameRun run, int before) => run.Log.Take(before).Last(l => l.StartsWith("popup: "));

    [Fact]
    public void PromoCodeIsFilteredSentAndItsOutcomeShown()
    {
        using var run = new GameRun();
        SyncTests.NewProcess();
        using var events = new SyncTests.Events(PromoCodesManager.onPromoCodeConsumeSuccess, PromoCodesManager.onPromoCodeConsumeException);
        // the server's code table
        Directory.CreateDirectory(Path.Combine(run.DataDir, "server"));
        File.WriteAllText(Path.Combine(run.DataDir, "server", "promocodes.json"), "{\"WELCOME10\":{\"h\":10}}");
        App42Log.SetDebug(true);
        Player.Run(SyncTests.Lines("wait 300", "tap GenericPopupManager.Hide", "wait 30",
            "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput -- !!", "tap PopupPromoCodes.OnEndEdit", "wait 1",
            "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput welcome-10!", "tap PopupPromoCodes.OnEndEdit", "wait 30",
            "tap GenericPopupManager.Hide", "wait 30",
            "tap CommonUserInterface.ShowPopupPromoCodes", "type PopupPromoCodes.textInput welcome 10", "tap PopupPromoCodes.OnEndEdit", "wait 30",
            "quit"));
        App42Log.SetDebug(false);
        // the code of symbols alone is filtered to nothing and not sent; the known code grants once
        Assert.Equal(2, run.Log.FindAll(l => l.Contains("custom code consumePromoCode")).Count);
        Assert.Equal(new[] { "OnPromoCodeConsumeSuccess", "OnPromoCodeConsumeSuccess" }, events.Seen);
        Assert.Contains("youreceived", LastPopup(run, run.IndexOf("> tap GenericPopupManager.Hide", run.IndexOf("welcome-10!"))));
        Assert.Equal(10, Account.Instance2.BestScore.Value());
        Assert.Contains("promocodeinvalid2", LastPopup(run, run.Log.Count));
    }

    [Fact]
    public void ForgetAccountLogsOutAndRestartsWithANewAccount()
    {
        using var run = new GameRun();
        SyncTests.NewProcess();
        using var events = new SyncTests.Events(AccountForgetManager.onAccountForgetSuccess, AccountForgetManager.onAccountForgetException);
        string forgotten = null;
        Player.Run(SyncTests.Lines("wait 2",
            // before the device was ever registered the server has no account to forget: the error popup
            "tap BackendOperationsManager.RequestForgetAccount OnAccountForgetSuccess OnAccountForgetException", "wait 2",
            "wait 300", (Action)(() => forgotten = Account.Instance2.DeviceId),
            "tap BackendOperationsManager.RequestForgetAccount OnAccountForgetSuccess OnAccountForgetException", "wait 30",
            "tap GenericPopupManager.buttonPositive", "wait 300", "quit"));
        int asked = run.IndexOf("> tap GenericPopupManager.buttonPositive");
        Assert.Contains("unknownerror", LastPopup(run, run.IndexOf("> wait 300")));
        Assert.Contains("deleteprofilesuccess", LastPopup(run, asked));
        Assert.Equal(new[] { "OnAccountForgetSuccess", "OnAccountForgetSuccess" }, events.Seen);
        // the profile is wiped and the game starts again, registering the device anew
        Assert.True(run.IndexOf("scene loaded: SceneRestart", asked) > 0);
        Assert.False(string.IsNullOrEmpty(Account.Instance2.DeviceId));
        Assert.NotEqual(forgotten, Account.Instance2.DeviceId);
    }
}
