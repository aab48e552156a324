/// <summary>
/// The step built from a $DISABLEAVATAREXTENSION line. Turns an avatar extension off; the extension name comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class DisableAvatarExtensionStep : InstantStep
{
    public string ExtensionId = "";

    public DisableAvatarExtensionStep(string line)
    {
        Type = CommandType.disableAvatarExtension;
        if (line.Contains("id("))
        {
            ExtensionId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
