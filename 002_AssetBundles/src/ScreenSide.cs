/// <summary>
/// Five horizontal slots ordered left to right, with values 0 to 4; center is 2.
/// </summary>
public enum ScreenSide
{
	left = 0,
	leftCenter,
	center,
	rightCenter,
	right
}
