/*
 * Serializable pair that links one CharacterEmotion to the sprite drawn for it.
 */
using System;
using UnityEngine;

[Serializable]
public struct AssetAvatarComponentEmotionDesc
{
    public CharacterEmotion type;
    public Sprite sprite;
}
