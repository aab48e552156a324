using System.Collections.Generic;

/// <summary>
/// The step built from a HIDEAVATARCOMPONENT line. Hides avatar components; the component ids come from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class HideAvatarComponentCommand : InstantStep
{
    public List<string> ComponentIds = new List<string>();

    public HideAvatarComponentCommand(string line)
    {
        Type = CommandType.hideAvatarComponent;
        if (line.Contains("id("))
        {
            ComponentIds = LocalizationTextParser.SplitList(line, "id(", ')', true);
        }
    }
}
