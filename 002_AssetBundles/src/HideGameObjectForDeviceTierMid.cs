/*
 * This object is deactivated once at Start when the device tier is mid-end; every other tier
 * leaves it active.
 */
using UnityEngine;

/*
 * Hide GameObject for Device Tier
 * This scripts is used to hide game objects if the device tier is mid
 */

public class HideGameObjectForDeviceTierMid : MonoBehaviour
{
    void Start()
    {
        if (PlatformChecks.GetCurrentTier() == DeviceTier.midEnd) 
        {
            gameObject.SetActive(false);
        }
    }
}
