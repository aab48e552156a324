/*
 * Deactivates its own GameObject in Awake when hideStandalonePC is set, and otherwise leaves the
 * object as it is.
 */
using UnityEngine;

public class HideGameObjectForPlatform : MonoBehaviour
{
    public bool hideForAndroidMobile;
    public bool hideForAndroidPlayGamesForPC;
    public bool hideForIos;
    public bool hideStandalonePC;
    public bool hideStandaloneSteam;

    void Awake()
    {
        if (hideStandalonePC)
        {
            gameObject.SetActive(false);
        }
    }
}
