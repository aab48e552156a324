/*
 * Drives a lobby panel whose tabs list sketch thumbnails built from local story data, the player's
 * own sketches, or backend results that land in SketchStore's scratch lists. Every action arrives
 * as a named event from the EventDispatcher, and backend and download replies come back the same
 * way, as event names subscribed in OnEnable. ShowPage is the single entry point: backend pages
 * request data and render in the reply handler, while the other pages go straight to BarContainer,
 * which switches visible containers, and BarContainerCallback, which rebuilds thumbnails only for
 * pages flagged dirty. Thumbnail actions store the touched thumbnail in sketchThumbnailRef so that
 * later popup, backend and download callbacks can act on it. Playing a sketch chains folder
 * initialization, a queued bundle download with bounded silent retries, a fade, and finally the
 * sketch viewer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Every serialized reference below must be assigned in the scene, because OnEnable and
/// BarContainer dereference all scroll rects, filters, titles and buttons without checks.
/// </summary>
public class SketchesItem : MonoBehaviour
{
    /// <summary>
    /// This class only reads these two statics, in OnBackendPublishSketchSuccess, and never writes
    /// them. A result of 1 is treated as a successful publish; any other value shows an error popup
    /// whose text key ends with publishSketchBackendError.
    /// </summary>
    public static int publishSketchBackendResult;
    public static int publishSketchBackendError;

    /// <summary>
    /// Every canvas and camera in these lists is switched off right before the sketch viewer is
    /// shown and switched back on when the viewer reports it has been left.
    /// </summary>
    public List<Canvas> lobbyCanvases = new List<Canvas>();
    public List<Camera> lobbyCameras = new List<Camera>();

    public GameObject sketchThumbnailPrefab;
    public GameObject creatorThumbnailPrefab;

    public GameObject homeFilter;
    public GameObject editorFilter;
    public GameObject exploreFilter;
    public GameObject creatorsFilter;
    public GameObject userFilter;

    /// <summary>
    /// Each page instantiates its thumbnails as children of its own root, so the root chosen in
    /// BarContainerCallback decides which scroll view shows them.
    /// </summary>
    public Transform homeContentRoot;
    public Transform editorInProgressContenRoot;
    public Transform editorPublishedContenRoot;
    public Transform exploreLatestContentRoot;
    public Transform exploreViewedContentRoot;
    public Transform exploreRatedContentRoot;
    public Transform explorePicksContentRoot;
    public Transform exploreFavoritesContentRoot;
    public Transform exploreSearchContentRoot;
    public Transform creatorsContentRoot;
    public Transform userContentRoot;

    public ScrollRect homeScrollRect;
    public ScrollRect editorInProgressScrollRect;
    public ScrollRect editorPublishedScrollRect;
    public ScrollRect exploreLatestScrollRect;
    public ScrollRect exploreViewedScrollRect;
    public ScrollRect exploreRatedScrollRect;
    public ScrollRect explorePicksScrollRect;
    public ScrollRect exploreFavoritesScrollRect;
    public ScrollRect exploreSearchScrollRect;
    public ScrollRect creatorsScrollRect;
    public ScrollRect userScrollRect;

    public TextMeshProUGUI editorTitle;
    public TextMeshProUGUI exploreTitle;

    /// <summary>
    /// Placeholder shown on the editor in-progress page only when no stored sketch matches the
    /// current revision.
    /// </summary>
    public GameObject editorInProgressEmptyThumbnail;

    public Button editorInProgressButton;
    public Button editorPublishedButton;
    public Button exploreLatestButton;
    public Button exploreViewedButton;
    public Button exploreRatedButton;
    public Button explorePicksButton;
    public Button exploreFavoritesButton;
    public Button exploreSearchButton;

    /// <summary>
    /// These names are handed to the backend as callbacks and also subscribed in OnEnable, so a
    /// reply reaches this panel only while it is enabled.
    /// </summary>
    public const string onBackendGetUserSketchesSuccess = "OnBackendGetUserSketchesSuccess";
    public const string onBackendGetUserSketchesException = "OnBackendGetUserSketchesException";
    public const string onBackendPublishSketchSuccess = "OnBackendPublishSketchSuccess";
    public const string onBackendPublishSketchException = "OnBackendPublishSketchException";

    /// <summary>
    /// Indexed by (int)SketchesPageId, so every page id must be below 100. Only the creators page
    /// uses creatorThumbnails; every other page uses thumbnails.
    /// </summary>
    private List<SketchThumbnail>[] thumbnails = new List<SketchThumbnail>[100];
    private List<CreatorThumbnail>[] creatorThumbnails = new List<CreatorThumbnail>[100];
    /// <summary>
    /// A page is rebuilt only while its flag is true, and BarContainerCallback clears the flag
    /// after rebuilding. Awake and CleanupAllPages set every flag, and SetPageDirty sets one.
    /// </summary>
    private bool[] pageIsDirty = new bool[100];

    /// <summary>
    /// The folder-initialize step and the bundle download both report failure under
    /// onSketchViewAssetsDownloadFailed, so both kinds of failure feed the same retry counter.
    /// </summary>
    private const string onSketchViewAssetBundleFolderInitializeSuccess = "OnSketchViewAssetBundleFolderInitializeSuccess";
    private const string onSketchViewAssetsDownloadSuccess = "OnSketchViewAssetsDownloadSuccess";
    private const string onSketchViewAssetsDownloadFailed = "OnSketchViewAssetsDownloadFailed";
    /// <summary>
    /// Dispatched with a payload of 0f right before the sketch viewer's Show is called.
    /// </summary>
    public const string onSketchViewShowWI = "OnSketchViewShowWI";

    public const string onSketchesItemClose = "OnSketchesItemClose";

    /// <summary>
    /// Scale recorded in Start and restored in PreCloseFocus.
    /// </summary>
    private Vector3 originalScale;

    /// <summary>
    /// Counts consecutive download failures. It returns to 0 on success and whenever the retry
    /// popup is shown.
    /// </summary>
    private int downloadWaitCount;

    /// <summary>
    /// Set only in BarContainer. Every thumbnail event looks up its id only in this page's list, so
    /// an event from a thumbnail on another page finds nothing.
    /// </summary>
    private SketchesPageId currentSketchesPage;
    /// <summary>
    /// The backend page that a get-sketches request was sent for. The reply handler renders this
    /// page, and the retry popup reopens it.
    /// </summary>
    private SketchesPageId lastNonNavigationPage;
    /// <summary>
    /// Frames returned by SketchRegistry.FindFrames for the sketch about to play.
    /// EnqueueNewDownload reads it after its wait, so it must still be set when the
    /// folder-initialize success event arrives.
    /// </summary>
    private List<TextEntryRecord> queuedUserSketchesList;
    /// <summary>
    /// The most recent thumbnail touched by play, duplicate, delete, retitle or publish. Later
    /// asynchronous callbacks act on whatever this holds when they fire, so a newer thumbnail event
    /// replaces their target.
    /// </summary>
    private SketchThumbnail sketchThumbnailRef;

    // Start is called before the first frame update
    void Start()
    {
        // Start runs once, after the first OnEnable, so later restores always return to the scale
        // from the first activation.
        originalScale = transform.localScale;
    }

    /// <summary>
    /// Awake runs before OnEnable. Filling every slot here means the ShowPage call in OnEnable
    /// never meets a null list, and every page starts dirty so its first visit builds thumbnails.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < thumbnails.Length; ++i)
        {
            thumbnails[i] = new List<SketchThumbnail>();
        }

        for (int i = 0; i < creatorThumbnails.Length; ++i)
        {
            creatorThumbnails[i] = new List<CreatorThumbnail>();
        }

        for (int i = 0; i < pageIsDirty.Length; ++i)
        {
            pageIsDirty[i] = true;
        }
    }

    /// <summary>
    /// The same scroll speed is reapplied to every page each time the panel is enabled.
    /// </summary>
    private void OnEnable()
    {
        homeScrollRect.scrollSensitivity = 100f;
        editorInProgressScrollRect.scrollSensitivity = 100f;
        editorPublishedScrollRect.scrollSensitivity = 100f;
        exploreLatestScrollRect.scrollSensitivity = 100f;
        exploreViewedScrollRect.scrollSensitivity = 100f;
        exploreRatedScrollRect.scrollSensitivity = 100f;
        explorePicksScrollRect.scrollSensitivity = 100f;
        exploreFavoritesScrollRect.scrollSensitivity = 100f;
        exploreSearchScrollRect.scrollSensitivity = 100f;
        creatorsScrollRect.scrollSensitivity = 100f;
        userScrollRect.scrollSensitivity = 100f;

        // Each subscription here has a matching UnsubscribeC in OnDisable with the same name and
        // handler. A handler added here without its pair keeps receiving events while the panel is
        // hidden.
        EventDispatcher.Instance.Subscribe(onSketchesItemClose, OnSketchesItemClose);
        EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", DefaultOnBasicSyncSuccess);
        EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", OnPurchasingViewLeave);
        EventDispatcher.Instance.Subscribe(onSketchViewAssetBundleFolderInitializeSuccess, OnSketchViewAssetBundleFolderInitializeSuccess);
        EventDispatcher.Instance.Subscribe(onSketchViewAssetsDownloadSuccess, OnSketchViewAssetsDownloadSuccess);
        EventDispatcher.Instance.Subscribe(onSketchViewAssetsDownloadFailed, OnSketchViewAssetsDownloadFailed);
        EventDispatcher.Instance.Subscribe("OnSketchViewLeft", OnSketchViewLeft);
        EventDispatcher.Instance.Subscribe("OnSketchThumbnailPlay", SketchThumbnailPlay);
        EventDispatcher.Instance.Subscribe(onBackendGetUserSketchesSuccess, OnBackendGetUserSketchesSuccess);
        EventDispatcher.Instance.Subscribe(onBackendGetUserSketchesException, OnBackendGetUserSketchesException);
        EventDispatcher.Instance.Subscribe("OnSketchThumbnailDuplicatePositive", SketchThumbnailDuplicatePositive);
        EventDispatcher.Instance.Subscribe("OnSketchThumbnailDeletePositive", SketchThumbnailDeletePositive);
        EventDispatcher.Instance.Subscribe("OnSketchThumbnailEmptyClick", SketchThumbnailEmptyClick);
        EventDispatcher.Instance.Subscribe("OnPopupSketchesInputEndEdit", OnPopupSketchesInputEndEdit);
        EventDispatcher.Instance.Subscribe("OnPopupSketchesInputCancel", OnPopupSketchesInputCancel);
        EventDispatcher.Instance.Subscribe("OnSketchThumbnailEditTitle", SketchThumbnailEditTitle);
        EventDispatcher.Instance.Subscribe("OnSketchThumbnailPublish", SketchThumbnailPublish);
        EventDispatcher.Instance.Subscribe(onBackendPublishSketchSuccess, OnBackendPublishSketchSuccess);
        EventDispatcher.Instance.Subscribe(onBackendPublishSketchException, OnBackendPublishSketchException);

        // Opening the panel always lands on home. Home is not a backend page, so this rebuilds it
        // right away whenever its page is dirty.
        ShowPage(SketchesPageId.sketchesPageHome);
    }

    /// <summary>
    /// Runs when the panel or its parent is deactivated, including through PreCloseFocus.
    /// </summary>
    private void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC(onSketchesItemClose, OnSketchesItemClose);
        EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", DefaultOnBasicSyncSuccess);
        EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", OnPurchasingViewLeave);
        EventDispatcher.Instance.UnsubscribeC(onSketchViewAssetBundleFolderInitializeSuccess, OnSketchViewAssetBundleFolderInitializeSuccess);
        EventDispatcher.Instance.UnsubscribeC(onSketchViewAssetsDownloadSuccess, OnSketchViewAssetsDownloadSuccess);
        EventDispatcher.Instance.UnsubscribeC(onSketchViewAssetsDownloadFailed, OnSketchViewAssetsDownloadFailed);
        EventDispatcher.Instance.UnsubscribeC("OnSketchViewLeft", OnSketchViewLeft);
        EventDispatcher.Instance.UnsubscribeC("OnSketchThumbnailPlay", SketchThumbnailPlay);
        EventDispatcher.Instance.UnsubscribeC(onBackendGetUserSketchesSuccess, OnBackendGetUserSketchesSuccess);
        EventDispatcher.Instance.UnsubscribeC(onBackendGetUserSketchesException, OnBackendGetUserSketchesException);
        EventDispatcher.Instance.UnsubscribeC("OnSketchThumbnailDuplicatePositive", SketchThumbnailDuplicatePositive);
        EventDispatcher.Instance.UnsubscribeC("OnSketchThumbnailDeletePositive", SketchThumbnailDeletePositive);
        EventDispatcher.Instance.UnsubscribeC("OnSketchThumbnailEmptyClick", SketchThumbnailEmptyClick);
        EventDispatcher.Instance.UnsubscribeC("OnPopupSketchesInputEndEdit", OnPopupSketchesInputEndEdit);
        EventDispatcher.Instance.UnsubscribeC("OnPopupSketchesInputCancel", OnPopupSketchesInputCancel);
        EventDispatcher.Instance.UnsubscribeC("OnSketchThumbnailEditTitle", SketchThumbnailEditTitle);
        EventDispatcher.Instance.UnsubscribeC("OnSketchThumbnailPublish", SketchThumbnailPublish);
        EventDispatcher.Instance.UnsubscribeC(onBackendPublishSketchSuccess, OnBackendPublishSketchSuccess);
        EventDispatcher.Instance.UnsubscribeC(onBackendPublishSketchException, OnBackendPublishSketchException);

        // Dropping the pending target and frame list means the null checks in the callbacks make
        // them do nothing until a new thumbnail event sets them again.
        sketchThumbnailRef = null;
        queuedUserSketchesList = null;
    }

    /// <summary>
    /// Destroys all thumbnail objects still tracked by the lists.
    /// </summary>
    private void OnDestroy()
    {
        sketchThumbnailRef = null;
        queuedUserSketchesList = null;

        CleanupAllPages();
    }

    public void OnSketchesItemClose()
    {
        CloseFocus();
    }

    /// <summary>
    /// ApplicationFocusManager.Restore is called before teardown. PreCloseFocus alone skips it.
    /// </summary>
    public void CloseFocus()
    {
        ApplicationFocusManager.Restore();

        PreCloseFocus();
    }

    /// <summary>
    /// Destroys every thumbnail and marks every page dirty, so the next visit to a backend page
    /// sends a new request and every other page rebuilds. Deactivating the parent also disables
    /// this component, which runs OnDisable and removes the event subscriptions.
    /// </summary>
    public void PreCloseFocus()
    {
        CleanupAllPages();

        // Both the parent's CanvasGroup alpha and its active state are reset, so reopening has to
        // set both again.
        transform.parent.GetComponent<CanvasGroup>().alpha = 0f;
        transform.parent.gameObject.SetActive(false);

        GetComponent<RectTransform>().localScale = originalScale;
    }

    /// <summary>
    /// Pages listed here get their items from a backend request; home, editor in-progress,
    /// favorites and search build only from local stores.
    /// </summary>
    private bool PageContainsBackendData(SketchesPageId sketchesPage)
    {
        switch (sketchesPage)
        {
            case SketchesPageId.sketchesPageEditorPublished:
            case SketchesPageId.sketchesPageExploreLatest:
            case SketchesPageId.sketchesPageExploreViewed:
            case SketchesPageId.sketchesPageExploreRated:
            case SketchesPageId.sketchesPageExplorePicks:
            case SketchesPageId.sketchesPageCreators:
            case SketchesPageId.sketchesPageUser:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Backend pages are requested only when their list holds no thumbnails. A page that already
    /// has thumbnails is shown from cache, and its dirty flag then decides whether it is rebuilt.
    /// </summary>
    public void ShowPage(SketchesPageId sketchesPage)
    {
        if (PageContainsBackendData(sketchesPage))
        {
            // The creators page is checked against creatorThumbnails and every other backend page
            // against thumbnails, matching where BarContainerCallback stores them.
            if ((sketchesPage != SketchesPageId.sketchesPageCreators &&
                thumbnails[(int)sketchesPage].Count == 0) ||
                (sketchesPage == SketchesPageId.sketchesPageCreators &&
                creatorThumbnails[(int)sketchesPage].Count == 0))
            {
                // Recorded before the request so that the reply handler and the retry path know
                // which page to render.
                lastNonNavigationPage = sketchesPage;

                CommonUserInterface.Instance.ShowConnectingAnimation(96);

                // Both scratch lists are emptied before the request, so any entries present when
                // the reply handler runs were added after this request.
                SketchStore.Instance.ScratchSketches.Clear();
                SketchStore.Instance.ScratchCreators.Clear();

                // The return below leaves the visible tab unchanged while waiting. The page is
                // switched only in OnBackendGetUserSketchesSuccess.
                BackendOperationsManager.Instance2.RequestGetUserSketches((int)sketchesPage, onBackendGetUserSketchesSuccess, onBackendGetUserSketchesException);

                return;
            }
        }
        
        // Containers are switched first so that currentSketchesPage and the active scroll view are
        // set; the callback then fills that page only if it is dirty.
        BarContainer(sketchesPage);
        BarContainerCallback(sketchesPage, false);
    }

    public void OnHomeClick() { ShowPage(SketchesPageId.sketchesPageHome); }

    public void OnEditorClick() { ShowPage(SketchesPageId.sketchesPageEditorInProgress); }
    public void OnEditorInProgressClick() { ShowPage(SketchesPageId.sketchesPageEditorInProgress); }
    public void OnEditorPublishedClick() { ShowPage(SketchesPageId.sketchesPageEditorPublished); }

    public void OnEditorEditClick() { }

    public void OnEditorPlayClick() { }

    public void OnEditorPublishClick() { }

    public void OnEditorDeleteClick() { }

    public void OnEditorResetClick() { }

    public void OnExploreClick() { ShowPage(SketchesPageId.sketchesPageExploreLatest); }
    public void OnExploreLatestClick() { ShowPage(SketchesPageId.sketchesPageExploreLatest); }
    public void OnExploreViewedClick() { ShowPage(SketchesPageId.sketchesPageExploreViewed); }
    public void OnExploreRatedClick() { ShowPage(SketchesPageId.sketchesPageExploreRated); }
    public void OnExplorePicksClick() { ShowPage(SketchesPageId.sketchesPageExplorePicks); }
    public void OnExploreFavoritesClick() { ShowPage(SketchesPageId.sketchesPageExploreFavorites); }
    public void OnExploreSearchClick() { ShowPage(SketchesPageId.sketchesPageExploreSearch); }

    public void OnCreatorsClick() { ShowPage(SketchesPageId.sketchesPageCreators); }

    /// <summary>
    /// Makes exactly one filter bar and one scroll view visible and records the page as current. It
    /// creates no thumbnails.
    /// </summary>
    private void BarContainer(SketchesPageId sketchesPage)
    {
        currentSketchesPage = sketchesPage;

        // Everything is hidden first so that switching between any two pages leaves only the new
        // page's objects active.
        homeFilter.SetActive(false);
        editorFilter.SetActive(false);
        exploreFilter.SetActive(false);
        creatorsFilter.SetActive(false);
        userFilter.SetActive(false);
        
        homeScrollRect.gameObject.SetActive(false);
        editorInProgressScrollRect.gameObject.SetActive(false);
        editorPublishedScrollRect.gameObject.SetActive(false);
        exploreLatestScrollRect.gameObject.SetActive(false);
        exploreViewedScrollRect.gameObject.SetActive(false);
        exploreRatedScrollRect.gameObject.SetActive(false);
        explorePicksScrollRect.gameObject.SetActive(false);
        exploreFavoritesScrollRect.gameObject.SetActive(false);
        exploreSearchScrollRect.gameObject.SetActive(false);
        creatorsScrollRect.gameObject.SetActive(false);
        userScrollRect.gameObject.SetActive(false);

        if (sketchesPage == SketchesPageId.sketchesPageHome)
        { homeFilter.SetActive(true); }
        else if (sketchesPage == SketchesPageId.sketchesPageEditorInProgress || sketchesPage == SketchesPageId.sketchesPageEditorPublished)
        { editorFilter.SetActive(true); }
        else if (sketchesPage == SketchesPageId.sketchesPageExploreLatest ||
            sketchesPage == SketchesPageId.sketchesPageExploreViewed || sketchesPage == SketchesPageId.sketchesPageExploreRated ||
            sketchesPage == SketchesPageId.sketchesPageExplorePicks || sketchesPage == SketchesPageId.sketchesPageExploreFavorites ||
            sketchesPage == SketchesPageId.sketchesPageExploreSearch)
        { exploreFilter.SetActive(true); }
        else if (sketchesPage == SketchesPageId.sketchesPageCreators)
        { creatorsFilter.SetActive(true); }
        else if (sketchesPage == SketchesPageId.sketchesPageUser)
        { userFilter.SetActive(true); }

        // Title text comes from localized ids, and the tab buttons are refreshed so that the open
        // tab's own button cannot be pressed.
        switch (sketchesPage)
        {
            case SketchesPageId.sketchesPageHome:
                {
                    homeScrollRect.gameObject.SetActive(true);

                    break;
                }

            case SketchesPageId.sketchesPageEditorInProgress:
                {
                    editorInProgressScrollRect.gameObject.SetActive(true);

                    editorTitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(946));

                    EditorPageButtonsRefresh(sketchesPage);

                    break;
                }

            case SketchesPageId.sketchesPageEditorPublished:
                {
                    editorPublishedScrollRect.gameObject.SetActive(true);

                    editorTitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(947));

                    EditorPageButtonsRefresh(sketchesPage);

                    break;
                }

            case SketchesPageId.sketchesPageExploreLatest:
                {
                    exploreLatestScrollRect.gameObject.SetActive(true);

                    exploreTitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(948));

                    ExplorePageButtonsRefresh(sketchesPage);

                    break;
                }

            case SketchesPageId.sketchesPageExploreViewed:
                {
                    exploreViewedScrollRect.gameObject.SetActive(true);

                    exploreTitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(949));

                    ExplorePageButtonsRefresh(sketchesPage);

                    break;
                }

            case SketchesPageId.sketchesPageExploreRated:
                {
                    exploreRatedScrollRect.gameObject.SetActive(true);

                    exploreTitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(950));

                    ExplorePageButtonsRefresh(sketchesPage);

                    break;
                }

            case SketchesPageId.sketchesPageExplorePicks:
                {
                    explorePicksScrollRect.gameObject.SetActive(true);

                    exploreTitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(951));

                    ExplorePageButtonsRefresh(sketchesPage);

                    break;
                }

            case SketchesPageId.sketchesPageExploreFavorites:
                {
                    exploreFavoritesScrollRect.gameObject.SetActive(true);

                    exploreTitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(952));

                    ExplorePageButtonsRefresh(sketchesPage);

                    break;
                }

            case SketchesPageId.sketchesPageExploreSearch:
                {
                    exploreSearchScrollRect.gameObject.SetActive(true);

                    exploreTitle.SetText(LocalizationManager2.Instance.GetLocalizedTextById(953));

                    ExplorePageButtonsRefresh(sketchesPage);

                    break;
                }

            case SketchesPageId.sketchesPageCreators:
                {
                    creatorsScrollRect.gameObject.SetActive(true);

                    break;
                }

            case SketchesPageId.sketchesPageUser:
                {
                    userScrollRect.gameObject.SetActive(true);

                    break;
                }
        }
    }

    /// <summary>
    /// Builds thumbnails for a page under its content root. With refresh false, a dirty page's
    /// existing thumbnails are destroyed before it is rebuilt; with refresh true, they are kept and
    /// new ones are appended after them.
    /// </summary>
    private void BarContainerCallback(SketchesPageId sketchesPage, bool refresh)
    {
        // A clean page returns immediately, which keeps cached thumbnails and their scroll content
        // when a tab is revisited.
        if (pageIsDirty[(int)sketchesPage])
        {
            if (!refresh)
            {
                if (sketchesPage != SketchesPageId.sketchesPageCreators)
                {
                    for (int i = 0; i < thumbnails[(int)sketchesPage].Count; ++i)
                    {
                        Destroy(thumbnails[(int)sketchesPage][i].gameObject);
                    }
                    thumbnails[(int)sketchesPage].Clear();
                }
                else
                {
                    for (int i = 0; i < creatorThumbnails[(int)sketchesPage].Count; ++i)
                    {
                        Destroy(creatorThumbnails[(int)sketchesPage][i].gameObject);
                    }
                    creatorThumbnails[(int)sketchesPage].Clear();
                }
            }

            // The flag is cleared before building, so a page is rebuilt only once for each
            // SetPageDirty call.
            pageIsDirty[(int)sketchesPage] = false;
        }
        else
        {
            return;
        }

        Transform contentRoot = null;
        switch (sketchesPage)
        {
            case SketchesPageId.sketchesPageHome:
                {
                    contentRoot = homeContentRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageEditorInProgress:
                {
                    contentRoot = editorInProgressContenRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageEditorPublished:
                {
                    contentRoot = editorPublishedContenRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageExploreLatest:
                {
                    contentRoot = exploreLatestContentRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageExploreViewed:
                {
                    contentRoot = exploreViewedContentRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageExploreRated:
                {
                    contentRoot = exploreRatedContentRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageExplorePicks:
                {
                    contentRoot = explorePicksContentRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageExploreFavorites:
                {
                    contentRoot = exploreFavoritesContentRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageExploreSearch:
                {
                    contentRoot = exploreSearchContentRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageCreators:
                {
                    contentRoot = creatorsContentRoot.transform;

                    break;
                }

            case SketchesPageId.sketchesPageUser:
                {
                    contentRoot = userContentRoot.transform;

                    break;
                }
        }

        // Sids for the current app revision. Home builds from this list, and editor in-progress
        // uses it to filter stored sketches.
        List<int> revisionSketchesIndexList = JsonRowStore.Instance.CollectSidsByRevision(AppManager.Instance.GetRevision());

        // Two reverse passes build home. For a revision list [3, 7, 9], each pass visits 9, then
        // 7, then 3, and since Instantiate with a parent adds each object as its last child, 9
        // ends up first within each pass. The first pass adds sids that have a default entry or
        // that are blocked, initialized with true; the second adds sids with a drop index of 0 or
        // more whose story is not blocked, initialized with false.
        if (sketchesPage == SketchesPageId.sketchesPageHome)
        {
            // Thumbnail loop has to render from the end of list to beginning.
            for (int i = revisionSketchesIndexList.Count - 1; i >= 0; --i)
            {
                // The story-blocked check takes the drop index from FindDropBySid, while IsBlocked
                // takes the sid itself.
                if (JsonRowStore.Instance.HasDefaultSid(revisionSketchesIndexList[i]) ||
                    Account.Instance2.IsStoryBlocked(JsonRowStore.Instance.FindDropBySid(revisionSketchesIndexList[i])) ||
                    Account.Instance2.IsBlocked(revisionSketchesIndexList[i]))
                {
                    GameObject temp = Instantiate(sketchThumbnailPrefab, contentRoot);
                    temp.GetComponent<SketchThumbnail>().Initialize(revisionSketchesIndexList[i], sketchesPage, true);
                    temp.GetComponent<SketchThumbnail>().SetHomeProperties(AssetLookup.LookupLocalizedText("s" + revisionSketchesIndexList[i].ToString(), "sketchtitles", LanguageManager.Instance.GetSelectedLanguage()), true);
                    thumbnails[(int)sketchesPage].Add(temp.GetComponent<SketchThumbnail>());
                }
            }

            // Thumbnails from this pass are added after all thumbnails from the first pass, both
            // in the hierarchy and in the page list.
            for (int i = revisionSketchesIndexList.Count - 1; i >= 0; --i)
            {
                if (JsonRowStore.Instance.FindDropBySid(revisionSketchesIndexList[i]) >= 0 &&
                        !Account.Instance2.IsStoryBlocked(JsonRowStore.Instance.FindDropBySid(revisionSketchesIndexList[i])))
                {
                    GameObject temp = Instantiate(sketchThumbnailPrefab, contentRoot);
                    temp.GetComponent<SketchThumbnail>().Initialize(revisionSketchesIndexList[i], sketchesPage, false);
                    temp.GetComponent<SketchThumbnail>().SetHomeProperties(AssetLookup.LookupLocalizedText("s" + revisionSketchesIndexList[i].ToString(), "sketchtitles", LanguageManager.Instance.GetSelectedLanguage()), false);
                    thumbnails[(int)sketchesPage].Add(temp.GetComponent<SketchThumbnail>());
                }
            }
        }
        else if (sketchesPage == SketchesPageId.sketchesPageEditorInProgress)
        {
            // The placeholder is shown when there are no stored sketches or when none of them
            // belongs to the current revision. Otherwise only sketches whose SlotId is in the
            // revision list get thumbnails, newest-stored first.
            if (SketchStore.Instance.AllSketches.Count > 0 && SketchStore.Instance.ContainsSomeSketchId(revisionSketchesIndexList))
            {
                editorInProgressEmptyThumbnail.SetActive(false);
                for (int i = SketchStore.Instance.AllSketches.Count - 1; i >= 0; --i)
                {
                    if (revisionSketchesIndexList.Contains(SketchStore.Instance.AllSketches[i].SlotId))
                    {
                        GameObject tempThumbnail = Instantiate(sketchThumbnailPrefab, contentRoot);
                        tempThumbnail.GetComponent<SketchThumbnail>().Initialize(SketchStore.Instance.AllSketches[i].SlotId, sketchesPage, true);
                        tempThumbnail.GetComponent<SketchThumbnail>().SetEditorProperties(AssetLookup.LookupLocalizedText("s" + SketchStore.Instance.AllSketches[i].SlotId.ToString(), "sketchtitles", LanguageManager.Instance.GetSelectedLanguage()), SketchStore.Instance.AllSketches[i]);
                        thumbnails[(int)sketchesPage].Add(tempThumbnail.GetComponent<SketchThumbnail>());
                    }
                }
            }
            else
            {
                editorInProgressEmptyThumbnail.SetActive(true);
            }
        }
        else if (sketchesPage == SketchesPageId.sketchesPageEditorPublished || sketchesPage == SketchesPageId.sketchesPageExploreLatest ||
            sketchesPage == SketchesPageId.sketchesPageExploreViewed || sketchesPage == SketchesPageId.sketchesPageExploreRated ||
            sketchesPage == SketchesPageId.sketchesPageExplorePicks || sketchesPage == SketchesPageId.sketchesPageUser)
        {
            // Published sketches are listed from the end of the scratch list, while explore feeds
            // and the user page keep the scratch list's order.
            if (sketchesPage == SketchesPageId.sketchesPageEditorPublished)
            {
                for (int i = SketchStore.Instance.ScratchSketches.Count - 1; i >= 0; --i)
                {
                    GameObject temp = Instantiate(sketchThumbnailPrefab, contentRoot);
                    temp.GetComponent<SketchThumbnail>().Initialize(SketchStore.Instance.ScratchSketches[i].SlotId, sketchesPage, true);
                    temp.GetComponent<SketchThumbnail>().SetHomeProperties(AssetLookup.LookupLocalizedText("s" + SketchStore.Instance.ScratchSketches[i].SlotId.ToString(), "sketchtitles", LanguageManager.Instance.GetSelectedLanguage()), true);
                    thumbnails[(int)sketchesPage].Add(temp.GetComponent<SketchThumbnail>());
                }
            }
            else
            {
                for (int i = 0; i < SketchStore.Instance.ScratchSketches.Count; ++i)
                {
                    GameObject temp = Instantiate(sketchThumbnailPrefab, contentRoot);
                    temp.GetComponent<SketchThumbnail>().Initialize(SketchStore.Instance.ScratchSketches[i].SlotId, sketchesPage, true);
                    temp.GetComponent<SketchThumbnail>().SetHomeProperties(AssetLookup.LookupLocalizedText("s" + SketchStore.Instance.ScratchSketches[i].SlotId.ToString(), "sketchtitles", LanguageManager.Instance.GetSelectedLanguage()), true);
                    thumbnails[(int)sketchesPage].Add(temp.GetComponent<SketchThumbnail>());
                }
            }
        }
        else if (sketchesPage == SketchesPageId.sketchesPageExploreFavorites)
        {
            // Favorites and search results are listed in reverse store order and receive only
            // Initialize, with no title setup.
            for (int i = SketchStore.Instance.FavoriteSketches.Count - 1; i >= 0; --i)
            {
                GameObject temp = Instantiate(sketchThumbnailPrefab, contentRoot);
                temp.GetComponent<SketchThumbnail>().Initialize(SketchStore.Instance.FavoriteSketches[i].SlotId, sketchesPage, true);
                thumbnails[(int)sketchesPage].Add(temp.GetComponent<SketchThumbnail>());
            }
        }
        else if (sketchesPage == SketchesPageId.sketchesPageExploreSearch)
        {
            for (int i = SketchStore.Instance.SketchHits.Count - 1; i >= 0; --i)
            {
                GameObject temp = Instantiate(sketchThumbnailPrefab, contentRoot);
                temp.GetComponent<SketchThumbnail>().Initialize(SketchStore.Instance.SketchHits[i].SlotId, sketchesPage, true);
                thumbnails[(int)sketchesPage].Add(temp.GetComponent<SketchThumbnail>());
            }
        }
        else if (sketchesPage == SketchesPageId.sketchesPageCreators)
        {
            // One creator thumbnail is created for each scratch creator entry, in list order.
            for (int i = 0; i < SketchStore.Instance.ScratchCreators.Count; ++i)
            {
                GameObject temp = Instantiate(creatorThumbnailPrefab, contentRoot);
                creatorThumbnails[(int)sketchesPage].Add(temp.GetComponent<CreatorThumbnail>());
            }
        }
    }

    /// <summary>
    /// For example, on the published page the in-progress button is interactable and the published
    /// button is not.
    /// </summary>
    private void EditorPageButtonsRefresh(SketchesPageId currentSketchesPage)
    {
        editorInProgressButton.interactable = currentSketchesPage != SketchesPageId.sketchesPageEditorInProgress;
        editorPublishedButton.interactable = currentSketchesPage != SketchesPageId.sketchesPageEditorPublished;
    }

    /// <summary>
    /// Of the six explore tab buttons, only the one for the shown page is disabled.
    /// </summary>
    private void ExplorePageButtonsRefresh(SketchesPageId currentSketchesPage)
    {
        exploreLatestButton.interactable = currentSketchesPage != SketchesPageId.sketchesPageExploreLatest;
        exploreViewedButton.interactable = currentSketchesPage != SketchesPageId.sketchesPageExploreViewed;
        exploreRatedButton.interactable = currentSketchesPage != SketchesPageId.sketchesPageExploreRated;
        explorePicksButton.interactable = currentSketchesPage != SketchesPageId.sketchesPageExplorePicks;
        exploreSearchButton.interactable = currentSketchesPage != SketchesPageId.sketchesPageExploreSearch;
        exploreFavoritesButton.interactable = currentSketchesPage != SketchesPageId.sketchesPageExploreFavorites;
    }

    /// <summary>
    /// Performs the same reset as OnDestroy: it drops the pending thumbnail and frame list, then
    /// tears down every page.
    /// </summary>
    private void DestroyManagerContent()
    {
        sketchThumbnailRef = null;
        queuedUserSketchesList = null;

        CleanupAllPages();
    }

    /// <summary>
    /// Lists are cleared right away while Destroy takes effect at the end of the frame. The empty
    /// lists are what make ShowPage send fresh backend requests.
    /// </summary>
    public void CleanupAllPages()
    {
        // Flags are set for all 100 slots, including page ids that are never used.
        for (int i = 0; i < pageIsDirty.Length; ++i)
        {
            pageIsDirty[i] = true;
        }

        for (int i = 0; i < thumbnails.Length; ++i)
        {
            for (int j = 0; j < thumbnails[i].Count; ++j)
            {
                Destroy(thumbnails[i][j].gameObject);
            }

            thumbnails[i].Clear();
        }

        for (int i = 0; i < creatorThumbnails.Length; ++i)
        {
            for (int j = 0; j < creatorThumbnails[i].Count; ++j)
            {
                Destroy(creatorThumbnails[i][j].gameObject);
            }

            creatorThumbnails[i].Clear();
        }
    }

    /// <summary>
    /// Linear search of one page's list using ordinal string equality on the thumbnail id. It
    /// returns the first match, or null when the id is not on that page.
    /// </summary>
    private SketchThumbnail FindSketchThumbnailByThumbnailIndex(SketchesPageId sketchesPage, string thumbnailIndex)
    {
        for (int i = 0; i < thumbnails[(int)sketchesPage].Count; ++i)
        {
            if (thumbnails[(int)sketchesPage][i].GetComponent<SketchThumbnail>().GetThumbnailId().Equals(thumbnailIndex))
            {
                return thumbnails[(int)sketchesPage][i].GetComponent<SketchThumbnail>();
            }
        }

        return null;
    }

    /// <summary>
    /// Has no visible effect by itself. The page rebuilds the next time BarContainerCallback runs
    /// for it.
    /// </summary>
    public void SetPageDirty(SketchesPageId sketchesPage)
    {
        pageIsDirty[(int)sketchesPage] = true;
    }

    /// <summary>
    /// Turning off each Canvas component stops that lobby canvas from rendering while the sketch
    /// viewer is in front. CanvasGroupsEnable reverses this.
    /// </summary>
    private void CanvasGroupsDisable()
    {
        for (int i = 0; i < lobbyCanvases.Count; ++i)
        {
            lobbyCanvases[i].enabled = false;
        }
    }

    private void CanvasGroupsEnable()
    {
        for (int i = 0; i < lobbyCanvases.Count; ++i)
        {
            lobbyCanvases[i].enabled = true;
        }
    }

    /// <summary>
    /// Camera.enabled is toggled for each lobby camera in the same pattern as the canvases.
    /// </summary>
    private void CamerasDisable()
    {
        for (int i = 0; i < lobbyCameras.Count; ++i)
        {
            lobbyCameras[i].enabled = false;
        }
    }

    private void CamerasEnable()
    {
        for (int i = 0; i < lobbyCameras.Count; ++i)
        {
            lobbyCameras[i].enabled = true;
        }
    }

    /// <summary>
    /// Applies the text from the sketch input popup to the thumbnail stored by
    /// SketchThumbnailEditTitle, after game glyphs are filtered out.
    /// </summary>
    private void OnPopupSketchesInputEndEdit()
    {
        string newTitle = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());

        // Null or empty input leaves the title unchanged.
        if (newTitle != null && newTitle.Length > 0)
        {
            // Longer text is cut to 256 characters and then gets "..." added, so the stored title
            // is at most 259 characters.
            if (newTitle.Length > 256)
            {
                newTitle = newTitle.Substring(0, 256);

                newTitle += "...";
            }

            // The summary is written to the user-generated sketch object and then shown on the
            // thumbnail; built-in sketches without such an object are skipped.
            if (sketchThumbnailRef != null && sketchThumbnailRef.GetUserGeneratedSketch() != null)
            {
                sketchThumbnailRef.GetUserGeneratedSketch().Summary = newTitle;
                sketchThumbnailRef.SetTitle(sketchThumbnailRef.GetUserGeneratedSketch().Summary);
            }
        }
    }

    private void OnPopupSketchesInputCancel()
    {

    }

    /// <summary>
    /// Second step of the play flow: once the bundle folder is ready, the bundles for the chosen
    /// sketch are queued and downloaded.
    /// </summary>
    private void OnSketchViewAssetBundleFolderInitializeSuccess()
    {
        StartCoroutine(EnqueueNewDownload());
    }

    /// <summary>
    /// First step of the play flow, and also the retry action of the download-failed popup.
    /// </summary>
    public void DownloadAssetBundleFolder()
    {
        StartCoroutine(DownloadAssetBundleFolderCoroutine());
    }

    /// <summary>
    /// Hides any retry popup and the progress animation, then fades. The viewer opens only in the
    /// fade's completion callback.
    /// </summary>
    private void OnSketchViewAssetsDownloadSuccess()
    {
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The fade completion callback reads sketchThumbnailRef when it runs, not at the time of
        // this call.
        CommonUserInterface.Instance.GetFader().FadeIn(OnSketchViewShowWITransitionComplete);

        AudioManager.SharedInstance.KillMusic("", -1f);

        // A success resets the failure count, so a later play starts with the full number of
        // silent retries.
        ResetDownloadWaitCount();
    }

    /// <summary>
    /// Does nothing if the panel was disabled during the fade, because OnDisable nulls
    /// sketchThumbnailRef.
    /// </summary>
    private void OnSketchViewShowWITransitionComplete()
    {
        if (sketchThumbnailRef != null)
        {
            // Lobby cameras and canvases go off before the viewer opens; OnSketchViewLeft turns
            // them back on.
            CamerasDisable();
            CanvasGroupsDisable();

            EventDispatcher.Instance.Dispatch(onSketchViewShowWI, 0f);
            CommonUserInterface.Instance.GetSketchViewManager().Show(sketchThumbnailRef.GetSketchId(), sketchThumbnailRef.GetUserGeneratedSketch());
        }
    }

    /// <summary>
    /// Failures below the limit restart the whole flow without any popup. For example, if
    /// AppConfig.PageSize is 3, the first two failures retry silently and the third shows the retry
    /// popup and resets the count to 0.
    /// </summary>
    private void OnSketchViewAssetsDownloadFailed()
    {
        downloadWaitCount++;
        // After the popup appears, each press of retry gets a fresh set of silent attempts,
        // because the count was reset.
        if (downloadWaitCount >= AppConfig.PageSize)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();

            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnWofToSkt.ToString(), false, false);

            downloadWaitCount = 0;
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), DownloadAssetBundleFolder, UiScreenId.popupCdnDownloadFailed, 0f, 28);

            return;
        }

        // Restarts from folder initialization, not from the failed download.
        DownloadAssetBundleFolder();
    }

    // GET USER SKETCHES
    private void OnBackendGetUserSketchesSuccess()
    {
        // Renders the page recorded by ShowPage. A reply while lastNonNavigationPage is a page not
        // listed here only hides the connecting animation.
        switch (lastNonNavigationPage)
        {
            case SketchesPageId.sketchesPageEditorPublished:
            case SketchesPageId.sketchesPageExploreLatest:
            case SketchesPageId.sketchesPageExploreViewed:
            case SketchesPageId.sketchesPageExploreRated:
            case SketchesPageId.sketchesPageExplorePicks:
            case SketchesPageId.sketchesPageUser:
                {
                    // The page is shown if it already has thumbnails or the reply filled the
                    // scratch list. If both are empty, a notice appears and the previous tab stays
                    // visible.
                    if (thumbnails[(int)lastNonNavigationPage].Count > 0 || SketchStore.Instance.ScratchSketches.Count > 0)
                    {
                        BarContainer(lastNonNavigationPage);

                        // The page is forced dirty and built with refresh true, so any existing
                        // thumbnails stay and the new scratch entries are appended.
                        if (SketchStore.Instance.ScratchSketches.Count > 0)
                        {
                            SetPageDirty(lastNonNavigationPage);

                            BarContainerCallback(lastNonNavigationPage, true);
                        }
                    }
                    else
                    {
                        // Shown when neither cached thumbnails nor reply data exist, so the player
                        // does not switch to an empty tab.
                        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
                            LocalizationManager2.Instance.GetLocalizedText("sknothingtoshow"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                    }

                    break;
                }

            case SketchesPageId.sketchesPageCreators:
                {
                    if (creatorThumbnails[(int)lastNonNavigationPage].Count > 0 || SketchStore.Instance.ScratchCreators.Count > 0)
                    {
                        BarContainer(lastNonNavigationPage);

                        if (SketchStore.Instance.ScratchCreators.Count > 0)
                        {
                            SetPageDirty(lastNonNavigationPage);

                            BarContainerCallback(lastNonNavigationPage, true);
                        }
                    }
                    else
                    {
                        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
                            LocalizationManager2.Instance.GetLocalizedText("sknothingtoshocreators"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                    }

                    break;
                }
        }

        // Runs after every branch, so the animation started in ShowPage always ends when a reply
        // arrives.
        CommonUserInterface.Instance.HideConnectingAnimation();
    }

    /// <summary>
    /// On failure, the retry popup calls back into ShowPage for the same page. The page's list is
    /// still empty, so a new request is sent.
    /// </summary>
    private void OnBackendGetUserSketchesException()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("retry"), OnBackendGetUserSketchesExceptionPositive, UiScreenId.popupBackendError, 0f, 28);
    }

    private void OnBackendGetUserSketchesExceptionPositive()
    {
        ShowPage(lastNonNavigationPage);
    }

    // THUMBNAIL EVENTS
    private void SketchThumbnailPlay()
    {
        // The payload is the thumbnail id attached to the dispatched event. An empty id is
        // ignored.
        string thumbId = EventDispatcher.Instance.GetStringData();

        if (thumbId.Length > 0)
        {
            // The thumbnail is stored for the download and viewer callbacks that follow.
            sketchThumbnailRef = FindSketchThumbnailByThumbnailIndex(currentSketchesPage, thumbId);

            if (sketchThumbnailRef != null)
            {
                // Playing starts only if the sketch has at least one frame; otherwise nothing
                // happens beyond storing the reference.
                queuedUserSketchesList = SketchRegistry.FindFrames(sketchThumbnailRef.GetSketchId(), sketchThumbnailRef.GetUserGeneratedSketch());

                if (queuedUserSketchesList != null && queuedUserSketchesList.Count > 0)
                {
                    // Persistent bundles are unloaded before the new download chain begins.
                    AssetsManager.Instance2.UnloadPersistentAssetBundles();
                    DownloadAssetBundleFolder();
                }
            }
        }
    }

    /// <summary>
    /// Runs after the player confirms a duplicate. The copy is made from the thumbnail's sketch id
    /// on the current page.
    /// </summary>
    private void SketchThumbnailDuplicatePositive()
    {
        string thumbId = EventDispatcher.Instance.GetStringData();

        if (thumbId.Length > 0)
        {
            sketchThumbnailRef = FindSketchThumbnailByThumbnailIndex(currentSketchesPage, thumbId);

            if (sketchThumbnailRef != null)
            {
                // A null result means no copy was made, and the player gets a notice instead of a
                // page refresh.
                AnthologySave2 sketchCopy = SketchStore.Instance.AddSketchEntry(sketchThumbnailRef.GetSketchId());

                if (sketchCopy == null)
                {
                    CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
                        LocalizationManager2.Instance.GetLocalizedText("skduplicatecant0"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);

                    return;
                }

                // The coroutine then rebuilds and shows the in-progress page, whichever page the
                // duplicated thumbnail was on.
                StartCoroutine(CopySketchCoroutine());
            }
        }
    }

    /// <summary>
    /// Only user-generated sketches can be deleted, and the page is refreshed only if the store
    /// reports that it removed a sketch with that title.
    /// </summary>
    private void SketchThumbnailDeletePositive()
    {
        string thumbId = EventDispatcher.Instance.GetStringData();

        if (thumbId.Length > 0)
        {
            sketchThumbnailRef = FindSketchThumbnailByThumbnailIndex(currentSketchesPage, thumbId);

            if (sketchThumbnailRef != null && sketchThumbnailRef.GetUserGeneratedSketch() != null && SketchStore.Instance.RemoveSketchNameFirst(sketchThumbnailRef.GetUserGeneratedSketch().Title))
            {
                StartCoroutine(DeleteSketchCoroutine());
            }
        }
    }

    /// <summary>
    /// Both popup buttons lead to the same handler, which returns the player to the home page.
    /// </summary>
    private void SketchThumbnailEmptyClick()
    {
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("skemptyhint"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnSketchThumbnailEmptyClickPositive, OnSketchThumbnailEmptyClickPositive, UiScreenId.popupEnergyHint, 0f, 28);
    }

    private void OnSketchThumbnailEmptyClickPositive()
    {
        StartCoroutine(ShowHomePageCoroutine());
    }

    /// <summary>
    /// Opens the input popup only for user-generated sketches. The text the player enters then
    /// arrives in OnPopupSketchesInputEndEdit, which uses the reference stored here.
    /// </summary>
    private void SketchThumbnailEditTitle()
    {
        string thumbId = EventDispatcher.Instance.GetStringData();
        if (thumbId.Length > 0)
        {
            sketchThumbnailRef = FindSketchThumbnailByThumbnailIndex(currentSketchesPage, thumbId);

            if (sketchThumbnailRef != null)
            {
                if (sketchThumbnailRef.GetUserGeneratedSketch() != null)
                {
                    CommonUserInterface.Instance.ShowPopupSketchesInput();
                }
            }
        }
    }

    /// <summary>
    /// Sends the stored user-generated sketch to the backend; the reply arrives as one of the two
    /// publish events.
    /// </summary>
    private void SketchThumbnailPublish()
    {
        string thumbId = EventDispatcher.Instance.GetStringData();

        if (thumbId.Length > 0)
        {
            sketchThumbnailRef = FindSketchThumbnailByThumbnailIndex(currentSketchesPage, thumbId);
            
            if (sketchThumbnailRef != null && sketchThumbnailRef.GetUserGeneratedSketch() != null)
            {
                CommonUserInterface.Instance.ShowConnectingAnimation(96);

                // The connecting animation started just before this is hidden by both the success
                // and the exception handler.
                BackendOperationsManager.Instance2.RequestPublishUserSketch(sketchThumbnailRef.GetUserGeneratedSketch(), onBackendPublishSketchSuccess, onBackendPublishSketchException);
            }
        }
    }

    /// <summary>
    /// Reads the statics that were set before this event was dispatched to decide between success
    /// and error.
    /// </summary>
    private void OnBackendPublishSketchSuccess()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // On success, nothing is shown unless the scratch list has entries.
        if (publishSketchBackendResult == 1)
        {
            if (SketchStore.Instance.ScratchSketches.Count > 0)
            {
                // The local copy is removed by title, and the in-progress page is marked dirty
                // only if the removal succeeded.
                if (sketchThumbnailRef != null && sketchThumbnailRef.GetUserGeneratedSketch() != null && SketchStore.Instance.RemoveSketchNameFirst(sketchThumbnailRef.GetUserGeneratedSketch().Title))
                {
                    SetPageDirty(SketchesPageId.sketchesPageEditorInProgress);
                }

                // Both buttons lead to the published page, which is rebuilt from the scratch list.
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("skpublishsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnBackendPublishSketchPositive, OnBackendPublishSketchPositive, UiScreenId.popupEnergyHint, 0f, 28);

                return;
            }
        }
        else
        {
            // The error text key is built from the error code, so an error of 2 looks up
            // "skpublisherr2".
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
                LocalizationManager2.Instance.GetLocalizedText("skpublisherr" + publishSketchBackendError.ToString()), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
        }
    }

    /// <summary>
    /// Marks in-progress dirty so it rebuilds on the next visit, blocks input for 0.25 seconds,
    /// then shows home.
    /// </summary>
    private IEnumerator ShowHomePageCoroutine()
    {
        SetPageDirty(SketchesPageId.sketchesPageEditorInProgress);

        CommonUserInterface.Instance.FreezeUX();

        yield return new WaitForSeconds(0.25f);

        CommonUserInterface.Instance.ResumeUX();

        ShowPage(SketchesPageId.sketchesPageHome);
    }

    /// <summary>
    /// Same pause as the home coroutine. Showing in-progress after marking it dirty rebuilds it
    /// without the deleted sketch, because in-progress is not a backend page.
    /// </summary>
    private IEnumerator DeleteSketchCoroutine()
    {
        SetPageDirty(SketchesPageId.sketchesPageEditorInProgress);

        CommonUserInterface.Instance.FreezeUX();

        yield return new WaitForSeconds(0.25f);

        CommonUserInterface.Instance.ResumeUX();

        ShowPage(SketchesPageId.sketchesPageEditorInProgress);
    }

    /// <summary>
    /// Same sequence as delete: the rebuilt in-progress page includes the new copy if it matches
    /// the current revision.
    /// </summary>
    private IEnumerator CopySketchCoroutine()
    {
        SetPageDirty(SketchesPageId.sketchesPageEditorInProgress);

        CommonUserInterface.Instance.FreezeUX();

        yield return new WaitForSeconds(0.25f);

        CommonUserInterface.Instance.ResumeUX();

        ShowPage(SketchesPageId.sketchesPageEditorInProgress);
    }

    /// <summary>
    /// The call runs immediately inside StartCoroutine, before the first yield. Its success event
    /// starts EnqueueNewDownload, and its failure event enters the retry counter.
    /// </summary>
    private IEnumerator DownloadAssetBundleFolderCoroutine()
    {
        AssetsManager.Instance2.InitializeAssetBundleFolder(AnthologyKind.Anthology59, onSketchViewAssetBundleFolderInitializeSuccess, onSketchViewAssetsDownloadFailed);

        yield return null;
    }

    /// <summary>
    /// Queues every bundle the chosen sketch needs, then starts one download whose success or
    /// failure comes back as an event.
    /// </summary>
    private IEnumerator EnqueueNewDownload()
    {
        // Progress is reset before the animation appears, so the bar does not show a value left
        // over from an earlier download.
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetProgress(0);
        CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(96);

        // The 0.2 second wait lets the progress animation appear before the queue is built.
        yield return new WaitForSeconds(0.2f);

        // The sketch view bundle is queued first, ahead of all story asset packs.
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleSketchView, -1,
           -1, DownloadAction.finishDownloadAndProceed, false, true, false, null, -1, false, "", false, false);

        // Each frame may name up to four packs as index pairs, and a pair is queued only when both
        // values are 0 or more. Each of the four loops goes through all frames for one pair, so
        // every frame's first pair is queued before any frame's second pair.
        for (int i = 0; i < queuedUserSketchesList.Count; ++i)
        {
            if (queuedUserSketchesList[i].SecondIndex >= 0 && queuedUserSketchesList[i].FirstIndex >= 0)
            {
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, queuedUserSketchesList[i].FirstIndex, queuedUserSketchesList[i].SecondIndex,
                        DownloadAction.startDownloadAndProceed, false, true, false, null, -1, false, "", false, false);
            }
        }

        // Second pair, taken from ThirdIndex and FourthIndex.
        for (int i = 0; i < queuedUserSketchesList.Count; ++i)
        {
            if (queuedUserSketchesList[i].FourthIndex >= 0 && queuedUserSketchesList[i].ThirdIndex >= 0)
            {
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, queuedUserSketchesList[i].ThirdIndex, queuedUserSketchesList[i].FourthIndex,
                        DownloadAction.startDownloadAndProceed, true, true, false, null, -1, false, "", false, false);
            }
        }

        // Third pair. Rank is passed where the other loops pass their first index, and Level where
        // they pass their second.
        for (int i = 0; i < queuedUserSketchesList.Count; ++i)
        {
            if (queuedUserSketchesList[i].Level >= 0 && queuedUserSketchesList[i].Rank >= 0)
            {
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, queuedUserSketchesList[i].Rank, queuedUserSketchesList[i].Level,
                        DownloadAction.startDownloadAndProceed, true, true, false, null, -1, false, "", false, false);
            }
        }    

        // The last pair uses the NoSkip queue call, with Slot and Variant as its two indices.
        for (int i = 0; i < queuedUserSketchesList.Count; ++i)
        {
            if (queuedUserSketchesList[i].Variant >= 0 && queuedUserSketchesList[i].Slot >= 0)
            {
                AssetsManager.Instance2.QueueAssetBundleDownloadNoSkip(AssetBundleKind.AssetBundleStoryAssetPack, queuedUserSketchesList[i].Slot, queuedUserSketchesList[i].Variant,
                        DownloadAction.startDownloadAndProceed, true, true, false, null, -1, "", false, PlatformChecks.IsSafeToRunNow());
            }
        }        

        // The activate entry is queued last, after every pack.
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPackActivate, 0,
            0, DownloadAction.finishDownloadAndProceed, false, false, false, null, -1, false, "", false, false);

        AssetsManager.Instance2.GetLoadingProgressSnapshot().EnableProgress(SpeedPreset.Fast);
        AssetsManager.Instance2.GetLoadingProgressSnapshot().SetDownloadSize(0f, 1f);
        // Progress is enabled with a download size running from 0 to 1 before the queue starts.
        AssetsManager.Instance2.DownloadQueuedAssetBundles(onSketchViewAssetsDownloadSuccess, onSketchViewAssetsDownloadFailed, false);
    }

    /// <summary>
    /// Offers a retry that resends the publish for the stored thumbnail.
    /// </summary>
    private void OnBackendPublishSketchException()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"),
            LocalizationManager2.Instance.GetLocalizedText("retry"), OnBackendPublishSketchExceptionPositive, UiScreenId.popupBackendError, 0f, 28);
    }

    private void OnBackendPublishSketchExceptionPositive()
    {
        // Dispatching the original publish event runs SketchThumbnailPublish again, which looks up
        // the id on the current page and sends a new request. This call dereferences
        // sketchThumbnailRef without a null check.
        EventDispatcher.Instance.Dispatch("OnSketchThumbnailPublish", sketchThumbnailRef.GetThumbnailId());
    }

    /// <summary>
    /// Reverses the viewer setup: lobby music plays when Multiplier is 1, lobby cameras and
    /// canvases return, and sketch view bundle assets are destroyed.
    /// </summary>
    private void OnSketchViewLeft()
    {
        if (Account.Instance2.Multiplier == 1)
        {
            AudioManager.SharedInstance.PlayMusic("lobby", true, -1f, false);
        }

        CamerasEnable();
        CanvasGroupsEnable();

        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchView, -1);
    }

    private void DefaultOnBasicSyncSuccess()
    {
        
    }

    public void OnPurchasingViewLeave()
    {

    }

    /// <summary>
    /// Order matters here: BarContainer switches to the published page, the dirty flag is then set,
    /// and the rebuild with refresh false destroys the old thumbnails before listing the scratch
    /// list. Without the dirty flag, the callback would return at once.
    /// </summary>
    private void OnBackendPublishSketchPositive()
    {
        BarContainer(SketchesPageId.sketchesPageEditorPublished);
        SetPageDirty(SketchesPageId.sketchesPageEditorPublished);
        BarContainerCallback(SketchesPageId.sketchesPageEditorPublished, false);
    }

    /// <summary>
    /// Called only after a successful download.
    /// </summary>
    private void ResetDownloadWaitCount()
    {
        downloadWaitCount = 0;
    }
}
