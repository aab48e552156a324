/// <summary>
/// The step built from a $SETFADERFX line. Sets the fader effect; its name comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class SetFaderFxStep : InstantStep
{
    public string EffectId = "";

    public SetFaderFxStep(string line)
    {
        Type = CommandType.setFaderFx;
        if (line.Contains("id("))
        {
            EffectId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
