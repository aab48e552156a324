/*
 * Keeps one int out of memory as plain bits by storing two copies of it. Each copy has its eight
 * 4-bit groups reordered by one of thirty fixed permutations, chosen by a random per-instance key,
 * and the first copy is also bit-inverted. Every read undoes both copies and compares them. If
 * they agree, the read returns the value; if not, it returns a fixed fallback: 0 for most readers,
 * 1 for ReadFallbackOne. Every arithmetic member is one reader paired with one writer, and all
 * writers store the same bits, so a variant changes only the fallback used when the copies
 * disagree. Scramble and Unscramble must stay exact inverses for every key.
 */
using UnityEngine;

/// <summary>
/// SafeCounter is a reference type, so two variables can share one counter. Equals and GetHashCode
/// work on decoded values, not on stored bits.
/// </summary>
public class SafeCounter
{

    /// <summary>
    /// Holds the bitwise complement of Scramble(value, _key). Because of the inversion, a stored 0
    /// is never held as zero bits.
    /// </summary>
    private int _primary;
    /// <summary>
    /// Holds Scramble(value) under the key moved half a period on, so the two copies normally use
    /// different permutations. Editing this field without _primary makes every read return its
    /// fallback.
    /// </summary>
    private int _secondary;
    /// <summary>
    /// Subtracting 0 leaves the value unchanged. If the copies disagree, ReadCurrent gives 0, and
    /// both copies are rewritten as a matching 0.
    /// </summary>
    public void ResyncToCurrent()
    {
        AssignShiftedC(ReadCurrent() - 0);
    }
    /// <summary>
    /// There is no overflow check: in C#'s default unchecked context, int.MinValue - 1 wraps to
    /// int.MaxValue. A mismatched pair reads as 0 first, so subtracting 5 then stores -5.
    /// </summary>
    public void SubtractFromLast(int value)
    {
        AssignPlain(ReadLast() - value);
    }
    /// <summary>
    /// Calls AddToLast(0), so it keeps the current value. The result is 0 only when the copies
    /// disagree.
    /// </summary>
    public void ResetToZero()
    {
        AddToLast(0);
    }
    /// <summary>
    /// A mismatch is treated as 0 before the subtraction, and the result is written as a fresh,
    /// matching pair.
    /// </summary>
    public void SubtractFromCurrent(int value)
    {
        AssignShiftedA(ReadCurrent() - value);
    }
    /// <summary>
    /// Random.Range with int arguments excludes its upper bound, so the key is 0 to 29, one for
    /// each switch case. The key is chosen once per instance and never changes. Every stored pair
    /// depends on it, so fields copied between instances will not decode.
    /// </summary>
    private byte _key = (byte)UnityEngine.Random.Range(0, RotationPeriod);
    /// <summary>
    /// Field initializers run before this body, so _key is already chosen when SetValue scrambles
    /// the first value.
    /// </summary>
    public SafeCounter(int value)
    {
        SetValue(value);
    }
    /// <summary>
    /// Reads through Value(), so a mismatched pair becomes -1.
    /// </summary>
    public void Decrement()
    {
        SetValue(Value() - 1);
    }
    /// <summary>
    /// Same as SubtractFromLast; only the writer named differs, and it stores identical bits.
    /// </summary>
    public void SubtractFromLastB(int value)
    {
        AssignShiftedB(ReadLast() - value);
    }

