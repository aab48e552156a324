/*
 * Plain data holder: a label, entries as array and list, an index, a weight, four flags.
 */
using System.Collections.Generic;

internal class SaveData
{
    public string Label;

    public RawFlagsHeader[] Entries;

    public List<RawFlagsHeader> EntryList;

    public int Index;

    public float Weight;

    public bool IsActive;

    public bool IsSelected;

    public bool IsDirty;

    public bool IsReady;
}
