/*
 * The routine builders the lobby's pieces call under these names. Each hands out the iterator
 * that does the work (an iterator method or a routine object of this class); nothing runs until
 * the caller passes it to StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    // OnEnable: pings the hosts, then BeginLobbyLoad.
    private IEnumerator LoadRoutine()
    {
        return LoadSceneAssetsRoutine();
    }

    // After the story splash is loaded: tears the lobby down and loads the transition scene.
    private IEnumerator RunStartupRoutine()
    {
        return new LeaveLobbyRoutine(0) { owner = this };
    }

    // A successful start-play-chapter: prepares the story splash and queues the story downloads.
    private IEnumerator RunLobbyRoutine4()
    {
        return new EmptyRoutine(0) { owner = this };
    }

    private IEnumerator TransitionBackgroundRoutine(GameObject background, GameObject focusTarget, float timeOfTransition, bool updateAlpha)
    {
        return TransitionFocusRoutine(background, focusTarget, timeOfTransition, updateAlpha);
    }

    private IEnumerator RunPopupAnimation(bool on, bool focusField)
    {
        return IdleCoroutineState(on, focusField);
    }

    // The profile window's background download of the live profile themes (stopped with panelCoroutine).
    private IEnumerator RunLobbyLoadRoutine()
    {
        return DownloadLiveProfileThemesRoutine();
    }

    // Runs behind backgroundJobIndicator and hides it when done.
    private IEnumerator RunDeferredRefresh()
    {
        return DownloadMissingLowPreview2AssetsRoutine();
    }

    // Sketches: queues the sketches data, thumbnails and actors bundles.
    private IEnumerator LobbyUpdateRoutine2()
    {
        return new LobbyUpdateIterator(0) { owner = this };
    }

    // Avatar screen: waits for the asset manager, queues the keep-alive and avatar packs.
    private IEnumerator LobbyRoutine()
    {
        return WaitForLobbyReadyRoutine();
    }

    // Wheel of fortune, once its drop chances have arrived.
    private IEnumerator IdleRoutine()
    {
        return OpenWheelOfFortune();
    }

    private IEnumerator OpenWheelOfFortune()
    {
        return new OpenWheelOfFortuneRoutine(0);
    }

    // Back in the lobby from the lounge (or a lounge with no characters): unloads the lounge and frees its bundles.
    private IEnumerator BuildSceneRoutine()
    {
        return new LobbyCleanupRoutine(0) { Owner = this };
    }

    // Back in the lobby from the avatar screen: frees the cached bundles and memory.
    private IEnumerator BuildStartupRoutine()
    {
        return new AssetCleanupRoutine(0);
    }

    private IEnumerator RunThumbnailAnimation(int targetIndex)
    {
        return ConvertOfferwallPointsRoutine(targetIndex);
    }

    private IEnumerator ExchangeTierRoutine(int tier)
    {
        return ConvertOfferwallPassRoutine(tier);
    }

    private IEnumerator CurrencyFlowRoutine(int currencyIndex)
    {
        return ShowOfferwallRoutine(currencyIndex);
    }

    // Waits for blocking popups to close, then offers the offerwall recheck.
    private IEnumerator RunFilterRefreshRoutine()
    {
        return new ConnectionWaitRoutine { lobby = this };
    }

    // Ends the connecting animation when the offerwall looks stuck.
    private IEnumerator DelayedSetupRoutine()
    {
        return new OfferwallWatchdog(0) { owner = this };
    }

    private IEnumerator PoolRoutine(int poolSize)
    {
        return DownloadCardsPoolRoutine(poolSize);
    }

    private IEnumerator RunLobbyIntroRoutine()
    {
        return DownloadVisibleCardsRoutine();
    }

    // Save-slot switch confirmed after a save sync.
    private IEnumerator RunLobbyRoutine2()
    {
        return new LobbyRoutineState(0) { owner = this };
    }

    // Save-slot deletion popup after the focus item closed.
    private IEnumerator RefreshLoopRoutine()
    {
        return new RefreshLoopIterator(0);
    }

    private IEnumerator RunGridRefresh(GameObject gridControllerObject)
    {
        return CreateGridInitRoutine(gridControllerObject);
    }

    // Queues the lounge's bundles once its folder is initialized and downloads them.
    private IEnumerator LoungeRoutine()
    {
        return new LobbyRoutine2(0) { owner = this };
    }

    // Initializes the lounge's asset bundle folder once the premium choices are known (or a download is retried).
    private IEnumerator LoadLoungeRoutine()
    {
        return InitializeLoungeAssetBundleFoldersBeforeLoadingScene();
    }

    // Waits for the lobby popups, then checks the daily return reward.
    private IEnumerator IntroSequence()
    {
        return RunLobbyTimer();
    }

    // A card's view: initializes the card's folder (then OnAssetFolderInitialized starts RunDailyCheckRoutine).
    private IEnumerator DownloadAssetBundleFolderRoutine()
    {
        return InitializeAssetFolderRoutine();
    }
}