    /// <summary>
    /// Decrements the decoded value, so a mismatched pair reads as 0 and is stored as -1.
    /// </summary>
    public void DecrementFromValue()
    {
        AssignShiftedA(Value() - 1);
    }
    /// <summary>
    /// Rewrites the current value unchanged, which also repairs a mismatched pair to 0.
    /// </summary>
    public void ReassignValue()
    {
        SetValue(Value() - 0);
    }
    /// <summary>
    /// Stores Value() - 1; int.MinValue wraps to int.MaxValue.
    /// </summary>
    public void StepDownValue()
    {
        AssignShiftedE(Value() - 1);
    }
    /// <summary>
    /// Same two stores as SetValue. With key 20, the second copy uses (20 + 15) % 30 = 5; with key
    /// 0 it uses 15. 30 &gt;&gt; 1 is 15, so the two keys always differ.
    /// </summary>
    public void AssignPlain(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Rewrites the current value unchanged, or 0 if the copies disagree.
    /// </summary>
    public void ResyncToFirst()
    {
        AssignShiftedD(ReadFirst() - 0);
    }
    /// <summary>
    /// Two SafeCounter instances are equal when they decode to the same value, even if their keys
    /// and stored bits differ.
    /// </summary>
    public override bool Equals(object obj)
    {
        // No == operator is defined here, so this compares references.
        if (this == obj)
        {
            return true;
        }
        if (obj == null)
        {
            return false;
        }
        // Exact type match: a subclass instance is unequal even when its value is the same.
        if (GetType() != obj.GetType())
        {
            return false;
        }
        SafeCounter other = (SafeCounter)obj;
        // Both sides decode through Value(). A counter whose copies disagree reads 0, so it equals
        // any counter holding a real 0.
        return Value() == other.Value();
    }
    /// <summary>
    /// Goes through AddToValueE, then AssignShiftedF. int.MaxValue wraps to int.MinValue.
    /// </summary>
    public void Increment()
    {
        AddToValueE(1);
    }
    /// <summary>
    /// Reads with a fallback of 0, adds the amount, and writes a matching pair.
    /// </summary>
    public void AddToFirst(int value)
    {
        AssignShiftedA(ReadFirst() + value);
    }
    /// <summary>
    /// Storing 0 explicitly is needed because zeroed fields do not decode as 0. The first copy
    /// would unscramble ~0 = -1 to -1 while the second gave 0. They would disagree, so Value would
    /// return 0 by the mismatch path and ReadFallbackOne would return 1.
    /// </summary>
    public SafeCounter()
    {
        SetValue(0);
    }
    /// <summary>
    /// Identical to SetValue. This writer and every other one must use the same key expressions as
    /// the readers.
    /// </summary>
    public void AssignShiftedA(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Only reinterprets the bits. In the default unchecked context, a uint above int.MaxValue
    /// becomes negative instead of throwing.
    /// </summary>
    private int ToSigned(uint raw)
    {
        return (int)raw;
    }
    /// <summary>
    /// Identical to SetValue.
    /// </summary>
    public void AssignShiftedB(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Each term isolates one 4-bit group: value &gt;&gt; k &lt;&lt; 28 moves bits k to k+3 into
    /// the top four bits and clears the rest, and ShiftRightLogical then moves them down to their
    /// new place. Every case uses each of the eight source groups once and each target once, so it
    /// permutes groups and keeps all 32 bits. Every int therefore round-trips, including negatives.
    /// Example, key 0: the value 5 sits in bits 0 to 3, and the value &lt;&lt; 28 term shifted 24
    /// moves it to bits 4 to 7, giving 0x50.
    /// </summary>
    private int Scramble(int value, int key)
    {
        // Keys outside 0 to 29 fall to the default, which uses case 0's order.
        switch (key)
        {
            case 0:
            default:
                // The shifts must be logical because the isolated group lands in the sign bit. For
                // example, value >> 4 << 28 is negative whenever bit 7 is set, and an arithmetic
                // shift right would spread that sign into the lower groups.
                return ShiftRightLogical(value >> 8 << 28, 28) | ShiftRightLogical(value << 28, 24) | ShiftRightLogical(value >> 12 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 16) | ShiftRightLogical(value >> 4 << 28, 12) | ShiftRightLogical(value >> 16 << 28, 8) | ShiftRightLogical(value >> 24 << 28, 4) | ShiftRightLogical(value >> 28 << 28, 0);
            case 1:
                return ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 20 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 28 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 4 << 28, 0);
            case 2:
                return ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 20 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 20) | ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 4 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value >> 8 << 28, 4) | ShiftRightLogical(value >> 12 << 28, 0);
            case 3:
                return ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 12 << 28, 20) | ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 24 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 0);
            case 4:
                return ShiftRightLogical(value >> 28 << 28, 28) | ShiftRightLogical(value >> 4 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 16) | ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 16 << 28, 8) | ShiftRightLogical(value >> 24 << 28, 4) | ShiftRightLogical(value >> 12 << 28, 0);
            case 5:
                return ShiftRightLogical(value >> 4 << 28, 28) | ShiftRightLogical(value >> 12 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value >> 28 << 28, 16) | ShiftRightLogical(value >> 24 << 28, 12) | ShiftRightLogical(value >> 16 << 28, 8) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value << 28, 0);
            case 6:
                return ShiftRightLogical(value >> 4 << 28, 28) | ShiftRightLogical(value << 28, 24) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 24 << 28, 16) | ShiftRightLogical(value >> 12 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value >> 8 << 28, 0);
            case 7:
                return ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 12 << 28, 24) | ShiftRightLogical(value >> 20 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 16) | ShiftRightLogical(value >> 24 << 28, 12) | ShiftRightLogical(value >> 4 << 28, 8) | ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 28 << 28, 0);
            case 8:
                return ShiftRightLogical(value << 28, 28) | ShiftRightLogical(value >> 4 << 28, 24) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 16) | ShiftRightLogical(value >> 20 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value >> 12 << 28, 4) | ShiftRightLogical(value >> 28 << 28, 0);
            case 9:
                return ShiftRightLogical(value << 28, 28) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 20 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 24 << 28, 12) | ShiftRightLogical(value >> 16 << 28, 8) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 28 << 28, 0);
            case 10:
                return ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 28 << 28, 12) | ShiftRightLogical(value >> 20 << 28, 8) | ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 16 << 28, 0);
            case 11:
                return ShiftRightLogical(value >> 8 << 28, 28) | ShiftRightLogical(value >> 20 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 20) | ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 12 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 4) | ShiftRightLogical(value >> 4 << 28, 0);
            case 12:
                return ShiftRightLogical(value >> 28 << 28, 28) | ShiftRightLogical(value << 28, 24) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 16) | ShiftRightLogical(value >> 4 << 28, 12) | ShiftRightLogical(value >> 12 << 28, 8) | ShiftRightLogical(value >> 8 << 28, 4) | ShiftRightLogical(value >> 24 << 28, 0);
            case 13:
                return ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 20 << 28, 20) | ShiftRightLogical(value >> 4 << 28, 16) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 16 << 28, 0);
            case 14:
                return ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value << 28, 20) | ShiftRightLogical(value >> 28 << 28, 16) | ShiftRightLogical(value >> 16 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 0);
            case 15:
                return ShiftRightLogical(value >> 8 << 28, 28) | ShiftRightLogical(value >> 16 << 28, 24) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 28 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 20 << 28, 0);
            case 16:
                return ShiftRightLogical(value << 28, 28) | ShiftRightLogical(value >> 12 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 20) | ShiftRightLogical(value >> 16 << 28, 16) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value >> 4 << 28, 0);
            case 17:
                return ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 12 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 16) | ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value >> 8 << 28, 4) | ShiftRightLogical(value >> 4 << 28, 0);
            case 18:
                return ShiftRightLogical(value >> 28 << 28, 28) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value >> 4 << 28, 16) | ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 16 << 28, 8) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value >> 12 << 28, 0);
            case 19:
                return ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 16 << 28, 16) | ShiftRightLogical(value >> 20 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 12 << 28, 0);
            case 20:
                return ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 28 << 28, 24) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 16) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 4 << 28, 8) | ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 24 << 28, 0);
            case 21:
                return ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 20 << 28, 24) | ShiftRightLogical(value >> 28 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 4 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 4) | ShiftRightLogical(value >> 8 << 28, 0);
            case 22:
                return ShiftRightLogical(value << 28, 28) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 20 << 28, 20) | ShiftRightLogical(value >> 24 << 28, 16) | ShiftRightLogical(value >> 12 << 28, 12) | ShiftRightLogical(value >> 4 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 4) | ShiftRightLogical(value >> 28 << 28, 0);
            case 23:
                return ShiftRightLogical(value >> 28 << 28, 28) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 16) | ShiftRightLogical(value >> 12 << 28, 12) | ShiftRightLogical(value >> 20 << 28, 8) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value << 28, 0);
            case 24:
                return ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 16 << 28, 24) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 16) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value >> 28 << 28, 4) | ShiftRightLogical(value << 28, 0);
            case 25:
                return ShiftRightLogical(value >> 8 << 28, 28) | ShiftRightLogical(value >> 4 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 20) | ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 28 << 28, 12) | ShiftRightLogical(value >> 16 << 28, 8) | ShiftRightLogical(value >> 12 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 0);
            case 26:
                return ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value << 28, 24) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 28 << 28, 16) | ShiftRightLogical(value >> 24 << 28, 12) | ShiftRightLogical(value >> 20 << 28, 8) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 8 << 28, 0);
            case 27:
                return ShiftRightLogical(value >> 20 << 28, 28) | ShiftRightLogical(value >> 4 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 16 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 8) | ShiftRightLogical(value >> 12 << 28, 4) | ShiftRightLogical(value >> 24 << 28, 0);
            case 28:
                return ShiftRightLogical(value >> 4 << 28, 28) | ShiftRightLogical(value >> 12 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 20) | ShiftRightLogical(value >> 16 << 28, 16) | ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 8 << 28, 8) | ShiftRightLogical(value >> 28 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 0);
            case 29:
                return ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 16 << 28, 12) | ShiftRightLogical(value >> 4 << 28, 8) | ShiftRightLogical(value >> 28 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 0);
        }
    }
    /// <summary>
    /// Rewrites the current value unchanged. A mismatched pair is repaired to 1, not 0, because it
    /// reads through ReadFallbackOne.
    /// </summary>
    public void ResyncToFallbackC()
    {
        AssignShiftedD(ReadFallbackOne() - 0);
    }
    /// <summary>
    /// The sum wraps silently on overflow. A mismatch counts as 0, so adding 3 stores 3.
    /// </summary>
    public void AddToValue(int value)
    {
        AssignPlain(Value() + value);
    }
    /// <summary>
    /// Same pattern with ReadCurrent, which also falls back to 0.
    /// </summary>
    public void AddToCurrent(int value)
    {
        AssignShiftedB(ReadCurrent() + value);
    }
    /// <summary>
    /// A mismatched pair reads as 1 here, so subtracting 1 stores 0.
    /// </summary>
    public void SubtractFromFallback(int value)
    {
        AssignShiftedF(ReadFallbackOne() - value);
    }
    /// <summary>
    /// Same as DecrementFromValue.
    /// </summary>
    public void DecrementValueB()
    {
        AssignShiftedA(Value() - 1);
    }
    /// <summary>
    /// Undoes the inversion before unscrambling, mirroring the write order. Callers cannot tell a
    /// real 0 from a mismatch, because both return 0.
    /// </summary>
    public int ReadCurrent()
    {
        int first = Unscramble(_primary ^ -1, _key);
        int second = Unscramble(_secondary, (_key + (RotationPeriod >> 1)) % RotationPeriod);
        if (first != second)
        {
            return 0;
        }
        return first;
    }
    /// <summary>
    /// Decrements with the 0 fallback, so a mismatch becomes -1.
    /// </summary>
    public void DecrementFromLast()
    {
        AssignShiftedC(ReadLast() - 1);
    }

    /// <summary>
    /// Calls AddToValue(0): keeps the value, or stores 0 after a mismatch.
    /// </summary>
    public void ResetValue()
    {
        AddToValue(0);
    }
    /// <summary>
    /// The thirty cases in Scramble and Unscramble assume this is 30. Both the key range and the
    /// second key, (key + period / 2) % period, are computed from it on every call. It is public
    /// and writable, so it must stay at 30 once any instance holds a value, or existing pairs will
    /// decode under the wrong keys.
    /// </summary>
    public static int RotationPeriod = 30;
    /// <summary>
    /// Identical to SetValue.
    /// </summary>
    public void AssignShiftedD(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Reads through Value(), adds, and writes through AssignShiftedF.
    /// </summary>
    public void AddToValueE(int value)
    {
        AssignShiftedF(Value() + value);
    }
    /// <summary>
    /// Subtracts from Value(); a mismatch counts as 0.
    /// </summary>
    public void SubtractFromValueB(int value)
    {
        AssignShiftedG(Value() - value);
    }
    /// <summary>
    /// Same as ResyncToCurrent.
    /// </summary>
    public void ResyncToCurrentC()
    {
        AssignShiftedA(ReadCurrent() - 0);
    }
    /// <summary>
    /// Identical to SetValue.
    /// </summary>
    public void AssignShiftedC(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Calls AddToFallbackB(0), which keeps the value. A mismatched pair becomes 1, not 0.
    /// </summary>
    public void ResetToZeroB()
    {
        AddToFallbackB(0);
    }
    /// <summary>
    /// Only reinterprets the bits; -1 becomes uint.MaxValue.
    /// </summary>
    private uint ToUnsigned(int raw)
    {
        return (uint)raw;
    }
    /// <summary>
    /// Goes through AddToFirstB(1), then SetValue.
    /// </summary>
    public void AddOneToFirst()
    {
        AddToFirstB(1);
    }
    /// <summary>
    /// Decrements with the 0 fallback.
    /// </summary>
    public void DecrementFirst()
    {
        AssignShiftedG(ReadFirst() - 1);
    }
    /// <summary>
    /// Rewrites the value unchanged, or 0 after a mismatch.
    /// </summary>
    public void ReassignFromCurrent()
    {
        SetValue(ReadCurrent() - 0);
    }
    /// <summary>
    /// Hashes the decoded value so it agrees with Equals. The value changes with every update, so a
    /// counter used as a dictionary key and then modified is looked up under a different hash.
    /// </summary>
    public override int GetHashCode()
    {
        return Value();
    }
    /// <summary>
    /// Same as DecrementFirst.
    /// </summary>
    public void DecrementFirstB()
    {
        AssignShiftedF(ReadFirst() - 1);
    }
    /// <summary>
    /// A mismatch reads as 1, so adding 2 stores 3.
    /// </summary>
    public void AddToFallback(int value)
    {
        AssignShiftedD(ReadFallbackOne() + value);
    }
    /// <summary>
    /// Rewrites the value unchanged, or 0 after a mismatch.
    /// </summary>
    public void ResyncToLastValue()
    {
        AssignShiftedC(ReadLast() - 0);
    }
    /// <summary>
    /// Identical to SetValue.
    /// </summary>
    public void AssignShiftedE(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Adds 1 through AddToFirst.
    /// </summary>
    public void IncrementFirst()
    {
        AddToFirst(1);
    }
    /// <summary>
    /// Subtracts with the 0 fallback.
    /// </summary>
    public void SubtractFromCurrentB(int value)
    {
        AssignShiftedG(ReadCurrent() - value);
    }
    /// <summary>
    /// Adds with the 0 fallback.
    /// </summary>
    public void AddToValueD(int value)
    {
        AssignShiftedG(Value() + value);
    }
    /// <summary>
    /// The inverse of Scramble for the same key: each term takes the group found at bits k to k+3
    /// and shifts it back to where Scramble took it from. Continuing the key 0 example, 0x50 has
    /// its group at bits 4 to 7, and the value &gt;&gt; 4 &lt;&lt; 28 term shifted 28 returns it to
    /// bits 0 to 3, giving 5. Any change to one case needs the matching change in the other method,
    /// or every read mismatches and returns its fallback.
    /// </summary>
    private int Unscramble(int value, int key)
    {
        switch (key)
        {
            // Keys outside 0 to 29 decode with case 0's order, matching the same default in
            // Scramble.
            case 0:
            default:
                return ShiftRightLogical(value << 28, 20) | ShiftRightLogical(value >> 4 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 16) | ShiftRightLogical(value >> 12 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 24) | ShiftRightLogical(value >> 20 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 4) | ShiftRightLogical(value >> 28 << 28, 0);
            case 1:
                return ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 8) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 16 << 28, 0) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 28 << 28, 24);
            case 2:
                return ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 4 << 28, 8) | ShiftRightLogical(value >> 8 << 28, 4) | ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 16 << 28, 24) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 20) | ShiftRightLogical(value >> 28 << 28, 16);
            case 3:
                return ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 16) | ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 16 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 28 << 28, 8);
            case 4:
                return ShiftRightLogical(value << 28, 0) | ShiftRightLogical(value >> 4 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 20 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 4) | ShiftRightLogical(value >> 28 << 28, 16);
            case 5:
                return ShiftRightLogical(value << 28, 24) | ShiftRightLogical(value >> 4 << 28, 16) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 0) | ShiftRightLogical(value >> 16 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value >> 28 << 28, 28);
            case 6:
                return ShiftRightLogical(value << 28, 24) | ShiftRightLogical(value >> 4 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 12 << 28, 4) | ShiftRightLogical(value >> 16 << 28, 16) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value >> 28 << 28, 20);
            case 7:
                return ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 4 << 28, 16) | ShiftRightLogical(value >> 8 << 28, 8) | ShiftRightLogical(value >> 12 << 28, 20) | ShiftRightLogical(value >> 16 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 28 << 28, 0);
            case 8:
                return ShiftRightLogical(value << 28, 28) | ShiftRightLogical(value >> 4 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 12 << 28, 20) | ShiftRightLogical(value >> 16 << 28, 8) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value >> 24 << 28, 16) | ShiftRightLogical(value >> 28 << 28, 0);
            case 9:
                return ShiftRightLogical(value << 28, 28) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 8) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 16 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 28 << 28, 0);
            case 10:
                return ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 16 << 28, 0) | ShiftRightLogical(value >> 20 << 28, 8) | ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 28 << 28, 12);
            case 11:
                return ShiftRightLogical(value << 28, 20) | ShiftRightLogical(value >> 4 << 28, 8) | ShiftRightLogical(value >> 8 << 28, 4) | ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 16 << 28, 16) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 24);
            case 12:
                return ShiftRightLogical(value << 28, 0) | ShiftRightLogical(value >> 4 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 12 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 24) | ShiftRightLogical(value >> 20 << 28, 16) | ShiftRightLogical(value >> 24 << 28, 20) | ShiftRightLogical(value >> 28 << 28, 4);
            case 13:
                return ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 8 << 28, 8) | ShiftRightLogical(value >> 12 << 28, 24) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 28 << 28, 12);
            case 14:
                return ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 28) | ShiftRightLogical(value >> 12 << 28, 0) | ShiftRightLogical(value >> 16 << 28, 12) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 28 << 28, 8);
            case 15:
                return ShiftRightLogical(value << 28, 20) | ShiftRightLogical(value >> 4 << 28, 12) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 16 << 28, 0) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 28 << 28, 8);
            case 16:
                return ShiftRightLogical(value << 28, 28) | ShiftRightLogical(value >> 4 << 28, 16) | ShiftRightLogical(value >> 8 << 28, 4) | ShiftRightLogical(value >> 12 << 28, 12) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value >> 28 << 28, 24);
            case 17:
                return ShiftRightLogical(value << 28, 12) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 8 << 28, 16) | ShiftRightLogical(value >> 12 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 20) | ShiftRightLogical(value >> 28 << 28, 24);
            case 18:
                return ShiftRightLogical(value << 28, 0) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 24) | ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 20 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 8) | ShiftRightLogical(value >> 28 << 28, 16);
            case 19:
                return ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 12 << 28, 12) | ShiftRightLogical(value >> 16 << 28, 8) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 28 << 28, 16);
            case 20:
                return ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 4 << 28, 0) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 12 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 28) | ShiftRightLogical(value >> 28 << 28, 4);
            case 21:
                return ShiftRightLogical(value << 28, 4) | ShiftRightLogical(value >> 4 << 28, 8) | ShiftRightLogical(value >> 8 << 28, 0) | ShiftRightLogical(value >> 12 << 28, 16) | ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 20 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 20);
            case 22:
                return ShiftRightLogical(value << 28, 28) | ShiftRightLogical(value >> 4 << 28, 20) | ShiftRightLogical(value >> 8 << 28, 8) | ShiftRightLogical(value >> 12 << 28, 4) | ShiftRightLogical(value >> 16 << 28, 16) | ShiftRightLogical(value >> 20 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 12) | ShiftRightLogical(value >> 28 << 28, 0);
            case 23:
                return ShiftRightLogical(value << 28, 0) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 12 << 28, 20) | ShiftRightLogical(value >> 16 << 28, 16) | ShiftRightLogical(value >> 20 << 28, 8) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 28 << 28, 28);
            case 24:
                return ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 4 << 28, 12) | ShiftRightLogical(value >> 8 << 28, 24) | ShiftRightLogical(value >> 12 << 28, 8) | ShiftRightLogical(value >> 16 << 28, 20) | ShiftRightLogical(value >> 20 << 28, 4) | ShiftRightLogical(value >> 24 << 28, 0) | ShiftRightLogical(value >> 28 << 28, 28);
            case 25:
                return ShiftRightLogical(value << 28, 20) | ShiftRightLogical(value >> 4 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 4) | ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 16 << 28, 0) | ShiftRightLogical(value >> 20 << 28, 12) | ShiftRightLogical(value >> 24 << 28, 16) | ShiftRightLogical(value >> 28 << 28, 8);
            case 26:
                return ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 4 << 28, 28) | ShiftRightLogical(value >> 8 << 28, 12) | ShiftRightLogical(value >> 12 << 28, 0) | ShiftRightLogical(value >> 16 << 28, 4) | ShiftRightLogical(value >> 20 << 28, 8) | ShiftRightLogical(value >> 24 << 28, 24) | ShiftRightLogical(value >> 28 << 28, 20);
            case 27:
                return ShiftRightLogical(value << 28, 8) | ShiftRightLogical(value >> 4 << 28, 24) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 16 << 28, 12) | ShiftRightLogical(value >> 20 << 28, 0) | ShiftRightLogical(value >> 24 << 28, 16) | ShiftRightLogical(value >> 28 << 28, 4);
            case 28:
                return ShiftRightLogical(value << 28, 24) | ShiftRightLogical(value >> 4 << 28, 16) | ShiftRightLogical(value >> 8 << 28, 4) | ShiftRightLogical(value >> 12 << 28, 12) | ShiftRightLogical(value >> 16 << 28, 28) | ShiftRightLogical(value >> 20 << 28, 20) | ShiftRightLogical(value >> 24 << 28, 0) | ShiftRightLogical(value >> 28 << 28, 8);
            case 29:
                return ShiftRightLogical(value << 28, 16) | ShiftRightLogical(value >> 4 << 28, 4) | ShiftRightLogical(value >> 8 << 28, 20) | ShiftRightLogical(value >> 12 << 28, 28) | ShiftRightLogical(value >> 16 << 28, 12) | ShiftRightLogical(value >> 20 << 28, 24) | ShiftRightLogical(value >> 24 << 28, 0) | ShiftRightLogical(value >> 28 << 28, 8);
        }
    }
    /// <summary>
    /// Performs the same check as Value but returns 1 on mismatch. Writers fed from it turn a
    /// mismatched pair into 1 plus or minus the amount.
    /// </summary>
    public int ReadFallbackOne()
    {
        int first = Unscramble(_primary ^ -1, _key);
        int second = Unscramble(_secondary, (_key + (RotationPeriod >> 1)) % RotationPeriod);
        if (first != second)
        {
            return 1;
        }
        return first;
    }
    /// <summary>
    /// Calls AddToValueA(0), which keeps the value or stores 0 after a mismatch.
    /// </summary>
    public void ResetToZeroD()
    {
        AddToValueA(0);
    }
    /// <summary>
    /// Identical to SetValue.
    /// </summary>
    public void AssignShiftedF(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Same as IncrementFirst.
    /// </summary>
    public void IncrementFirstB()
    {
        AddToFirst(1);
    }
    /// <summary>
    /// Rewrites the value unchanged, or 1 after a mismatch.
    /// </summary>
    public void ResyncToFallback()
    {
        AssignShiftedB(ReadFallbackOne() - 0);
    }
    /// <summary>
    /// Rewrites the value unchanged, or 0 after a mismatch.
    /// </summary>
    public void TouchFirst()
    {
        AddToFirst(0);
    }
    /// <summary>
    /// Decrements with the 0 fallback.
    /// </summary>
    public void DecrementLastValue()
    {
        AssignShiftedA(ReadLast() - 1);
    }
    /// <summary>
    /// Adds with the 0 fallback, then writes through SetValue.
    /// </summary>
    public void AddToValueA(int value)
    {
        SetValue(Value() + value);
    }
    /// <summary>
    /// A mismatch reads as 1 before the addition.
    /// </summary>
    public void AddToFallbackB(int value)
    {
        AssignShiftedD(ReadFallbackOne() + value);
    }
    /// <summary>
    /// Calls AddToValueD(0), which keeps the value or stores 0 after a mismatch.
    /// </summary>
    public void ResetToZeroC()
    {
        AddToValueD(0);
    }
    /// <summary>
    /// Performs the same check as Value, with the same 0 fallback.
    /// </summary>
    public int ReadLast()
    {
        int first = Unscramble(_primary ^ -1, _key);
        int second = Unscramble(_secondary, (_key + (RotationPeriod >> 1)) % RotationPeriod);
        if (first != second)
        {
            return 0;
        }
        return first;
    }
    /// <summary>
    /// Performs the same check as Value, with the same 0 fallback.
    /// </summary>
    public int ReadFirst()
    {
        int first = Unscramble(_primary ^ -1, _key);
        int second = Unscramble(_secondary, (_key + (RotationPeriod >> 1)) % RotationPeriod);
        if (first != second)
        {
            return 0;
        }
        return first;
    }
    /// <summary>
    /// Identical to SetValue.
    /// </summary>
    public void AssignShiftedG(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// C#'s &gt;&gt; on int copies the sign bit, so a negative value is reinterpreted as uint,
    /// where &gt;&gt; fills with zeros, and then converted back. Example: int.MinValue (0x80000000)
    /// shifted 28 gives 8 this way, whereas the arithmetic shift gives -8. Non-negative inputs take
    /// the direct path because both shifts agree there.
    /// </summary>
    private int ShiftRightLogical(int value, int shift)
    {
        if (value >= 0)
        {
            return value >> shift;
        }
        uint unsigned = ToUnsigned(value);
        return ToSigned(unsigned >> shift);
    }
    /// <summary>
    /// Calls AddToValueC(0), which keeps the value or stores 0 after a mismatch.
    /// </summary>
    public void TouchValue()
    {
        AddToValueC(0);
    }
    /// <summary>
    /// Rewrites the value unchanged, or 0 after a mismatch.
    /// </summary>
    public void ResyncToCurrentB()
    {
        AssignShiftedH(ReadCurrent() - 0);
    }
    /// <summary>
    /// Rewrites the value unchanged, or 1 after a mismatch.
    /// </summary>
    public void ResyncToFallbackB()
    {
        AssignShiftedC(ReadFallbackOne() - 0);
    }
    /// <summary>
    /// Subtracts with the 0 fallback.
    /// </summary>
    public void SubtractFromFirst(int value)
    {
        AssignPlain(ReadFirst() - value);
    }
    /// <summary>
    /// Adds with the 0 fallback, then writes through SetValue.
    /// </summary>
    public void AddToLast(int value)
    {
        SetValue(ReadLast() + value);
    }
    /// <summary>
    /// Identical to SetValue.
    /// </summary>
    public void AssignShiftedH(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Same as AddToValueE.
    /// </summary>
    public void AddToValueB(int value)
    {
        AssignShiftedF(Value() + value);
    }
    /// <summary>
    /// Shows the decoded value, or 0 after a mismatch; the stored fields never appear in the text.
    /// </summary>
    public override string ToString()
    {
        return Value().ToString();
    }
    /// <summary>
    /// The first copy is inverted after scrambling, and the readers undo it before unscrambling;
    /// the two orders must stay mirrored.
    /// </summary>
    public void SetValue(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Subtracts after reading with the 1 fallback.
    /// </summary>
    public void SubtractFromFallbackB(int value)
    {
        AssignShiftedC(ReadFallbackOne() - value);
    }
    /// <summary>
    /// Adds with the 0 fallback.
    /// </summary>
    public void AddToFirstC(int value)
    {
        AssignShiftedG(ReadFirst() + value);
    }
    /// <summary>
    /// Rewrites the value unchanged, or 0 after a mismatch.
    /// </summary>
    public void ResyncToLastB()
    {
        AssignShiftedF(ReadLast() - 0);
    }
    /// <summary>
    /// The main reader. It returns the stored value when both copies agree and 0 otherwise, and
    /// most arithmetic members read through it.
    /// </summary>
    public int Value()
    {
        int first = Unscramble(_primary ^ -1, _key);
        int second = Unscramble(_secondary, (_key + (RotationPeriod >> 1)) % RotationPeriod);
        if (first != second)
        {
            return 0;
        }
        return first;
    }
    /// <summary>
    /// Adds with the 0 fallback.
    /// </summary>
    public void AddToValueC(int value)
    {
        SetValue(Value() + value);
    }
    /// <summary>
    /// Scrambles exactly like every other writer; nothing is stored unscrambled.
    /// </summary>
    public void StoreRaw(int value)
    {
        _primary = Scramble(value, _key) ^ -1;
        _secondary = Scramble(value, (_key + (RotationPeriod >> 1)) % RotationPeriod);
    }
    /// <summary>
    /// Adds 1 through AddToValueA.
    /// </summary>
    public void IncrementValue()
    {
        AddToValueA(1);
    }
    /// <summary>
    /// Adds with the 0 fallback, then writes through SetValue.
    /// </summary>
    public void AddToFirstB(int value)
    {
        SetValue(ReadFirst() + value);
    }
    /// <summary>
    /// Same as ResetToZeroB: keeps the value, or stores 1 after a mismatch.
    /// </summary>
    public void ResetToZeroE()
    {
        AddToFallbackB(0);
    }
    /// <summary>
    /// Same as DecrementFromValue.
    /// </summary>
    public void DecrementValueA()
    {
        AssignShiftedG(Value() - 1);
    }
    /// <summary>
    /// Subtracts with the 0 fallback. Subtracting int.MinValue from 0 wraps back to int.MinValue.
    /// </summary>
    public void SubtractFromValue(int value)
    {
        SetValue(Value() - value);
    }


}
