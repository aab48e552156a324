/*
 * Holds a list of TranslationTable entries, which is null until assigned.
 */
using System.Collections.Generic;

public class Inventory
{
	public List<TranslationTable> Entries;
}
