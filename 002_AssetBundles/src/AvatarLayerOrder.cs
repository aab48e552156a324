/// <summary>
/// unchanged is -1 and the next member is pinned to 2, so the rest run 3 to 6 and 0 matches no
/// member.
/// </summary>
public enum AvatarLayerOrder
{
	unchanged = -1,
	afterBodyAndFace = 2,
	afterClothes,
	afterHair,
	afterTrinket,
	afterOverlay
}
