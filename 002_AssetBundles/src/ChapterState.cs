/// <summary>
/// Chapter-end cutscene step that reads its chapter id from the line's id(...) text and never
/// blocks. Advance adds steps to Phase until it is done, and the step is at target when Phase's
/// number equals target2.
/// </summary>
public class ChapterState: CutsceneStep {

	public enum ChapterPhase {
		start,
		done
	}

	public ChapterPhase Phase;

	public int ChapterId;

	public override string GetStateName () {
		return Phase.ToString();
	}

	public ChapterState (string line) : base() {
		Type = CommandType.chapterEnd;
		ChapterId = LocalizationTextParser.ParseFirstInt (line, "id(", ')', true);
	}

	public override bool IsBlocking () {
		return false;
	}

	public override bool IsAtTarget () {
		return (int) Phase == target2;
	}

	public override bool IsDone () {
		return Phase == ChapterPhase.done;
	}

	public override void Advance (int steps = 1) {
		if(IsDone () == false) {
			Phase = (ChapterPhase) (((int) Phase) + steps);
		}
	}

}
