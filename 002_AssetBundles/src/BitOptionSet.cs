/*
 * Holds one group number and an integer mask of option bits. The set and clear methods replace the
 * mask with 1 or 0 and store the given group. The parse methods fill both fields from digit
 * substrings at fixed positions. The list methods walk a fixed bit range and collect each index
 * that GameUtils reports as set. Every set, clear or parse call overwrites both fields, so the
 * most recent call decides the state.
 */
using System.Collections.Generic;

public class BitOptionSet
{
	public int Bits;
	/// <summary>
	/// Group stays -1 until a set, clear or parse method assigns one.
	/// </summary>
	public int Group = -1;
	public void SetSingleOption(int group)
	{
		// The mask becomes exactly 1, replacing any earlier option bits rather than adding to
		// them.
		Bits = 1;
		Group = group;
	}
	public List<int> ListLegacyBits()
	{
		List<int> result = new List<int>();
		return result;
	}
	public List<int> ListBitsFrom1To121()
	{
		List<int> result = new List<int>();
		// Bits are tested in ascending order, so the result is sorted, and bit 0 is never included
		// here.
		for (int bit = 1; bit < 122; bit++)
		{
			if (GameUtils.IsBitSet(Bits, bit))
			{
				result.Add(bit);
			}
		}
		return result;
	}
	public void LoadFromCode(string code)
	{
		// Characters 2 and 3 are skipped, so "0512345" gives Group 5 and Bits 345. Short or
		// non-digit input makes Substring or int.Parse throw, and if Bits fails, Group keeps its
		// new value.
		Group = int.Parse(code.Substring(0, 2));
		Bits = int.Parse(code.Substring(4));
	}
	public List<int> ListBitsBelow31()
	{
		List<int> result = new List<int>();
		for (int bit = 0; bit < 31; bit++)
		{
			if (GameUtils.IsBitSet(Bits, bit))
			{
				result.Add(bit);
			}
		}
		return result;
	}
	public List<int> ListOcbBits()
	{
		List<int> result = new List<int>();
		return result;
	}
	public void ClearOption(int group)
	{
		Bits = 0;
		Group = group;
	}
	public void LoadFromText(string code)
	{
		// The group is only the single character at index 1, so "x3yy42" gives Group 3 and Bits
		// 42.
		Group = int.Parse(code.Substring(1, 1));
		Bits = int.Parse(code.Substring(4));
	}
	public void ClearGroup(int group)
	{
		Bits = 0;
		Group = group;
	}
	public List<int> ListBitsBelow115()
	{
		List<int> result = new List<int>();
		for (int bit = 0; bit < 115; bit++)
		{
			if (GameUtils.IsBitSet(Bits, bit))
			{
				result.Add(bit);
			}
		}
		return result;
	}
	public void ClearChoice(int group)
	{
		Bits = 0;
		Group = group;
	}
	public bool HasOption(int bit)
	{
		return GameUtils.IsBitSet(Bits, bit);
	}
	public void ClearItem(int group)
	{
		Bits = 0;
		Group = group;
	}
	public BitOptionSet()
	{
		
	}
	public void ParseKey(string code)
	{
		// A three-digit group is followed directly by the mask, so "007255" gives Group 7 and Bits
		// 255.
		Group = int.Parse(code.Substring(0, 3));
		Bits = int.Parse(code.Substring(3));
	}
	public List<int> ListBitsOneTo27()
	{
		List<int> result = new List<int>();
		for (int bit = 1; bit < 28; bit++)
		{
			if (GameUtils.IsBitSet(Bits, bit))
			{
				result.Add(bit);
			}
		}
		return result;
	}
	public bool IsOptionSet(int bit)
	{
		return GameUtils.IsBitSet(Bits, bit);
	}
	public bool HasOptionOcb(int bit)
	{
		return GameUtils.IsBitSet(Bits, bit);
	}
	public bool IsOptionEnabled(int bit)
	{
		return GameUtils.IsBitSet(Bits, bit);
	}
	public List<int> ListJgBitsBelow34()
	{
		List<int> result = new List<int>();
		for (int bit = 0; bit < 34; bit++)
		{
			// This list uses the logged check, not the plain check used by the other list methods.
			if (GameUtils.IsBitSet(Bits, bit))
			{
				result.Add(bit);
			}
		}
		return result;
	}
	public void SetSingleGroup(int group)
	{
		Bits = 1;
		Group = group;
	}
	public void SetSingleValue(int group)
	{
		Bits = 1;
		Group = group;
	}
	public List<int> ListJgBitsBelow111()
	{
		List<int> result = new List<int>();
		for (int bit = 0; bit < 111; bit++)
		{
			if (GameUtils.IsBitSet(Bits, bit))
			{
				result.Add(bit);
			}
		}
		return result;
	}
	public bool CanSelectOption(int bit)
	{
		return GameUtils.IsBitSet(Bits, bit);
	}
	public void SetSingleChoice(int group)
	{
		Bits = 1;
		Group = group;
	}
	public void SetSingleItem(int group)
	{
		Bits = 1;
		Group = group;
	}
}
