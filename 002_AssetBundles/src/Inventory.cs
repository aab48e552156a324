/*
 * Holds a list of StringTable2 entries, which is null until assigned.
 */
using System.Collections.Generic;

public class Inventory
{
	public List<StringTable2> Entries;
}
