/*
 * Each time this component is enabled, it flags lobby avatar data for refresh, waits 0.05 seconds,
 * clears the active anthology index unless a restore flag is set, then restarts the app.
 */
using System.Collections;
using UnityEngine;
 
public class SceneTransitionToLobbyManager : MonoBehaviour
{
    #region Variables

    public readonly static string _xfBack = "Z9YHv/Z5QWSVE9YnOWlrBuP81sIfYWU0h/zbTzl+Hw38FrMvqSmUveDa/J/YDXZrYgLUo";
    public static bool isRestartingChapter = false;
    public static bool isRestoringUndoPoint = false;
    public static bool isRestoringRewindPoint = false;
    #endregion

    #region UNITY
    void OnEnable()
    {
        StartCoroutine(RestartAppEnumerator());
    }
    #endregion

    #region IENUMERATORS
    IEnumerator RestartAppEnumerator()
    {
        LobbyTopMatchSelectorManager.updatePlayerPrefsWithAvatarDataOnAwake = true;
        yield return new WaitForSeconds(0.05f);

        // Any one of these static flags being true keeps the current anthology selection through
        // the restart.
        if(!isRestartingChapter && !isRestoringUndoPoint && !isRestoringRewindPoint)
        {
            Account.Instance2.ActiveAnthologyIndex = -1;
        }

        AppManager.Instance.RestartApp(false, false);
    }

    #endregion
}
