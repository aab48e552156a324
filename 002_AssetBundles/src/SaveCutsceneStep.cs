/*
 * The $SAVECUTSCENE step: it offers to save the current scene as a cutscene and keeps what the
 * save records - the environment (id), its horizontal and vertical position (pos, posv), and the
 * music and sound effect playing (mus, sfx) - read from the command with the same options as
 * $ENVSET. It shows the save offer and is then done; it never blocks the story.
 */
public class SaveCutsceneStep : CutsceneStep
{
	public enum SaveCutsceneState
	{
		show,
		done
	}

	public SaveCutsceneState State;
	public string environmentName = "";
	public string musicName = "";
	public string sfxName = "";
	public ScreenSide primarySlot;
	public ScreenSide secondarySlot;
	public VerticalPosition primaryEffect;
	public VerticalPosition secondaryEffect;
	/// <summary>
	/// How far the story has moved on since the save offer was shown; the scene hides the offer
	/// once this reaches 3.
	/// </summary>
	public int progressSinceShown;

	public SaveCutsceneStep(string command)
	{
		Type = CommandType.saveCutscene;
		environmentName = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
		if (command.Contains("pos("))
		{
			primarySlot = StoryEnvironmentManager.StringToStoryEnvironmentPosition(LocalizationTextParser.ExtractValueAfter(command, "pos(", ')', true));
		}
		if (command.Contains("posv("))
		{
			primaryEffect = StoryEnvironmentManager.StringToStoryEnvironmentPositionVertical(LocalizationTextParser.ExtractValueAfter(command, "posv(", ')', true));
		}
		secondarySlot = primarySlot;
		secondaryEffect = primaryEffect;
		if (command.Contains("mus("))
		{
			musicName = LocalizationTextParser.ExtractValueAfter(command, "mus(", ')', true);
		}
		if (command.Contains("sfx("))
		{
			sfxName = LocalizationTextParser.ExtractValueAfter(command, "sfx(", ')', true);
		}
	}

	/// <summary>
	/// The environment id the command named when it differs from the object name it resolved to,
	/// so a saved cutscene keeps both; an empty string when they are the same.
	/// </summary>
	public string GetEnvironmentState(string environmentObjectName)
	{
		return environmentName.Equals(environmentObjectName) ? "" : environmentName;
	}

	public override void Advance(int amount = 1)
	{
		if (!IsDone())
		{
			State = (SaveCutsceneState)((int)State + amount);
		}
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override bool IsDone()
	{
		return State == SaveCutsceneState.done;
	}

	public override bool IsAtTarget()
	{
		return (int)State == target2;
	}

	public override string GetStateName()
	{
		return State.ToString();
	}
}
