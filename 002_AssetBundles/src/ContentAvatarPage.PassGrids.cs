/*
 * Builds the profile page's avatar and character grids and closes the profile. Each Show method
 * clears the shared allGridItems list and fills the live-frame grid with tiles for ids that pass
 * an unlock check. It then adds one tile per default or free sprite to a second grid and sets the
 * header for a category. Every tile gets the same allGridItems list and viewport margins, and its
 * button calls into one fresh AvatarGridContext that holds the ProfileItem2 passed in. The id
 * builders merge theme ids from two asset sources, sort them and drop ids above a lobby cap or in
 * a hidden list. The close methods set closeProfileAndOpenWheelOfFortune and only then click back
 * and close, so those clicks see the new value.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ContentAvatarPage : MonoBehaviour
{
    /// <summary>
    /// Fills the live grid with unlocked live avatar tiles and the default grid with default avatar
    /// sprites, then sets the header to the Avatar category.
    /// </summary>
    public void ShowGamePassAvatars(LobbyStoryData saveGameData, ProfileItem2 profileItem2)
    {
        // One context serves every tile built in this call, so any tile click reaches the
        // profileItem2 given here.
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        // Tiles receive this list itself rather than a snapshot, so tiles made early also see
        // tiles added after them; when the method ends it holds every tile of both grids, live
        // tiles first.
        allGridItems.Clear();
        Vector2 viewportUpDownMargins = profileItem2.GetViewportVerticalBounds(avatarScrollView);
        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(true);
        List<int> countryBorderList = GetGamePassAvatarIds();
        // By default an id counts as unlocked only if it appears among the completed chapter ids.
        List<int> unlockedCountryBorderList = Account.Instance2.CompletedChapterIds;
        PassProductInfo dataPass = EntryRegistry.FindEntryByKeyFlagged(PassCategory.gamePass, true);
        // flag starts true and turns false only when an active game pass entry exists with
        // PassType 0. With no entry at all, dataPass is null and flag stays true.
        bool flag = true;
        if ((dataPass != null) && (dataPass.PassType == 0))
        {
            flag = false;
        }
        // With a non-null Profile and either a valid selection or flag set, every candidate counts
        // as unlocked. A null Profile always keeps the chapter-id rule. The candidates are copied
        // into a new list, so CompletedChapterIds is never reassigned here.
        if ((Account.Instance2.Profile != null) && (Account.Instance2.Profile.IsSelectionValid() || flag))
        {
            unlockedCountryBorderList = new List<int>(countryBorderList);
        }
        // The test is on the unlocked list, not on the candidates, so the live grid is shown even
        // when no candidate turns out to be unlocked.
        if (unlockedCountryBorderList.Count > 0)
        {
            liveAvatarsNotification.SetActive(true);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < countryBorderList.Count; i++)
            {
                int num = countryBorderList[i];
                // An id becomes a tile only if it is unlocked and has a live profile theme or a
                // live avatar frame asset; an unlocked id with neither is skipped.
                if (unlockedCountryBorderList.Contains(num) && (AssetLookup.HasLiveProfileTheme(num) || (null != AssetsManager.Instance2.profileDataAsset.GetLiveAvatarFrame(num))))
                {
                    GameObject obj = Instantiate(gridItem, contentGridAvatarFramesTransform);
                    allGridItems.Add(obj.transform);
                    obj.GetComponent<ContentGridItem>().SetContentLive(saveGameData, num, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
                    obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
                }
            }
            // Instantiate appends each tile as the last child, so the more button is moved back
            // behind the new tiles.
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            // The grid is rebuilt before its parent, so the parent measures the grid's new size in
            // the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(false);
            // With nothing unlocked, the notification stays hidden and the thumbnail is registered
            // with the themed frame animator instead.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }
        //default avatars
        foreach (Sprite avatarSprite in AssetsManager.Instance2.profileDataAsset.GetDefaultAvatarSprites())
        {
            GameObject obj = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(obj.transform);
            obj.GetComponent<ContentGridItem>().SetContent(saveGameData, avatarSprite, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
            obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        // Runs only after both grids are filled and laid out.
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    public void CloseProfileToWheel2()
    {
        closeProfileAndOpenWheelOfFortune = true;

        backAvartarButton.onClick.Invoke();

        closeProfileButton.onClick.Invoke();
    }

    /// <summary>
    /// Builds the character version for the event pass. Both section titles are hidden, live tiles
    /// use the live character frame check, and default character sprites fill the second grid.
    /// </summary>
    public void ShowEventCharacters(LobbyStoryData saveGameData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();
        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);
        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(false);
        List<int> countryBorderList = GetEventAvatarIds();
        List<int> unlockedCountryBorderList = Account.Instance2.CompletedChapterIds;
        PassProductInfo dataPass = EntryRegistry.FindEntryByKeyAndFlag(PassCategory.eventPass, true);
        // Here flag starts false and turns true only when an active event pass entry has PassType
        // 0, the reverse of the game pass avatar rule.
        bool flag = false;
        if ((dataPass != null) && (dataPass.PassType == 0))
        {
            flag = true;
        }
        // Unlock is widened to every candidate when Profile exists and either its index is valid
        // or flag is set.
        if ((Account.Instance2.Profile != null) && (Account.Instance2.Profile.IsIndexValid() || flag))
        {
            unlockedCountryBorderList = new List<int>(countryBorderList);
        }
        if (unlockedCountryBorderList.Count > 0)
        {
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < countryBorderList.Count; i++)
            {
                int num = countryBorderList[i];
                // A tile needs both an unlock and either a live profile theme or a live character
                // frame for the id.
                if (unlockedCountryBorderList.Contains(num) && (AssetLookup.HasLiveProfileTheme(num) || (null != AssetsManager.Instance2.profileDataAsset.GetLiveCharacterFrame(num))))
                {
                    GameObject obj = Instantiate(gridItem, contentGridAvatarFramesTransform);
                    allGridItems.Add(obj.transform);
                    obj.GetComponent<ContentGridItem>().SetContentLive(saveGameData, num, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                    obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
                }
            }
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(false);
            // This branch uses the replacing registration variant for the thumbnail, with the same
            // argument 0.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }
        foreach (Sprite avatarSprite in AssetsManager.Instance2.profileDataAsset.GetDefaultCharacterSprites())
        {
            GameObject obj = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(obj.transform);
            obj.GetComponent<ContentGridItem>().SetContent(saveGameData, avatarSprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Char);
    }

    /// <summary>
    /// Builds game pass character tiles from the character theme ids. Both titles are shown, and
    /// live tiles are set up with a scene preview rather than an image preview.
    /// </summary>
    public void ShowGamePassCharacters(LobbyStoryData saveGameData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();
        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);
        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);
        // Candidates come from the character theme id builder, unlike the avatar methods.
        List<int> countryBorderList = GetGamePassAvatarIds();
        List<int> unlockedCountryBorderList = Account.Instance2.CompletedChapterIds;
        PassProductInfo dataPass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        bool flag = false;
        if ((dataPass != null) && (dataPass.PassType == 1))
        {
            flag = false;
        }
        if ((Account.Instance2.Profile != null) && (Account.Instance2.Profile.IsIndexValid() || flag))
        {
            unlockedCountryBorderList = new List<int>(countryBorderList);
        }
        // Needs at least one unlocked id. Example: with no unlocked id, Count is 0, so
        // the else branch runs, shows the notification and builds no live tiles.
        if (unlockedCountryBorderList.Count > 0)
        {
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < countryBorderList.Count; i++)
            {
                int num = countryBorderList[i];
                // A tile needs an unlock and either a live profile theme or a live theme frame for
                // the id.
                if (unlockedCountryBorderList.Contains(num) && (AssetLookup.HasLiveProfileTheme(num) || (null != AssetsManager.Instance2.profileDataAsset.GetLiveThemeFrame(num))))
                {
                    GameObject obj = Instantiate(gridItem, contentGridAvatarFramesTransform);
                    allGridItems.Add(obj.transform);
                    obj.GetComponent<ContentGridItem>().SetContentLive(saveGameData, num, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                    obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
                }
            }
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(true);
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }

        // The second grid is filled from the default avatar sprites, each tile tagged as a
        // character.
        foreach (Sprite avatarSprite in AssetsManager.Instance2.profileDataAsset.GetDefaultAvatarSprites())
        {
            GameObject obj = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(obj.transform);
            obj.GetComponent<ContentGridItem>().SetContent(saveGameData, avatarSprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    /// <summary>
    /// Collects game pass theme ids, adds indexes from the live profile themes, sorts them and
    /// removes capped or hidden ids. Any exception is logged, and the list built up to that point
    /// is returned.
    /// </summary>
    private List<int> GetGamePassAvatarIds()
    {
        List<int> result = new List<int>();
        try
        {
            // Starts from the secondary asset's game pass ids when that asset exists and has any;
            // otherwise it starts from an empty list.
            if ((null != AssetsManager.Instance2.profileDataAsset6) && AssetsManager.Instance2.profileDataAsset6.HasGamePassThemes())
            {
                result = AssetsManager.Instance2.profileDataAsset6.GetGamePassThemeIds();
            }
            List<AssetLiveProfileTheme> source = AssetsManager.Instance2.profileDataAsset.GetLiveProfileThemes();
            for (int i = 0; i < source.Count; i++)
            {
                // Null entries and indexes already present are skipped, so each id appears once.
                if ((null != source[i]) && !result.Contains(source[i].index))
                {
                    result.Add(source[i].index);
                }
            }
            result.Sort();
            // -1 turns the cap check off. It stays -1, with an empty hidden list, when
            // lobbyDataAsset is null.
            int value = -1;
            List<int> src = new List<int>();
            if (null != AssetsManager.Instance2.lobbyDataAsset)
            {
                value = AssetsManager.Instance2.lobbyDataAsset.maxLiveProfileThemeId;
                src = AssetsManager.Instance2.lobbyDataAsset.GetHiddenLiveThemeIds();
            }
            bool flag = true;
            // Walks backwards so RemoveAt never shifts an index that is still to be visited.
            // Example: sorted [2, 4, 8, 11] with cap 8 drops 11 and leaves [2, 4, 8]. Sorting
            // first puts every id above the cap at the end.
            for (int j = result.Count - 1; j >= 0; j--)
            {
                // An id above the cap is removed before the hidden check, so a capped id is never
                // looked up in the hidden list.
                if ((value >= 0) && (result[j] > value))
                {
                    result.RemoveAt(j);
                }
                else if (flag && src.Contains(result[j]))
                {
                    result.RemoveAt(j);
                }
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogExceptionWithPrefix(exception);
        }
        return result;
    }

    /// <summary>
    /// Removes the thumbnail's entries from the themed frame animator by scan, clears its sprite
    /// and destroys any frame animation component.
    /// </summary>
    private void ClearAvatarThumb()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
        avatarImageThumb.GetComponent<Image>().sprite = null;
        ImageFrameAnimation component = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (component != null)
        {
            // Unity's Destroy runs at the end of the frame, so the component still exists for the
            // rest of this frame.
            Destroy(component);
        }
    }

    /// <summary>
    /// Same reset as ClearAvatarThumb, but the animator entries are removed by index instead of by
    /// scan.
    /// </summary>
    private void ResetAvatarThumb()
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
    /// Builds character tiles for the free game pass path. It checks the selection instead of the
    /// index and sets the header to the Char category.
    /// </summary>
    public void ShowFreeCharacters(LobbyStoryData saveGameData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();
        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);
        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);
        List<int> countryBorderList = GetGamePassAvatarIds();
        List<int> unlockedCountryBorderList = Account.Instance2.CompletedChapterIds;
        // Looks up the game pass entry with false as the flag; a PassType 0 entry turns flag on
        // and unlocks all candidates.
        PassProductInfo dataPass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, false);
        bool flag = false;
        if ((dataPass != null) && (dataPass.PassType == 0))
        {
            flag = true;
        }
        if ((Account.Instance2.Profile != null) && (Account.Instance2.Profile.IsSelectionValid() || flag))
        {
            unlockedCountryBorderList = new List<int>(countryBorderList);
        }
        // As in the game pass character view, one unlocked id is enough to show the live grid.
        if (unlockedCountryBorderList.Count > 0)
        {
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < countryBorderList.Count; i++)
            {
                int num = countryBorderList[i];
                if (unlockedCountryBorderList.Contains(num) && (AssetLookup.HasLiveProfileTheme(num) || (null != AssetsManager.Instance2.profileDataAsset.GetLiveAvatarFrame(num))))
                {
                    GameObject obj = Instantiate(gridItem, contentGridAvatarFramesTransform);
                    allGridItems.Add(obj.transform);
                    // Live tiles here use the outline style of setup.
                    obj.GetComponent<ContentGridItem>().SetContentLive(saveGameData, num, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                    obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
                }
            }
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(false);
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }

        foreach (Sprite avatarSprite in AssetsManager.Instance2.profileDataAsset.GetDefaultCharacterSprites())
        {
            GameObject obj = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(obj.transform);
            // Default character sprites are added with the Avatar category and the card rule.
            obj.GetComponent<ContentGridItem>().SetContent(saveGameData, avatarSprite, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
            obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Char);
    }

    /// <summary>
    /// Closes the profile with the wheel flag cleared, so closing does not lead to the reward
    /// wheel.
    /// </summary>
    public void CancelWheelClose()
    {
        closeProfileAndOpenWheelOfFortune = false;

        backAvartarButton.onClick.Invoke();

        closeProfileButton.onClick.Invoke();
    }

    /// <summary>
    /// Event pass avatar view, filled from the same lobby-limited live avatar ids as the event
    /// character view. The notification is shown only when nothing is unlocked, and free avatar
    /// sprites fill the second grid.
    /// </summary>
    public void ShowEventAvatars(LobbyStoryData saveGameData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();
        Vector2 viewportUpDownMargins = profileItem2.GetViewportVerticalBounds(avatarScrollView);
        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);
        List<int> countryBorderList = GetEventAvatarIds();
        List<int> unlockedCountryBorderList = Account.Instance2.CompletedChapterIds;
        PassProductInfo dataPass = EntryRegistry.FindEntryByKeyFlagged(PassCategory.eventPass, false);
        // flag starts true and turns false only when an active event pass entry has PassType 0.
        bool flag = true;
        if ((dataPass != null) && (dataPass.PassType == 0))
        {
            flag = false;
        }
        if ((Account.Instance2.Profile != null) && (Account.Instance2.Profile.IsIndexValid() || flag))
        {
            unlockedCountryBorderList = new List<int>(countryBorderList);
        }
        if (unlockedCountryBorderList.Count > 0)
        {
            // The live grid and the notification are exclusive here: the grid path hides the
            // notification, and the else path shows it.
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < countryBorderList.Count; i++)
            {
                int num = countryBorderList[i];
                if (unlockedCountryBorderList.Contains(num) && (AssetLookup.HasLiveProfileTheme(num) || (null != AssetsManager.Instance2.profileDataAsset.GetLiveThemeFrame(num))))
                {
                    GameObject obj = Instantiate(gridItem, contentGridAvatarFramesTransform);
                    allGridItems.Add(obj.transform);
                    obj.GetComponent<ContentGridItem>().SetContentLive(saveGameData, num, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                    obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnLiveAvatarClicked);
                }
            }
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(true);
            // The deferred registration is used with argument 1, unlike the other views, which
            // pass 0.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 1);
        }

        // Free avatar sprites fill the second grid, not the default set.
        foreach (Sprite avatarSprite in AssetsManager.Instance2.profileDataAsset.GetFreeAvatarSprites())
        {
            GameObject obj = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(obj.transform);
            obj.GetComponent<ContentGridItem>().SetContent(saveGameData, avatarSprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            obj.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.OnAvatarClicked);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    /// <summary>
    /// Event version of the id builder. It merges the secondary asset's event theme ids with the
    /// event profile theme indexes, sorts them, then applies the lobby cap.
    /// </summary>
    private List<int> GetEventAvatarIds()
    {
        List<int> result = new List<int>();
        try
        {
            if ((null != AssetsManager.Instance2.profileDataAsset6) && AssetsManager.Instance2.profileDataAsset6.HasEventThemes())
            {
                result = AssetsManager.Instance2.profileDataAsset6.GetEventThemeIds();
            }
            List<AssetLiveProfileTheme> source = AssetsManager.Instance2.profileDataAsset.GetEventProfileThemes();
            // Reading starts at index 0, so every event profile theme can add its index
            // here.
            for (int i = 0; i < source.Count; i++)
            {
                if ((null != source[i]) && !result.Contains(source[i].index))
                {
                    result.Add(source[i].index);
                }
            }
            result.Sort();
            int value = -1;
            List<int> src = new List<int>();
            if (null != AssetsManager.Instance2.lobbyDataAsset)
            {
                value = AssetsManager.Instance2.lobbyDataAsset.maxLiveProfileThemeId;
                src = AssetsManager.Instance2.lobbyDataAsset.GetHiddenEventThemeIds();
            }
            // With flag false the hidden-list branch never runs, so only the cap can remove ids.
            bool flag = false;
            for (int j = result.Count - 1; j >= 0; j--)
            {
                // The cap applies only when it is at least 1; a cap of 0 or -1 keeps every id.
                if ((value >= 1) && (result[j] > value))
                {
                    result.RemoveAt(j);
                }
                else if (flag && src.Contains(result[j]))
                {
                    result.RemoveAt(j);
                }
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
        return result;
    }

    /// <summary>
    /// Sets the wheel flag and then triggers back and close, in the same order as the other close
    /// methods.
    /// </summary>
    public void CloseProfileAndOpenWheel()
    {
        closeProfileAndOpenWheelOfFortune = true;

        backAvartarButton.onClick.Invoke();

        closeProfileButton.onClick.Invoke();
    }

    /// <summary>
    /// Clears the wheel flag before the two clicks, so handlers reading it close the profile
    /// without opening the wheel.
    /// </summary>
    public void CloseProfileWithoutWheel()
    {
        closeProfileAndOpenWheelOfFortune = false;

        backAvartarButton.onClick.Invoke();

        closeProfileButton.onClick.Invoke();
    }
}
