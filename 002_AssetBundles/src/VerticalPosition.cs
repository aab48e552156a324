/// <summary>
/// Five vertical slots ordered bottom to top, with values 0 to 4; center is 2.
/// </summary>
public enum VerticalPosition
{
    bottom = 0,
    bottomCenter,
    center,
    topCenter,
    top
}
