/// <summary>
/// A non-blocking cutscene step that reads a shop index from id(...) and a target expression from
/// set(...). It moves from start to done through Advance. A missing, non-numeric or negative id is
/// logged and leaves ShopIndex at -1.
/// </summary>
public class SkinUnlockedStep : CutsceneStep
{
    /// <summary>
    /// -1 marks a missing or invalid shop index.
    /// </summary>
    public int ShopIndex = -1;
    public string SetExpression = "";
    public SkinStepState State;

    public SkinUnlockedStep(string commandText)
    {
        Type = CommandType.skinUnlocked;
        var idText = LocalizationTextParser.ExtractValueAfter(commandText, "id(", ')', true);
        // TryParse writes 0 when it fails, so an input such as "abc" would leave index 0; the
        // reset below puts it back to -1.
        if (idText == null || !int.TryParse(idText, out ShopIndex) || ShopIndex < 0)
        {
            GameUtils.LogDebugIfEnabled("StoryStepSkinUnlocked - id() is not a shop index (" + idText + "), the variable will be set to false: " + commandText);
            ShopIndex = -1;
        }
        // Parsed whether or not the id was valid.
        SetExpression = LocalizationTextParser.ExtractValueAfter(commandText, "set(", ')', true);
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override bool IsDone()
    {
        return State == SkinStepState.done;
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public override void Advance(int amount = 1)
    {
        if (!IsDone())
        {
            State += amount;
        }
    }

    public override bool IsAtTarget()
    {
        return (int)State == target2;
    }

    public enum SkinStepState
    {
        start,
        done
    }
}
