/*
 * Serializable pair that links one CharacterEmotion to the sprite drawn for it.
 */
using System;
using UnityEngine;

[Serializable]
public struct AssetStoryNpcEmotionDesc
{
    public CharacterEmotion type;
    public Sprite sprite;
}
