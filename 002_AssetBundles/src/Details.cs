/// <summary>
/// Cutscene steps that each run through a two-value state, start then done, and never block the
/// cutscene, since IsBlocking always returns false. Advance adds the step count to the state unless
/// it is already done, so one call from start reaches done and later calls change nothing.
/// IsAtTarget compares the state's number (start 0, done 1) with target2. Each constructor sets the
/// step's command type and reads its options from the command text through LocalizationTextParser.
/// A sound or music Time or Delay stays -1 when its option is absent; otherwise the parsed value is
/// multiplied by the factor from debugSettings.GetDurationMultiplier(1f).
/// </summary>
public class SoundEffectAction : CutsceneStep
{
    public bool Loop;
    public enum State
    {
        start,
        done
    }
    public SoundEffectAction.State CurrentState;
    public override bool IsDone()
    {
        return CurrentState == SoundEffectAction.State.done;
    }
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            this.CurrentState = (SoundEffectAction.State)(this.CurrentState + steps);
        }
    }
    public override bool IsBlocking()
    {
        return false;
    }
    /// <summary>
    /// Id of the sound to play, taken from the text inside "id(...)".
    /// </summary>
    public string ObjectId = "";
    public float Time = -1f;
    public float Delay = -1f;
    public SoundEffectAction(string command)
    {
        this.Type = CutsceneStep.CommandType.playSfx;
        this.ObjectId = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
        // The check looks for the bare word anywhere in the command, and then ParseFirstFloat
        // reads the number inside "time(...)".
        if (command.Contains("time"))
        {
            this.Time = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
            this.Time *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
        }
        if (command.Contains("delay"))
        {
            this.Delay = LocalizationTextParser.ParseFirstFloat(command, "delay(", ')', true);
            this.Delay *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
        }
        // Loop is read only when the command mentions it, so it stays false by default; loop(1)
        // gives true, while loop(0) or loop(2) gives false.
        if (command.Contains("loop"))
        {
            this.Loop = (LocalizationTextParser.ParseFirstInt(command, "loop(", ')', true) == 1);
        }
    }
    public override string GetStateName()
    {
        return this.CurrentState.ToString();
    }
    public override bool IsAtTarget()
    {
        return (int)this.CurrentState == target2;
    }
}
public class RemoveMappingAction : CutsceneStep
{
    public enum State
    {
        start,
        done
    }
    public RemoveMappingAction.State CurrentState;
    public override bool IsAtTarget()
    {
        return (int)this.CurrentState == target2;
    }
    public override string GetStateName()
    {
        return this.CurrentState.ToString();
    }
    public override bool IsDone()
    {
        return this.CurrentState == RemoveMappingAction.State.done;
    }
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            this.CurrentState = (RemoveMappingAction.State)(this.CurrentState + steps);
        }
    }
    public string SourcePath = "";
    /// <summary>
    /// SourcePath is first read from "src(...)", and a "from(...)" option then replaces it, so
    /// "src(a) from(b)" leaves SourcePath as "b".
    /// </summary>
    public RemoveMappingAction(string command)
    {
        this.Type = CutsceneStep.CommandType.removeMappingInfo;
        this.SourcePath = LocalizationTextParser.ExtractValueAfter(command, "src(", ')', true);
        if (command.Contains("from("))
        {
            this.SourcePath = LocalizationTextParser.ExtractValueAfter(command, "from(", ')', true);
        }
    }
    public override bool IsBlocking()
    {
        return false;
    }
}
public class PlayMusicAction : CutsceneStep
{
    public bool Loop;
    public enum State
    {
        start,
        done
    }
    public PlayMusicAction.State CurrentState;
    public override bool IsDone()
    {
        return CurrentState == PlayMusicAction.State.done;
    }
    public override bool IsBlocking()
    {
        return false;
    }
    public override bool IsAtTarget()
    {
        return (int)this.CurrentState == target2;
    }
    public string ObjectId = "";
    public float Time = -1f;
    public PlayMusicAction(string command)
    {
        this.Type = CutsceneStep.CommandType.playMusic;
        this.ObjectId = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
        // Unlike the sound step, loop is always parsed here, and only a value of exactly 1 turns
        // looping on.
        this.Loop = (LocalizationTextParser.ParseFirstInt(command, "loop(", ')', true) == 1);
        if (command.Contains("time"))
        {
            this.Time = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
            this.Time *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
        }
    }
    public override string GetStateName()
    {
        return this.CurrentState.ToString();
    }
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            this.CurrentState = (PlayMusicAction.State)(this.CurrentState + steps);
        }
    }
}
public class NpcPropIgnoreClearAction : CutsceneStep
{
    public enum State
    {
        start,
        done
    }
    public NpcPropIgnoreClearAction.State CurrentState;
    public override bool IsAtTarget()
    {
        return (int)this.CurrentState == target2;
    }
    public override bool IsDone()
    {
        return CurrentState == NpcPropIgnoreClearAction.State.done;
    }
    public override bool IsBlocking()
    {
        return false;
    }
    public override string GetStateName()
    {
        return this.CurrentState.ToString();
    }
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            this.CurrentState = (NpcPropIgnoreClearAction.State)(this.CurrentState + steps);
        }
    }
    /// <summary>
    /// The command text is ignored, and only the step type is set.
    /// </summary>
    public NpcPropIgnoreClearAction(string command)
    {
        this.Type = CutsceneStep.CommandType.npcPropIgnoreClear;
    }
}
