/*
 * Holds the saved record of loading environments: a version, flags and a list of entries.
 */
using System; using System.Collections.Generic; using UnityEngine;

[Serializable]
public class LoadingEnvironmentRegistryData {
    public int version;
    public bool crashParked;
    public bool liteParked;
    public bool liteParkNotice;
    /// <summary>
    /// Starts as an empty list, so a new record is never null here.
    /// </summary>
    public List<LoadingEnvironmentRegistryEntry> entries = new List<LoadingEnvironmentRegistryEntry>();
    public bool active = true;
}
