/// <summary>
/// Plain holder pairing a column index with a row index.
/// </summary>
public class GridPosition
{
    public int Column;

    public int Row;

    /// <summary>
    /// The hall-of-fame points store the anthology index as the column and the player's top
    /// percent as the row.
    /// </summary>
    public int PreviewIndex { get { return Column; } set { Column = value; } }
    public int TopPercent { get { return Row; } set { Row = value; } }
}
