/// <summary>
/// Has the same names and values as VerticalAnchor: top is -50, center is 0 and bottom is 50.
/// </summary>
public enum AnchorPreset
{
	doNotOverride = -1,
	anchorToCenter = 0,
	anchorToTop = -50,
	anchorToBottom = 50
}
