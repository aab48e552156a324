/// <summary>
/// Two members, 0 and 1; the second is the first's name with _language added.
/// </summary>
public enum GraphicsQuality
{
	graphicsDefinition,
	graphicsDefinition_language
}
