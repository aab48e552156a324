/*
 * Keeps a static list of offer records loaded from a JSON array, plus one selected offer that all
 * methods share. SelectAvailableEntry walks the offers in ascending Priority order, applies
 * account, purchase, event, pass and content checks, and stores the first offer that passes, or
 * null. The Peek methods return that stored offer only for a matching placement, and the Clear
 * methods reset it. Separate lookups return the first offer of a kind whose timer has enough
 * seconds left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class EntryRegistry2
{
	/// <summary>
	/// Returns the offer chosen by the last SelectAvailableEntry call only if its Placement equals
	/// the one given, so a choice made for another spot yields null.
	/// </summary>
	public static OfferRecord PeekByName(string placement)
	{
		return (selectedOffer == null || (!selectedOffer.Placement.Equals(placement))) ? null : selectedOffer;
	}

	public static OfferRecord PeekSelectedByName(string placement)
	{
		return (selectedOffer == null || (!selectedOffer.Placement.Equals(placement))) ? null : selectedOffer;
	}

	public static OfferRecord PeekActiveByName(string placement)
	{
		return (selectedOffer == null || (!selectedOffer.Placement.Equals(placement))) ? null : selectedOffer;
	}

	public static OfferRecord PeekCurrentNamed(string placement)
	{
		return (selectedOffer == null || (!selectedOffer.Placement.Equals(placement))) ? null : selectedOffer;
	}

	private static List<OfferRecord> offers = new List<OfferRecord>();

	/// <summary>
	/// Set only by SelectAvailableEntry and reset to null by the Clear methods.
	/// </summary>
	private static OfferRecord selectedOffer = null;

	public static OfferRecord SelectAvailableEntry(string placement, bool requireContent)
	{
		// Sorts ascending, so the lowest Priority value is tried first. OrderBy is stable, so
		// equal priorities keep load order.
		List<OfferRecord> list = (from p in offers
			orderby p.Priority
			select p).ToList();
		for (int i = 0; i < list.Count; i++)
		{
			// Skips the offer on a wrong placement, a recent item, too few days since install, too
			// few active slots or too little session time. It is also skipped when LoginStreak 0
			// meets PayerRequirement 1, or LoginStreak 1 meets FreeloaderRequirement 1. For
			// example, MinDaysFromInstall 3 with 2 days since install skips it.
			if (!list[i].Placement.Equals(placement) || Account.Instance2.IsRecentItem(list[i]) || Account.Instance2.GetDaysSinceInstall() < list[i].MinDaysFromInstall || Account.Instance2.CountActiveSlots() < list[i].MinCompletedChapters || Account.Instance2.GetSecondsSinceSessionStart() < list[i].MinTimeBetweenOffers || (Account.Instance2.LoginStreak == 0 && 1 == list[i].PayerRequirement) || (1 == Account.Instance2.LoginStreak && 1 == list[i].FreeloaderRequirement))
			{
				continue;
			}
			// An empty list sets no condition. Otherwise at least one listed SKU must be owned.
			if (list[i].ShowIfAnySkuPurchased.Count > 0)
			{
				bool flag = false;
				for (int j = 0; j < list[i].ShowIfAnySkuPurchased.Count; j++)
				{
					if (Account.Instance2.HasEntry(list[i].ShowIfAnySkuPurchased[j], true))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					continue;
				}
			}
			// Owning any one SKU from this list hides the offer.
			if (list[i].HideIfAnySkuPurchased.Count > 0)
			{
				bool flag2 = false;
				for (int k = 0; k < list[i].HideIfAnySkuPurchased.Count; k++)
				{
					if (Account.Instance2.HasEntry(list[i].HideIfAnySkuPurchased[k], true))
					{
						flag2 = true;
						break;
					}
				}
				if (flag2)
				{
					continue;
				}
			}
			// Every listed event must be in WarningLog, so one missing event skips the offer.
			if (list[i].ShowIfAllEventsHit.Count > 0)
			{
				bool flag3 = true;
				for (int l = 0; l < list[i].ShowIfAllEventsHit.Count; l++)
				{
					if (!Account.Instance2.WarningLog.Contains(list[i].ShowIfAllEventsHit[l]))
					{
						flag3 = false;
						break;
					}
				}
				if (!flag3)
				{
					continue;
				}
			}
			// A recurrent offer needs sync to be complete and no active gamePass entry. It also
			// needs pass info for its IapSku that exists and has no time left.
			if (list[i].IsRecurrent)
			{
				if (!EntryRegistry.IsSyncComplete() || EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true) != null)
				{
					continue;
				}
				PassProductInfo passProductInfo = EntryRegistry.FindEntryByStringKey(list[i].IapSku);
				if (passProductInfo == null || (passProductInfo != null && passProductInfo.HasAnyTimeLeft()))
				{
					continue;
				}
			}
			// With requireContent false the content check is skipped. The first offer to reach
			// this point becomes the selection.
			if (!requireContent || AssetLookup.HasLiveOfferContent(list[i].AssetIndex))
			{
				selectedOffer = list[i];
				return selectedOffer;
			}
		}
		// Nothing matched, so any earlier selection is cleared.
		selectedOffer = null;
		return selectedOffer;
	}

	/// <summary>
	/// Offers without an EndsIn timer never match. An offer with 61 seconds left matches here but
	/// not in FindLateEntryByKind, which needs more than 1015.
	/// </summary>
	public static OfferRecord FindEntryOverThreshold(LiveOfferKind kind)
	{
		List<OfferRecord> list = (from p in offers
			orderby p.Priority
			select p).ToList();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Kind == kind && list[i].EndsIn != null && list[i].EndsIn.GetSecondsLeft() > 60f)
			{
				return list[i];
			}
		}
		return null;
	}

	public static void ClearCurrent()
	{
		selectedOffer = null;
	}

	public EntryRegistry2()
	{
	}

	public static OfferRecord PeekSelectedName(string placement)
	{
		return (selectedOffer == null || (!selectedOffer.Placement.Equals(placement))) ? null : selectedOffer;
	}

	/// <summary>
	/// Releases each old record's timers before the list is dropped.
	/// </summary>
	private static void ReleaseAllOffers()
	{
		for (int i = 0; i < offers.Count; i++)
		{
			offers[i].ReleaseTimersA();
		}
		offers = new List<OfferRecord>();
	}

	public static OfferRecord PeekCurrentEntry(string placement)
	{
		return (selectedOffer == null || (!selectedOffer.Placement.Equals(placement))) ? null : selectedOffer;
	}

	public static OfferRecord FindLateEntryByKind(LiveOfferKind kind)
	{
		List<OfferRecord> list = (from p in offers
			orderby p.Priority
			select p).ToList();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Kind == kind && list[i].EndsIn != null && list[i].EndsIn.GetSecondsLeft() > 1015f)
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Earlier offers are released first, so reloading replaces the list instead of appending to
	/// it. Each array element is read as an object into a new record.
	/// </summary>
	public static void LoadEntries(JSONArray jsonEntries)
	{
		ReleaseAllOffers();
		for (int i = 0; i < jsonEntries.Count; i++)
		{
			offers.Add(new OfferRecord());
			offers[offers.Count - 1].ReadOfferTypedRecord(jsonEntries[i].AsObject);
		}
	}

	public static void ClearSelection()
	{
		selectedOffer = null;
	}

	public static void ClearPending()
	{
		selectedOffer = null;
	}

	public static void ClearPrevious()
	{
		selectedOffer = null;
	}

	public static void ClearLatest()
	{
		selectedOffer = null;
	}
}
