/*
 * Hides the object at startup when it is flagged as censored-build content, and otherwise forces
 * it active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HideGameObjectForCensoredBuild : MonoBehaviour
{
    #region GarviMex Variables
    public bool isCensoredBuildObject;
    #endregion

    void Awake()
    {
        if (isCensoredBuildObject)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
}
