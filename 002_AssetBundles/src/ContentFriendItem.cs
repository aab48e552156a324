/*
 * A friend-list row that fills itself from lobby data and hides its inner content while it is
 * outside a vertical viewport. SetContent writes the row's text and sprites, stores the viewport
 * limits and measures the row height. Update then compares the row's world y position, padded by
 * that height, against those limits every frame and toggles containerToHide.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ContentFriendItem : MonoBehaviour
{
    /// <summary>
    /// Static, so it is measured by the first row that calls CalculateItemHeight and reused by
    /// every instance; zero means not yet measured.
    /// </summary>
    private static float itemHeight;
    [HideInInspector]
    public bool isFavoriteFriend;
    [HideInInspector]
    public int friendMatch;
    [HideInInspector]
    public bool isVisible;
    public Button showFriendRequestOptionsButton;
    public Button openCustomProfileButton;
    [SerializeField]
    private Image profileImage;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private GameObject matchImage;
    [SerializeField]
    private TextMeshProUGUI matchText;
    [SerializeField]
    private GameObject isFavoriteFriendImage;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private Image hallOfFameImage;
    [SerializeField]
    private Sprite defaultSprite;
    [SerializeField]
    private Sprite hallOfFameSprite;
    [SerializeField]
    private GameObject containerToHide;

    /// <summary>
    /// x is the upper world y limit and y the lower one, as IsInsideViewport reads them.
    /// </summary>
    private Vector2 viewportBounds;

    private int startFrame;


    public void UpdateContent(bool isFavorite)
    {
        isFavoriteFriendImage.SetActive(isFavorite);
        nameText.GetComponent<ContentFlexibleText>().ResizeTextRect(isFavorite);
    }

    void Update()
    {
        if (startFrame == 0)
        {
            startFrame = Time.frameCount;
        }

        // Visibility is skipped until four frames have passed since the first Update; for example,
        // a first Update at frame 100 returns through frame 103 and checks from 104.
        if (Time.frameCount - startFrame < 4)
        {
            return;
        }

        isVisible = IsInsideViewport();
        containerToHide.SetActive(isVisible);
    }

    private void CalculateItemHeight()
    {
        if (itemHeight != 0f)
        {
            return;
        }

        Vector3[] corners = new Vector3[4];
        GetComponent<RectTransform>().GetWorldCorners(corners);
        Vector3 bottomLeft = corners[0];

        // Corner 1 is top-left and corner 0 bottom-left, so this is the row's height in world
        // units.
        itemHeight = corners[1].y - bottomLeft.y;
    }

    public void SetContent(LobbyStoryData currentPlayer, LobbyStoryData friend, Vector2 viewportBounds)
    {
        isFavoriteFriend = currentPlayer.Favorites.HasKey(friend);

        if (isFavoriteFriend)
        {
            isFavoriteFriendImage.SetActive(true);
        }

        matchText.SetText(friend.MatchPercent.ToString(), true);
        profileImage.sprite = AssetsManager.Instance2.profileDataAsset.GetProfileSprite(friend.GetTitleText());

        string displayName = "";
        if (friend.Nickname.Length == 0)
        {
            displayName = "<" + LocalizationManager2.Instance.GetText("profilenametitleshort") + ">";
        }
        else
        {
            displayName = friend.Nickname;
        }

        nameText.GetComponent<ContentFlexibleText>().SetText(nameText, displayName, isFavoriteFriend, false);

        // The stored level is shown one higher, so a stored 0 displays as 1.
        int displayLevel = friend.Level + 1;
        levelText.text = LocalizationManager2.Instance.GetText("profilenamelevellong") + " " + displayLevel.ToString();

        LayoutRebuilder.ForceRebuildLayoutImmediate(levelText.GetComponent<RectTransform>());

        if (friend.HasSocialBadge())
        {
            hallOfFameImage.sprite = hallOfFameSprite;
        }
        else
        {
            hallOfFameImage.sprite = defaultSprite;
        }

        this.viewportBounds = viewportBounds;

        CalculateItemHeight();
    }

    private bool IsInsideViewport()
    {
        float upperLimit = viewportBounds.x;
        float lowerLimit = viewportBounds.y;
        // With upper 10, lower 0 and height 2, y 11 is visible (9 < 10, 13 > 0), but y 12.5 is
        // hidden because 10.5 is not below 10.
        bool belowTop = transform.position.y - itemHeight < upperLimit;
        bool aboveBottom = transform.position.y + itemHeight > lowerLimit;

        return belowTop && aboveBottom;
    }
}
