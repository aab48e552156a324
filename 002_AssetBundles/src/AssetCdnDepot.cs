/*
 * An asset made from Unity's Create menu that stores two groups of nine URL strings, plus an index
 * label, a minimum revision number and a forget flag.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "assetCdnDepotX", menuName = "ROMANCE/Create assetCdnDepotX", order = 1)]
public class AssetCdnDepot : ScriptableObject
{
	public string index;
	public string cdnDepotUrl0;
	public string cdnDepotUrl1;
	public string cdnDepotUrl2;
	public string cdnDepotUrl3;
	public string cdnDepotUrl4;
	public string cdnDepotUrl5;
	public string cdnDepotUrl6;
	public string cdnDepotUrl7;
	public string cdnDepotUrl8;

	/// <summary>
	/// A second group of nine slots that runs parallel to cdnDepotUrl0 through cdnDepotUrl8.
	/// </summary>
	public string cdnDepotUrlRu0;
	public string cdnDepotUrlRu1;
	public string cdnDepotUrlRu2;
	public string cdnDepotUrlRu3;
	public string cdnDepotUrlRu4;
	public string cdnDepotUrlRu5;
	public string cdnDepotUrlRu6;
	public string cdnDepotUrlRu7;
	public string cdnDepotUrlRu8;
	public int minRevision = 0;        
	public bool forget = false;

}
