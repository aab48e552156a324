/*
 * Members of the profile screen that its other pieces use: the small click contexts bound to
 * badge, achievement, favourite and cutscene buttons, the fade-out context, and the handlers the
 * popups, top-match rows and theme flow call back into.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
    /// <summary>
    /// Appended to a message draft that was cut to its maximum length.
    /// </summary>
    private const string NAMES_SPLITTER = "...";

    /// <summary>
    /// Seconds the connecting animation stays up before FavoriteCharsRoutine hides it.
    /// </summary>
    [SerializeField]
    private float connectingHideDelay = 0.5f;

    /// <summary>
    /// True when the viewed profile was liked in this session (the pending like carries its id)
    /// or when its like sources already hold the player's own id.
    /// </summary>
    public bool AlreadyLiked()
    {
        if (null == viewedProfile || viewedProfile.Headline.Length == 0)
        {
            return false;
        }
        if (viewedProfile.Headline.Equals(Account.Instance2.ShareText))
        {
            return true;
        }
        return null != Account.Instance2.Profile && Account.Instance2.Profile.Headline.Length > 0
            && GameUtils.JsonToStringList(viewedProfile.LikeSources).Contains(Account.Instance2.Profile.Headline);
    }

    /// <summary>
    /// The viewed profile's user id, which names its local folder.
    /// </summary>
    private string Uid
    {
        get { return null == viewedProfile ? "" : viewedProfile.Headline; }
    }

    private GameObject GetPreviews(int previewIndex)
    {
        return blurredPreviews[previewIndex].gameObject;
    }

    private List<string> GetProfileItems()
    {
        return viewedProfile.GetCutsceneNames();
    }

    private void DownloadAssetBundleFolder()
    {
        StartCoroutine(AssetBundleInitRoutine());
    }

    private void ShowCutsceneView()
    {
        CommonUserInterface.Instance.GetCutsceneViewManager().Show(selectedCutscene);
    }

    private void OnIntroScrollComplete()
    {
        // The intro scroll plays once; story flag 21 marks it as seen.
        Account.Instance2.AddToBucket(21);
    }

    private void OnFriendsPopupOpenMessageHistory()
    {
        OpenMessagingHistory(cachedProfileData);
    }

    private void PostMessageInput()
    {
        // Flag 1 is the card options' message: it goes with the card gift, not as a letter.
        if (CommonUserInterface.Instance.GetPopupProfileMessageInput().GetFlag() == 1)
        {
            LobbyUserInterface.Instance.GetPopupCardOptions().UpdateMessage(cardOptionsMessage);
            return;
        }
        OnContinueToSendSimpleMessage();
    }

    public void OnBackendRequestSendMessageSuccess()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        LobbyUserInterface.Instance.ShowLetterDisappearAnimation("");
        cardOptionsMessage = "";
        LobbyUserInterface.Instance.GetPopupCardOptions().ResetCustomMessageToFriend();
        cardOptionsNote = "";
        MarkAsModified();
    }

    private void OnGiftSendResultAcknowledged()
    {
        Account.Instance2.IsPendingCommit = true;
        RefreshTradingCards();
    }

    private void OnSpriteClicked(Sprite sprite)
    {
        if (null != sprite)
        {
            ShowRandomCharPopup(sprite.name);
        }
    }

    private void OnInstantExchange()
    {
        ShowExchangeConfirmationPopup(selectedCardId);
    }

    private void SetStoryHeaderStatus()
    {
        UpdateHeaderStatus(ContentCategory.Story);
    }

    private void PrepareBadgeRefresh()
    {
        BadgeUnlockTracker.Instance.ReloadBadgesSplitByComma();
    }

    private void SetHallOfFameLoading(bool loading)
    {
        if (loading)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
        }
        else
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
        }
    }

    private void SetProfileFocus(bool focus)
    {
        profileWindowActive = focus;
    }

    private void ApplyGradientSprite(Image image)
    {
        SetImageSprite(image, GetThemeWhiteGradientSprite(image));
    }

    private void ApplyGradientToPreview(Image image)
    {
        ReplaceSprite(image, GetThemeWhiteGradientSprite(image));
    }

    /// <summary>
    /// Puts back the sprites that ReplaceSprite swapped for theme art.
    /// </summary>
    private void RestorePublicProfileStructuralColors()
    {
        foreach (KeyValuePair<Image, Sprite> entry in imageSpriteOverrides)
        {
            if (null != entry.Key)
            {
                entry.Key.sprite = entry.Value;
            }
        }
        imageSpriteOverrides.Clear();
    }

    /// <summary>
    /// A theme counts as given up once it was missed more than once in this lobby session.
    /// </summary>
    public bool PublicProfileThemeGaveUp(int themeIndex)
    {
        return cardCountById.ContainsKey(themeIndex) && cardCountById[themeIndex] > 1;
    }

    private void RetryPublicProfileTheme(int themeIndex)
    {
        if (themeIndex < 0 || PublicProfileThemeGaveUp(themeIndex))
        {
            return;
        }
        themeDownloadCoroutine = StartCoroutine(DownloadPublicProfileTheme(themeIndex));
    }

    private void ReadbackProfileThemeFromDB(int themeIndex)
    {
        RetryPublicProfileTheme(themeIndex);
    }

    private void OnTopMatchEntryClick(GameObject item)
    {
        RefreshTopMatchHideStates(item.transform);
    }

    private void OnAssetNameClick(TextJoiner entry)
    {
        ShowAnthologyPopup(entry.FirstNumber.ToString());
    }

    private void OnTopMatchEntryHide(TextJoiner entry)
    {
        viewedProfile.TrackEntryName(entry);
    }

    private void TopMatchTimerHide(GameObject item)
    {
        AddTopMatchItem(item, viewedProfile);
    }

    /// <summary>
    /// Pads the row list with empty layout items up to maxShownItems.
    /// </summary>
    private void AddEmptyItemsToReachTargetCount(Transform parent)
    {
        while (parent.childCount < maxShownItems)
        {
            GameObject empty = new GameObject("empty", typeof(RectTransform));
            empty.transform.SetParent(parent, false);
        }
    }

    public sealed class FadeOutContext
    {
        public GameObject _gameObject;

        public void Deactivate()
        {
            _gameObject.SetActive(false);
        }
    }

    private sealed class BadgeContext
    {
        public ProfileItem2 owner;
        public LobbyStoryData _profile;

        public void OnBadgeSelected()
        {
            expandBadgesByDefault = true;
            owner.RefreshBadges(_profile);
        }
    }

    private sealed class BadgeClickHandler
    {
        public BadgeContext context;
        public Sprite sprite;

        public void OnBadgeClicked()
        {
            context.owner.OnBadgeClick(sprite.name);
        }
    }

    private sealed class BadgeClickState
    {
        public ProfileItem2 owner;
        public Sprite sprite;

        public void OnBadgeClicked()
        {
            owner.OnBadgeClick(sprite.name);
        }
    }

    private sealed class AchievementClickHandler
    {
        public ProfileItem2 owner;
        public ThresholdLookup profileAchievement;

        public void OnAchievementClicked()
        {
            owner.OnAchievementClick(profileAchievement);
        }
    }

    private sealed class AchievementClickState
    {
        public ProfileItem2 owner;
        public string achievementId;

        public void OnAchievementClicked()
        {
            owner.OnAnthologyAchievementClick(achievementId);
        }
    }

    private sealed class AchievementEntry
    {
        public ProfileItem2 dy;
        public string achievementId;

        public void OnAchievementClicked()
        {
            dy.OnAnthologyAchievementClick(achievementId);
        }
    }

    private sealed class ClearFavoritesContext
    {
        public ProfileItem2 owner;
        public GameObject gameObject;

        public void OnRemoveGameObjectRequested()
        {
            owner.ResetPageItems(gameObject);
        }

        public void OnRemoveGameObjectConfirmed()
        {
            owner.ResetPageItems(gameObject);
        }
    }

    private sealed class CutsceneClickHandler
    {
        public ProfileItem2 dg;
        public string uniqueId;
        public Sprite sprite;
        public TextRecord cutscene;

        public bool MatchesUniqueId(TextRecord entry)
        {
            return entry.Title == uniqueId;
        }

        public void OnCutsceneSelected()
        {
            dg.OnCutsceneClick(cutscene);
        }

        public void OnSpriteClicked()
        {
            dg.ViewCutscene(cutscene);
        }
    }

    private sealed class CutsceneMatchContext
    {
        public TextRecord cutscene;

        public bool MatchesCutscene(TextRecord entry)
        {
            return entry.BaseIndex == cutscene.BaseIndex;
        }
    }

    private sealed class FavoriteCharSlot
    {
        public ProfileItem2 owner;
        public Sprite sprite;

        public void OnSpriteClicked()
        {
            owner.OnSpriteClicked(sprite);
        }
    }

    private sealed class FavoriteStorySlot
    {
        public ProfileItem2 owner;
        public Sprite sprite;

        public void OnSpriteClicked()
        {
            owner.OnSpriteClicked(sprite);
        }
    }
}
