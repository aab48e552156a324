/*
 * ScriptableObject asset, made from the ROMANCE editor menu, that holds one collectable card: its
 * index and the frames of its animation.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetCollectableCardX", menuName = "ROMANCE/Create assetCollectableCardX", order = 1)]
public class AssetCollectableCard : ScriptableObject
{
    public int index;
    public List<Sprite> frames;
    public float frameChangeInterval = 0.05f;
}
