// The avatar part's scene rows: the popup naming an avatar collection (CommonUserInterface's, sliding
// itself, hidden until shown), the lobby's wheel of fortune (a panel of SceneLobby2 inside its
// backdrop wheelFade, which OpenWheelOfFortuneFinal fades in, so it starts hidden), and the anthology's
// avatar scene (pack assetbundleanthology<N>avatar), whose manager AssetsManager registers and hides.
// As the avatar scene finishes loading, the character prefab it builds from the parts gets its
// manager, and the slot tabs (hair, clothes, face, trinket) one icon each with an on and an off sprite.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class SceneTable
{
    static partial void AddAvatarRows()
    {
        Add("SceneStart",
            "CommonUserInterface/avatarCollectionsInput = PopupAvatarCollectionsInput CanvasGroup AnimatedPopupManager",
            "PopupAvatarCollectionsInput.animatedPopupManager = @CommonUserInterface/avatarCollectionsInput",
            "PopupAvatarCollectionsInput.go.active = False",
            // the list of the avatar's collections slides and fades itself, a row per collection (hidden until opened)
            "CommonUserInterface/avatarCollectionsItem = AvatarCollectionsItem CanvasGroup AnimatedPopupManager",
            "AvatarCollectionsItem.animatedPopupManager = @CommonUserInterface/avatarCollectionsItem",
            "AvatarCollectionsItem.go.active = False");
        Add("SceneLobby2",
            "SceneLobbyManager2/wheelFade = CanvasGroup",
            "SceneLobbyManager2/wheelItem = WheelItem",
            "SceneLobbyManager2/wheelItem/starsAnimation = Image",
            "SceneLobbyManager2.wheelFade.active = False",
            "SceneLobbyManager2.wheelItem.active = False");
        Add("SceneAnthology0Avatar",
            "SceneAvatarManager = SceneAvatarManager SemaphoreManager",
            "SceneAvatarManager/buttonDiscardPanel = Button Image",
            "Button.targetGraphic = @SceneAvatarManager/buttonDiscardPanel",
            "SceneAvatarManager/applyParticles = AnimationScale");
        // the collection notifications fade out and then close themselves
        foreach (string notification in new[] { "Add", "Undo", "AlreadyAdded", "Deleted", "Selected", "Unselected" })
            Add("SceneAnthology0Avatar",
                "SceneAvatarManager/avatarCollectionsNotification" + notification + " = QuietNotificationManager CanvasGroup AnimationCanvasGroupAlpha",
                "QuietNotificationManager.hideParentAtEnd = True");
        // the back key: the avatar screen (over the lobby) holds the views' semaphore, and its discard button, which
        // leaves it, answers the back key unless a popup is open over it
        Add("SceneAnthology0Avatar",
            "SemaphoreManager.semaphoreTag = views",
            "SceneAvatarManager/buttonDiscardPanel = SystemBackButtonManager",
            "SystemBackButtonManager.checkAgainstSemaphoreTag = popups");
        // the avatar screen's own header fades itself in and out as the story's does (hidden at first), so its
        // buttons answer while it is shown
        Add("SceneAnthology0Avatar",
            "SceneAvatarManager/storyInterfaceHeaderManager = CanvasGroup AnimationCanvasGroupAlpha",
            "AnimationCanvasGroupAlpha.endAlpha = 1",
            "AnimationCanvasGroupAlpha.playOnEnable = False");
        // the avatar's "top" panel, which fades itself in and out (hidden until the avatar's share comes)
        Add("SceneAnthology0Avatar", "SceneAvatarManager/socialStatsAvatar = SocialStatsAvatarManager CanvasGroup AnimationCanvasGroupAlpha");
        SceneManager.sceneLoaded += LinkAvatarObjects;
    }

    static void LinkAvatarObjects(Scene scene, LoadSceneMode mode)
    {
        // a collection's row: its number badge fades with the row
        if (scene.name == "SceneStart")
            BuildPrefabs(new[] { "AvatarCollectionsItem.collectionObjectPrefab = AvatarCollectionObject", "AvatarCollectionObject.indexBadge = CanvasGroup" },
                CommonUserInterface.Instance.avatarCollectionsItem);
        var lobby = scene.name == "SceneLobby2" ? Object.FindObjectOfType<SceneLobbyManager2>() : null;
        if (lobby != null)
        {
            // the wheel sits in its backdrop, which the lobby fades in (it wakes when first shown)
            lobby.wheelItem.transform.SetParent(lobby.wheelFade.transform, false);
            lobby.wheelItem.SetActive(true);
        }
        if (!scene.name.StartsWith("SceneAnthology") || !scene.name.EndsWith("Avatar")) return;
        // the character the screen builds from its parts (AssetsManager's prefab, as for the story)
        BuildPrefabs(new[] { "AssetsManager.playerCharacterPrefab = PlayerCharacterManager CanvasGroup" });
        var avatar = Object.FindObjectOfType<SceneAvatarManager>();
        avatar.buttonDiscardPanel.onClick.AddListener(avatar.DiscardChanges);
        for (int i = avatar.filters.Count; i < 4; i++)
        {
            avatar.filters.Add(Child(avatar.transform, "filter" + i).AddComponent<Image>());
            avatar.filtersOnSD.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
            avatar.filtersOffSD.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
        }
    }
}
