/*
 * Holds one store offer parsed from a SimpleJSON object and reports whether it is live.
 * ReadOfferTypedRecord fills the fields and rearms two pooled timers, acquiring each only when
 * absent, so the same record can be read again. ReleaseTimersA hands both timers back and nulls
 * them, so IsOfferWindowOpenO needs a fresh read before its next call.
 */
using System.Collections.Generic;
using SimpleJSON;

public partial class OfferRecord
{
	public string LiveOfferId = "";

	public string IapSku = "";

	public List<string> ShowIfAnySkuPurchased = new List<string>();

	public List<string> HideIfAnySkuPurchased = new List<string>();

	public List<string> ShowIfAllEventsHit = new List<string>();

	public string OnSuccessEvent = "";

	public LiveOfferKind Kind;

	public string Placement = "";

	public int AssetIndex;

	public int PayerRequirement;

	public int FreeloaderRequirement;

	public int MinDaysFromInstall;

	public int MinCompletedChapters;

	public int Priority;

	public int MinTimeBetweenOffers;

	public bool IsRecurrent;

	public int Discount;

	public int SecondaryDiscount;

	public bool ShowTimer;

	public PooledTimer EndsIn;

	public PooledTimer StartsIn;

	/// <summary>
	/// int.Parse throws if the string KeepDigitChars returns is empty or not a valid int.
	/// </summary>
	public int ParseIapSkuCode()
	{
		return int.Parse(GameUtils.KeepDigitChars(IapSku));
	}

	/// <summary>
	/// Example: Discount 20 and SecondaryDiscount 35 give 35. A tie returns the equal secondary
	/// value.
	/// </summary>
	public int MaxDiscount()
	{
		if (Discount > SecondaryDiscount)
		{
			return Discount;
		}
		return SecondaryDiscount;
	}

	/// <summary>
	/// Keys checked for null only overwrite when present, so those fields keep earlier values. All
	/// other fields are overwritten on every read.
	/// </summary>
	public void ReadOfferTypedRecord(JSONObject json)
	{
		if (json["offerType"] != null)
		{
			Kind = (LiveOfferKind)json["offerType"].AsInt;
		}
		LiveOfferId = json["liveOfferId"];
		IapSku = json["iapSku"];
		AssetIndex = json["assetIndex"].AsInt;
		PayerRequirement = json["requirePayer"].AsInt;
		FreeloaderRequirement = json["requireFreeloader"].AsInt;
		ShowIfAnySkuPurchased = GameUtils.SplitLinesTrimmed(json["showIfAnySkuPurchased"], ',');
		HideIfAnySkuPurchased = GameUtils.SplitLinesTrimmed(json["hideIfAnySkuPurchased"], ',');
		MinDaysFromInstall = json["minDaysFromInstall"].AsInt;
		MinCompletedChapters = json["minCompletedChapters"].AsInt;
		ShowIfAllEventsHit = GameUtils.SplitLinesTrimmed(json["showIfAllEventsHit"], ',');
		Priority = json["priority"].AsInt;
		MinTimeBetweenOffers = json["minTimeBetweenOffers"].AsInt;
		if (EndsIn == null)
		{
			EndsIn = PooledTimer.Acquire();
		}
		EndsIn.ResetWithDelay(json["endsInSeconds"].AsInt);
		if (StartsIn == null)
		{
			StartsIn = PooledTimer.Acquire();
		}
		StartsIn.ResetWithDelay(json["startsInSeconds"].AsInt);
		OnSuccessEvent = json["onSuccessEvent"];
		Placement = json["placement"];
		if (json["isRecurrentExpiredGamePassOffer"] != null)
		{
			IsRecurrent = json["isRecurrentExpiredGamePassOffer"].AsInt == 1;
		}
		if (json["discount"] != null)
		{
			Discount = json["discount"].AsInt;
		}
		if (json["discount2"] != null)
		{
			SecondaryDiscount = json["discount2"].AsInt;
		}
		if (json["showTimer"] != null)
		{
			ShowTimer = json["showTimer"].AsInt == 1;
		}
	}

	/// <summary>
	/// After this the timers are null until the record is read again.
	/// </summary>
	public void ReleaseTimersA()
	{
		PooledTimer.ReleaseSlot(EndsIn);
		EndsIn = null;
		PooledTimer.ReleaseSlot(StartsIn);
		StartsIn = null;
	}

	/// <summary>
	/// The window is open when the end is not yet reached and the start is due within one second.
	/// Example: StartsIn has 0.5 s left and EndsIn has 30 s left, so this returns true.
	/// </summary>
	public bool IsOfferWindowOpenO()
	{
		return (!EndsIn.IsElapsed() || EndsIn.GetRemainingSeconds() > 1f) && (StartsIn.IsElapsed() || StartsIn.GetRemainingSeconds() <= 1f);
	}
}
