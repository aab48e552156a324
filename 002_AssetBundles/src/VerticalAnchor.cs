/// <summary>
/// Anchor offsets with explicit values: top is -50 and bottom is 50; the default value 0 is
/// anchorToCenter.
/// </summary>
public enum VerticalAnchor
{
	doNotOverride = -1,
	anchorToCenter = 0,
	anchorToTop = -50,
	anchorToBottom = 50
}
