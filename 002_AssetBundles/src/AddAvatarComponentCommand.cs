using System.Collections.Generic;

/// <summary>
/// The step built from a ADDAVATARCOMPONENT line. Adds avatar components; the component ids come from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class AddAvatarComponentCommand : InstantStep
{
    public List<string> ComponentIds = new List<string>();

    public AddAvatarComponentCommand(string line)
    {
        Type = CommandType.addAvatarComponent;
        if (line.Contains("id("))
        {
            ComponentIds = LocalizationTextParser.SplitList(line, "id(", ')', true);
        }
    }
}
