/*
 * On low-end devices only, this object's Image is made fully transparent, or the whole object is
 * deactivated when it has no Image.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * Hide GameObject for Device Tier
 * This scripts is used to hide game objects if the device tier is low
 */

public class HideImageAlphaForDeviceTierLow : MonoBehaviour
{
    void Start()
    {
        if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)
        {
            Image img = this.gameObject.GetComponent<Image>();
            // Clearing the colour keeps the object and its children active, so only the image
            // stops showing.
            if (null != img)
                img.color = new Color(0, 0, 0, 0);
            else
                this.gameObject.SetActive(false);
        }
    }
}
