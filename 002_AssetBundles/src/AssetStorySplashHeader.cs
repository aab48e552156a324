/*
 * Data asset holding one integer splash header index, created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "assetStoryXSplashHeader", menuName = "ROMANCE/Create assetStoryXSplashHeader", order = 1)]
public class AssetStorySplashHeader : ScriptableObject{
    public int index;
}
