// The content part's rows: the back environment of the sample story's chapter asset pack (folder
// Anthology1, scene SceneStory0AssetPack0), which a story card names as its environment and which
// can become the loading theme; the pack manager lists it among its back environments.
public static partial class SceneTable
{
    static partial void AddContentRows()
    {
        Add("SceneStory0AssetPack0",
            "SceneStoryAssetPackManager/envStreet = StoryEnvironmentManager",
            "SceneStoryAssetPackManager.environmentsBackList = @SceneStoryAssetPackManager/envStreet");
    }
}
