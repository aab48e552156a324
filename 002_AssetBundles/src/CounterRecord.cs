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
}
