/*
 * Serializable record pairing an id with wide, square and offer sprites.
 */
using System;
using UnityEngine;

[Serializable]
public class ProducThumbnailGraphics {
    public string id;
    public Sprite spriteWide;
    public Sprite spriteSquare;
    public Sprite spriteOffer;
}
