/*
 * On mid-tier devices at start, makes the attached Image fully transparent, or deactivates the
 * whole object when it has no Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideImageAlphaForDeviceTierMid : MonoBehaviour{
    void Start() {
        if (PlatformChecks.GetCurrentTier() == DeviceTier.midEnd) {
            Image image = this.gameObject.GetComponent<Image>();
            if (null != image) {
                image.color = new Color(0f, 0f, 0f, 0f);
                return;
            }
            base.gameObject.SetActive(false);
        }
    }
}
