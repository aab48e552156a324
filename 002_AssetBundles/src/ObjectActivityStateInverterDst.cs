/*
 * Activates destObjectToInfluence whenever this component is enabled and deactivates it when
 * disabled; with no target assigned, nothing happens.
 */
using UnityEngine;

public class ObjectActivityStateInverterDst : MonoBehaviour
{
    public GameObject destObjectToInfluence;

    void OnEnable()
    {
        if (null != destObjectToInfluence)
        {
            destObjectToInfluence.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (null != destObjectToInfluence)
        {
            destObjectToInfluence.SetActive(false);
        }
    }
}
