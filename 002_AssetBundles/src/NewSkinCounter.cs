/*
 * Counts the skin shop's new looks for the lobby and lounge badges: a look is new while its
 * limited-time offer runs (ItemData.IsNew) and the player does not own it yet. The looks come from
 * CardRepository, so the count follows the loaded lobby data and the server time. The last count
 * is kept for the badges until ResetProgress clears it with the profile.
 */
using System.Collections.Generic;

public static class NewSkinCounter
{
	/// <summary>
	/// Result of the latest count; 0 after ResetProgress.
	/// </summary>
	public static int LastCount { get; private set; }

	/// <summary>
	/// New looks of every anthology.
	/// </summary>
	public static int GetSkinShopItemNewCount()
	{
		return Count(CardRepository.GetLooks(-1));
	}

	/// <summary>
	/// New looks of one anthology's lounge, limited to the named characters (null: all of them).
	/// </summary>
	public static int GetLoungeNewSkinCount(int anthologyIndex, List<string> characterNames)
	{
		return Count(CardRepository.GetLooks(anthologyIndex, characterNames));
	}

	public static void ResetProgress()
	{
		LastCount = 0;
	}

	private static int Count(List<ItemData> looks)
	{
		int count = 0;
		for (int i = 0; i < looks.Count; i++)
		{
			if (looks[i] != null && looks[i].IsNew && !looks[i].IsLocked)
			{
				count++;
			}
		}
		LastCount = count;
		return count;
	}
}
