/*
 * Data asset pairing a sketchId with the ordered list of actor sprites it uses.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetSketchActorsX", menuName = "ROMANCE/Create assetSketchActorsX", order = 1)]
public class AssetSketchActors : ScriptableObject
{
	public int sketchId;

	public List<Sprite> actors;
}
