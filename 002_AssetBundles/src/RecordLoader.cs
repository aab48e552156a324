/*
 * Plain data holder: three public fields, no methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecordLoader
{
    public int Rank;
    public string Tag;
    /// <summary>
    /// Starts empty, not null, unless reassigned.
    /// </summary>
    public List<string> Items = new List<string>();
}
