/*
 * Holds a total, a limit and integer counts keyed by name, starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class CounterBag
{
    public int Total;
    public int Limit;
    public Dictionary<string, int> NamedCounts = new Dictionary<string, int>();
}
