/// <summary>
/// The step built from a $IGNORECHOICE line. Marks one choice of the next player line as ignored: the index from id(n) is kept in the shared
/// choiceIndex, which the next choice list reads and then resets to -1.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class IgnoreChoiceStep : InstantStep
{
    /// <summary>
    /// Index of the choice the next choice list marks; -1 when none.
    /// </summary>
    public static int choiceIndex = -1;

    public IgnoreChoiceStep(string line)
    {
        Type = CommandType.ignoreChoice;
        if (line.Contains("id("))
        {
            choiceIndex = LocalizationTextParser.ParseFirstInt(line, "id(", ')', true);
        }
    }
}
