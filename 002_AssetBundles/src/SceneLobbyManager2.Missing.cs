/*
 * Lobby members its pieces call and no piece held: the per-item closures that bind a tab filter,
 * a large carousel preview or a live-event card to its callback, the large-item and search-result
 * taps, the search kill-switch reset, the security popup and a few lookups over the catalogue.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Binds one tab filter, so filterGrids.Exists can ask whether a grid shows it.
    /// </summary>
    private sealed class FilterItemClosure
    {
        public StoryFilter filter;

        public bool MatchesFilter(GameObject gridObject)
        {
            if (null == gridObject)
            {
                return false;
            }
            GridController grid = gridObject.GetComponent<GridController>();
            return null != grid && grid.filter == filter;
        }
    }

    /// <summary>
    /// Binds one large carousel preview to its tap.
    /// </summary>
    private sealed class PreviewAnthologyClosure
    {
        public SceneLobbyManager2 owner;
        public AssetAnthologyPreview2 tempAssetAnthologyPreview2;

        public void ApplyPreview()
        {
            owner.OpenFocusItem(tempAssetAnthologyPreview2);
        }
    }

    /// <summary>
    /// Binds one live-event card to its tap.
    /// </summary>
    private sealed class CardBinding
    {
        public SceneLobbyManager2 owner;
        public RemoteConfigRecord liveEventDesc;
        public AssetLiveEventContent scriptableObject;

        public void ApplyLiveEvent()
        {
            owner.OpenLiveEventFocusItem(liveEventDesc, scriptableObject);
        }
    }

    /// <summary>
    /// The running CenterFilterItemRoutine, if any.
    /// </summary>
    private Coroutine FilterAddGlow;

    /// <summary>
    /// The glow reached the chosen filter item and its click has fired: the stepping stops.
    /// </summary>
    private void OnFilterLayoutComplete()
    {
        if (null != FilterAddGlow)
        {
            StopCoroutine(FilterAddGlow);
            FilterAddGlow = null;
        }
    }

    private void OnLargeItemClickFavorites(int anthologyIndex)
    {
        OpenFocusItem(AssetLookup.FindAnthologyPreview2(anthologyIndex));
    }

    private void OnSearchResultClickHandler(int anthologyIndex)
    {
        OpenFocusItem(AssetLookup.FindAnthologyPreview2(anthologyIndex));
    }

    /// <summary>
    /// The most-popular tile opens the anthology the carousel is centred on.
    /// </summary>
    private void OnLargeItemClickMostPopular()
    {
        OpenFocusItem(anthologyPreview2);
    }

    /// <summary>
    /// Search is unavailable: the bar and the search button go away and the search state is
    /// cleared.
    /// </summary>
    private void ResetLobbyState()
    {
        isSearchActive = false;
        isReady = false;
        if (null != lobbySearchBar)
        {
            lobbySearchBar.gameObject.SetActive(false);
        }
        if (null != searchButton)
        {
            searchButton.SetActive(false);
        }
    }

    /// <summary>
    /// The backend saw the traffic tampered with: the player is told and the app restarts.
    /// </summary>
    private void ShowAccountSuspendedPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        ShowRestartRequiredPopup();
    }

    /// <summary>
    /// A tag of the anthology's lobby entry is shown as a chip; its id and name go to the title
    /// text.
    /// </summary>
    private bool IsFlagEnabled(int anthologyIndex, string text)
    {
        LobbyRequestInfo entry = GetLocalizedEntry(anthologyIndex);
        return null != entry && null != text && entry.Tags.Contains(text);
    }

    /// <summary>
    /// True when the current anthology has a story whose chapters can be played.
    /// </summary>
    private bool HasPlayableAssets(StorySaveData save)
    {
        return null != save && null != currentAnthology && null != currentAnthology.header && currentAnthology.header.availableStories.Count > 0;
    }

    /// <summary>
    /// An anthology with no preview of its own shows the generic logo glow instead of a header
    /// sprite.
    /// </summary>
    private bool IsContechLogoAnthologyHeader(int anthologyIndex)
    {
        return null == AssetLookup.FindAnthologyPreview2(anthologyIndex);
    }
    /// <summary>
    /// The story needs its prequel anthology finished first: the player is told which one.
    /// </summary>
    private void OnNeedToCompleteAnthology(int anthologyIndex)
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        string message = LocalizationManager2.Instance.GetLocalizedText("needtocompleteanthology").Replace("{anthology}", LocalizationManager2.Instance.GetLocalizedText("anthologytitle" + anthologyIndex));
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0f, 28);
    }
}

/// <summary>
/// Plays the lobby's entrance animations on the given objects (each one's translation and
/// alpha animations), then removes itself.
/// </summary>
public class SceneLobbyManagerAnimator : MonoBehaviour
{
    public void Animate(params GameObject[] targets)
    {
        for (int i = 0; i < targets.Length; i++)
        {
            if (null == targets[i])
            {
                continue;
            }
            targets[i].SetActive(true);
            AnimationTranslation translation = targets[i].GetComponent<AnimationTranslation>();
            if (null != translation)
            {
                translation.PlayAnimation();
            }
            AnimationCanvasGroupAlpha alpha = targets[i].GetComponent<AnimationCanvasGroupAlpha>();
            if (null != alpha)
            {
                alpha.PlayAnimation(false);
            }
        }
        Destroy(gameObject);
    }
}
