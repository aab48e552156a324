/*
 * Holds one animated story item as an editor-created asset: its index and id, its sprite frames,
 * and the fixed time each frame stays visible.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScriptableObject that stores sequence of animated images. 
/// </summary>
[CreateAssetMenu(fileName = "assetItemAnimationPackX", menuName = "ROMANCE/Create assetItemAnimationPackX", order = 1)]
public class AssetStoryItemAnimation : ScriptableObject
{
    public int index;
    public string itemId;
    public List<Sprite> frames;
    public float frameChangeInterval = 0.1f; // how long one frame will be shown in seconds

    /// <summary>
    /// Keeps only the part of itemId before its first space, so "ring (gold)" becomes "ring".
    /// </summary>
    public void CutItemIdAtFirstSpace()
    {
        if (itemId != null && itemId.IndexOf(' ') >= 0)
        {
            itemId = itemId.Substring(0, itemId.IndexOf(' '));
        }
    }

    public bool HasAnyFrames()
    {
        return frames != null && frames.Count > 0;
    }
}
