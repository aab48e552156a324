// The profile part's objects in the lobby scene: the public profile panel and the rewards panel,
// each inside its backdrop (the lobby shows the backdrop and scales the panel in; the panel closes by
// hiding its parent), and the daily reward popups, all hidden until the lobby opens them. Rows can
// only add components, so the panels are put into their backdrops and hidden when the scene has
// loaded, as the scene file holds them.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    static partial void AddProfileRows()
    {
        Add("SceneLobby2",
            "SceneLobbyManager2/profileFade2 = CanvasGroup",
            "SceneLobbyManager2/profileItem2 = ProfileItem2",
            "SceneLobbyManager2/profileItem2/mainScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/charactersScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/storiesScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/cutscenesScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/anthologyAchievementsScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/wishedCardScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/contentHallOfFamePage/hallOfFameScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/contentAvatarPage/avatarScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/contentProfileThemesPage/themesScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/contentFriendsPage/friendsScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/contentChatPage/chatScrollView = ScrollRect",
            "SceneLobbyManager2/profileItem2/avatarHeader/nickNameText = CanvasGroup",
            "SceneLobbyManager2/profileItem2/credoText = CanvasGroup",
            "SceneLobbyManager2/profileItem2/loveText = CanvasGroup",
            "SceneLobbyManager2/profileItem2/contentProfileThemesPage = CanvasGroup",
            "SceneLobbyManager2/rewardFade = CanvasGroup",
            "SceneLobbyManager2/rewardItem = RewardsItem");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            SceneLobbyManager2 lobby = scene.name == "SceneLobby2" ? Object.FindObjectOfType<SceneLobbyManager2>() : null;
            if (lobby == null) return;
            lobby.profileItem2.transform.SetParent(lobby.profileFade2.transform, false);
            lobby.rewardItem.transform.SetParent(lobby.rewardFade.transform, false);
            foreach (GameObject hidden in new[] { lobby.profileFade2, lobby.rewardFade, lobby.dailyRewardManager.gameObject,
                lobby.returnRewardManager.gameObject, lobby.dailyReturnRewardsManager.gameObject })
            {
                hidden.SetActive(false);
            }
        };
    }
}
