/*
 * One choice of a story line, built from an Ink choice: the choice itself, its text split into
 * one row per language, the hint shown next to it and the flags the choice panels read.
 */
using Ink.Runtime;

public class StoryRowReader
{
	/// <summary>
	/// Set each frame by the story scene from the save; read by the choice panels.
	/// </summary>
	public static bool IsSanitized = false;

	public Choice SourceChoice;

	/// <summary>
	/// The choice text per language, indexed by LanguageCode (32 slots).
	/// </summary>
	public string[] Rows;

	/// <summary>
	/// Index of the hint shown with the choice; -1 shows none.
	/// </summary>
	public int ActiveIndex = -1;

	/// <summary>
	/// Marks the choice that was taken before, when the line is rebuilt.
	/// </summary>
	public bool IsReady;

	public bool IsHidden;

	/// <summary>
	/// Drops a "name:" head from every row, keeping the text after the first colon; a row without
	/// a colon stays as it is.
	/// </summary>
	public void StripColonPrefix()
	{
		for (int i = 0; i < Rows.Length; i++)
		{
			if (Rows[i].Contains(":"))
			{
				Rows[i] = LocalizationTextParser.SplitColonPair(Rows[i])[0];
			}
		}
	}

	/// <summary>
	/// The row of the language the player selected.
	/// </summary>
	public string ReadSelectedLanguageRow()
	{
		return Rows[(int)LanguageManager.Instance.GetSelectedLanguage()];
	}
}
