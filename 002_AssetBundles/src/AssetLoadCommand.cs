/// <summary>
/// Tracks a two-value progress enum that Advance steps forward and IsDone and IsAtTarget read, with
/// the load numbers parsed once in the constructor.
/// </summary>
public class AssetLoadCommand : CutsceneStep
{
	public enum ProgressState
	{
		start,
		done
	}

	public ProgressState state;
	public int AssetId;
	public int StoryId;
	public int KeepAlive;

	public override bool IsDone()
	{
		return state == ProgressState.done;
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public AssetLoadCommand(string line)
	{
		Type = CommandType.cacheAssetPack;
		// Each number is read from the text between its tag, such as "id(", and the next ')'.
		AssetId = LocalizationTextParser.ParseFirstInt(line, "id(", ')', true);
		StoryId = LocalizationTextParser.ParseFirstInt(line, "story(", ')', true);
		KeepAlive = LocalizationTextParser.ParseFirstInt(line, "keepalive(", ')', true);
	}

	public override string GetStateName()
	{
		return state.ToString();
	}

	public override bool IsAtTarget()
	{
		// Compares the enum's underlying value (start is 0, done is 1) with target2.
		return (int)state == target2;
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			// From start, one step gives done, and the IsDone check then blocks any further
			// change.
			state += steps;
		}
	}
}
