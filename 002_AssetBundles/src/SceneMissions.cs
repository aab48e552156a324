/*
 * Values the story scene gives its mission markers (the chapter end position in the script and the
 * dialog disappear state) before anything was found or reported.
 */
public static class SceneMissions
{
	/// <summary>
	/// Nothing found or reported yet; the same -1 the scene uses for "no chapter end in the script".
	/// </summary>
	public const int NOT_REPORTED = -1;
}
