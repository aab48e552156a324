/*
 * Builds the Themes tab as a grid of ribbon rows and extends it part by part as the player
 * scrolls. PopulateContentProfileThemes resets the paging state, finds the first preview part for
 * the account's layout, adds a default row, then lists every already-resident part in order. After
 * each change, a coroutine waits for the end of the frame and checks whether the last row is in
 * view; if so, it asks the profile window for the next part. When that part arrives,
 * AddThemePreviewPart lists it only if it is the one awaited. Every listing step then refreshes
 * the applied-state header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The content profile page's Themes tab. The first preview part lists a default row and the
// themes of every part that is already loaded; later parts are requested once the list's last
// row comes into view.
public class ContentProfileThemesPage : MonoBehaviour {
    // The grid the theme rows are added to.
    public Transform contentGridThemesTransform;

    // The scroll view whose ScrollRect tells when the list needs its next part.
    public Transform themesScrollView;

    /// <summary>
    /// Prefab cloned once per row by AddRow; it needs a ContentProfileThemeItem, or the row is
    /// added but never filled in.
    /// </summary>
    [SerializeField] private GameObject ribbonItem;
    [SerializeField] private Button backButton;
    [SerializeField] private Button closeProfileButton;
    [SerializeField] private TextMeshProUGUI headerStatusText;

    /// <summary>
    /// Row transforms in the order they were added, default row first; cleared on every populate.
    /// Entries can become null, which GetItemAt reports as a null item.
    /// </summary>
    [SerializeField] private List<Transform> allGridItems = new List<Transform>();
    private ProfileItem2 _profileItemWindow;
    /// <summary>
    /// Reused buffers for GetWorldCorners so the per-scroll check allocates nothing; index 0
    /// receives the bottom-left corner.
    /// </summary>
    private Vector3[] _cornersLastRow = new Vector3[4];
    private Vector3[] _cornersViewport = new Vector3[4];

    AssetPublicProfileThemePreview _prev;
    int _currentPart;       // index into _prev.colorThemeParts of the next part to list
    int _listedThemeCount;  // how many themes are already in the grid
    /// <summary>
    /// Latch that allows one request per stretch: it is set when the list changes or the last row
    /// leaves view, and cleared as soon as a request is sent, so repeated scroll events do not ask
    /// for the same part twice.
    /// </summary>
    bool _waitingForNextPart;
    ScrollRect _themesScroll;
    CanvasGroup _page;
    
    public void PopulateContentProfileThemes(LobbyStoryData topUserProfile, ProfileItem2 profileItem) {
        _profileItemWindow = profileItem;
        allGridItems.Clear();
        _prev = null;
        _currentPart = 0;
        _listedThemeCount = 0;
        _waitingForNextPart = false;
        // A negative stored index means the default theme is applied.
        int stored = profileItem.GetAppliedPublicProfileThemeIndex();
        try {
            ThemeVariant layout = Account.Instance2.Theme;
            _prev = AssetLookup.FindPublicProfileThemePreview(AssetPublicProfileThemePreview.GetDarkPartOffset(layout));
            if (_prev == null) {
                GameUtils.LogDebugIfEnabled("ContentProfileThemesPage.PopulateContentProfileThemes(): the " + layout
                    + " lobby's first preview part is not resident, the page stays empty");
                return;
            }
            // The default row uses theme index -1 and display number 0, and it is shown applied
            // when stored is negative.
            AddRow(-1, 0, _prev.defaultRibbon,
                LocalizationManager2.Instance.GetLocalizedText("profilethemedefault"), "", stored < 0);

            // The parts that are already loaded list first, further parts only once they arrive.
            int hiddenByCensor = 0;
            // Listing stops at the first part that is not resident or fails validation, so parts
            // always appear in order. For example, with parts [4, 5, 6] and 5 missing, only 4 is
            // listed and _currentPart stays at 1, waiting for 5.
            while (_currentPart < _prev.colorThemeParts.Count) {
                AssetPublicProfileThemePreview part = AssetLookup.FindPublicProfileThemePreview(
                    _prev.colorThemeParts[_currentPart]);
                if (part == null || !part.ValidateRibbonsStrict()) {
                    break;   // listed when AddThemePreviewPart brings it
                }
                hiddenByCensor += AddThemesFromPart(part, stored);
                _currentPart++;
            }
            GameUtils.LogDebugIfEnabledFlag("ContentProfileThemesPage.PopulateContentProfileThemes(): " + _listedThemeCount
                + " " + layout + " themes listed from " + _currentPart + " of "
                + _prev.colorThemeParts.Count + " preview part(s) (" + hiddenByCensor
                + " hidden in the censored build), applied " + stored);
        } catch (Exception exception) {
            GameUtils.LogException3(exception);
        }
        // These rebuilds also run after a caught exception. The early return for a missing first
        // part skips them, so an empty page never requests more parts.
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridThemesTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridThemesTransform.parent.GetComponent<RectTransform>());
        ArrangeDefaultFirst(stored);
        UpdateHeaderStatus(stored);
        RequestNextPartAfterLayout();
    }

    // The next part the list waits for; any other part is not listed.
    public void AddThemePreviewPart(AssetPublicProfileThemePreview part, int stored) {
        try {
            // A part is accepted only if it matches the awaited index; duplicate, late or
            // out-of-order parts are dropped, and _currentPart is not advanced.
            if (_prev == null || _currentPart >= _prev.colorThemeParts.Count
                || _prev.colorThemeParts[_currentPart] != part.index) {
                GameUtils.LogDebugIfEnabled("ContentProfileThemesPage.AddThemePreviewPart(): preview part " + part.index
                    + " is not the part the list waits for, not listed");
                return;
            }
            int hiddenByCensor = AddThemesFromPart(part, stored);
            _currentPart++;
            GameUtils.LogDebugIfEnabledFlag("ContentProfileThemesPage.AddThemePreviewPart(): preview part " + part.index
                + " listed, " + _listedThemeCount + " themes from " + _currentPart + " of "
                + _prev.colorThemeParts.Count + " part(s) (" + hiddenByCensor + " hidden in the censored build)");
        } catch (Exception exception) {
            GameUtils.LogException3(exception);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridThemesTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridThemesTransform.parent.GetComponent<RectTransform>());
        ArrangeDefaultFirst(stored);
        UpdateHeaderStatus(stored);
        RequestNextPartAfterLayout();
    }

    // Adds a row for each of this part's themes, skipping those not available in the censored
    // build; returns how many were skipped.
    int AddThemesFromPart(AssetPublicProfileThemePreview part, int stored) {
        // Read once per part. When it returns true, entries not marked availableInCensoredBuild
        // get no row.
        bool hideEroticNow = PublicProfileThemeQuota.IsPremiumLocked();
        int hiddenByCensor = 0;
        for (int i = 0; i < part.themes.Count; i++) {
            AssetPublicProfileThemePreview.ThemeEntry theme = part.themes[i];
            if (hideEroticNow && !theme.availableInCensoredBuild) {
                hiddenByCensor++;
                continue;
            }
            // The counter runs across all parts and counts only listed themes, so hidden ones
            // leave no gaps. If the second of three themes is hidden, the others are numbered 1
            // and 2.
            _listedThemeCount++;
            AddRow(theme.themeIndex, _listedThemeCount, theme.ribbon,
                GetThemeName(_listedThemeCount), GetAnthologyTitle(theme.anthologyIndex),
                theme.themeIndex == stored);
        }
        return hiddenByCensor;
    }

    // A theme's anthology title for the ribbon, empty when it has none.
    string GetAnthologyTitle(int anthologyIndex) {
        if (anthologyIndex < 0) {
            return "";
        }
        string title = AssetLookup.LookupLocalizedText("anthology" + anthologyIndex,
            "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage());
        // A null, empty or "_not_found" lookup result is treated as no title, so no placeholder
        // ends up on the chip.
        if (title == null || title.Length == 0 || title.EndsWith("_not_found")) {
            return "";
        }
        return title;
    }
    
    /// <summary>
    /// The latch is set even when the object is inactive and no coroutine can start, so the next
    /// scroll event can still send the request.
    /// </summary>
    void RequestNextPartAfterLayout(){
        _waitingForNextPart = true;
        if (gameObject.activeInHierarchy) {
            StartCoroutine(RequestNextPartAfterLayoutCoroutine());
        }
    }

    IEnumerator NotifyLayoutChangeCoroutine(Transform headerStatusTransform) {
        // Waiting for the end of the frame lets the new header text take its size before the
        // layout group is enabled and the two ancestors are rebuilt.
        yield return new WaitForEndOfFrame();
        HorizontalLayoutGroup h = headerStatusTransform.GetComponent<HorizontalLayoutGroup>();
        if (h != null) {
            h.enabled = true;
        }

        Transform p = headerStatusTransform.parent;
        if (p != null) {
            LayoutRebuilder.ForceRebuildLayoutImmediate(p.GetComponent<RectTransform>());
            if (p.parent != null) {
                LayoutRebuilder.ForceRebuildLayoutImmediate(p.parent.GetComponent<RectTransform>());
            }
        }
    }

    /// <summary>
    /// Passing -1 marks only the default row as applied; rows whose item is missing are skipped.
    /// </summary>
    public void RefreshAppliedState(int index) {
        for (int i = 0; i < allGridItems.Count; i++) {
            ContentProfileThemeItem item = GetItemAt(i);
            if (item == null) {
                continue;
            }
            item.SetApplied(item.themeIndex == index);
        }
        ArrangeDefaultFirst(index);
        UpdateHeaderStatus(index);
        // An apply can change the header and the grid height, so the end-of-list check runs again.
        RequestNextPartAfterLayout();
    }

    IEnumerator RequestNextPartAfterLayoutCoroutine(){
        yield return new WaitForEndOfFrame();
        RequestNextPartWhenGridNeedsIt();
    }
    
    void Awake()
    {
        // Requests are sent only while this CanvasGroup is interactable.
        _page = GetComponent<CanvasGroup>();
        if (themesScrollView != null) {
            _themesScroll = themesScrollView.GetComponent<ScrollRect>();
        }
        if (_themesScroll != null) {
            // Registered once in Awake, so every scroll movement re-runs the end-of-list check.
            _themesScroll.onValueChanged.AddListener(OnThemesScrollValueChanged);
        }
        else {
            GameUtils.LogDebugIfOn("ContentProfileThemesPage.Awake(): no ScrollRect on themesScrollView, the list cannot ask for its later parts");
        }
    }
    
    ContentProfileThemeItem GetItemAt(int j) {
        if (null == allGridItems[j]) {
            return null;
        }
        return allGridItems[j].GetComponent<ContentProfileThemeItem>();
    }

    void OnThemesScrollValueChanged(Vector2 value) {
        RequestNextPartWhenGridNeedsIt();
    }
    
    void RequestNextPartWhenGridNeedsIt() {
        // Nothing is requested before population or after the last part has been listed.
        if (_prev == null || _profileItemWindow == null || _currentPart >= _prev.colorThemeParts.Count) {
            return;
        }
        if (null == _page || !_page.interactable) {
            return;
        }
        // While the last row is still below the viewport, the latch is rearmed so the request goes
        // out once that row comes into view.
        if (!AreGridItemsFull()) {
            _waitingForNextPart = true;
            return;
        }
        if (!_waitingForNextPart) {
            return;
        }
        _waitingForNextPart = false;
        // Sends the index of the awaited part; the list grows only when the window hands that part
        // back through AddThemePreviewPart.
        _profileItemWindow.OnProfileThemePreviewsEndReached(_prev.colorThemeParts[_currentPart]);
    }

    bool AreGridItemsFull() {
        if (_themesScroll == null || contentGridThemesTransform.childCount == 0) {
            return false;
        }

        RectTransform viewport = _themesScroll.viewport;
        if (viewport == null) {
            viewport = _themesScroll.GetComponent<RectTransform>();
        }

        RectTransform lastRow = contentGridThemesTransform.GetChild(contentGridThemesTransform.childCount - 1) as RectTransform;
        if (lastRow == null) {
            return false;
        }

        lastRow.GetWorldCorners(_cornersLastRow);
        viewport.GetWorldCorners(_cornersViewport);
        // Compares the bottom edges in world space. With the last row's bottom at y 120 and the
        // viewport's at y 100, the row is fully in view and the result is true. A grid shorter
        // than the viewport also passes.
        return _cornersLastRow[0].y >= _cornersViewport[0].y;
    }
    
    string GetThemeName(int n) {
        // Substitutes the number for "XXX" in the localized template, so row 3 reads the template
        // with "3" in place of the marker.
        return LocalizationManager2.Instance.GetLocalizedText("profilethemename").Replace("XXX", n.ToString());
    }
    void UpdateHeaderStatus(int index) {
        if (null == headerStatusText) {
            return;
        }

        try {
            string descriptValue = LocalizationManager2.Instance.GetLocalizedText("profilethemedefaultselected");
            // An applied theme is named first from its listed row. If it is not listed yet, the
            // number comes from _prev's ordering under the same lock flag, and a result of 0 or
            // less leaves the header empty.
            if (index >= 0) {
                descriptValue = "";
                for (int i = 0; i < allGridItems.Count; i++) {
                    ContentProfileThemeItem item = GetItemAt(i);
                    if (item != null && item.themeIndex == index) {
                        descriptValue = LocalizationManager2.Instance.GetLocalizedText("profilethemeselected")
                            .Replace("XXX", item.displayNumber.ToString());
                        break;
                    }
                }

                if (descriptValue.Length == 0 && null != _prev) {
                    int displayNumber = _prev.GetThemeOrderIndexFromStart(index, PublicProfileThemeQuota.IsPremiumLocked());
                    if (displayNumber > 0) {
                        descriptValue = LocalizationManager2.Instance.GetLocalizedText("profilethemeselected")
                            .Replace("XXX", displayNumber.ToString());
                    }
                }

                if (descriptValue.Length == 0) {
                    GameUtils.LogDebugIfEnabled("ContentProfileThemesPage.UpdateHeaderStatus(): applied theme " + index
                        + " is not listed in this color mode, the chip stays empty");
                }
            }

            headerStatusText.SetText(descriptValue);
            headerStatusText.text = descriptValue;
            if (gameObject.activeInHierarchy) {
                // Started only when active, because coroutines cannot run on an inactive object.
                StartCoroutine(NotifyLayoutChangeCoroutine(headerStatusText.transform));
            }
        }
        catch (Exception exception) {
            GameUtils.LogException3(exception);
        }
    }

    void ArrangeDefaultFirst(int index) {
        // Acts only when the default is applied and the window reports that the stored theme is
        // missing from it.
        if (index >= 0 || null == _profileItemWindow || !_profileItemWindow.IsStoredPublicProfileThemeMissingFromWindow()) {
            return;
        }

        for (int i = 0; i < allGridItems.Count; i++) {
            ContentProfileThemeItem item = GetItemAt(i);
            // Only rows with a negative theme index, that is the default row, are changed.
            if (item == null || item.themeIndex >= 0) {
                continue;
            }

            item.SetTappableWhileApplied();
        }
    }

    /// <summary>
    /// Called by a row when its apply button is pressed; the choice is forwarded to the window,
    /// which owns the applied state.
    /// </summary>
    public void OnRibbonApplyClick(int themeIndex) {
        if (null == _profileItemWindow) {
            GameUtils.LogDebugIfEnabled("ContentProfileThemesPage.OnRibbonApplyClick(): no window, the page was not populated");
            return;
        }
        _profileItemWindow.OnProfileThemeRibbonApply(themeIndex);
    }
    
    void AddRow(int themeIndex, int displayNumber, Sprite ribbon, string buttonText, string chipText, bool applied) {
        GameObject row = UnityEngine.Object.Instantiate(ribbonItem, contentGridThemesTransform);
        // The clone takes the grid's layer so it renders with the rest of the grid.
        row.layer = contentGridThemesTransform.gameObject.layer;
        // The row is recorded before the component check, so a row without ContentProfileThemeItem
        // stays in the list and later loops see a null item for it.
        allGridItems.Add(row.transform);
        ContentProfileThemeItem item = row.GetComponent<ContentProfileThemeItem>();
        if (item == null) {
            GameUtils.LogDebugIfOn("ContentProfileThemesPage.AddRow(): the ribbon item prefab has no ContentProfileThemeItem");
            return;
        }

        item.SetContent(this, themeIndex, displayNumber, ribbon, buttonText, chipText, applied);
    }
}
