/// <summary>
/// Two quality levels; sd is 0 and therefore the default.
/// </summary>
public enum TextureQuality
{
	sd,
	hd
}
