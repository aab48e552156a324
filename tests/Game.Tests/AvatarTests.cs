// The avatar scene (issue 12): the sample anthology's wardrobe (pack assetbundleanthology0avatar and its
// parts in assetbundleavatarpack0), opened from the lobby's avatar button on the anthology's card.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class AvatarTests
{
    readonly ITestOutputHelper output;
    public AvatarTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>The game from the start to the lobby (onboarding first for a new player), then anthology 0's card and its avatar button.</summary>
    static SceneAvatarManager OpenAvatarScreen(GameRun run, bool restart = false)
    {
        if (restart) run.Restart("wait 300"); else run.Play("wait 300");
        if (UnityEngine.Object.FindObjectOfType<SceneOnboardingManager>() != null)
        {
            Player.Execute("tap SceneOnboardingManager.OnGenreClick 1");
            Player.Execute("tap SceneOnboardingManager.OnStep3Continue");
            EngineHost.Steps(30);
            CommonUserInterface.Instance.genericPopup.buttonPositive.onClick.Invoke();
        }
        EngineHost.Steps(600);
        UnityEngine.Object.FindObjectsOfType<ThumbnailItem>().First(t => t.index == 0).OpenFocusPanelOnPointerUp();
        EngineHost.Steps(30);
        Player.Execute("tap SceneLobbyManager2.OnAvatarClick");
        EngineHost.Steps(300);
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
        Assert.True(avatar.gameObject.activeInHierarchy);
        var f1 = AssetsManager.Instance2.avatarPackAssets[0].components.First(c => c.id == "face0");
        output.WriteLine("FACE " + f1.neutralEmotionIsDifferentFromBody + " " + f1.emotions.Count + " " + (f1.emotions.Count > 0 ? f1.emotions[0].sprite?.name : "-"));
        Assert.Equal("body0Sprite hair0Sprite clothes0Sprite face0Sprite trinket0Sprite", Character(avatar));

        foreach (string line in new[] { "tap SceneAvatarManager.OnFilterHairClick", "tap SceneAvatarManager.NextAssetOfComponentType", "wait 30",
            "tap SceneAvatarManager.OnFilterFaceClick", "tap SceneAvatarManager.NextAssetOfComponentType", "wait 30",
            "tap SceneAvatarManager.ApplyChanges", "wait 100" })
            Player.Execute(line);
        output.WriteLine(string.Join("\n", run.Log));
        Assert.Equal("body0Sprite hair1Sprite clothes0Sprite face1Sprite trinket0Sprite", Character(avatar));

        avatar = OpenAvatarScreen(run, restart: true);
        Assert.Equal("body0Sprite hair1Sprite clothes0Sprite face1Sprite trinket0Sprite", Character(avatar));
    }
}
