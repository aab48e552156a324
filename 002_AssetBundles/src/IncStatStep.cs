/// <summary>
/// The step built from a $INCSTAT line. Raises a player stat; the stat name comes from id(...) and the amount from val(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class IncStatStep : InstantStep
{
    public string StatId = "";
    public int Amount;

    public IncStatStep(string line)
    {
        Type = CommandType.incStat;
        if (line.Contains("id("))
        {
            StatId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
        if (line.Contains("val("))
        {
            Amount = LocalizationTextParser.ParseFirstInt(line, "val(", ')', true);
        }
    }
}
