/// <summary>
/// none is last at 4, so the default value 0 is up.
/// </summary>
public enum Direction
{
	up,
    down,
    right,
    left,
    none
}
