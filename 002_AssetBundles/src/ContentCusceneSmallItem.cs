/*
 * Shows one saved cutscene as a list entry. SetContent must be called first: it stores the record,
 * the gallery object, the favourites data and the viewport bounds, loads the thumbnail and quoted
 * title, and wires the buttons to the caller's rename, delete and view callbacks. The favourite
 * buttons swap with each other, set the star image's alpha, and write to the favourites data
 * before asking the gallery's ContentCutsceneItem to recount. Opening options runs a static sweep
 * over every instance in the scene, so only the tapped entry stays open. After a short delay,
 * Update hides the entry's button whenever it lies outside the stored bounds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;

public class ContentCusceneSmallItem : MonoBehaviour
{
    /// <summary>
    /// Favourite entries show the star image at full alpha and others at 0.2; only the alpha of
    /// startColor changes, and its RGB stays as read from favImage.
    /// </summary>
    private readonly float REVEAL_CENSORED_ALPHA = 1f;
    private readonly float NO_CENSORED_ALPHA = 0.2f;

    private string cutsceneThumbPath;

    [SerializeField] private Image thumbImage;
    [SerializeField] private TextMeshProUGUI anthologyTitleText;
    [SerializeField] private RectTransform itemButton;
    [SerializeField] private Button renameButton, deleteButton, viewButton, addToFavButton, removeFromFavButton;
    [SerializeField] private Image favImage;
    [SerializeField] private GameObject[] buttonsParent;

    private GameObject cutsceneAnthology;
    private LobbyStoryData studioAnthology;
    private TextRecord _cutscene;
    private bool isOptionOpen;
    private Color startColor;
    /// <summary>
    /// World-space y bounds of the viewport: x is the top and y is the bottom.
    /// </summary>
    private Vector2 rect;
    /// <summary>
    /// Static, so every entry shares the height measured by the first one to cache a non-zero
    /// value.
    /// </summary>
    private static float itemHeight;
    private int startFrame;

    public TextRecord Cutscene
    {
        get { return _cutscene; }
    }

    private bool IsInsideViewport()
    {
        float top = rect.x;
        float bottom = rect.y;
        // An entry counts as visible while its pivot lies within one item height beyond either
        // bound. With top 500, bottom 0 and height 100, y 550 is visible (450 < 500) but y 650 is
        // hidden.
        bool belowTop = transform.position.y - itemHeight < top;
        bool aboveBottom = transform.position.y + itemHeight > bottom;

        return belowTop && aboveBottom;
    }

    public void OpenOptions()
    {
        ResetSmallItemOpenState(_cutscene);
    }

    /// <summary>
    /// Restores the non-favourite look and refreshes the count without changing the favourites
    /// data, unlike RemoveFromFavButton.
    /// </summary>
    public void ResetItem()
    {
        addToFavButton.gameObject.SetActive(true);
        removeFromFavButton.gameObject.SetActive(false);
        startColor.a = NO_CENSORED_ALPHA;
        favImage.color = startColor;
        cutsceneAnthology.GetComponent<ContentCutsceneItem>().UpdateFavCutsceneCount();
    }

    /// <summary>
    /// Matches by Header, so every entry sharing that Header toggles while all others close.
    /// Opening shifts the button 365 units left, and closing sets it back to zero, so entries are
    /// expected to rest at the origin.
    /// </summary>
    public static void ResetSmallItemOpenState(TextRecord cdf)
    {
        ContentCusceneSmallItem[] small = FindObjectsOfType<ContentCusceneSmallItem>();
        for (int i = 0; i < small.Length; i++)
        {
            ContentCusceneSmallItem item = small[i];
            if (cdf.Header == item._cutscene.Header)
            {
                if (!item.isOptionOpen)
                {
                    item.isOptionOpen = true;
                    item.itemButton.anchoredPosition = new Vector3(item.itemButton.anchoredPosition.x - 365, item.itemButton.anchoredPosition.y);
                    foreach (GameObject buttons in item.buttonsParent)
                    {
                        buttons.SetActive(true);
                    }
                }
                else
                {
                    item.isOptionOpen = false;
                    item.itemButton.anchoredPosition = Vector3.zero;
                    foreach (GameObject buttons in item.buttonsParent)
                    {
                        buttons.SetActive(false);
                    }
                }
            }
            else
            {
                item.isOptionOpen = false;
                item.itemButton.anchoredPosition = Vector3.zero;
                foreach (GameObject buttons in item.buttonsParent)
                {
                    buttons.SetActive(false);
                }
            }
        }
    }

    public void SetContent(TextRecord cutscene, GameObject mainCutsceneAnthology, LobbyStoryData studioAnthology,
        UnityAction<GameObject> renameCutscene, UnityAction<TextRecord, GameObject, GameObject> deleteCutscene,
        UnityAction<TextRecord> viewCutscene, Vector2 rect)

    {
        this.rect = rect;
        cutsceneThumbPath = cutscene.Subtitle;
        cutsceneAnthology = mainCutsceneAnthology;
        this.studioAnthology = studioAnthology;
        _cutscene = cutscene;
        thumbImage.sprite = AssetsManager.Instance2.profileDataAsset.GetCutsceneThumbSprite(cutsceneThumbPath);
        anthologyTitleText.SetText("\"" + cutscene.Category + "\"", true);
        anthologyTitleText.text = "\"" + cutscene.Category + "\"";

        renameButton.onClick.AddListener(() => { renameCutscene(this.gameObject); });
        deleteButton.onClick.AddListener(() => { deleteCutscene(cutscene, this.gameObject, cutsceneAnthology); });
        viewButton.onClick.AddListener(() => { viewCutscene(cutscene); });
        addToFavButton.onClick.AddListener(() => { AddToFavButton(); });
        removeFromFavButton.onClick.AddListener(() => { RemoveFromFavButton(); });

        startColor = favImage.color;

        // Only the favourite case is applied here; otherwise the buttons and alpha keep their
        // prefab state.
        if (studioAnthology.GetCutsceneNames().Contains(cutscene.Header))
        {
            addToFavButton.gameObject.SetActive(false);
            removeFromFavButton.gameObject.SetActive(true);
            startColor.a = REVEAL_CENSORED_ALPHA;
            favImage.color = startColor;
        }

        // Layout is rebuilt before measuring so that the corners reflect the entry's final size.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        CacheItemHeight();
    }

    private void RemoveFromFavButton()
    {
        addToFavButton.gameObject.SetActive(true);
        removeFromFavButton.gameObject.SetActive(false);
        startColor.a = NO_CENSORED_ALPHA;
        favImage.color = startColor;
        studioAnthology.RemoveCutsceneFavorite(_cutscene.Header);
        cutsceneAnthology.GetComponent<ContentCutsceneItem>().UpdateFavCutsceneCount();
    }

    private void Update()
    {
        if (startFrame == 0)
        {
            startFrame = Time.frameCount;
        }

        // Skips the visibility test for the first four frames, counted from the first Update.
        if (Time.frameCount - startFrame < 4)
        {
            return;
        }

        bool isVisible = IsInsideViewport();
        // Only the button child is hidden, so this component keeps updating and can show it again
        // when the entry scrolls back into view.
        itemButton.gameObject.SetActive(isVisible);
    }

    private void CacheItemHeight()
    {
        if (itemHeight != 0)
        {
            return;
        }

        Vector3[] corners = new Vector3[4];
        ((RectTransform)transform).GetWorldCorners(corners);
        Vector3 bottomLeft = corners[0];
        itemHeight = corners[1].y - bottomLeft.y;
    }

    /// <summary>
    /// Re-reads Category from the stored record, so the caller must update that record before
    /// calling this.
    /// </summary>
    public void RenameCutscene()
    {
        anthologyTitleText.SetText("\"" + _cutscene.Category + "\"", true);
        anthologyTitleText.text = "\"" + _cutscene.Category + "\"";
    }

    private void AddToFavButton()
    {
        addToFavButton.gameObject.SetActive(false);
        removeFromFavButton.gameObject.SetActive(true);
        startColor.a = REVEAL_CENSORED_ALPHA;
        favImage.color = startColor;
        studioAnthology.AddFavoriteCutscene(_cutscene.Header);
        cutsceneAnthology.GetComponent<ContentCutsceneItem>().UpdateFavCutsceneCount();
    }
}
