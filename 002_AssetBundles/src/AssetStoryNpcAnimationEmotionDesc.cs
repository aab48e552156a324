/*
 * A serializable record that pairs a CharacterEmotion with its sprite frames and integer X and Y
 * offsets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AssetStoryNpcAnimationEmotionDesc
{
    public CharacterEmotion type;
    public List<Sprite> frames;
    public int offsetX;
    public int offsetY;
}
