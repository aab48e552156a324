/// <summary>
/// Carries an index value read from the line's index( token, keeping -1 when the line never
/// contains index. Advance moves the state from start to done, and the step never blocks.
/// </summary>
public class EnableLocalizationExtensionStep : CutsceneStep
{
	public enum IndexState
	{
		start,
		done
	}

	public IndexState state;

	public int Index = -1;

	public override bool IsBlocking()
	{
		return false;
	}

	public override void Advance(int steps = 1)
	{
		if (!this.IsDone())
		{
			this.state = (IndexState)this.state + steps;
		}
	}

	public override bool IsAtTarget()
	{
		return (int)this.state == target2;
	}

	public EnableLocalizationExtensionStep(string line)
	{
		this.Type = CommandType.enableLocalizationExtension;
		if (line.Contains("index"))
		{
			this.Index = LocalizationTextParser.ParseFirstInt(line, "index(", ')', true);
		}
	}

	public override bool IsDone()
	{
		return this.state == IndexState.done;
	}

	public override string GetStateName()
	{
		return this.state.ToString();
	}
}
