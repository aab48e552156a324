/// <summary>
/// Parses one vertical environment-move command from text into fields, then steps through a
/// two-state machine, startMove then done, as a non-blocking cutscene step.
/// </summary>
public class StoryCommand2 : CutsceneStep {
	
	public enum StoryCommandState {
		startMove = 0,
		done = 1
	}

	public StoryCommandState Step;

	public TextSpeed Speed = TextSpeed.normal;
	/// <summary>
	/// Stays -1 unless the command contains wait.
	/// </summary>
	public float WaitDuration = -1f;
	public string Music = "";
	public VerticalPosition Position;
	public string SoundEffect = "";

	public CharacterKind NextActor;
	public bool SfxLoop;
	public bool IsBlocking2;

	public StoryCommand2(string command) {
		Type = CommandType.environmentMoveVertical;
		// pos( is always read; every other option is parsed only when its keyword appears in the
		// command.
		Position = StoryEnvironmentManager.StringToStoryEnvironmentPositionVertical(LocalizationTextParser.ExtractValueAfter(command, "pos(", ')', true));
		if (command.Contains("speed")) Speed = StoryEnvironmentManager.StringToStoryEnvironmentMoveSpeed(LocalizationTextParser.ExtractValueAfter(command, "speed(", ')', true));
		if (command.Contains("next")) {
			string nextName = LocalizationTextParser.ExtractValueAfter(command, "next(", ')', true);
			// Names other than player or npc leave NextActor at its default.
			if (nextName.Equals(CharacterKind.player.ToString())) NextActor = CharacterKind.player;
			else if (nextName.Equals(CharacterKind.npc.ToString())) NextActor = CharacterKind.npc;
		}
		if (command.Contains("sfx")) SoundEffect = LocalizationTextParser.ExtractValueAfter(command, "sfx(", ')', true);
		// A value of 1 turns looping on; any other number turns it off.
		if (command.Contains("sfxloop")) SfxLoop = LocalizationTextParser.ParseFirstInt(command, "sfxloop(", ')', true) == 1;
		if (command.Contains("mus")) Music = LocalizationTextParser.ExtractValueAfter(command, "mus(", ')', true);
		if (command.Contains("wait")) {
			// wait(2) yields 2, which is then scaled by the debug settings factor.
			WaitDuration = LocalizationTextParser.ParseFirstFloat(command, "wait(", ')', true);
			WaitDuration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
		}
	}

	public override string GetStateName() {
		return Step.ToString();
	}

	public override bool IsDone() {
		return Step == StoryCommandState.done;
	}

	public override void Advance(int steps = 1) {
		// From startMove one step reaches done; later calls change nothing.
		if (!IsDone()) Step = Step + steps;
	}

	public override bool IsAtTarget() {
		return (int) Step == target2;
	}

	public override bool IsBlocking() {
		return false;
	}
}
