/*
 * Deactivates its GameObject in Awake when the flag for the current platform is true
 * (disableForStandalone covers every platform other than Android and iOS).
 */
using UnityEngine;

public class DisableObjectAwake : MonoBehaviour
{
    public bool disableForAndroid = true;
    public bool disableForiOS = true;
    public bool disableForStandalone = true;

    void Awake()
    {
#if UNITY_ANDROID
        if (disableForAndroid) gameObject.SetActive(false);
#elif UNITY_IOS
        if (disableForiOS) gameObject.SetActive(false);
#else
        if (disableForStandalone) gameObject.SetActive(false);
#endif
    }
}
