/*
 * Serializable, data-only holder of fade-transition settings; field initializers supply the
 * defaults.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class CustomFaderSettings
{
    public int index;
    public int assetIndex;
    public string hint = "";
    /// <summary>
    /// Starts at -1, so new instances have no forced duration.
    /// </summary>
    public float forcedAnimationTime = -1;
    public int idleFramesToWaitForSafeCollision = 3;
}
