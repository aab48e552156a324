/// <summary>
/// Fills four integer fields from a comma-separated record and returns true only when the split
/// yields exactly four parts. int.Parse throws on non-numeric parts, so a bad record can leave the
/// earlier fields overwritten before the exception escapes. Any other part count returns false and
/// leaves the fields unchanged.
/// </summary>
public class RecordParser
{
    public int FirstValue = -1;
    public int SecondValue;
    public int ThirdValue = -1;
    public int FourthValue = -1;

    /// <summary>
    /// Читает запись из четырёх целых чисел, разделённых запятыми.
    /// </summary>
    public bool TryParseFourPartRecord(string Record)
    {
        string[] parts = GameUtils.SplitString(Record, ',');
        if (parts != null && parts.Length == 4)
        {
            FirstValue = int.Parse(parts[0]);
            SecondValue = int.Parse(parts[1]);
            ThirdValue = int.Parse(parts[2]);
            FourthValue = int.Parse(parts[3]);
            return true;
        }
        return false;
    }
}
