/// <summary>
/// Holds a minimum and a maximum whole number; nothing here checks their order.
/// </summary>
public class IntRange
{
    public int Minimum;
    public int Maximum;
}
