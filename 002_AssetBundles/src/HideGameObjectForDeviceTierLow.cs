/*
 * Deactivates its own GameObject at Start when the device tier is lowEnd; other tiers leave it
 * untouched.
 */
using UnityEngine;

/// <summary>
/// Utility class to hide a GameObject based on the device tier.
/// </summary>
public class HideGameObjectForDeviceTierLow : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)
        {
            this.gameObject.SetActive(false);
        }
    }
}
