/*
 * Fills one leaderboard row from a LobbyStoryData profile and shows or hides the row's contents as
 * it scrolls. SetContent must be called first: it writes the texts, avatar, friend and own-entry
 * markers, and stores the visible range, then measures the row height once for all rows. From then
 * on, Update compares the row's world position with that range and turns containerToHide on or
 * off. SetAvatarIcon either registers a frame animation with ThemedFrameAnimator or shows a static
 * sprite, and OnDestroy undoes that registration.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ContentHallOfFameItem : MonoBehaviour
{
    #region HEADER
    /// <summary>
    /// Static, so the first row that measures a non-zero height sets it for every row. It is in
    /// world units, which is what the visibility test compares.
    /// </summary>
    private static float itemHeight;
    public bool isVisible;
    public Button profileButton;
    public Button historicalRankButton;
    [HideInInspector]
    public LobbyStoryData hallOfFameProfile;
    [SerializeField]
    private Image profileImage;
    [SerializeField]
    private GameObject isFriendProfileImage;
    [SerializeField]
    private TextMeshProUGUI ourProfileText;
    [SerializeField]
    private TextMeshProUGUI orderIndexText;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private TextMeshProUGUI historicalRankText;
    [SerializeField]
    private TextMeshProUGUI credoText;
    [SerializeField]
    private GameObject containerToHide;
    [SerializeField]
    private GameObject historicalRank;
    #endregion

    private Vector2 visibleRange;
    private int firstFrame;
    private ImageFrameAnimation frameAnimation;

    #region METHODS
    private void Update()
    {
        // Notes the frame of the first Update. For the next four frames the container keeps
        // whatever state SetContent gave it.
        if (firstFrame == 0)
        {
            firstFrame = UnityEngine.Time.frameCount;
        }
        if (UnityEngine.Time.frameCount - firstFrame >= 4)
        {
            isVisible = IsWithinVisibleRange();
            containerToHide.SetActive(isVisible);
        }
    }

    private bool IsWithinVisibleRange()
    {
        // x works as the upper edge and y as the lower one. With range (100, -100) and height 20,
        // a row at y=110 is shown (90 < 100 and 130 > -100), and a row at y=130 is hidden (110 is
        // not below 100).
        float a = visibleRange.x;
        float b = visibleRange.y;
        bool f = base.transform.position.y - itemHeight < a;
        bool c = base.transform.position.y + itemHeight > b;
        return f & c;
    }

    public void SetContent(int orderIndex, LobbyStoryData profile, Vector2 visibleRange, bool isFriend)
    {
        hallOfFameProfile = profile;
        // The first five ranks are shown at once rather than waiting for Update's delay. These
        // markers are only ever switched on here, never off.
        if (orderIndex < 5)
        {
            containerToHide.SetActive(value: true);
        }
        // The player's own row shows a label in place of the profile button.
        if (Account.Instance2.Profile.IsSameIdentifier(profile))
        {
            ourProfileText.gameObject.SetActive(value: true);
            profileButton.gameObject.SetActive(value: false);
        }
        orderIndexText.text = orderIndex.ToString();
        SetAvatarIcon(profile);
        if (isFriend)
        {
            isFriendProfileImage.SetActive(value: true);
        }
        string a = "";
        // An empty nickname falls back to a localized placeholder inside angle brackets.
        if (profile.Nickname.Length == 0)
        {
            a = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
        }
        else
        {
            a = profile.Nickname;
        }
        nameText.GetComponent<ContentFlexibleText>().SetText(nameText, a, isFriend, true);
        // The layout is rebuilt right after each text change, so sizes are correct within this
        // same call.
        LayoutRebuilder.ForceRebuildLayoutImmediate(nameText.GetComponent<RectTransform>());
        // The stored level starts at zero, so a stored 0 shows as level 1.
        int num = profile.Level + 1;
        levelText.text = LocalizationManager2.Instance.GetLocalizedText("profilenamelevellong") + " " + num;
        LayoutRebuilder.ForceRebuildLayoutImmediate(levelText.GetComponent<RectTransform>());
        historicalRank.gameObject.SetActive(value: true);
        string b = "";
        // A negative rank shows the localized "nastring" text and hides the whole historical-rank
        // element.
        if (profile.HallOfFameRank >= 0)
        {
            b = profile.HallOfFameRank.ToString() ?? "";
        }
        else
        {
            b = LocalizationManager2.Instance.GetLocalizedText("nastring");
            historicalRank.gameObject.SetActive(value: false);
        }
        historicalRankText.text = b;
        LayoutRebuilder.ForceRebuildLayoutImmediate(historicalRankText.GetComponent<RectTransform>());
        // A credo of three characters or fewer is replaced by the profile's about text.
        if (profile.Credo.Length > 3)
        {
            credoText.SetText(profile.Credo, true);
        }
        else
        {
            credoText.SetText(profile.AboutText, true);
        }
        this.visibleRange = visibleRange;
        CacheItemHeight();
    }

    private void CacheItemHeight()
    {
        // Corners 0 and 1 are bottom-left and top-left, so their y difference is the row height.
        if (itemHeight != 0f)
        {
            return;
        }
        Vector3[] array = new Vector3[4];
        ((RectTransform)base.transform).GetWorldCorners(array);
        Vector3 vector = array[0];
        itemHeight = array[1].y - vector.y;
    }

    public void SetAvatarIcon(LobbyStoryData profile)
    {
        string b = profile.GetTitleText();
        frameAnimation = profileImage.GetComponent<ImageFrameAnimation>();
        int num = AssetProfileData.TryParseKeyIndexC(b);
        // A non-negative index selects an animated frame. Otherwise any animation is removed and
        // disabled before the static sprite is set.
        if (num >= 0)
        {
            ThemedFrameAnimator.CreateAndRegister(profileImage, num);
            frameAnimation = profileImage.GetComponent<ImageFrameAnimation>();
            return;
        }
        ThemedFrameAnimator.RemoveImageEntriesDisabling(profileImage);
        if ((bool)frameAnimation)
        {
            frameAnimation.enabled = false;
        }
        profileImage.sprite = AssetsManager.Instance2.profileDataAsset.FindThemeSpriteF(profile.GetTitleText());
    }

    private void OnDestroy()
    {
        // Unregisters the image, clears its sprite, destroys the animation component and removes
        // both buttons' listeners.
        ThemedFrameAnimator.RemoveImageEntriesDisabling(profileImage);
        profileImage.sprite = null;
        if ((bool)frameAnimation)
        {
            UnityEngine.Object.Destroy(frameAnimation);
        }
        profileButton.onClick.RemoveAllListeners();
        historicalRankButton.onClick.RemoveAllListeners();
    }
    #endregion
}
