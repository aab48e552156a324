/*
 * A story save field the story scene uses that has no counterpart among the saved fields; it is
 * not written to or read from the save JSON.
 */
public partial class StorySaveBody
{
	/// <summary>
	/// Read by the story scene after a load: when non-empty on one of the first three story loads,
	/// fast-forward and auto-read are stopped after the load delay. No caller sets it.
	/// </summary>
	[System.NonSerialized]
	public string introCharacters = "";
}
