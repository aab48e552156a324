/*
 * On enable, unloads two avatar asset bundles, shows the first story splash manager over the lobby
 * screen, and listens for two splash-hide events. Each event restarts the app with a different
 * second argument. A forced garbage collection and an unused-asset unload follow.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class SceneTransitionFromLobbyManager : MonoBehaviour
{
    private void OnEnable()
    {
        AssetLookup.UnloadAvatarPackBundle();
        AssetLookup.UnloadAvatarExtensionBundle();

        AssetsManager.Instance2.GetStorySplashManager(0).Show(UiScreenId.screenLobby);

        EventDispatcher.Instance.Subscribe("OsnStorySplashManagerHide", new UnityAction(WantRestartToRetrieveAccessMessage));
        EventDispatcher.Instance.Subscribe("OnStorySplashManagerHideAndCleanCache", new UnityAction(WantResolutionMenu));

        // Runs after the bundle unloads so the assets they released can be reclaimed.
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    private void OnDisable()
    {
        // These event names must match the OnEnable subscriptions exactly, or the handlers stay
        // attached.
        EventDispatcher.Instance.UnsubscribeC("OsnStorySplashManagerHide", new UnityAction(WantRestartToRetrieveAccessMessage));
        EventDispatcher.Instance.UnsubscribeC("OnStorySplashManagerHideAndCleanCache", new UnityAction(WantResolutionMenu));
    }

    private void WantRestartToRetrieveAccessMessage()
    {
        AppManager.Instance.RestartApp(true, false);
    }

    public static readonly string _xfTag = "/vjJN8Djtam/ppSS3reCdaxztu+48qQcsML6OELvERh3qx55TvpdbbKB6Ek8Ft+WbzZou";

    private void WantResolutionMenu()
    {
        AppManager.Instance.RestartApp(true, true);
    }
}
