/// <summary>
/// Splits a string on commas and, only when exactly two parts result, parses both into the public
/// fields and returns true.
/// </summary>
public class IntPairParser
{
    public int firstValue;
    public int secondValue = -1;

    public bool ParseCommaPair(string value)
    {
        string[] parts = GameUtils.SplitString(value, ',');

        if (parts != null && parts.Length == 2)
        {

            firstValue = int.Parse(parts[0]);
            secondValue = int.Parse(parts[1]);

            return true;
        }
        return false;
    }
}
