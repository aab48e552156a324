/*
 * Serializable record pairing a minimum ink revision with a checkpoint index, both starting at -1.
 */
using UnityEngine;

[System.Serializable]
public class OnDemandResourcesCheckpoint
{
    public int minInkRevision = -1;
    public int checkpointIndex = -1;
}
