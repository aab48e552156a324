/*
 * Holds one loading-backdrop record as public fields whose defaults make a new entry start with
 * empty strings and lists instead of nulls, and with counters at zero.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Unity serializes the public fields by name, so renaming one stops earlier saved values from
/// reading back into it.
/// </summary>
[Serializable]
public class LoadingEnvironmentRegistryEntry
{
    public string bundleName = "";

    public string sceneName = "";

    public string envId = "";

    public List<string> chainNames = new List<string>();

    public List<string> chainHashes = new List<string>();

    public List<string> chainUrls = new List<string>();

    public string cacheRoot = "";

    public List<string> chainFiles = new List<string>();

    public List<string> layersShow = new List<string>();

    public List<string> layersHide = new List<string>();

    public int layersSystemVersion = 2;

    public int envPos = 2;

    public int envMove = 2;

    public int envPosVertical = 2;

    public int envMoveVertical = 2;

    public bool ambientDrift = true;

    /// <summary>
    /// These three fields take the int default of 0 and nothing here changes them.
    /// </summary>
    public int folderIndex;

    public int directFailures;

    public int uncleanExits;

    /// <summary>
    /// Identifies the described theme: bundle, scene, environment and the chain's hashes, joined
    /// with '|'.
    /// </summary>
    public string BuildPipeSeparatedKey()
    {
        return bundleName + "|" + sceneName + "|" + envId + "|" + string.Join("|", chainHashes);
    }

    /// <summary>
    /// True when the entry names its bundle, scene and environment and describes a chain whose
    /// name, hash, url and cache file lists line up.
    /// </summary>
    public bool IsEntryReadyF()
    {
        if (string.IsNullOrEmpty(bundleName) || string.IsNullOrEmpty(sceneName) || string.IsNullOrEmpty(envId))
        {
            return false;
        }
        if (null == chainNames || null == chainHashes || null == chainUrls || null == chainFiles || chainNames.Count == 0)
        {
            return false;
        }
        return chainHashes.Count == chainNames.Count && chainUrls.Count == chainNames.Count && chainFiles.Count == chainNames.Count;
    }
}
