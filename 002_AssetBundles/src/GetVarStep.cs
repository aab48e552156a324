/// <summary>
/// The step built from a $GETVAR line. Reads a story variable; its name comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class GetVarStep : InstantStep
{
    public string VariableName = "";

    public GetVarStep(string line)
    {
        Type = CommandType.getVar;
        if (line.Contains("id("))
        {
            VariableName = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
