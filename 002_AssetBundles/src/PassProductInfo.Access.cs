/*
 * Other names the callers use for PassProductInfo's values: the pass type (premium 0, gold 1 ...),
 * its discount and free choices, and its timers.
 */

public partial class PassProductInfo
{
    public int Tier { get { return PassType; } }

    public int Type { get { return PassType; } }

    public int Status { get { return PassType; } }

    public int PricingMode { get { return PassType; } }

    public int SubscriptionTier { get { return PassType; } }

    public int SubscriptionType { get { return PassType; } }


    public int FreeChoicesLeft { get { return Choices; } }

    public float DiscountPercent { get { return Discount; } }

    public float StripeStrength { get { return Discount; } }

    public float totalPrice { get { return Discount; } }

    public bool IsActive() { return HasAnyTimeLeft(); }

    public bool IsEventActive() { return HasAnyTimeLeft(); }

    public bool HasActiveEvent() { return HasAnyTimeLeft(); }

    public bool IsNearExpiry() { return HasAutoTimeLeft(); }

    public bool IsAutoTimerHigh() { return HasAutoTimeLeft(); }

    public int GetPrimaryTimerSeconds() { return GetActiveTimerSeconds(); }

    /// <summary>
    /// Seconds left on the refill timer, at least 1.
    /// </summary>
    public int GetRefillSecondsOrOne()
    {
        int seconds = GetRefillSeconds();
        return seconds > 0 ? seconds : 1;
    }
}
