/*
 * Public fields only, so callers must keep both selections consistent themselves.
 */
using System.Collections.Generic;

public class SelectionTracker
{
    /// <summary>
    /// -1 marks no selection.
    /// </summary>
    public int SelectedIndex = -1;
    public List<int> SelectedIndices = new List<int>();
}
