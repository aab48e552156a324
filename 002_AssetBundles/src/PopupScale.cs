/// <summary>
/// Holds X and Y scale factors, both defaulting to 1.
/// </summary>
public class PopupScale
{
	public float ScaleY = 1f;
	public float ScaleX = 1f;
}
