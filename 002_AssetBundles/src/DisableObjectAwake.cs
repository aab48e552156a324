/*
 * Deactivates its GameObject in Awake whenever disableForStandalone is true, whatever the
 * platform.
 */
using UnityEngine;

public class DisableObjectAwake : MonoBehaviour
{
    public bool disableForAndroid = true;
    public bool disableForiOS = true;
    public bool disableForStandalone = true;

    void Awake()
    {
        if (disableForStandalone) gameObject.SetActive(false);
    }
}
