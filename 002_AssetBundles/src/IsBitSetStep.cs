/// <summary>
/// A scripted-sequence step with two states, start and done, that never blocks and can take an
/// index and a set token from its condition text in the constructor.
/// </summary>
public class IsBitSetStep : CutsceneStep 
{
    public enum StepState
    {
        start, done
    }

    public StepState state;
    public int Index = -1;
    public string SetToken = "";
    public override string GetStateName() 
    {
        return state.ToString();
    }

    public override bool IsDone()
    {
        return state == StepState.done;
    }

    public override void Advance(int amount = 1)
    {
        if (!IsDone())
        {
            // Adds to the enum's number, so one step from start (0) reaches done (1).
            state += amount;
        }
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public IsBitSetStep(string condition) 
    {
        Type = CommandType.isBitSet;

        // Index stays -1 and SetToken stays empty unless its case-sensitive keyword appears in the
        // text.
        if (condition.Contains("index"))
        {
            Index = LocalizationTextParser.ParseFirstInt(condition, "index(", ')', true);
        }       
        if (condition.Contains("set"))
        {
            SetToken = LocalizationTextParser.ExtractValueAfter(condition, "set(", ')', true);
        }
    }

    public override bool IsAtTarget()
    {
        return (int)state == target2;
    }
} 
