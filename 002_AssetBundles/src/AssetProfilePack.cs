/*
 * A project asset, created from the editor's asset menu, holding an index and three sprite lists
 * for public profile themes, characters and cutscenes.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetProfilePack", menuName = "ROMANCE/Create assetProfilePackX", order = 1)]
public class AssetProfilePack : ScriptableObject
{
    public int index = 0;
    public List<Sprite> publicProfileThemes = null;
    public List<Sprite> publicProfileChars = null;
    public List<Sprite> publicProfileCutscenes = null;
}
