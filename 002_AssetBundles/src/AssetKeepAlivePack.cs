/*
 * Editor-created ScriptableObject asset that groups lists of sound effect, music and ambient audio
 * clips under an integer index.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "assetKeepAlivePackX", menuName = "ROMANCE/Create assetKeepAlivePackX", order = 1)]
public class AssetKeepAlivePack : ScriptableObject
{
    public int index;
    public List<AudioClip> sfxList;
    public List<AudioClip> musicList;
    public List<AudioClip> ambientList;
}
