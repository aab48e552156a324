/*
 * Lazily loads lounge data on first access, then answers lookups from the loaded groups and key
 * map; Initialize marks the loader loaded with no groups, so the accessors then skip loading.
 */
using System.Collections.Generic;

public partial class LoungeDataLoader
{
	public void Initialize()
	{
		isLoaded = true;
		Groups = new List<LoungeGroup>();	
	}

	private static string BuildCacheKey2()
	{
		// Starts empty, so with neither source present the key stays empty, and without a language
		// it begins with a comma.
		string cacheKey = "";
		if (null != LanguageManager.GetInstanceSix())
		{
			cacheKey = LanguageManager.GetInstanceSeven().GetCurrentLanguageOne().ToString();
		}

		if (GameBalance.GetInstance() != null)
		{
			cacheKey = cacheKey + "," + GameBalance.GetInstance().GetSkskuById(1);
		}
		
		return cacheKey;
	}

	public List<StringPair> GetRules(string key)
	{
		if (!isLoaded)
		{
			LoadLoungeData3();
		}

		if (key == null)
		{
			return null;
		}

		List<StringPair> result = null;
		// A missing key leaves result null.
		propsByKey.TryGetValue ( key, out result );

		return result;
	}

	public NameRegistry FindInterestByEventKey (string eventKey, int groupId = -1)
	{
		if (!isLoaded)
		{
			LoadLoungeData3();
		}

		if (eventKey == null)
		{
			return null;
		}

		for (int i = 0; i < Groups.Count; i++)
		{
			// A negative groupId searches every group; the first matching Label in group order
			// wins.
			if (groupId >= 0 && Groups[i].GroupId != groupId)
			{
				continue;
			}
			
			for (int a = 0; a < Groups[i].LoveInterests.Count; a++)
			{
				for (int c = 0; c < Groups [i].LoveInterests [a].Entries.Count; c++)
				{
					if (Groups[i].LoveInterests[a].Entries[c].Label.Equals(eventKey))
					{
						return Groups[i].LoveInterests[a];
					}
				}
			}
		}
		
		return null;
	}

	public List<LoungeGroup> GetGroups()
	{		
		if (!isLoaded)
		{
			LoadLoungeData3();
		}
		
		return Groups;
	}
}
