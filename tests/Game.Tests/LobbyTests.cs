// The lobby's jobs from the start: onboarding on a first start, browsing the catalogue by filter,
// searching it, opening a story's focus card and playing, and the lounge.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>Input lines, with taps the player can't type (a popup's button) run in between.</summary>
    static IEnumerable<string> Steps(params object[] steps)
    {
        foreach (object step in steps)
        {
            if (step is Action action) action();
            else yield return (string)step;
        }
    }

    static void TapPopupButton() => CommonUserInterface.Instance.genericPopup.buttonPositive.onClick.Invoke();

    [Fact]
    public void FirstStartGoesThroughOnboardingThenBackToTheLobby()
    {
        using var run = new GameRun();
        Player.Run(Steps("wait 300",
            "tap SceneOnboardingManager.OnStep0Continue", "wait 60",
            "tap SceneOnboardingManager.OnStep1Continue", "wait 60",
            "tap SceneOnboardingManager.OnStep2Continue", "wait 60",
            "tap SceneOnboardingManager.OnGenreClick 1", "tap SceneOnboardingManager.OnGenreClick 4",
            "tap SceneOnboardingManager.OnStep3Continue", "wait 30", (Action)TapPopupButton, "wait 300", "quit"));
        int lobby = run.IndexOf("scene loaded: SceneLobby2");
        int onboarding = run.IndexOf("scene loaded: SceneOnboarding", lobby + 1);
        int back = run.IndexOf("scene loaded: SceneLobby2", onboarding + 1);
        Assert.True(lobby >= 0 && onboarding > lobby && back > onboarding, string.Join("\n", run.Log));
        // the two genres chosen (fantasy, contemporary) are the account's preferences now
        Assert.Equal(new[] { (int)StoryFilter.newFilterFantasy, (int)StoryFilter.newFilterContemporary }, Account.Instance2.GetEndedStories());
        Assert.Equal(-1, run.IndexOf("scene loaded: SceneOnboarding", back + 1));
    }
}
