/*
 * One social stat badge of the lobby data: a sprite per level, unlocked and locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SocialStatBadge
{
    public List<Sprite> sprites;
    public List<Sprite> spritesLocked;
}
