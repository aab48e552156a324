/// <summary>
/// A cutscene step of type emotionLoopEnd that never blocks the cutscene. It can read an id from
/// its command text and counts through the phases End and then done.
/// </summary>
public class EmotionLoopTrack : CutsceneStep {
	public EmotionLoopTrack.EmotionLoopPhase CurrentPhase;
	public enum EmotionLoopPhase : int {
		End = 0,
		done = 1,
	}
	public override bool IsBlocking() {
		return false;
	}
	public string ParsedId = "";
	public EmotionLoopTrack(string command) {
		Type = CutsceneStep.CommandType.emotionLoopEnd;
		// Command text without "id" leaves ParsedId at its initial value.
		if (command.Contains ("id")) {
			ParsedId = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
		}
	}
	public override bool IsAtTarget() {
		return (int)CurrentPhase == target2;
	}
	public override string GetStateName() {
		return CurrentPhase.ToString ();
	}
	public override bool IsDone() {
		return CurrentPhase == EmotionLoopTrack.EmotionLoopPhase.done;
	}
	public override void Advance(int steps = 1) {
		if (!IsDone ()) {
			CurrentPhase = (EmotionLoopTrack.EmotionLoopPhase)((int)CurrentPhase + steps);
		}
	}
}
