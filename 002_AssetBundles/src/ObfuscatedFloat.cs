/*
 * Holds a float as the real value plus a random integer offset, so the field kept in memory
 * differs from the number the game works with. Every reader (Value, Amount, Total, Magnitude,
 * Quantity) subtracts the offset back out. Static arithmetic helpers decode both operands, compute
 * in plain floats and wrap the result in a new instance with a fresh offset. Comparison helpers
 * only decode and compare. The preset and reset methods write both fields directly and draw no
 * offset.
 */
using UnityEngine;

public struct ObfuscatedFloat
{
    /// <summary>
    /// Whole number from -1000 to 999 drawn by the constructor; 0 for default instances and after
    /// ResetToZero.
    /// </summary>
    float offset;
    /// <summary>
    /// Real value plus offset; only the difference of the two fields means anything, so they must
    /// always be set together.
    /// </summary>
    float encodedValue;

    /// <summary>
    /// Written as !(a &gt;= b) rather than a &lt; b. The two forms differ only when NaN is
    /// involved, and then this form returns true. For example, a left side of 0/0 (NaN) against a
    /// right side of 3 gives true here but false from LessThanValue.
    /// </summary>
    public static bool LessThanAmountValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        !(left.Amount() >= right.Value());

    public static ObfuscatedFloat SubtractValueTotal(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Value() - right.Total());

    public static bool LessThanQuantityValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        !(left.Quantity() >= right.Value());

    /// <summary>
    /// Leaves offset at 0, so the stored field then equals the plain value.
    /// </summary>
    public void ResetToZero()
    {
        offset = 0f;
        encodedValue = 0f;
    }

    public static bool LessOrEqualValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() <= right.Value();

    public static bool LessThanValueTotal(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() < right.Total();

    /// <summary>
    /// Arithmetic helpers re-encode through the constructor, so each result gets its own fresh
    /// offset, unrelated to the operands' offsets.
    /// </summary>
    public static ObfuscatedFloat MultiplyValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Value() * right.Value());

    public static bool EqualAmount(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Amount() == right.Amount();

    public static ObfuscatedFloat SubtractMagnitudeValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Magnitude() - right.Value());

    public static bool GreaterThanTotalValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Total() > right.Value();

    public static ObfuscatedFloat SubtractValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Value() - right.Value());

    public static bool NotEqualTotalQuantity(ObfuscatedFloat left, ObfuscatedFloat right) =>
        !(left.Total() == right.Quantity());

    public static ObfuscatedFloat AddValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Value() + right.Value());

    public static bool GreaterThanQuantityMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Quantity() > right.Magnitude();

    public static ObfuscatedFloat SubtractAmountValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Amount() - right.Value());

    public static ObfuscatedFloat MultiplyValueQuantity(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Value() * right.Quantity());

    public static bool GreaterThanAmountQuantity(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Amount() > right.Quantity();

    public static bool NotEqualValueQuantity(ObfuscatedFloat left, ObfuscatedFloat right) =>
        !(left.Value() == right.Quantity());

    public ObfuscatedFloat(float value = 0f)
    {
        // Unity's int overload of Random.Range excludes the upper bound, so the offset is a whole
        // number from -1000 to 999.
        offset = Random.Range(-1000, 1000);
        // Example: value 5 with offset 300 stores 305, and Value() later returns 305 - 300 = 5.
        this.encodedValue = value + offset;
        while (offset != 0f && encodedValue - offset != value)
        {
            offset = (int)(offset / 2);
            this.encodedValue = value + offset;
        }
    }

    public static bool EqualTotalValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Total() == right.Value();

    /// <summary>
    /// A zero right side gives infinity, or NaN for 0/0, and that result is encoded like any other
    /// float.
    /// </summary>
    public static ObfuscatedFloat DivideValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Value() / right.Value());

    /// <summary>
    /// Sets fixed constants instead of drawing an offset, so the decoded value is their difference
    /// and is the same on every call.
    /// </summary>
    public void LoadPresetOne()
    {
        offset = 926f;
        encodedValue = 988f;
    }

    public void LoadPresetTwo()
    {
        offset = 1424f;
        encodedValue = 1603f;
    }

    public static bool LessThanQuantityMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Quantity() < right.Magnitude();

    public static bool LessThanTotal(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Total() < right.Total();

    /// <summary>
    /// Amount, Total, Magnitude, Quantity and Value all return encodedValue - offset, so the
    /// comparisons that mix these names behave exactly like their single-name forms.
    /// </summary>
    public float Amount() => encodedValue - offset;

    public float Total() => encodedValue - offset;

    public float Magnitude() => encodedValue - offset;

    public static bool LessOrEqualValueMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() <= right.Magnitude();

    public static ObfuscatedFloat SubtractQuantity(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Quantity() - right.Quantity());

    public static bool EqualValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() == right.Value();

    public static bool NotEqualValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        !(left.Value() == right.Value());

    public static bool GreaterThanValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() > right.Value();

    public static bool EqualAmountMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Amount() == right.Magnitude();

    public static bool LessThanValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() < right.Value();

    public float Value() => encodedValue - offset;

    public static bool GreaterThanMagnitudeAmount(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Magnitude() > right.Amount();

    public static bool GreaterOrEqualValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() >= right.Value();

    /// <summary>
    /// Gives the same result as LessOrEqualValueMagnitude.
    /// </summary>
    public static bool LessOrEqualMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() <= right.Magnitude();

    public static ObfuscatedFloat AddValueMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Value() + right.Magnitude());

    public static bool GreaterThanQuantityTotal(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Quantity() > right.Total();

    public static bool GreaterThanValueMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() > right.Magnitude();

    public static bool GreaterThanAmountValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        !(left.Amount() <= right.Value());

    public float Quantity() => encodedValue - offset;

    /// <summary>
    /// Prints the decoded value, never the stored fields.
    /// </summary>
    public override string ToString() => Value().ToString();

    public static bool NotAtLeastValueTotal(ObfuscatedFloat left, ObfuscatedFloat right) =>
        !(left.Value() >= right.Total());

    public static bool EqualValueMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() == right.Magnitude();

    public static ObfuscatedFloat AddAmountQuantity(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Amount() + right.Quantity());

    public static bool LessThanAmountQuantity(ObfuscatedFloat left, ObfuscatedFloat right) =>
        !(left.Amount() >= right.Quantity());

    public static ObfuscatedFloat DivideTotal(ObfuscatedFloat left, ObfuscatedFloat right) =>
        new ObfuscatedFloat(left.Total() / right.Total());

    public void LoadPresetThree()
    {
        offset = 1389f;
        encodedValue = 1290f;
    }

    public static bool LessOrEqualQuantityMagnitude(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Quantity() <= right.Magnitude();

    /// <summary>
    /// Gives the same result as GreaterThanValue for every input.
    /// </summary>
    public static bool IsAboveValue(ObfuscatedFloat left, ObfuscatedFloat right) =>
        left.Value() > right.Value();
}
