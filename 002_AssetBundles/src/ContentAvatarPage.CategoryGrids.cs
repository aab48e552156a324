/*
 * Fills the profile screen's two scrolling grids for either the character or the avatar category:
 * live themed tiles under contentGridAvatarFramesTransform and plain sprite tiles under
 * contentGridAvatarTransform. Each populate method starts from the account's completed chapter ids
 * and, when the profile passes IsIndexValid or a pass-derived flag holds, replaces them with a
 * copy of the full candidate id list. A tile is made only for ids found in both lists that also
 * have a theme. Every call clears the shared allGridItems list before adding new tile transforms,
 * and routes clicks to a fresh AvatarGridContext holding the profile item. The close methods set
 * closeProfileAndOpenWheelOfFortune before invoking the back and close buttons, so any listener
 * reading the flag during those clicks sees the new value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ContentAvatarPage : MonoBehaviour
{
    /// <summary>
    /// Resets the wheel flag first so an earlier wheel request does not carry over, then fires the
    /// back button's listeners before the close button's, the same order every close method here
    /// uses.
    /// </summary>
    public void CloseProfile()
    {
        closeProfileAndOpenWheelOfFortune = false;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }

    public void CloseProfileToWheel()
    {
        closeProfileAndOpenWheelOfFortune = true;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }

    /// <summary>
    /// Worked case: unlocked ids [3,7,9] and completed chapters [7]. With no qualifying profile,
    /// list2 stays [7], and because a single id is enough for the live branch, the live tile of 7
    /// is made when 7 has a theme.
    /// </summary>
    public void PopulateCharacterGrid(LobbyStoryData currentFrameId, ProfileItem2 profileItem)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem;
        // Only the list is cleared, not tiles already under the content transforms. The same list
        // instance goes to every tile and keeps growing as later tiles are added in this call.
        allGridItems.Clear();
        Vector2 viewportMargins = context.profileItem2.CalculateViewportUpDownMargins(avatarScrollView);
        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(false);
        List<int> list = GetGamePassAvatarIds();
        List<int> list2 = Account.Instance2.CompletedChapterIds;
        // flag starts true and becomes false only when an event pass exists with PassType 0.
        PassProductInfo passInfo = EntryRegistry.FindEntryByKeyAlt(PassCategory.eventPass, false);
        bool flag = true;
        if (passInfo != null && passInfo.PassType == 0)
        {
            flag = false;
        }
        // The non-short-circuit | calls IsIndexValid whenever Profile is non-null. When the test
        // holds, list2 becomes a copy of the unlocked ids, so every unlocked id passes the
        // Contains check below.
        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() | flag))
        {
            list2 = new List<int>(list);
        }
        if (list2.Count > 0)
        {
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < list.Count; i++)
            {
                int num = list[i];
                if (list2.Contains(num))
                {
                    // An id with neither a live profile theme nor a character theme asset gets no
                    // tile, even when unlocked and completed.
                    if (AssetLookup.HasLiveProfileTheme(num) || !(null == AssetsManager.Instance2.profileDataAsset.GetCharacterTheme(num)))
                    {
                        GameObject gameObject = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(gameObject.transform);
                        gameObject.GetComponent<ContentGridItem>().SetContentLive(currentFrameId, num, ContentCategory.Char, viewportMargins, allGridItems);
                        gameObject.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
                    }
                }
            }
            // Instantiate appends children at the end, so this moves the more button back after
            // all the new tiles.
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            // Rebuilds the grid first and then its parent, so the parent measures the grid's
            // updated size now rather than at the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(false);
            // In this branch the notification stays hidden, and the thumbnail animation is
            // registered paused.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 1);
        }
        // The sprite grid is filled on every call, whichever live branch ran. These tiles also
        // join allGridItems.
        foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.GetCharacterSprites())
        {
            GameObject gameObject = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(gameObject.transform);
            gameObject.GetComponent<ContentGridItem>().SetContent(currentFrameId, sprite, ContentCategory.Char, viewportMargins, allGridItems);
            gameObject.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        // Runs last, once both grids have their tiles.
        context.profileItem2.UpdateHeaderStatus(ContentCategory.Char);
    }

    /// <summary>
    /// Same flow for the avatar category, but both titles are shown, ids come from
    /// BuildCharacterThemeIds, and tiles use avatar themes and card tiles.
    /// </summary>
    public void PopulateAvatarGrid2(LobbyStoryData currentFrameId, ProfileItem2 profileItem)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem;
        allGridItems.Clear();
        Vector2 viewportMargins = context.profileItem2.CalculateViewportUpDownMargins(avatarScrollView);
        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);
        List<int> list = GetGamePassAvatarIds();
        List<int> list2 = Account.Instance2.CompletedChapterIds;
        PassProductInfo passInfo = EntryRegistry.FindLatestEntryByKey(PassCategory.gamePass, true);
        // flag is false on every path, so list2 is replaced only when the profile is non-null and
        // IsIndexValid returns true.
        bool flag = false;
        if (passInfo != null && passInfo.PassType == 1)
        {
            flag = false;
        }
        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() | flag))
        {
            list2 = new List<int>(list);
        }
        // With no ids at all, the notification is shown and the thumbnail animation is registered
        // deferred.
        if (list2.Count > 0)
        {
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < list.Count; i++)
            {
                int num = list[i];
                if (list2.Contains(num))
                {
                    if (AssetLookup.HasLiveProfileTheme(num) || !(null == AssetsManager.Instance2.profileDataAsset.GetAvatarTheme(num)))
                    {
                        GameObject gameObject = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(gameObject.transform);
                        gameObject.GetComponent<ContentGridItem>().SetContentLive(currentFrameId, num, ContentCategory.Avatar, viewportMargins, allGridItems);
                        gameObject.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
                    }
                }
            }
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(true);
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 1);
        }
        foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.GetAvatarSprites())
        {
            GameObject gameObject = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(gameObject.transform);
            gameObject.GetComponent<ContentGridItem>().SetContent(currentFrameId, sprite, ContentCategory.Avatar, viewportMargins, allGridItems);
            gameObject.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        context.profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    /// <summary>
    /// Same steps and result as CloseProfileToWheel.
    /// </summary>
    public void CloseProfileToWheelFromGrid()
    {
        closeProfileAndOpenWheelOfFortune = true;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }

    /// <summary>
    /// Unregisters the thumbnail's image entries from ThemedFrameAnimator, clears its sprite, and
    /// destroys any ImageFrameAnimation. Unity's Destroy takes effect at the end of the frame, so
    /// the component still exists until then.
    /// </summary>
    private void ResetAvatarThumb3()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
        avatarImageThumb.GetComponent<Image>().sprite = null;
        ImageFrameAnimation component = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (component != null)
        {
            Destroy(component);
        }
    }

    /// <summary>
    /// Same steps as ResetAvatarThumb3.
    /// </summary>
    private void ClearAvatarThumbAnimation()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
        avatarImageThumb.GetComponent<Image>().sprite = null;
        ImageFrameAnimation component = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (component != null)
        {
            Destroy(component);
        }
    }

    /// <summary>
    /// Same steps as ResetAvatarThumb3.
    /// </summary>
    private void ClearAvatarThumbImage()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
        avatarImageThumb.GetComponent<Image>().sprite = null;
        ImageFrameAnimation component = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (component != null)
        {
            Destroy(component);
        }
    }

    /// <summary>
    /// Variant that takes margins from GetViewportVerticalBounds and ids from
    /// CollectLiveAvatarIdsFromStart. Live tiles use frame themes and banner tiles tagged Char,
    /// while the sprite grid uses outlined sprites with the outline rule and the header is updated
    /// for Avatar.
    /// </summary>
    public void RefreshAvatarGrid(LobbyStoryData currentThemeId, ProfileItem2 profileItem)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem;
        allGridItems.Clear();
        Vector2 vector = context.profileItem2.GetViewportVerticalBounds(avatarScrollView);
        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(false);
        List<int> list = CollectLiveAvatarIdsFromStart();
        List<int> list2 = Account.Instance2.CompletedChapterIds;
        PassProductInfo passInfo = EntryRegistry.FindEntryByKeyOrDefault(PassCategory.gamePass, true);
        // flag stays true unless a game pass entry with PassType 1 is found. With no entry at all,
        // any non-null profile gets every live id.
        bool flag = true;
        if (passInfo != null && passInfo.PassType == 1)
        {
            flag = false;
        }
        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() | flag))
        {
            list2 = new List<int>(list);
        }
        if (list2.Count > 0)
        {
            // The notification is hidden while the live grid is filled.
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < list.Count; i++)
            {
                int num = list[i];
                if (list2.Contains(num))
                {
                    if (AssetLookup.HasLiveProfileTheme(num) || !(null == AssetsManager.Instance2.profileDataAsset.GetFrameTheme(num)))
                    {
                        GameObject gameObject = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(gameObject.transform);
                        // The tile receives currentThemeId and vector, the bounds computed above.
                        gameObject.GetComponent<ContentGridItem>().SetContentLive(currentThemeId, num, ContentCategory.Char, vector, allGridItems);
                        gameObject.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
                    }
                }
            }
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(true);
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 1);
        }
        // Outlined sprites fill the lower grid here, in place of the plain avatar sprites the
        // other methods use.
        foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.GetOutlinedAvatarSprites())
        {
            GameObject gameObject = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(gameObject.transform);
            gameObject.GetComponent<ContentGridItem>().SetContent(currentThemeId, sprite, ContentCategory.Avatar, vector, allGridItems);
            gameObject.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        context.profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    /// <summary>
    /// Same steps and result as CloseProfileToWheel.
    /// </summary>
    public void CloseProfileToWheelFromAvatars()
    {
        closeProfileAndOpenWheelOfFortune = true;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }
}
