// The content part's rows: the back environment of the sample story's chapter asset pack (folder
// Anthology1, scene SceneStory0AssetPack0), which a story card names as its environment and which
// can become the loading theme. A row can't point a field at another object, so the pack manager's
// environment list is filled as the scene finishes loading.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class SceneTable
{
    static partial void AddContentRows()
    {
        Add("SceneStory0AssetPack0",
            "SceneStoryAssetPackManager/envStreet = StoryEnvironmentManager");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "SceneStory0AssetPack0") return;
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                SceneStoryAssetPackManager pack = root.GetComponent<SceneStoryAssetPackManager>();
                StoryEnvironmentManager environment = pack == null ? null : root.GetComponentInChildren<StoryEnvironmentManager>(true);
                if (environment != null && !pack.environmentsBackList.Contains(environment)) pack.environmentsBackList.Add(environment);
            }
        };
    }
}
