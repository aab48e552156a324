using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiComponentTests
{
    static (GameObject go, CanvasGroup group, AnimationCanvasGroupAlpha anim) Panel()
    {
        var go = new GameObject("Panel");
        go.SetActive(false);
        var group = go.AddComponent<CanvasGroup>();
        var anim = go.AddComponent<AnimationCanvasGroupAlpha>();
        return (go, group, anim);
    }

    [Fact]
    public void RepeatWithFlipWaitsThenFadesBackToStartAlpha()
    {
        using var run = new GameRun();
        var (go, group, anim) = Panel();
        anim.startAlpha = 0.2f; anim.endAlpha = 1; anim.animationTime = 0.5f;
        anim.repeatOnComplete = true; anim.repeatOnCompleteDelay = 1; anim.flipAnimationOnComplete = true;
        go.SetActive(true);

        EngineHost.Steps(25); // first fade (15 frames) done, replay delay running
        Assert.Equal(1f, group.alpha, 3);

        EngineHost.Steps(30); // replay started, now fading from end back to start
        Assert.InRange(group.alpha, 0.25f, 0.95f);

        EngineHost.Steps(20);
        Assert.Equal(0.2f, group.alpha, 3);
        Assert.True(go.activeSelf);
    }

    [Fact]
    public void DeviceTierHidesOnlyTheComponentsForTheCurrentTier()
    {
        using var run = new GameRun();
        Assert.Equal(DeviceTier.highEnd, PlatformChecks.GetCurrentTier());
        var high = new GameObject("High"); high.AddComponent<HideGameObjectForDeviceTierHigh>();
        var mid = new GameObject("Mid"); mid.AddComponent<HideGameObjectForDeviceTierMid>();
        var low = new GameObject("Low"); low.AddComponent<HideGameObjectForDeviceTierLow>();
        var highImage = new GameObject("HighImage"); var img = highImage.AddComponent<Image>();
        highImage.AddComponent<HideImageAlphaForDeviceTierHigh>();
        var highNoImage = new GameObject("HighNoImage"); highNoImage.AddComponent<HideImageAlphaForDeviceTierHigh>();
        var lowImage = new GameObject("LowImage"); var lowImg = lowImage.AddComponent<Image>();
        lowImg.color = Color.white;
        lowImage.AddComponent<HideImageAlphaForDeviceTierLow>();

        EngineHost.Steps(1);

        Assert.False(high.activeSelf);
        Assert.True(mid.activeSelf);
        Assert.True(low.activeSelf);
        Assert.True(highImage.activeSelf);
        Assert.Equal(0f, img.color.a);
        Assert.False(highNoImage.activeSelf);
        Assert.Equal(1f, lowImg.color.a);
    }

    [Fact]
    public void BackKeyTapsTheButtonOnlyWhenAllowed()
    {
        using var run = new GameRun();
        var go = new GameObject("Back");
        var button = go.AddComponent<Button>();
        var back = go.AddComponent<SystemBackButtonManager>();
        back.checkAgainstSemaphoreTag = UiResetScope.popups;
        int taps = 0;
        button.onClick.AddListener(() => taps++);
        int Press() { Player.Execute("key Escape"); return taps; }

        Assert.Equal(1, Press());
        button.interactable = false;
        Assert.Equal(1, Press());
        button.interactable = true;
        back.SetActiveLocal(false);
        Assert.Equal(1, Press());
        back.SetActiveLocal(true);
        SystemBackButtonManager.SetActiveGlobal(false);
        try { Assert.Equal(1, Press()); }
        finally { SystemBackButtonManager.SetActiveGlobal(true); }

        var popup = new GameObject("Popup");
        popup.SetActive(false);
        popup.AddComponent<SemaphoreManager>().semaphoreTag = UiResetScope.popups;
        popup.SetActive(true); // an open popup holds the back key
        Assert.Equal(1, Press());
        popup.SetActive(false);
        Assert.Equal(2, Press());
    }
}
