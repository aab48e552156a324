/*
 * Stores grid points and maps a value to a tier using thresholds from GameBalance.
 */
using System.Collections.Generic;

public class ThresholdLookup
{
    public List<GridPosition> Points = new List<GridPosition>();
    public int SampleCount;

    public void AddPoint(int column, int row)
    {
        GridPosition point = new GridPosition();
        point.Column = column;
        point.Row = row;
        Points.Add(point);
    }

    /// <summary>
    /// Tries thresholds 0 to 5 in order and returns the first index the value meets. A value below
    /// threshold 0 but at or above threshold 1 gives 1, while zero and values below all six give 0.
    /// </summary>
    public static int ResolveLootTier(int value)
    {
        if (value == 0) return 0;
        if (value >= GameBalance.Instance.GetAvtapValue(0)) return 0;
        if (value >= GameBalance.Instance.GetAvtapValue(1)) return 1;
        if (value >= GameBalance.Instance.GetAvtapValue(2)) return 2;
        if (value >= GameBalance.Instance.GetAvtapValue(3)) return 3;
        if (value >= GameBalance.Instance.GetAvtapValue(4)) return 4;
        if (value >= GameBalance.Instance.GetAvtapValue(5)) return 5;
        return 0;
    }
}
