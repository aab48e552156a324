/// <summary>
/// Holds five integer counters plus label and note text fields.
/// </summary>
public class CounterRecord {
	public string NoteText = "";
	public int FirstCounter;
	public string LabelText;
	public int SecondCounter;
	public int ThirdCounter;
	public int FourthCounter;
	public int FifthCounter;

	// A lounge environment slot: FirstCounter is the slot, LabelText the environment's name, and
	// SecondCounter and ThirdCounter the story and pack index of its asset pack.
	public int EnvironmentIndex { get { return FirstCounter; } set { FirstCounter = value; } }
	public string EnvironmentName { get { return LabelText; } set { LabelText = value; } }
	public int StoryId { get { return SecondCounter; } set { SecondCounter = value; } }
	public int BundleName { get { return ThirdCounter; } set { ThirdCounter = value; } }
}
