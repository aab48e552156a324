/*
 * Forwards a click or tap on the notification background to the assigned avatar manager, which
 * handles dismissing it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AvatarCollectionsNotificationDismissOnClick : MonoBehaviour,
                                                           IPointerClickHandler
{
    public SceneAvatarManager sceneAvatarManager;
    public void OnPointerClick(PointerEventData eventData)
    {
        // When no manager is assigned, the click does nothing.
        if (null != sceneAvatarManager)
        {
            sceneAvatarManager.OnAvatarCollectionNotificationBackgroundClick();
        }
    }
}
