/*
 * Builds the profile screen's avatar and character pickers. Each Show method empties the shared
 * allGridItems list and decides which live ids are available. It then creates one tile per
 * qualifying id under the frames grid and one tile per standard sprite under the plain grid, and
 * wires every tile's button to listeners on one fresh AvatarGridContext. An id gets a tile only
 * when it is in the available list and has a live theme or frame data. The available list is the
 * account's completed chapter ids unless the profile check or the pass flag widens it to every
 * collected id. The close methods set closeProfileAndOpenWheelOfFortune before firing the back and
 * close buttons, and the reset methods clear the thumbnail's animation state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class ContentAvatarPage : MonoBehaviour
{
    /// <summary>
    /// Event avatar view. Candidate ids come from GetLiveAvatarIdsWithOwnedFilter, the pass comes
    /// from FindLatestEntryByKey, the profile test is IsIndexValid, and one available id is enough
    /// to fill the frames grid. Its loop starts at index 0. Plain tiles come from GetAllSprites
    /// with the avatar rule, so this grid is filled whatever the availability result.
    /// </summary>
    public void ShowEventAvatarGrid(LobbyStoryData lobbyStoryData, ProfileItem2 profileItem2)
    {
        // A new context on every call means the buttons created here report to this profileItem2,
        // while tiles wired by an earlier call keep the context they were given then.
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        // Clear only empties the shared list. The same list instance is passed to every tile as it
        // is built, so each tile holds a reference that keeps growing until this method returns.
        allGridItems.Clear();

        // Margins are computed once and handed to every tile, frames and plain alike.
        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);
        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(true);

        List<int> allAvatars = GetEventAvatarIds();
        // This is the account's own list, not a copy. It is only read through Contains below,
        // unless it is replaced by the widened copy.
        List<int> availableAvatars = Account.Instance2.CompletedChapterIds;

        PassProductInfo dataRowEvent = EntryRegistry.FindLatestEntryByKey(PassCategory.eventPass, false);

        // okay starts true, and a found type-1 pass assigns true again, so the pass lookup does
        // not change the outcome here.
        bool okay = true;
        if (dataRowEvent != null)
        {
            if (dataRowEvent.PassType == 1)
            {
                okay = true;
            }
        }

        // The single | evaluates IsIndexValid even when okay is already true. When the whole
        // condition holds, the available list becomes a copy of allAvatars, so every candidate
        // passes the Contains test. A null Profile keeps the completed chapter ids.
        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() | okay))
        {
            availableAvatars = new List<int>(allAvatars);
        }

        // With threshold 0, a single available id is enough to take this branch. For example,
        // completed ids [7] and candidates [3,7,9] build one tile for 7.
        if (availableAvatars.Count > 0)
        {
            // In this method the notification is switched off and the frames grid object is
            // switched on before tiles are created under that grid.
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < allAvatars.Count; i++)
            {
                int avatarId = allAvatars[i];
                // Contains is a linear scan of the available list per candidate, so the cost grows
                // with both list sizes.
                if (availableAvatars.Contains(avatarId))
                {
                    // Second filter: the id also needs a live profile theme or avatar-frame info
                    // data. Ids with neither are skipped without a tile.
                    if (AssetLookup.HasLiveProfileTheme(avatarId) || AssetsManager.Instance2.profileDataAsset.GetInfoDataForAvatarFrame(avatarId) != null)
                    {
                        GameObject newGridItem = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(newGridItem.transform);
                        newGridItem.GetComponent<ContentGridItem>().SetContentLive(lobbyStoryData, avatarId, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
                        // The delegate is created for the first tile and reused, so every button
                        // added here shares one listener instance bound to this context.
                        if (context.LiveAvatarClickListener == null)
                        {
                            context.LiveAvatarClickListener = context.OnLiveAvatarClicked;
                        }
                        newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.LiveAvatarClickListener);
                    }
                }
            }

            // Instantiate with a parent appends each tile as the last child. Moving the button to
            // the end afterwards keeps it behind the new tiles if it shares their parent.
            moreLiveAvatarsButton.transform.SetAsLastSibling();

            //force reseting layout is needed to quicker enable/disable content controller
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            // The child grid is rebuilt before its parent so the parent's layout reads the grid's
            // new size.
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            // No available ids: no live tiles are created and the notification is shown instead.
            liveAvatarsNotification.SetActive(true);

            // Registers the thumbnail with the animator at index 0 through the replacing variant.
            // Each Show method uses its own ThemedFrameAnimator variant and index here.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }

        foreach (var sprite in AssetsManager.Instance2.profileDataAsset.GetAllSprites())
        {
            GameObject newGridItem = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(newGridItem.transform);
            // Plain tiles take the sprite directly rather than an id, with ContentCategory.Avatar.
            newGridItem.GetComponent<ContentGridItem>().SetContent(lobbyStoryData, sprite, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
            if (context.AvatarClickListener == null)
            {
                context.AvatarClickListener = context.OnAvatarClicked;
            }
            newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.AvatarClickListener);
        }

        //force reseting layout is needed to quicker enable/disable content controller
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        // The header status is updated only after both grids are built and laid out.
        profileItem2.UpdateHeaderStatus(ContentCategory.Char);
    }

    /// <summary>
    /// Event character view. Candidate ids come from CollectLiveAvatarIdsSkipFirst, the pass comes
    /// from FindActiveEntryByKey, and the profile test is IsSelectionValid. It needs more than one
    /// available id, loops from index 0, builds frame-style Char tiles, and fills the plain grid
    /// from GetAllSprites with the inverted rule.
    /// </summary>
    public void ShowEventCharacterGrid(LobbyStoryData lobbyStoryData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();

        Vector2 viewportUpDownMargins = profileItem2.GetViewportVerticalBounds(avatarScrollView);

        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(true);

        List<int> allCharacters = GetEventAvatarIds();
        List<int> availableCharacters = Account.Instance2.CompletedChapterIds;

        PassProductInfo dataRowEvent = EntryRegistry.FindActiveEntryByKey(PassCategory.eventPass, true);
        // okay starts false, and a type-1 pass assigns false again, so widening here depends on
        // IsSelectionValid alone.
        bool okay = false;
        if (dataRowEvent != null)
        {
            if (dataRowEvent.PassType == 1)
            {
                okay = false;
            }
        }

        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsSelectionValid() | okay))
        {
            availableCharacters = new List<int>(allCharacters);
        }

        // With threshold 1, a single available id falls to the else branch. For example, completed
        // ids [4] give no live tiles unless the list was widened.
        if (availableCharacters.Count > 1)
        {
            // Both the notification and the frames grid are switched on in this branch.
            liveAvatarsNotification.SetActive(true);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < allCharacters.Count; i++)
            {
                int avatarId = allCharacters[i];
                if (availableCharacters.Contains(avatarId))
                {
                    if (AssetLookup.HasLiveProfileTheme(avatarId) || AssetsManager.Instance2.profileDataAsset.GetInfoDataForAvatarFrame(avatarId) != null)
                    {
                        GameObject newGridItem = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(newGridItem.transform);
                        // Tiles built here use the frames initialiser and ContentCategory.Char.
                        newGridItem.GetComponent<ContentGridItem>().SetContentLive(lobbyStoryData, avatarId, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                        if (context.LiveAvatarClickListener == null)
                        {
                            context.LiveAvatarClickListener = context.OnLiveAvatarClicked;
                        }
                        newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.LiveAvatarClickListener);
                    }
                }
            }

            moreLiveAvatarsButton.transform.SetAsLastSibling();

            //force reseting layout is needed to quicker enable/disable content controller
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(true);

            // Registers the thumbnail at index 0 with the plain CreateAndRegister variant.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }

        foreach (var sprite in AssetsManager.Instance2.profileDataAsset.GetAllSprites())
        {
            GameObject newGridItem = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(newGridItem.transform);
            // Plain tiles use the inverted sprite rule with ContentCategory.Char.
            newGridItem.GetComponent<ContentGridItem>().SetContent(lobbyStoryData, sprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            if (context.AvatarClickListener == null)
            {
                context.AvatarClickListener = context.OnAvatarClicked;
            }
            newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.AvatarClickListener);
        }

        //force reseting layout is needed to quicker enable/disable content controller
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Char);
    }

    /// <summary>
    /// Clears the thumbnail's animation state. It drops the thumbnail's entries from
    /// ThemedFrameAnimator, blanks the Image sprite, and destroys any ImageFrameAnimation on it.
    /// This requires an Image component on avatarImageThumb, since the sprite is set through
    /// GetComponent&lt;Image&gt;() without a null check.
    /// </summary>
    private void ResetAvatarThumbFirst()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);

        avatarImageThumb.GetComponent<Image>().sprite = null;

        ImageFrameAnimation imageFrameAnimation = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (imageFrameAnimation != null)
        {
            // Unity's Destroy takes effect at the end of the frame, so the component can still be
            // found by GetComponent for the rest of this frame.
            Destroy(imageFrameAnimation);
        }
    }

    /// <summary>
    /// Same steps as ResetAvatarThumbFirst, but entries are removed through
    /// RemoveImageEntriesIndex.
    /// </summary>
    private void ResetAvatarThumbSecond()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
        avatarImageThumb.GetComponent<Image>().sprite = null;

        ImageFrameAnimation imageFrameAnimation = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (imageFrameAnimation != null)
        {
            Destroy(imageFrameAnimation);
        }
    }

    /// <summary>
    /// The flag is cleared before the buttons fire, because Invoke runs their listeners
    /// synchronously and any listener that reads the flag sees false. The back button always fires
    /// before the close button.
    /// </summary>
    public void CloseProfileWithoutWheel2()
    {
        closeProfileAndOpenWheelOfFortune = false;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }

    /// <summary>
    /// Same steps and order as CloseProfileWithoutWheel2.
    /// </summary>
    public void CloseProfileWithoutWheelAlt()
    {
        closeProfileAndOpenWheelOfFortune = false;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }

    /// <summary>
    /// Game-pass avatar view. Candidate ids come from CollectEventCharacterIds, the pass comes from
    /// FindEntryByKeyAlt, and the profile test is IsSelectionValid. Its loop starts at index 1.
    /// Live tiles use character-frame data and ContentCategory.Char, and plain tiles come from
    /// GetAllCharacterSprites with the default rule.
    /// </summary>
    public void ShowGameLiveAvatarGrid(LobbyStoryData lobbyStoryData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();

        Vector2 viewportUpDownMargins = profileItem2.GetViewportVerticalBounds(avatarScrollView);

        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(true);

        List<int> allAvatars = GetEventAvatarIds();
        List<int> availableAvatars = Account.Instance2.CompletedChapterIds;

        PassProductInfo dataRowEvent = EntryRegistry.FindEntryByKeyAlt(PassCategory.gamePass, false);
        // okay starts true, and a type-0 pass assigns true again, so the pass lookup does not
        // change the outcome here.
        bool okay = true;
        if (dataRowEvent != null)
        {
            if (dataRowEvent.PassType == 0)
            {
                okay = true;
            }
        }

        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsSelectionValid() | okay))
        {
            availableAvatars = new List<int>(allAvatars);
        }

        // The threshold is 0 but the loop starts at 1. A widened list [5,8] yields only tile 8,
        // and a list holding just [5] shows the frames grid with no tiles.
        if (availableAvatars.Count > 0)
        {
            liveAvatarsNotification.SetActive(true);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            // Index 0 of the candidate list never gets a tile in this method.
            for (int i = 1; i < allAvatars.Count; i++)
            {
                int avatarId = allAvatars[i];
                if (availableAvatars.Contains(avatarId))
                {
                    // Eligibility here checks GetInfoDataForCharacterFrame rather than
                    // avatar-frame data.
                    if (AssetLookup.HasLiveProfileTheme(avatarId) || AssetsManager.Instance2.profileDataAsset.GetInfoDataForCharacterFrame(avatarId) != null)
                    {
                        GameObject newGridItem = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(newGridItem.transform);
                        newGridItem.GetComponent<ContentGridItem>().SetContentLive(lobbyStoryData, avatarId, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                        if (context.LiveAvatarClickListener == null)
                        {
                            context.LiveAvatarClickListener = context.OnLiveAvatarClicked;
                        }
                        newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.LiveAvatarClickListener);
                    }
                }
            }

            moreLiveAvatarsButton.transform.SetAsLastSibling();

            //force reseting layout is needed to quicker enable/disable content controller
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(true);

            // Registers the thumbnail at index 0 through the deferred variant.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }

        // Plain tiles come from the character sprite set, not the avatar sprites.
        foreach (var sprite in AssetsManager.Instance2.profileDataAsset.GetAllCharacterSprites())
        {
            GameObject newGridItem = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(newGridItem.transform);
            newGridItem.GetComponent<ContentGridItem>().SetContent(lobbyStoryData, sprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            if (context.AvatarClickListener == null)
            {
                context.AvatarClickListener = context.OnAvatarClicked;
            }
            newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.AvatarClickListener);
        }

        //force reseting layout is needed to quicker enable/disable content controller
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    /// <summary>
    /// Game-pass character view. Candidate ids come from BuildLiveThemeIds and the pass comes from
    /// FindEntryByKeyOrAlt. Both titles are shown. Live tiles use live-frame data through
    /// SetContentLive with ContentCategory.Avatar, the loop starts at index 1, and character
    /// sprites fill the plain grid through SetContent.
    /// </summary>
    public void ShowGameLiveCharacterGrid(LobbyStoryData lobbyStoryData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();

        Vector2 viewportUpDownMargins = profileItem2.GetViewportVerticalBounds(avatarScrollView);

        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);

        List<int> allAvatars = GetAvailableLiveProfileThemeIds();
        List<int> availableAvatars = Account.Instance2.CompletedChapterIds;

        PassProductInfo dataRowEvent = EntryRegistry.FindEntryByKeyOrAlt(PassCategory.gamePass, true);
        // okay is true unless a type-0 pass is found. In that case, a pass of type 0 with
        // IsSelectionValid false keeps the completed chapter ids unwidened.
        bool okay = true;
        if (dataRowEvent != null)
        {
            if (dataRowEvent.PassType == 0)
            {
                okay = false;
            }
        }

        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsSelectionValid() | okay))
        {
            availableAvatars = new List<int>(allAvatars);
        }

        if (availableAvatars.Count > 0)
        {
            liveAvatarsNotification.SetActive(true);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 1; i < allAvatars.Count; i++)
            {
                int avatarId = allAvatars[i];
                if (availableAvatars.Contains(avatarId))
                {
                    // Eligibility here checks GetInfoDataForLiveFrame.
                    if (AssetLookup.HasLiveProfileTheme(avatarId) || AssetsManager.Instance2.profileDataAsset.GetInfoDataForLiveFrame(avatarId) != null)
                    {
                        GameObject newGridItem = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(newGridItem.transform);
                        newGridItem.GetComponent<ContentGridItem>().SetContentLive(lobbyStoryData, avatarId, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
                        if (context.LiveAvatarClickListener == null)
                        {
                            context.LiveAvatarClickListener = context.OnLiveAvatarClicked;
                        }
                        newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.LiveAvatarClickListener);
                    }
                }
            }

            moreLiveAvatarsButton.transform.SetAsLastSibling();

            //force reseting layout is needed to quicker enable/disable content controller
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            // The notification is hidden in this method's empty branch, and the thumbnail
            // animation is started at index 1.
            liveAvatarsNotification.SetActive(false);

            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 1);
        }

        foreach (var sprite in AssetsManager.Instance2.profileDataAsset.GetAllCharacterSprites())
        {
            GameObject newGridItem = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(newGridItem.transform);
            // Plain tiles use SetContent with ContentCategory.Char.
            newGridItem.GetComponent<ContentGridItem>().SetContent(lobbyStoryData, sprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            if (context.AvatarClickListener == null)
            {
                context.AvatarClickListener = context.OnAvatarClicked;
            }
            newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.AvatarClickListener);
        }

        //force reseting layout is needed to quicker enable/disable content controller
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Char);
    }

    /// <summary>
    /// Same steps as ResetAvatarThumbFirst, including the deferred Destroy.
    /// </summary>
    private void ResetAvatarThumbThird()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
        avatarImageThumb.GetComponent<Image>().sprite = null;

        ImageFrameAnimation imageFrameAnimation = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (imageFrameAnimation != null)
        {
            Destroy(imageFrameAnimation);
        }
    }

    /// <summary>
    /// Game default avatar view. Candidate ids come from CollectCharacterIds, the pass comes from
    /// FindEntryByKeyAndFlag, and the profile test is IsIndexValid. It needs more than one
    /// available id and loops from index 1. Tiles are outline-style with ContentCategory.Avatar,
    /// and GetAllSprites fills the plain grid through ApplySpriteWithDefaults.
    /// </summary>
    public void ShowGameDefaultAvatarGrid(LobbyStoryData lobbyStoryData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();

        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);

        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);

        List<int> allCharacters = CollectLiveAvatarIdsFromStart();
        List<int> availableCharacters = Account.Instance2.CompletedChapterIds;

        PassProductInfo dataRowEvent = EntryRegistry.FindEntryByKeyAndFlag(PassCategory.gamePass, false);
        // okay is true unless a type-1 pass is found. A type-1 pass leaves the widening to
        // IsIndexValid alone.
        bool okay = true;
        if (dataRowEvent != null)
        {
            if (dataRowEvent.PassType == 1)
            {
                okay = false;
            }
        }

        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() | okay))
        {
            availableCharacters = new List<int>(allCharacters);
        }

        // Because the threshold is above 1 and the loop skips index 0, two available ids produce
        // at most one tile, and only when the second one passes both filters.
        if (availableCharacters.Count > 1)
        {
            liveAvatarsNotification.SetActive(true);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 1; i < allCharacters.Count; i++)
            {
                int avatarId = allCharacters[i];
                if (availableCharacters.Contains(avatarId))
                {
                    // Eligibility here checks GetInfoDataForAvatarFrameAlt.
                    if (AssetLookup.HasLiveProfileTheme(avatarId) || AssetsManager.Instance2.profileDataAsset.GetInfoDataForAvatarFrameAlt(avatarId) != null)
                    {
                        GameObject newGridItem = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(newGridItem.transform);
                        newGridItem.GetComponent<ContentGridItem>().SetContentLive(lobbyStoryData, avatarId, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
                        if (context.LiveAvatarClickListener == null)
                        {
                            context.LiveAvatarClickListener = context.OnLiveAvatarClicked;
                        }
                        newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.LiveAvatarClickListener);
                    }
                }
            }

            moreLiveAvatarsButton.transform.SetAsLastSibling();

            //force reseting layout is needed to quicker enable/disable content controller
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(false);

            // Registers the thumbnail at index 0 through the paused variant and hides the
            // notification.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }

        foreach (var sprite in AssetsManager.Instance2.profileDataAsset.GetAllSprites())
        {
            GameObject newGridItem = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(newGridItem.transform);
            // Plain tiles use ApplySpriteWithDefaults with ContentCategory.Char.
            newGridItem.GetComponent<ContentGridItem>().SetContent(lobbyStoryData, sprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            if (context.AvatarClickListener == null)
            {
                context.AvatarClickListener = context.OnAvatarClicked;
            }
            newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.AvatarClickListener);
        }

        //force reseting layout is needed to quicker enable/disable content controller
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Char);
    }

    /// <summary>
    /// Game default character view. Candidate ids come from GetUnlockedAvatarIdsAlt, the pass comes
    /// from FindActiveEntryByKey, and the profile test is IsIndexValid. It needs more than one
    /// available id and loops from index 1. Tiles are preview-style with ContentCategory.Char, and
    /// the plain grid comes from GetAllSpritesAlt with the inverted rule.
    /// </summary>
    public void ShowGameDefaultCharacterGrid(LobbyStoryData lobbyStoryData, ProfileItem2 profileItem2)
    {
        AvatarGridContext context = new AvatarGridContext();
        context.profileItem2 = profileItem2;
        allGridItems.Clear();

        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);

        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(true);

        List<int> allAvatars = GetGamePassAvatarIds();
        List<int> availableAvatars = Account.Instance2.CompletedChapterIds;

        PassProductInfo dataRowEvent = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        // okay is true unless a type-0 pass is found, in which case IsIndexValid alone decides
        // widening.
        bool okay = true;
        if (dataRowEvent != null)
        {
            if (dataRowEvent.PassType == 0)
            {
                okay = false;
            }
        }

        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() | okay))
        {
            availableAvatars = new List<int>(allAvatars);
        }

        if (availableAvatars.Count > 1)
        {
            // In this method the notification is hidden while the frames grid is shown before
            // tiles are added.
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 1; i < allAvatars.Count; i++)
            {
                int avatarId = allAvatars[i];
                if (availableAvatars.Contains(avatarId))
                {
                    // Eligibility here checks GetInfoDataForCharacterFrameAlt.
                    if (AssetLookup.HasLiveProfileTheme(avatarId) || AssetsManager.Instance2.profileDataAsset.GetInfoDataForCharacterFrameAlt(avatarId) != null)
                    {
                        GameObject newGridItem = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(newGridItem.transform);
                        newGridItem.GetComponent<ContentGridItem>().SetContentLive(lobbyStoryData, avatarId, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                        if (context.LiveAvatarClickListener == null)
                        {
                            context.LiveAvatarClickListener = context.OnLiveAvatarClicked;
                        }
                        newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.LiveAvatarClickListener);
                    }
                }
            }

            moreLiveAvatarsButton.transform.SetAsLastSibling();

            //force reseting layout is needed to quicker enable/disable content controller
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            liveAvatarsNotification.SetActive(true);

            // Starts the thumbnail animation at index 1 and shows the notification.
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 1);
        }

        // Plain tiles come from the alternate sprite set, GetAllSpritesAlt.
        foreach (var sprite in AssetsManager.Instance2.profileDataAsset.GetAllSpritesAlt())
        {
            GameObject newGridItem = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(newGridItem.transform);
            newGridItem.GetComponent<ContentGridItem>().SetContent(lobbyStoryData, sprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            if (context.AvatarClickListener == null)
            {
                context.AvatarClickListener = context.OnAvatarClicked;
            }
            newGridItem.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(context.AvatarClickListener);
        }

        //force reseting layout is needed to quicker enable/disable content controller
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        // The header status is updated with ContentCategory.Avatar after both grids are rebuilt.
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    /// <summary>
    /// The flag is set before the buttons fire, so listeners run by Invoke see the wheel request.
    /// The back button runs before the close button.
    /// </summary>
    public void CloseProfileToWheelOfFortune()
    {
        closeProfileAndOpenWheelOfFortune = true;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }

    /// <summary>
    /// Same steps as ResetAvatarThumbSecond, removing entries through RemoveImageEntriesIndex.
    /// </summary>
    private void ResetAvatarThumbFourth()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);
        avatarImageThumb.GetComponent<Image>().sprite = null;

        ImageFrameAnimation imageFrameAnimation = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (imageFrameAnimation != null)
        {
            Destroy(imageFrameAnimation);
        }
    }
}
