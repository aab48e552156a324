/*
 * Drives one tile of a lobby content grid. One of three setup methods fills the tile with a still
 * sprite, a registered themed animation or a frame animation built from a theme. It stores the
 * lobby data, category, sibling list and visible range, and shows the border if the saved choice
 * already names this tile. OnItemSelect toggles the choice and writes it back to the lobby data:
 * an avatar replaces the previous pick, while character and story lists drop their oldest entry
 * past the cap. After a short start delay, Update hides the button whenever the tile leaves the
 * vertical range, using one tile height shared by all tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ContentGridItem : MonoBehaviour {
    [SerializeField] private Image imageThumb;
    [SerializeField] private GameObject selectedBorder;
    public Button gridButton;
    public bool isSelected;
    private LobbyStoryData lobbyData;
    private ContentCategory category;
    private string spriteName;
    /// <summary>
    /// x holds the top bound and y the bottom bound, both in world y.
    /// </summary>
    Vector2 visibleRange;
    int startFrame;
    ImageFrameAnimation frameAnimation;
    /// <summary>
    /// Tiles whose borders are cleared when an avatar is picked.
    /// </summary>
    List<Transform> siblings;
    /// <summary>
    /// Key compared with the saved avatar and saved when this tile is picked as avatar.
    /// </summary>
    private string contentId;
    static float itemHeight;


    /// <summary>
    /// Clears only the shown state; the lobby data is left unchanged.
    /// </summary>
    public void ResetItem() {
        isSelected = false;
        selectedBorder.SetActive(false);
    }

    public void SetContent(LobbyStoryData data, Sprite sprite, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) {
        siblings = items;
        this.visibleRange = visibleRange;
        lobbyData = data;
        spriteName = sprite.name;
        imageThumb.sprite = sprite;
        category = contentCategory;
        // For still pictures the sprite name is the saved key, so tiles sharing a sprite name show
        // as selected together.
        contentId = spriteName;

        if (category == ContentCategory.Avatar && spriteName == lobbyData.GetTitleText()) {
            selectedBorder.SetActive(true);
            isSelected = true;
        }

        if (category == ContentCategory.Char && lobbyData.GetSeenCutsceneNames().Contains(spriteName)) {
            selectedBorder.SetActive(true);
            isSelected = true;
        }

        if (category == ContentCategory.Story && lobbyData.GetCandidateNames().Contains(spriteName)) {
            selectedBorder.SetActive(true);
            isSelected = true;
        }

        CacheItemHeight();
    }

    public void SetContentLive(LobbyStoryData data, int themeIndex, ContentCategory contentCategory, Vector2 range, List<Transform> items) {
        siblings = items;
        visibleRange = range;
        lobbyData = data;
        category = contentCategory;
        // The id is the lowercased theme group name followed by the index, so index 3 gives that
        // name plus "3".
        contentId = AssetGroup.AssetLiveProfileTheme.ToString().ToLower() + themeIndex.ToString();
        ThemedFrameAnimator.CreateAndRegister(imageThumb, themeIndex);
        // The component is kept so that OnDestroy can destroy it.
        frameAnimation = imageThumb.GetComponent<ImageFrameAnimation>();

        if (category == ContentCategory.Avatar && contentId == lobbyData.GetTitleText()) {
            selectedBorder.SetActive(true);
            isSelected = true;
        }

        CacheItemHeight();
    }

    public void OnItemSelect() {
        // The border, not isSelected, picks the branch; tapping a chosen avatar matches neither
        // category below, so it stays chosen.
        if (selectedBorder.activeSelf) {
            if (category == ContentCategory.Char) {
                List<string> selectedChars = lobbyData.GetSeenCutsceneNames();
                // Remove drops the first match only, then the whole list is saved back.
                selectedChars.Remove(spriteName);
                lobbyData.SetFavoriteCharacters2(selectedChars);
                selectedBorder.SetActive(false);
                isSelected = false;
            }

            if (category == ContentCategory.Story) {
                List<string> selectedStories = lobbyData.GetCandidateNames();
                selectedStories.Remove(spriteName);
                lobbyData.SaveFavoriteStories(selectedStories);
                selectedBorder.SetActive(false);
                isSelected = false;
            }
        } else {
            if (category == ContentCategory.Avatar) {
                // Clears every sibling's border before marking this one, so only one avatar shows
                // as chosen; each sibling must carry a ContentGridItem.
                foreach (Transform child in siblings) {
                    child.GetComponent<ContentGridItem>().selectedBorder.SetActive(false);
                }

                lobbyData.SetAvatarIcon2(contentId);
            }

            if (category == ContentCategory.Char) {
                List<string> selectedChars = lobbyData.GetSeenCutsceneNames();
                selectedChars.Add(spriteName);
                int maxSelected = 18;
                // Adding a nineteenth name puts the list one over the cap, so the oldest name is
                // dropped and its tile unmarked before saving.
                TrimOldestSelection(selectedChars, maxSelected);
                lobbyData.SetFavoriteCharacters2(selectedChars);
            }

            if (category == ContentCategory.Story) {
                List<string> selectedStories = lobbyData.GetCandidateNames();
                selectedStories.Add(spriteName);
                int maxSelected = 18;
                TrimOldestSelection(selectedStories, maxSelected);
                lobbyData.SaveFavoriteStories(selectedStories);
            }

            selectedBorder.SetActive(true);
            isSelected = true;
        }
    }

    private void CacheItemHeight() {
        // The height is static, so the first tile to measure a non-zero height sets it for every
        // tile; a zero result is measured again on the next setup call.
        if (itemHeight != 0f) {
            return;
        }

        Vector3[] a = new Vector3[4];
        ((RectTransform) transform).GetWorldCorners(a);
        // World corners run bottom-left, top-left, top-right, bottom-right, so corner 1 minus
        // corner 0 in y gives the world height.
        Vector3 b = a[0];
        itemHeight = a[1].y - b.y;
    }

    public void SetContentFrames(LobbyStoryData data, AssetLiveProfileTheme theme, ContentCategory contentCategory, Vector2 visibleRange, List<Transform> items) {
        siblings = items;
        this.visibleRange = visibleRange;
        lobbyData = data;
        category = contentCategory;
        contentId = AssetGroup.AssetLiveProfileTheme.ToString().ToLower() + theme.index.ToString();
        // Unlike SetContentLive, this adds a new ImageFrameAnimation and copies the theme's frames
        // and timing into it.
        frameAnimation = imageThumb.gameObject.AddComponent<ImageFrameAnimation>();
        frameAnimation.framesSD = theme.frames.ToArray();
        frameAnimation.pauseTime = theme.pauseTime;
        frameAnimation.pauseFrame = theme.pauseFrame;
        frameAnimation.frameChangeInterval = theme.frameChangeInterval;
        frameAnimation.reverseDirection = theme.reverseDirection;

        if (category == ContentCategory.Avatar && contentId == lobbyData.GetTitleText()) {
            selectedBorder.SetActive(true);
            isSelected = true;
        }

        CacheItemHeight();
    }

    private void Update() {
        // startFrame is set on the first Update; until four frames have passed, the button keeps
        // its current state.
        if (startFrame == 0) {
            startFrame = Time.frameCount;
        }

        if (Time.frameCount - startFrame < 4) {
            return;
        }

        bool visible = IsWithinVisibleRange();
        gridButton.gameObject.SetActive(visible);
    }

    void OnDestroy() {
        // Unregisters the image, drops the sprite, destroys any animation component and clears the
        // button's listeners.
        ThemedFrameAnimator.RemoveImageEntriesDisabling(imageThumb);
        imageThumb.sprite = null;

        if (frameAnimation != null) {
            Destroy(frameAnimation);
        }

        gridButton.onClick.RemoveAllListeners();
    }

    private void TrimOldestSelection(List<string> selection, int limit) {
        // Trims only when the list is exactly one over the limit, as one Add to a full list leaves
        // it: with limit 18 and 19 names, selection[0] goes.
        if (selection.Count == 1 + limit) {
            // Tiles are searched under this tile's parent and matched by sprite name, so the
            // dropped pick's tile is unmarked.
            foreach (Transform child in this.transform.parent.transform) {
                if (child.GetComponent<ContentGridItem>().imageThumb.sprite.name == selection[0]) {
                    child.GetComponent<ContentGridItem>().ResetItem();
                }
            }

            selection.RemoveAt(0);
        }
    }

    private bool IsWithinVisibleRange() {
        float upperBound = visibleRange.x;
        float lowerBound = visibleRange.y;
        // A tile counts as visible while its position is within one tile height of the range. With
        // range (500, -500) and height 100, y 550 passes (450 < 500, 650 > -500), but y 620 fails
        // because 520 is not below 500.
        bool belowTop = transform.position.y - itemHeight < upperBound;
        bool aboveBottom = transform.position.y + itemHeight > lowerBound;
        return belowTop && aboveBottom;
    }
}
