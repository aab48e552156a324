/*
 * Plain data holders: a record describing one avatar component by id, index, level, priority,
 * label, tags and hidden, locked and default flags, and a Unity asset keeping three sprite lists
 * for small gifts, large gifts and trade matches.
 */
using System;

using System.Collections.Generic;

using UnityEngine;



internal class AvatarComponentData
{
    public string Id;



    public int Index;



    public byte Level;



    public byte Priority;



    public string Label;



    public bool IsHidden;



    public bool IsLocked;



    public bool IsDefault;



    public string[] Tags;
}



[CreateAssetMenu(fileName = "assetProfileData3", menuName = "ROMANCE/Create assetProfileData3", order = 1)]

public class AssetProfileData3 : ScriptableObject
{
    public List<Sprite> smallGiftSprites;



    public List<Sprite> largeGiftSprites;



    public List<Sprite> tradeMatchSprites;
}
