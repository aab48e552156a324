/// <summary>
/// Parses an environment flip command from a script line: the text inside id(...) goes to Id2, and
/// scale(...) is read into Scale only when the line mentions scale, otherwise Scale stays -1.
/// Advance adds steps only before the done phase, IsAtTarget compares the phase number with
/// target2, and the step never blocks.
/// </summary>
public class FlipTask : CutsceneStep {
    public FlipTask.FlipPhase CurrentPhase;

    public enum FlipPhase {
        start,
        done
    }

    public override bool IsBlocking() {
        return false;
    }
    
    public override void Advance(int step = 1)
    {
        if (!IsDone())
        {
            CurrentPhase += step;
        }
    }
    
    public override bool IsAtTarget()
    {
        return (int)CurrentPhase == target2;
    }
    
    public override bool IsDone() {
        return CurrentPhase == FlipTask.FlipPhase.done;
    }

    public float Scale = -1f;

    public string Id2 = "";

    public FlipTask(string line) {
        Type = CutsceneStep.CommandType.environmentFlip;

        Id2 = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        if (line.Contains("scale")) Scale = LocalizationTextParser.ParseFirstFloat(line, "scale(", ')', true);
    }
    
    public override string GetStateName()
    {
        return CurrentPhase.ToString();
    }
}
