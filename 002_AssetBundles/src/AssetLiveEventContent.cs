/*
 * Holds per-event visual settings as a ScriptableObject asset with no methods, so it only stores
 * values that designers edit in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attribute adds an asset-menu entry that creates new instances under the given default file
/// name.
/// </summary>
[CreateAssetMenu(fileName = "assetLiveEventContentX", menuName = "ROMANCE/Create assetLiveEventContentX", order = 1)]
public class AssetLiveEventContent : ScriptableObject
{
    public int index;
    public List<Sprite> thumbnailLargeFramesFront;
    public List<Sprite> thumbnailLargeFramesBack;
    public Sprite logo;
    public float logoScaleFactor = 1f;
    public int logoOffsetY;
    public int logoOffsetX;
    public List<AssetLiveEventContentCustomLanguageLogoOffset> customLanguageLogoOffset;
    public Sprite logoBackOptional;
    public float logoBackOptionalScaleFactor = 1f;
    public int logoBackOptionalOffsetY;
    public int logoBackOptionalOffsetX;
    public Color textColor;

    /// <summary>
    /// Initializers such as 0.18 apply only to newly created assets; saved assets keep their
    /// serialized values.
    /// </summary>
    public float frameChangeInterval = 0.18f;
    public bool disableBackAnimationLoop;

    public float innerShadowFrontAlpha = 1f;
    public float innerShadowBackAlpha = 1f;
}
