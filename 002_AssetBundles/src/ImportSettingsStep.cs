/// <summary>
/// The step built from a $IMPORTSETTINGS line. Imports settings from another story; the source id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class ImportSettingsStep : InstantStep
{
    public string SourceId = "";

    public ImportSettingsStep(string line)
    {
        Type = CommandType.importSettings;
        if (line.Contains("id("))
        {
            SourceId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
