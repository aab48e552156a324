/*
 * Reload entry points the lobby calls after profileDataAsset has been reloaded (for example after a
 * language change): each one reruns the builders that Populate runs on load, so the derived lists
 * follow the new asset data.
 */
public partial class LobbyStoryData
{
	/// <summary>
	/// Rebuilds CutRecords from Cuts and ChecksumStrings from the option keys.
	/// </summary>
	public void ReloadItems()
	{
		BuildUnlockGates();
		BuildIdStrings();
	}

	/// <summary>
	/// Rebuilds the tier groups (BoardEntries), which depend on the anthology headers.
	/// </summary>
	public void ReloadThemes()
	{
		BuildTopMatchGroups();
	}

	/// <summary>
	/// Only the player's own profile has a top-match feed. Without the flag the lists are rebuilt
	/// from the stored ThemeDetails; with it they are rebuilt from the balance table and the story
	/// saves (InitTopMatchData2 runs again even if it ran before).
	/// </summary>
	public void ReloadFeed(bool foundationAccountFeed = false)
	{
		if (!IsOwnProfile)
		{
			return;
		}
		if (!foundationAccountFeed)
		{
			InitTopMatchData();
			return;
		}
		isInitialized = false;
		InitTopMatchData2();
	}
}
