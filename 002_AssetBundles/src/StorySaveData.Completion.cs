/*
 * Chapter completion and the started flag of a story save, called by the story and reward scenes.
 */
public partial class StorySaveData
{
	/// <summary>
	/// Marks the chapter being played as completed: both progress marks become its index, so
	/// Header.GetCurrentProgressIndex() then gives the next chapter.
	/// </summary>
	public void MarkAsCompleted()
	{
		int chapter = Header.GetCurrentProgressIndex();
		Header.Progress[0] = chapter;
		Header.Progress[1] = chapter;
	}

	/// <summary>
	/// Sets the started flag the header saves under "strtd" (1 started, 0 not started).
	/// </summary>
	public void SetStarted(bool started)
	{
		Header.StartDelay = started ? 1 : 0;
	}
}
