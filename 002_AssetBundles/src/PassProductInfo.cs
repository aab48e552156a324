/*
 * Parses one pass entry from server JSON into its store product codes, counts and three pooled
 * countdown timers, then answers remaining-time queries from those timers. The timer getters
 * return zero until LoadFromJson has run. ReleaseAllTimers returns the timers to the pool and
 * nulls them. ReportResourcesChanged compares counts with an earlier instance to fill the delta
 * fields, and the reset methods clear them. Product codes are compared only after StripSkuSuffix
 * has normalised both sides.
 */
using SimpleJSON;
using System;

public partial class PassProductInfo
{
	public int PassType;

	public string AutoSku;

	public string ManualSku;

	public long AutoExpireMs;

	public long ManualExpireMs;

	public long RefillMs;

	public PooledTimer AutoTimer;

	public PooledTimer ManualTimer;

	public PooledTimer RefillTimer;

	/// <summary>
	/// -1 marks counts not yet loaded; LoadFromJson always overwrites them with server values or 0.
	/// </summary>
	public int Choices = -1;

	public int Discount = -1;

	public int Undos = -1;

	/// <summary>
	/// Deltas are set only by ReportResourcesChanged, as current count minus previous count.
	/// </summary>
	public int ChoicesDelta;

	public int DiscountDelta;

	public int UndosDelta;

	public string Note = "";

	public PassProductType GetPassKindOne()
	{
		return (PassProductType)PassType;
	}

	public bool HasManualTime()
	{
		if (ManualTimer != null)
		{
			return ManualTimer.GetRemainingSeconds() > 0f;
		}
		return false;
	}

	public int GetRefillTimerSeconds()
	{
		if (RefillTimer != null)
		{
			return (int)RefillTimer.GetRemainingSeconds();
		}
		return 0;
	}

	/// <summary>
	/// Prefers the auto timer while it has time left, otherwise reports the manual one; returns 0
	/// unless both timers exist.
	/// </summary>
	public int GetActiveTimerSeconds()
	{
		if (AutoTimer != null && ManualTimer != null)
		{
			if (AutoTimer.GetRemainingSeconds() > 0f)
			{
				return (int)AutoTimer.GetRemainingSeconds();
			}
			return (int)ManualTimer.GetRemainingSeconds();
		}
		return 0;
	}

	public void LoadFromJson(JSONObject json)
	{
		PassType = json["passType"].AsInt;
		AutoSku = json["skuAuto"];
		ManualSku = json["skuManual"];
		AutoExpireMs = long.Parse(json["msUntilExpireAuto"]);
		if (AutoTimer == null)
		{
			AutoTimer = PooledTimer.Acquire();
		}
		// Milliseconds become whole seconds by integer division, so 1500 ms gives 1 s and anything
		// under 1000 ms gives 0.
		AutoTimer.ResetWithDelay(AutoExpireMs / 1000);
		ManualExpireMs = long.Parse(json["msUntilExpireManual"]);
		if (ManualTimer == null)
		{
			ManualTimer = PooledTimer.Acquire();
		}
		ManualTimer.ResetWithDelay(ManualExpireMs / 1000);
		// With both expiries at or below zero the pass counts as lapsed: counts and refill are
		// zeroed, and the JSON count and refill fields are not read.
		if (AutoExpireMs <= 0 && ManualExpireMs <= 0)
		{
			Choices = 0;
			Discount = 0;
			Undos = 0;
			RefillMs = 0L;
		}
		else
		{
			Choices = json["choices"].AsInt;
			Discount = json["discount"].AsInt;
			Undos = json["undos"].AsInt;
			RefillMs = long.Parse(json["msUntilRefill"]);
		}
		if (RefillTimer == null)
		{
			RefillTimer = PooledTimer.Acquire();
		}
		RefillTimer.ResetWithDelay(RefillMs / 1000);
	}

	public static string StripSkuSuffix(string sku)
	{
		if (sku == null)
		{
			return "";
		}
		// Removes the markers anywhere in the code, then drops one trailing letter that follows a
		// digit, so pass10b_web becomes pass10b and then pass10.
		string text = sku.Replace("_web", "").Replace("_ru", "");
		if (text.Length >= 2 && char.IsLetter(text[text.Length - 1]) && char.IsDigit(text[text.Length - 2]))
		{
			text = text.Substring(0, text.Length - 1);
		}
		return text;
	}

	public int GetManualTimerSeconds()
	{
		if (ManualTimer != null)
		{
			return (int)ManualTimer.GetRemainingSeconds();
		}
		return 0;
	}

	public int GetAutoTimerSeconds()
	{
		if (AutoTimer != null)
		{
			return (int)AutoTimer.GetRemainingSeconds();
		}
		return 0;
	}

