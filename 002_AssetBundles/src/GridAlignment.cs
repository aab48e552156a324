/// <summary>
/// Nine cells listed row by row, so a value is row × 3 + column; for example, MiddleRight = 1 × 3 +
/// 2 = 5.
/// </summary>
public enum GridAlignment
{
    TopLeft,
    TopCenter,
    TopRight,
    MiddleLeft,
    MiddleCenter,
    MiddleRight,
    BottomLeft,
    BottomCenter,
    BottomRight
}
