/*
 * Serializable settings for one story chapter's content package, listing its on-demand resource
 * checkpoints.
 */
using System.Collections.Generic;

[System.Serializable]
public class StoryChapterAssetPackInfo
{
    public int index;
    public int storyIndexOptional = -1;
    public bool keepAlive;
    public List<OnDemandResourcesCheckpoint> onDemandResourcesCheckpoints;
}
