/*
 * Designer-created asset that pairs a story item id and its mapping strings with a sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ROMANCE/Create assetStoryXItemY", fileName = "assetStoryXItemY", order = 1)]
public class AssetStoryItem : ScriptableObject
{
    public string id;
    public List<string> mappings;
    public Sprite sprite;
}
