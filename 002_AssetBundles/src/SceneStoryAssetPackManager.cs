/*
 * Root of a story asset pack scene. It lists what the pack brings (back and front environments,
 * environment layers, story items, NPCs and the chapter ink) so the story, lobby, cutscene and
 * sketch managers can take them over and then destroy the pack's object. After the pack scene
 * loads, AssetsManager hands it the queue entry's on-demand checkpoint index, which is passed on
 * to every environment and layer, and the bundle name and folder it came from, passed on to every
 * environment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneStoryAssetPackManager : MonoBehaviour
{
    public List<StoryEnvironmentManager> environmentsBackList = new List<StoryEnvironmentManager>();
    public List<StoryEnvironmentManager> environmentsFrontList = new List<StoryEnvironmentManager>();
    public List<StoryEnvironmentLayerManager> environmentsLayersList = new List<StoryEnvironmentLayerManager>();
    public List<AssetStoryItem> storyItemsAssets = new List<AssetStoryItem>();
    public List<AssetStoryNpc> storyNpcAssets = new List<AssetStoryNpc>();
    public TextAsset chapterInk;

    private string assetBundleName = "";
    private int assetBundleFolderIndex;

    public void SetOnDemandResourcesCheckpointIndex(int checkpointIndex)
    {
        for (int i = 0; i < environmentsBackList.Count; i++)
        {
            if (null != environmentsBackList[i])
            {
                environmentsBackList[i].SetOnDemandResourcesCheckpointIndex(checkpointIndex);
            }
        }
        for (int i = 0; i < environmentsFrontList.Count; i++)
        {
            if (null != environmentsFrontList[i])
            {
                environmentsFrontList[i].SetOnDemandResourcesCheckpointIndex(checkpointIndex);
            }
        }
        for (int i = 0; i < environmentsLayersList.Count; i++)
        {
            if (null != environmentsLayersList[i])
            {
                environmentsLayersList[i].SetOnDemandResourcesCheckpointIndex(checkpointIndex);
            }
        }
    }

    public void SaveSceneAndAssetBundleName(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
        // the environments keep where they came from, which a cutscene saved on one of them records
        foreach (StoryEnvironmentManager environment in environmentsBackList.Concat(environmentsFrontList))
        {
            if (null != environment)
            {
                environment.SaveSceneAndAssetBundleName(bundleName, folderIndex);
            }
        }
    }
}
