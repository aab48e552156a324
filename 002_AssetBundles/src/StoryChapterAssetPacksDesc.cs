/*
 * What one chapter of a story needs downloaded: its story asset packs (scenes), music, sfx and
 * video packs, the avatar, avatar extension, NPC and item animation packs, and the ink revisions
 * with their languages. The on-demand resource hints are parsed by StorySplashManager; the
 * requests it registers are kept here until the chapter releases them.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StoryChapterAssetPacksDesc
{
    public List<StoryChapterAssetPackInfo> assetPacks;
    public List<StoryChapterAssetPackInfo> assetPacksMusic;
    public List<StoryChapterAssetPackInfo> assetPacksSfx;
    public List<StoryChapterAssetPackInfo> assetPacksVideo;
    public List<StoryChapterAssetPackInfoList> assetPacksVideoLocalized;
    public List<int> avatarPacks;
    public List<int> avatarExtensionPacks;
    public List<int> npcAnimationPacks;
    public List<int> itemAnimationPacks;
    public List<StoryInkRevision2> inkRevisions;
    public List<string> onDemandResourcesHints;
    public List<string> excludedResourcesHints;
    public string wardrobeMixOverride = "";
    public int customRewardSceneIndex = -1;
    public bool preloadAvatarScene;
    public bool skipLoadKeepAliveBundlesForDefaultCompression;
    public bool skipLoadKeepAliveBundlesForLowEndDevices;
    public bool skipLoadSfxForLow;
    public bool skipLoadSfxForMid;
    public bool skipLoadSfxForHigh;

    /// <summary>
    /// On-demand resource requests registered for this chapter: kind, index, story, sub-index and
    /// whether the story is this chapter's own.
    /// </summary>
    [NonSerialized]
    private List<int[]> onDemandRequests = new List<int[]>();

    /// <summary>
    /// Starts a new set of on-demand requests, dropping any left from an earlier load.
    /// </summary>
    public void ResetOnDemandRequests()
    {
        onDemandRequests = new List<int[]>();
    }

    /// <summary>
    /// Registers one on-demand request.
    /// </summary>
    public void AddOnDemandRequest(int first, int second, int third, int fourth, bool ownStory)
    {
        if (onDemandRequests == null)
        {
            onDemandRequests = new List<int[]>();
        }
        onDemandRequests.Add(new int[] { first, second, third, fourth, ownStory ? 1 : 0 });
    }

    /// <summary>
    /// Releases the chapter's on-demand requests when the story is reset.
    /// </summary>
    public void ReleasePack()
    {
        onDemandRequests?.Clear();
    }

    /// <summary>
    /// Releases the chapter's on-demand requests when the story scene goes away.
    /// </summary>
    public void UnloadPack()
    {
        onDemandRequests?.Clear();
    }
}
