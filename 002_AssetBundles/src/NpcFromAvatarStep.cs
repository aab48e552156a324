/// <summary>
/// The step built from a $NPCFROMAVATAR line. Makes an NPC from the player's avatar; the NPC asset id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class NpcFromAvatarStep : InstantStep
{
    public string NpcId = "";

    public NpcFromAvatarStep(string line)
    {
        Type = CommandType.npcFromAvatar;
        if (line.Contains("id("))
        {
            NpcId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
