/*
 * The SceneStoryManager members its other pieces call but no piece declared: the starters of the
 * routine objects in SceneStoryManager.RoutineObjects.cs and two small lookups used while deleting story objects.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public partial class SceneStoryManager : MonoBehaviour
{
    /// <summary>
    /// Switches to the named environment, at once when instantChange is true, otherwise behind a
    /// fade out and in; the routine always ends by dispatching the environment-change-complete
    /// event.
    /// </summary>
    private IEnumerator ChangeEnvironmentCoroutine(string environmentToSet, bool instantChange)
    {
        ChangeEnvironmentRoutine changeEnvironmentRoutine = new ChangeEnvironmentRoutine(0);
        changeEnvironmentRoutine.owner = this;
        changeEnvironmentRoutine._environmentToSet = environmentToSet;
        changeEnvironmentRoutine._instantChange = instantChange;
        return changeEnvironmentRoutine;
    }

    /// <summary>
    /// Fades layerToShow in and layerToHide out together, then dispatches the layer-change-complete
    /// event one second later.
    /// </summary>
    private IEnumerator SwapLayersCoroutine(string layerToShow, string layerToHide)
    {
        ShowHideLayersRoutine showHideLayersRoutine = new ShowHideLayersRoutine(0);
        showHideLayersRoutine.owner = this;
        showHideLayersRoutine._layerToShow = layerToShow;
        showHideLayersRoutine._layerToHide = layerToHide;
        return showHideLayersRoutine;
    }

    /// <summary>
    /// Retry of the reward screen download: waits a quarter second and the end of that frame, then
    /// runs RetryDownloadAssets.
    /// </summary>
    private IEnumerator PreloadStoryAssetsRoutine()
    {
        DelayedCloseRoutine delayedCloseRoutine = new DelayedCloseRoutine(0);
        delayedCloseRoutine.owner = this;
        return delayedCloseRoutine;
    }

    /// <summary>
    /// Destroys the object once nothing on it is still tweening and returns true; while a tween on
    /// the object or one of its children runs, it returns false so DeleteObjectsRoutine tries again
    /// on the next frame. An object already destroyed counts as deleted.
    /// </summary>
    private bool TryDeleteObject(BundleViewHolder storyObject)
    {
        if (null == storyObject || null == storyObject.Target)
        {
            return true;
        }
        Component[] components = storyObject.Target.GetComponentsInChildren<Component>(true);
        for (int i = 0; i < components.Length; i++)
        {
            if (DOTween.IsTweening(components[i]))
            {
                return false;
            }
        }
        Destroy(storyObject.Target);
        return true;
    }

    /// <summary>
    /// Returns the player character whose label equals the key, or null for a null or empty key or
    /// when none matches.
    /// </summary>
    private BundleViewHolder FindStoryObject(string characterKey)
    {
        if (characterKey == null || characterKey.Length == 0)
        {
            return null;
        }
        for (int i = 0; i < playerCharacters.Count; i++)
        {
            if (playerCharacters[i].Label.Equals(characterKey))
            {
                return playerCharacters[i];
            }
        }
        return null;
    }
}
