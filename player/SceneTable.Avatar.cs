// The avatar part's scene rows: the lobby's wheel of fortune (a panel of SceneLobby2 that
// OpenWheelOfFortuneFinal shows by fading in wheelFade, so both start hidden), and the anthology's
// avatar scene (pack assetbundleanthology0avatar), whose manager AssetsManager registers and hides.
public static partial class SceneTable
{
    static partial void AddAvatarRows()
    {
        Add("SceneLobby2",
            "SceneLobbyManager2/wheelFade = CanvasGroup",
            "SceneLobbyManager2/wheelItem = WheelItem",
            "SceneLobbyManager2.wheelFade.active = False",
            "SceneLobbyManager2.wheelItem.active = False");
        Add("SceneAnthology0Avatar",
            "SceneAvatarManager = SceneAvatarManager");
    }
}
