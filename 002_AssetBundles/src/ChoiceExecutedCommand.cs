/// <summary>
/// The step built from a $CHOICEEXECUTED line. Tests whether a choice was already taken; the choice id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class ChoiceExecutedCommand : InstantStep
{
    public string ChoiceId = "";

    public ChoiceExecutedCommand(string line)
    {
        Type = CommandType.choiceExecuted;
        if (line.Contains("id("))
        {
            ChoiceId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
