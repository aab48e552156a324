/// <summary>
/// Cutscene step that stops voice-over, reading an optional id and delay from its definition text;
/// it never blocks and finishes once advanced to done.
/// </summary>
public class StopVoiceOverStep : CutsceneStep
{
    public enum StepState
    {
        start,
        done
    }

    public StepState State;

    public string Id3 = "";

    public float Duration = 1f;

    public StopVoiceOverStep(string definition)
    {
        Type = CommandType.stopVoiceOver;
        // Each value keeps its default, an empty id or one second, when its key is absent.
        if (definition.Contains("id"))
        {
            Id3 = LocalizationTextParser.ExtractValueAfter(definition, "id(", ')', true);
        }

        if (definition.Contains("time"))
        {
            Duration = LocalizationTextParser.ParseFirstFloat(definition, "time(", ')', true);
        }

        // The parsed delay is then multiplied by a value taken from the debug settings.
        Duration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
    }

    public override bool IsDone()
    {
        return State == StepState.done;
    }

    public override bool IsAtTarget()
    {
        return (int)State == target2;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int count = 1)
    {
        // Once done, further advances are ignored.
        if (!IsDone())
        {
            State += count;
        }
    }

    public override string GetStateName()
    {
        return State.ToString();
    }
}
