/*
 * Describes one story character as a Unity ScriptableObject made from the editor menu: names, body
 * and overlay sprites, an emotion list and integer offsets. Every public field is serialized into
 * the asset and edited in the inspector. The on-demand resources checkpoint index is a private
 * field without SerializeField, so Unity does not save it, and it starts at -1 whenever the asset
 * is loaded. That index is reached only through the numbered get and set methods. They all touch
 * the same field, so whichever setter ran last decides what every getter returns.
 */
using System.Collections.Generic;
using UnityEngine;

// generate assets with menu:  ROMANCE -> Create assetStoryXCharY
[CreateAssetMenu(fileName = "assetStoryXCharY", menuName = "ROMANCE/Create assetStoryXCharY", order = 1)]
public class AssetStoryNpc : ScriptableObject
{
    // identifier
    public string id; // name
    public string idAka; // name alternative
    /// <summary>
    /// Nothing in this class looks up id, idAka or mappings, so any matching against these names
    /// happens in calling code.
    /// </summary>
    public List<string> mappings; // name mappings to consider

    // property
    public string property; // misc property

    // body
    public Sprite bodySprite;
    /// <summary>
    /// The class never applies the body offsets itself; they are plain stored whole numbers for the
    /// renderer to read.
    /// </summary>
    public int bodyOffsetX;
    public int bodyOffsetY;

    // this is the etc1 alpha portion of the body
    public Sprite bodySpriteEtc1Alpha;
    /// <summary>
    /// Both flags default to false, so an asset fresh from the menu starts with neither apply
    /// option set.
    /// </summary>
    public bool bodySpriteEtc1AlphaApplyToDefSD = false;
    public bool bodySpriteEtc1AlphaApplyToDefHD = false;
    /// <summary>
    /// These have no initializer, so they read 0 until filled in the inspector.
    /// </summary>
    public int bodySpriteEtc1AlphaOriginalWidth;
    public int bodySpriteEtc1AlphaOriginalHeight;

    // emotions
    public List<AssetStoryNpcEmotionDesc> emotions;
    /// <summary>
    /// One face offset pair sits beside the whole emotions list rather than inside each entry, so
    /// every emotion shares it.
    /// </summary>
    public int faceOffsetX;
    public int faceOffsetY;

    // overlay
    public Sprite overlaySprite;
    public int overlayOffsetX;
    public int overlayOffsetY;

    // dialog
    public int dialogOffsetY;

    // attributes
    public bool isMissingBody;
    public bool disableEmotionFade;
    /// <summary>
    /// This defaults to false and both centered offsets default to 0, so a new asset carries no
    /// centered adjustment values.
    /// </summary>
    public bool applyOffsetsOnCenterAppearScenario = false;
    public int offsetWhenCenteredX = 0;
    public int offsetWhenCenteredY = 0;

    // on demand resources
    private int onDemandResourcesCheckpointIndex = -1;

    /// <summary>
    /// The enum defaults to its unchanged member, so an asset only asks for a different overlay
    /// hierarchy position when set in the inspector.
    /// </summary>
    public StoryNpcOverlayComponentHierarchyPosition hierarchyPosition = StoryNpcOverlayComponentHierarchyPosition.unchanged;
    /// <summary>
    /// Both side flags default to true, so dialogOffsetY is marked for the npc side and the player
    /// side unless one is cleared.
    /// </summary>
    public bool dialogOffsetAppliesToNpcSide = true;
    public bool dialogOffsetAppliesToPlayerSide = true;

    /// <summary>
    /// All twenty-five getters return the same private field, so they are interchangeable. A read
    /// through any of them sees the last write from any setter, or -1 if none has run since load.
    /// </summary>
    public int GetCheckpointIndex01() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex02() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex03() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex04() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex05() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex06() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex07() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex08() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex09() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex10() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex11() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex12() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex13() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex14() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex15() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex16() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex17() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex18() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex19() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex20() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex21() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex22() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex23() { return onDemandResourcesCheckpointIndex; }
    public int GetCheckpointIndex24() { return onDemandResourcesCheckpointIndex; }
    /// <summary>
    /// The last getter returns the same shared value as the first one.
    /// </summary>
    public int GetCheckpointIndex25() { return onDemandResourcesCheckpointIndex; }

    /// <summary>
    /// All thirty-five setters overwrite that one field with no range or sign check, so the last
    /// call wins. For example, SetCheckpointIndex30(4) followed by GetCheckpointIndex01() returns
    /// 4, and a later SetCheckpointIndex02(-1) makes every getter return -1 again.
    /// </summary>
    public void SetCheckpointIndex01(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex02(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex03(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex04(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex05(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex06(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex07(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex08(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex09(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex10(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex11(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex12(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex13(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex14(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex15(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex16(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex17(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex18(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex19(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex20(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex21(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex22(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex23(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex24(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex25(int index) { onDemandResourcesCheckpointIndex = index; }
    /// <summary>
    /// Setters from 26 on have no getter with the same number, yet the value they store is still
    /// read back through any of the twenty-five getters.
    /// </summary>
    public void SetCheckpointIndex26(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex27(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex28(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex29(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex30(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex31(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex32(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex33(int index) { onDemandResourcesCheckpointIndex = index; }
    public void SetCheckpointIndex34(int index) { onDemandResourcesCheckpointIndex = index; }
    /// <summary>
    /// The last setter writes the same shared field. The value lives only in memory because the
    /// field is not serialized.
    /// </summary>
    public void SetCheckpointIndex35(int index) { onDemandResourcesCheckpointIndex = index; }
}
