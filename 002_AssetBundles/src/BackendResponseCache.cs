/*
 * Keeps a static list of cached server replies, at most one per request kind, each holding a reuse
 * countdown in Index. CacheByResponseType is the single entry point. For a cacheable kind, a reply
 * that carries a "p" payload adds or replaces the entry and resets its countdown. A reply without
 * "p" instead gets the stored payload copied in and lowers the countdown by one.
 * IsCachedRequestAlive reads the countdown without changing it, and ClearBackendCache empties the
 * shared list.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class BackendResponseCache
{
	public static void ClearBackendCache()
	{
		cachedEntries.Clear();
		GameUtils.LogDebugIfEnabledFlag("BackendCacheManager: Cleaning cache.");
	}

	/// <summary>
	/// Linear search returning the first entry for the kind, or null; when asked, it lowers Index
	/// by one before returning, whatever its current value.
	/// </summary>
	private static StepEntry FindCachedEntry(BackendRequestKind requestKind, bool decrementTimeToLive)
	{
		for (int i = 0; i < cachedEntries.Count; i++)
		{
			if (cachedEntries[i].Action == requestKind)
			{
				if (decrementTimeToLive)
				{
					cachedEntries[i].Index--;
				}
				return cachedEntries[i];
			}
		}
		return null;
	}

	private static List<StepEntry> cachedEntries = new List<StepEntry>();

	private static void SetTimeToLive(StepEntry entry)
	{
		// Kinds not listed leave Index as it was; every kind accepted by CacheByResponseType
		// appears here.
		switch (entry.Action)
		{
		case BackendRequestKind.getPurchasingBalance:
			entry.Index = 20;
			break;
		case BackendRequestKind.getDefaultBundles:
			entry.Index = 20;
			break;
		case BackendRequestKind.getGeneralBalance:
			entry.Index = 3;
			break;
		case BackendRequestKind.getNpcSkinShopBalance:
			entry.Index = 3;
			break;
		case BackendRequestKind.getLiveEvents:
			entry.Index = 5;
			break;
		case BackendRequestKind.getLiveOffers:
			entry.Index = 10;
			break;
		case BackendRequestKind.checkForUpdates:
			entry.Index = 10;
			break;
		case BackendRequestKind.getStoryRankings:
			entry.Index = 30;
			break;
		}
	}

	public static bool IsCachedRequestAlive(BackendRequestKind requestKind)
	{
		StepEntry entry = FindCachedEntry(requestKind, false);
		// Example: getGeneralBalance starts at 3, so after three replies served from cache Index
		// is 0 and this returns false.
		if (entry != null && entry.Index > 0)
		{
			return true;
		}
		return false;
	}

	public static void CacheByResponseType(JSONObject responseJson)
	{
		if (null == responseJson)
		{
			return;
		}
		if (responseJson["rt"] == null)
		{
			return;
		}
		try
		{
			BackendRequestKind requestKind = BackendOperationsManager.StringToBackendRequestType(responseJson["rt"]);
			switch (requestKind)
			{
			case BackendRequestKind.getLiveEvents:
			case BackendRequestKind.getLiveOffers:
			case BackendRequestKind.getDefaultBundles:
			case BackendRequestKind.getGeneralBalance:
			case BackendRequestKind.getNpcSkinShopBalance:
			case BackendRequestKind.getPurchasingBalance:
			case BackendRequestKind.checkForUpdates:
			case BackendRequestKind.getStoryRankings:
			{
				// A reply carrying its own payload refreshes the cache; one without it is filled
				// from the cache.
				if (responseJson["p"] != null)
				{
					// Nothing is stored when GetBlankKeyIntAlt returns zero or less, nor for
					// getLiveEvents while no live events are loaded.
					if (GameBalance.Instance.GetBlankKeyIntAlt() <= 0)
					{
						return;
					}
					if (requestKind == BackendRequestKind.getLiveEvents && LiveEventsManager.Instance.GetLiveEvents().Count == 0)
					{
						return;
					}
					StepEntry entry = FindCachedEntry(requestKind, false);
					if (entry != null)
					{
						entry.Data = responseJson;
						SetTimeToLive(entry);
						GameUtils.LogDebugIfEnabledFlag("BackendCacheManager: Resetting timeToLive and updating backend response payload for " + requestKind.ToString() + ":" + entry.Data);
						GameUtils.LogDebugIfEnabledFlag("BackendCacheManager: " + cachedEntries.Count + " cached requests.");
					}
					else
					{
						entry = new StepEntry();
						entry.Data = responseJson;
						entry.Action = requestKind;
						SetTimeToLive(entry);
						cachedEntries.Add(entry);
						GameUtils.LogDebugIfEnabledFlag("BackendCacheManager: Saving new backend response payload for " + requestKind.ToString() + ":" + entry.Data);
						GameUtils.LogDebugIfEnabledFlag("BackendCacheManager: " + cachedEntries.Count + " cached requests.");
					}
				}
				else
				{
					StepEntry entry = FindCachedEntry(requestKind, true);
					if (entry != null)
					{
						// The cached "p" is added to the incoming reply, which is also marked with
						// "ched" set to 1.
						responseJson.Add("p", entry.Data["p"]);
						responseJson.Add("ched", 1);
						GameUtils.LogDebugIfEnabledFlag("BackendCacheManager: Using cached backend response payload for " + requestKind.ToString() + ":" + entry.Data);
						GameUtils.LogDebugIfEnabledFlag("BackendCacheManager: " + cachedEntries.Count + " cached requests.");
					}
				}
				break;
			}
			}
		}
		catch (Exception exception)
		{
			// A failure while converting "rt" or reading the reply is logged and swallowed, so the
			// caller keeps whatever the reply held at that point.
			GameUtils.LogException3(exception);
		}
	}
}
