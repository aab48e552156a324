/// <summary>
/// Plain holder pairing a column index with a row index.
/// </summary>
public class GridPosition
{
    public int Column;

    public int Row;
}
