/*
 * Editor-created asset holding a story's text files in four separate lists, one for each kind.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetSketchesData", menuName = "ROMANCE/Create assetSketchesData", order = 1)]
public class AssetSketchesData : ScriptableObject
{
    /// <summary>
    /// Unity serializes these public lists; nothing here ties their lengths or orders together.
    /// </summary>
    public List<TextAsset> sketchesFramesList;
    public List<TextAsset> sketchesActorsList;
    public List<TextAsset> sketchesLayersList;
    public List<TextAsset> sketchesDialogsList;
}
