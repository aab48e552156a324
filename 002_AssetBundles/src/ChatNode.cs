/// <summary>
/// Tracks a chat-closing step through start, waitForInput, delay, destroy and done, moving forward
/// by enum ordinal on Advance and blocking only while in waitForInput; the constructor never reads
/// its line and sets only the command type.
/// </summary>
public class ChatNode : CutsceneStep
{
	public enum ChatState
	{
		start,
		waitForInput,
		delay,
		destroy,
		done
	}

	public ChatState state;

	public string Text = "";

	public override bool IsDone()
	{
		return this.state == ChatState.done;
	}

	public ChatNode(string line)
	{
		this.Type = CommandType.chatClose;
	}

	public override string GetStateName()
	{
		return this.state.ToString();
	}

	public override bool IsBlocking()
	{
		return this.state == ChatState.waitForInput;
	}

	public override void Advance(int steps = 1)
	{
		if (!this.IsDone())
		{
			this.state = (ChatState)this.state + steps;
		}
	}

	public override bool IsAtTarget()
	{
		return (int)this.state == target2;
	}
}
