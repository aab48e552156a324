// The lounge's scene (pack assetbundleanthology0lounge), whose manager AssetsManager registers and
// hides until the lobby shows it.
public static partial class SceneTable
{
    static void AddLoungeRows()
    {
        Add("SceneAnthology0Lounge",
            "SceneLoungeManager = SceneLoungeManager");
    }
}
