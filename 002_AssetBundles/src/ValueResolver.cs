/// <summary>
/// Answers integer lookups against one StorySaveBody supplied at construction. Every Try method
/// takes the same path: it sets a default out value, rejects a missing body or a null or empty key,
/// and otherwise hands the key to the body's TryGetCodeValue or TryFindCodeValue and returns that
/// result. The methods differ in only three choices: the default (0 or 1), which body lookup they
/// use, and whether the rejected case reports false or true. The body's lookup receives value as an
/// out argument, so the default survives only when the guard trips.
/// </summary>
public class ValueResolver : IIndexResolver
{
    /// <summary>
    /// Set once by the constructor and never reassigned, so a null save body sends every method
    /// into its guard branch for the resolver's whole life.
    /// </summary>
    private StorySaveBody body;

    /// <summary>
    /// Zero default, TryGetCodeValue, and a guard that reports failure. For example, with no body,
    /// TryPrimaryZeroNullFails1("x", out v) returns false and v is 0.
    /// </summary>
    public bool TryPrimaryZeroNullFails1(string key, out int value)
    {
        value = 0;
        // The short-circuit || tests key for null before reading key.Length, so a null key never
        // reaches the Length check.
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        // The result and value come straight from the body, so a false here means the body's
        // lookup failed, and value is whatever that call assigned.
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Uses the same guard as TryPrimaryZeroNullFails1 but delegates to TryFindCodeValue instead of
    /// TryGetCodeValue.
    /// </summary>
    public bool TrySecondaryZeroNullFails2(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullFails3(string key, out int value)
    {
        // The default is 1 here, so a caller that ignores the false returned by the guard still
        // reads 1 rather than 0.
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullFails4(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullFails5(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Behaves the same as TryPrimaryZeroNullFails1: zero default, TryGetCodeValue, and false on
    /// bad input.
    /// </summary>
    public bool TryPrimaryZeroNullFails6(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// The first of the Passes variants, whose guard reports success. An empty key yields true with
    /// value 1, which the caller cannot tell apart from a body entry holding 1.
    /// </summary>
    public bool TrySecondaryOneNullPasses7(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullFails8(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TryPrimaryZeroNullFails9(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// A Passes variant on TryGetCodeValue: a missing body or an empty key returns true with value
    /// 1, and anything else returns the body's own result.
    /// </summary>
    public bool TryPrimaryOneNullPasses10(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TryPrimaryZeroNullFails11(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Follows the same pattern as TrySecondaryZeroNullFails2: zero default, TryFindCodeValue, and
    /// false on a missing body or an empty key.
    /// </summary>
    public bool TryResolveIndex(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        // For example, key "" returns false with value 0 before the body is touched, while key "a"
        // returns whatever TryFindCodeValue reports.
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullFails13(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// A Passes variant on TryFindCodeValue with default 1. TrySecondaryOneNullFails13 just above
    /// differs only in returning false from the guard.
    /// </summary>
    public bool TrySecondaryOneNullPasses14(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullFails15(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullPasses16(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// A zero-default Passes variant: a null key returns true with value 0, so callers that treat
    /// true as found will read 0 for absent input.
    /// </summary>
    public bool TrySecondaryZeroNullPasses17(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// A primary lookup with default 1 and a failing guard; the 1 reaches the caller only when the
    /// guard returns false.
    /// </summary>
    public bool TryPrimaryOneNullFails18(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullPasses19(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullPasses20(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Behaves the same as TryPrimaryOneNullFails18: default 1, TryGetCodeValue, and false when the
    /// body or key is missing.
    /// </summary>
    public bool TryPrimaryOneNullFails21(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// The guard returns true with value 0, while a non-empty key goes to TryFindCodeValue, which
    /// decides both outputs.
    /// </summary>
    public bool TrySecondaryZeroNullPasses22(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullFails23(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullPasses24(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Default 1, TryGetCodeValue, and a guard that returns false, matching
    /// TryPrimaryOneNullFails18 and TryPrimaryOneNullFails21.
    /// </summary>
    public bool TryPrimaryOneNullFails25(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TryPrimaryZeroNullFails26(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullPasses27(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullPasses28(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Zero default with a passing guard, the same as TrySecondaryZeroNullPasses17 and
    /// TrySecondaryZeroNullPasses27.
    /// </summary>
    public bool TrySecondaryZeroNullPasses29(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// For example, with a body present and key "k", the result is whatever TryGetCodeValue returns
    /// for "k". With a null key, the method returns true and value 1 without consulting the body.
    /// </summary>
    public bool TryPrimaryOneNullPasses30(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullPasses31(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullFails32(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullFails33(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// The only place body is written. A null saveBody is accepted and simply sends every later
    /// call down its guard branch.
    /// </summary>
    public ValueResolver(StorySaveBody saveBody)
    {
        this.body = saveBody;
    }

    public bool TryPrimaryOneNullFails35(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Zero default, TryFindCodeValue, and a guard that reports success: an empty key gives true
    /// and 0.
    /// </summary>
    public bool TrySecondaryZeroNullPasses36(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryOneNullPasses37(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullPasses38(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullFails39(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Zero default, TryGetCodeValue, and false from the guard, as in TryPrimaryZeroNullFails45
    /// below.
    /// </summary>
    public bool TryPrimaryZeroNullFails40(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// A Passes variant on TryGetCodeValue with default 1, the same as TryPrimaryOneNullPasses10
    /// and TryPrimaryOneNullPasses30.
    /// </summary>
    public bool TryPrimaryOneNullPasses41(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return true;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullFails42(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    public bool TrySecondaryZeroNullFails43(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// Default 1, TryFindCodeValue, and false on a missing body or key.
    /// </summary>
    public bool TrySecondaryOneNullFails44(string key, out int value)
    {
        value = 1;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }

    /// <summary>
    /// The last of the zero-default TryGetCodeValue variants; with a null body it returns false
    /// with value 0.
    /// </summary>
    public bool TryPrimaryZeroNullFails45(string key, out int value)
    {
        value = 0;
        if ((this.body == null) || (key == null) || (key.Length == 0))
        {
            return false;
        }
        return this.body.TryFindCodeValue(key, out value);
    }
}
