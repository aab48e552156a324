using System.Collections.Generic;

/// <summary>
/// The step built from a $NPCPROPENABLE line. Shows NPC props; the prop ids come from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class NpcPropEnableStep : InstantStep
{
    public List<string> PropIds = new List<string>();

    public NpcPropEnableStep(string line)
    {
        Type = CommandType.npcPropEnable;
        if (line.Contains("id("))
        {
            PropIds = LocalizationTextParser.SplitList(line, "id(", ')', true);
        }
    }
}
