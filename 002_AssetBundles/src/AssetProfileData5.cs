/// <summary>
/// Stores a list of sprites set up as an asset and finds one by its exact name, which is a fixed
/// prefix plus a given number.
/// </summary>
[UnityEngine.CreateAssetMenu(fileName = "assetProfileData5", menuName = "ROMANCE/Create assetProfileData5", order = 1)]
public class AssetProfileData5 : UnityEngine.ScriptableObject
{
public System.Collections.Generic.List<UnityEngine.Sprite> skinShopPreview;
public AssetProfileData5()
{
}
public UnityEngine.Sprite FindSkinShopPreviewSprite(int index)
{
if (index >= 0 && null != this.skinShopPreview && this.skinShopPreview.Count > 0) {
// For example, index 3 searches for "skinshoppreview3".
string spriteName = "skinshoppreview" + index;
for (int i = 0; i < this.skinShopPreview.Count; i = i + 1) {
// Null entries are skipped, and the first case-sensitive exact name match is returned.
if (null != this.skinShopPreview[i] && this.skinShopPreview[i].name.Equals(spriteName)) { return this.skinShopPreview[i]; }
}
}
return null;
}
public UnityEngine.Sprite GetSprite(int index)
{
return FindSkinShopPreviewSprite(index);
}
}
