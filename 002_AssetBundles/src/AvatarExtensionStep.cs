/// <summary>
/// The step built from a $ENABLEAVATAREXTENSION line. Turns an avatar extension on; the extension name comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class AvatarExtensionStep : InstantStep
{
    public string ExtensionId = "";

    public AvatarExtensionStep(string line)
    {
        Type = CommandType.enableAvatarExtension;
        if (line.Contains("id("))
        {
            ExtensionId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