	public bool HasAnyTimeLeft()
	{
		// Both timers must exist, so a live auto timer with a null manual timer still gives false.
		if (AutoTimer != null && ManualTimer != null && (AutoTimer.GetRemainingSeconds() > 0f || ManualTimer.GetRemainingSeconds() > 0f))
		{
			return true;
		}
		return false;
	}

	public int GetManualTimerCount()
	{
		if (ManualTimer != null)
		{
			return (int)ManualTimer.GetRemainingSeconds();
		}
		return 0;
	}

	public PassProductType GetPassKindTwo()
	{
		return (PassProductType)PassType;
	}

	public void ResetWebDeltas()
	{
		Choices = 0;
		Discount = 0;
		Undos = 0;
		ChoicesDelta = 0;
		DiscountDelta = 0;
		UndosDelta = 0;
	}

	public bool HasDeltaChange()
	{
		if (ChoicesDelta == 0 && DiscountDelta == 0)
		{
			return UndosDelta != 0;
		}
		return true;
	}

	public PassCategory GetPassTier()
	{
		// Buckets PassType by tens with an exclusive upper bound of (i+1)*10-1: negatives and 0-8
		// map to 0, 9-18 to 1 (so 12 gives 1), and 49 or above falls through to gamePass.
		for (int i = 0; i < 5; i++)
		{
			if (PassType < (i + 1) * 10 - 1)
			{
				return (PassCategory)i;
			}
		}
		return PassCategory.gamePass;
	}

	public int GetManualTimerTotal()
	{
		if (ManualTimer != null)
		{
			return (int)ManualTimer.GetRemainingSeconds();
		}
		return 0;
	}

	public PassProductType GetPassKindThree()
	{
		return (PassProductType)PassType;
	}

	public int GetRefillSeconds()
	{
		if (RefillTimer != null)
		{
			return (int)RefillTimer.GetRemainingSeconds();
		}
		return 0;
	}

	public bool MatchesAnySku(string sku)
	{
		if (sku != null && sku.Length > 0)
		{
			string text = StripSkuSuffix(sku);
			// Empty store codes are skipped so they never match; the argument is normalised once
			// and compared with each normalised code.
			if (AutoSku.Length > 0 && StripSkuSuffix(AutoSku).Equals(text))
			{
				return true;
			}
			if (ManualSku.Length > 0 && StripSkuSuffix(ManualSku).Equals(text))
			{
				return true;
			}
		}
		return false;
	}

	public bool ReportResourcesChanged(PassProductInfo previous)
	{
		// While no timer is active the deltas are left unchanged; the event fires only for the
		// gamePass tier when some count differs.
		if (GetActiveTimerSeconds() > 0)
		{
			ChoicesDelta = Choices - previous.Choices;
			DiscountDelta = Discount - previous.Discount;
			UndosDelta = Undos - previous.Undos;
			if (GetPassTier() == PassCategory.gamePass && (ChoicesDelta != 0 || DiscountDelta != 0 || UndosDelta != 0))
			{
				EventDispatcher.Instance.Dispatch("OnBackendPassResourcesChangedType0", 0f);
				return true;
			}
		}
		return false;
	}

	public PassProductType GetPassKindFour()
	{
		return (PassProductType)PassType;
	}

	public PassProductType GetPassKindFive()
	{
		return (PassProductType)PassType;
	}

	public int GetAutoTimerCount()
	{
		if (AutoTimer != null)
		{
			return (int)AutoTimer.GetRemainingSeconds();
		}
		return 0;
	}

	public void ReleaseAllTimers()
	{
		// Timers are nulled after release so the getters return zero and LoadFromJson acquires
		// fresh ones.
		PooledTimer.ReleaseSlot(AutoTimer);
		AutoTimer = null;
		PooledTimer.ReleaseSlot(ManualTimer);
		ManualTimer = null;
		PooledTimer.ReleaseSlot(RefillTimer);
		RefillTimer = null;
	}

	public bool HasAutoTimeLeft()
	{
		if (AutoTimer != null)
		{
			return AutoTimer.GetRemainingSeconds() > 0f;
		}
		return false;
	}

	public void ResetChangeDeltas()
	{
		// Clears only the deltas and keeps the counts, unlike ResetAllDeltas.
		DiscountDelta = (UndosDelta = (ChoicesDelta = 0));
	}

	public void ResetAllDeltas()
	{
		Choices = 0;
		Discount = 0;
		Undos = 0;
		ChoicesDelta = 0;
		DiscountDelta = 0;
		UndosDelta = 0;
	}

	public PassProductType GetPassKindSix()
	{
		return (PassProductType)PassType;
	}

	public int GetAutoTimerValue()
	{
		if (AutoTimer != null)
		{
			return (int)AutoTimer.GetRemainingSeconds();
		}
		return 0;
	}

	public int GetAutoTimerTotal()
	{
		if (AutoTimer != null)
		{
			return (int)AutoTimer.GetRemainingSeconds();
		}
		return 0;
	}
}
