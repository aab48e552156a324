// Sign-in, promo-code and forget-account flows, played through the running game (issue 8).
using System;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using UnityEngine.Events;
using Xunit;

public class SignInTests
{
    /// <summary>Records the names of the given EventDispatcher events while the game runs.</summary>
    sealed class Events : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        readonly Dictionary<string, UnityAction> listeners = new Dictionary<string, UnityAction>();

        public Events(params string[] names)
        {
            foreach (string name in names)
            {
                listeners[name] = () => Seen.Add(name);
                EventDispatcher.Instance.Subscribe(name, listeners[name]);
            }
        }

        public void Dispose()
        {
            foreach (var l in listeners) EventDispatcher.Instance.UnsubscribeC(l.Key, l.Value);
        }
    }

    [Fact]
    public void SixDistinctCharactersRuleNeedsTwelveCharactersAndSixDifferent()
    {
        Assert.True(GameUtils.HasSixDistinctChars("abcdefabcdef"));
        Assert.False(GameUtils.HasSixDistinctChars("aaaaaabbbbbb"));
        Assert.False(GameUtils.HasSixDistinctChars("abcdef"));
        Assert.Equal("player1", GameUtils.FilterAlphanumeric("pl-ay er_1!"));
    }

    [Fact]
    public void UserPasswordSignInChecksNameAndPasswordAndSendsItsEvent()
    {
        using var run = new GameRun();
        using var events = new Events(UserpassSignInManager.onUserpassLoginSuccess, UserpassSignInManager.onUserpassLoginFailed);
        run.Play("wait 300",
            "tap AccountSignInManager.StartSignInLogic token user none 0",
            "type PopupUsernameInput.textInput aa-a!", "tap PopupUsernameInput.OnEndEdit", "wait 30",
            "tap AccountSignInManager.StartSignInLogic token user none 0",
            "type PopupUsernameInput.textInput player-one-2024", "tap PopupUsernameInput.OnEndEdit", "wait 30",
            "type PopupPasswordInput.textInput secret pw 98765", "tap PopupPasswordInput.OnEndEdit", "wait 30", "quit");
        Assert.Equal(new[] { "OnUserpassLoginFailed", "OnUserpassLoginSuccess" }, events.Seen);
    }

    [Fact]
    public void PromoCodeIsFilteredAndSentToTheServer()
    {
        using var run = new GameRun();
        using var events = new Events(PromoCodesManager.onPromoCodeConsumeSuccess, PromoCodesManager.onPromoCodeConsumeException);
        App42Log.SetDebug(true);
        PromoCodesManager.backendOperationResult = 0;
        run.Play("wait 2", "tap CommonUserInterface.ShowPopupPromoCodes",
            "type PopupPromoCodes.textInput -- !!", "tap PopupPromoCodes.OnEndEdit", "wait 1",
            "tap CommonUserInterface.ShowPopupPromoCodes",
            "type PopupPromoCodes.textInput ab-12 cd!", "tap PopupPromoCodes.OnEndEdit", "wait 2", "quit");
        App42Log.SetDebug(false);
        // the code of symbols alone is filtered to nothing and not sent; the second one is
        int second = run.IndexOf("> type PopupPromoCodes.textInput ab-12");
        Assert.True(second > 0 && run.IndexOf("custom code consumePromoCode") > second, string.Join("\n", run.Log));
        Assert.Equal(new[] { "OnPromoCodeConsumeSuccess" }, events.Seen);
        Assert.Equal(1, PromoCodesManager.backendOperationResult);
    }

    [Fact]
    public void ForgetAccountSuccessFillsTheProfileDeletedPopup()
    {
        using var run = new GameRun();
        using var events = new Events(AccountForgetManager.onAccountForgetSuccess, AccountForgetManager.onAccountForgetException);
        run.Play("wait 2", "tap BackendOperationsManager.RequestForgetAccount OnAccountForgetSuccess OnAccountForgetException",
            "wait 2", "quit");
        Assert.Equal(new[] { "OnAccountForgetSuccess" }, events.Seen);
        Assert.True(Account.Instance2.IsSketchEnabled);
        GenericPopupManager popup = CommonUserInterface.Instance.genericPopup;
        Assert.Contains("importanttitle", popup.textTitle.text);
        Assert.Contains("deleteprofilesuccess", popup.textBody.text);
    }
}
