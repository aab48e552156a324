/*
 * Holds data only, with no behaviour of its own: animation sprites and their interval, a sound,
 * text ids, and colours, bounds and size limits for several text blocks, all set per asset in the
 * Unity editor.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds an editor menu entry that creates new instances, with "assetLiveOfferContentX" as the
/// default file name.
/// </summary>
[CreateAssetMenu(fileName = "assetLiveOfferContentX", menuName = "ROMANCE/Create assetLiveOfferContentX", order = 1)]
public class AssetLiveOfferContent : ScriptableObject
{
    public int index;

    public List<Sprite> frames;
    public float frameChangeInterval = 0.1f;

    public AudioClip audioClip;

    public string textFooterId = "";
    /// <summary>
    /// Colour fields have no initialiser, so they start as (0,0,0,0), which is fully transparent
    /// until they are set in the editor.
    /// </summary>
    public Color textFooterColor;
    public int textLeft;
    public int textRight;
    public int texTop;
    public int textBottom;
    public int textMaxWidth = 470;
    public int textLineHeight = 100;

    public int textMaxSize = 24;
    public string textBodyId = "";
    public Color textColor;

    public int textSubtitleLeft;
    public int textSubtitleRight;
    public int textSubtitleTop;
    public int textSubtitleBottom;
    public int textSubtitleMaxWidth = 470;
    public int textSubtitleMaxSize = 24;
    public string textSubtitleId = "";
    public Color textSubtitleColor;
    public bool textSubtitleIsItalic;

    public int textTimerLeft;
    public int textTimerRight;
    public int textTimerTop;
    public int textTimerBottom;
    public int textTimerMaxWidth = 470;
    public int textTimerMaxSize = 24;
    public Color textTimerColor;

    
    public string textButtonId = "";
 
    public string textInfoTitleId = "";
    public string textInfoBodyId = "";
    public string textInfoBodyId2 = "";
}
