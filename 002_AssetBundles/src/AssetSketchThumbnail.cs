/*
 * Data-only Unity asset: lists of colour and greyscale sprites, no playback logic.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetSketchThumbnailX", menuName = "ROMANCE/Create assetSketchThumbnailX", order = 1)]
public class AssetSketchThumbnail : ScriptableObject
{
    public int sketchId;
    public List<Sprite> framesColor;
    public List<Sprite> framesGrayscale;
    /// <summary>
    /// The 0.1 default applies to newly created assets; the inspector can change it.
    /// </summary>
    public float frameChangeInterval = 0.1f;
}
