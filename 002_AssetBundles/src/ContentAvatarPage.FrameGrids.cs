/*
 * Fills the profile's avatar page with two Unity UI grids: an upper grid of numbered theme tiles
 * under contentGridAvatarFramesTransform and a lower grid of sprite tiles under
 * contentGridAvatarTransform. Each Populate method follows the same path. It clears the shared
 * allGridItems list, works out viewport margins, gathers a list of theme ids, and decides which
 * ones are unlocked from completed chapter ids, the profile state and a pass entry. It then
 * instantiates gridItem copies whose button taps refresh the profile header. It forces a layout
 * rebuild, then sets the header category. CloseProfileAndOpenWheel2 raises a flag before pressing
 * the back and close buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ContentAvatarPage : MonoBehaviour
{
    /// <summary>
    /// Undoes the thumbnail setup on teardown: unregisters avatarImageThumb from
    /// ThemedFrameAnimator, clears its Image sprite and removes any frame animation component.
    /// </summary>
    private void OnDestroy()
    {
        ThemedFrameAnimator.RemoveImageEntriesDisabling(avatarImageThumb);

        avatarImageThumb.GetComponent<Image>().sprite = null;
        // The ImageFrameAnimation component is not always present, so it is checked for null
        // before Destroy is called.
        ImageFrameAnimation imageFrameAnimation = avatarImageThumb.GetComponent<ImageFrameAnimation>();
        if (imageFrameAnimation != null) {
            Destroy(imageFrameAnimation);
        }
    }

    /// <summary>
    /// Builds a sorted, duplicate-free list of theme ids. It starts from profileDataAsset6's list,
    /// adds every non-null live profile theme index, sorts, then drops ids above the lobby's
    /// maxLiveProfileThemeId and ids in the lobby's event avatar list. Example: ids 7, 1, 5, 3, 2
    /// with max 5 and event list [3] become [1, 2, 5].
    /// </summary>
    private List<int> GetAvailableLiveProfileThemeIds()
    {
        List<int> allCharsThemeIdId = new List<int>();
        try
        {
            // The list stays empty unless profileDataAsset6 exists and Contains() reports true, so
            // the live themes alone fill it.
            if (null != AssetsManager.Instance2.profileDataAsset6 && AssetsManager.Instance2.profileDataAsset6.Contains())
            {
                allCharsThemeIdId = AssetsManager.Instance2.profileDataAsset6.ReturnAll();
            }

            List<AssetLiveProfileTheme> allLiveProfileThemes = AssetsManager.Instance2.profileDataAsset.ReturnAllLiveProfileThemes();

            // Null entries are skipped and an index already in the list is not added again, which
            // keeps ids unique before the sort.
            for (int i = 0; i < allLiveProfileThemes.Count; i++)
            {
                if (null != allLiveProfileThemes[i])
                {
                    if (!allCharsThemeIdId.Contains(allLiveProfileThemes[i].index))
                        allCharsThemeIdId.Add(allLiveProfileThemes[i].index);
                }
            }
            //Sort id;
            allCharsThemeIdId.Sort();      

            // Without a lobby asset, -1 and an empty list are kept, so neither removal rule below
            // ever matches.
            int latestEventProfileThemeId = -1;
            List<int> latestEventProfileAvatarsIndexes = new List<int>();
            if (null != AssetsManager.Instance2.lobbyDataAsset)
            {
                latestEventProfileThemeId = AssetsManager.Instance2.lobbyDataAsset.maxLiveProfileThemeId;
                latestEventProfileAvatarsIndexes = (AssetsManager.Instance2.lobbyDataAsset.GetEventProfileAvatars());
            }

            //ignore latest event profile avatars
            bool ignoreLatestEventProfileAvatars = true;
            // The loop walks backwards so RemoveAt does not shift unvisited items. Example: in [1,
            // 2, 3, 5, 7] with max 5, index 4 (7) goes first, then index 2 (3) goes through the
            // event list, leaving [1, 2, 5].
            for (int i = allCharsThemeIdId.Count - 1; i >= 0 ; i--)
            {
                //ignore event profile avatars
                if (latestEventProfileThemeId >= 1 && allCharsThemeIdId[i] > latestEventProfileThemeId)
                    allCharsThemeIdId.RemoveAt(i);
                else if (ignoreLatestEventProfileAvatars && latestEventProfileAvatarsIndexes.Contains(allCharsThemeIdId[i]))
                    allCharsThemeIdId.RemoveAt(i);
            }
        }
        catch (System.Exception ex)
        {
            // On any exception the list is returned as built up to that point, so callers may get
            // a partial or unsorted list instead of an error.
            GameUtils.LogException2(ex);
        }
        return allCharsThemeIdId;
    }

    /// <summary>
    /// Shows character-avatar tiles in the upper grid and default avatar sprites in the lower grid.
    /// The final header call uses the Char category.
    /// </summary>
    public void PopulateGamePassFrames(LobbyStoryData storyData, ProfileItem2 profileItem2)
    {
        {
            // allGridItems is handed to every new tile, so tiles made later in this call are added
            // to the same list that earlier tiles already hold.
            allGridItems.Clear();

            Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);

            //set page titles
            defaultAvatarTitle.SetActive(true);
            liveAvatarTitle.SetActive(false);

            List<int> allThemes = GetAvailableLiveProfileThemeIds();
            // Starts from the account's completed chapter ids. The list is replaced with a copy of
            // all themes when the profile check below passes.
            List<int> unlockedThemes = Account.Instance2.CompletedChapterIds;

            //check if gamePass is expired
            PassProductInfo gamePassEventData = EntryRegistry.FindEntryByKeyOrDefault(PassCategory.gamePass, false);
            bool gamePassExpired = false;
            // gamePassExpired is false on both paths here, so the profile's IsSelectionValid alone
            // decides whether every theme counts as unlocked.
            if (gamePassEventData != null && gamePassEventData.PassType == 0)
            {
                gamePassExpired = false;
            }

            if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsSelectionValid() || gamePassExpired))
            {
                unlockedThemes = new List<int>(allThemes);
            }

            //live themes
            if (unlockedThemes.Count > 1)
            {
                // The loop below starts at index 1, so allThemes[0] never gets a tile. A count of
                // 1 goes to the else branch. Example: unlocked [4] shows no upper-grid tiles.
                liveAvatarsNotification.SetActive(true);
                contentGridAvatarFramesTransform.gameObject.SetActive(true);
                for (int i = 1; i < allThemes.Count; i++)
                {
                    int theme = allThemes[i];
                    if (unlockedThemes.Contains(theme))
                    {
                        // A theme is kept only if it has a live profile theme or a theme asset.
                        // Ids with neither are skipped silently.
                        if (!AssetLookup.HasLiveProfileTheme(theme)
                            && null == AssetsManager.Instance2.profileDataAsset.ReturnTheme(theme))
                        {
                            continue;
                        }

                        var go = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(go.transform);
                        go.GetComponent<ContentGridItem>().SetContentLive(storyData, theme, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                        // Each tile's tap refreshes the header with the Avatar category. The
                        // delegate captures profileItem2 for the life of the button.
                        go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
                        {
                            profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
                        });
                    }
                }

                // Moves the "more" button behind the tiles just instantiated so it always ends the
                // grid.
                moreLiveAvatarsButton.transform.SetAsLastSibling();

                // The grid is rebuilt before its parent because the parent's size depends on the
                // grid's new height. Rebuilding now gives correct sizes this frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
                LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
            }
            else
            {
                liveAvatarsNotification.SetActive(true);
                // When the upper grid is skipped, the thumbnail is registered with the deferred
                // animator variant, passing 0.
                ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
            }

            //default themes
            foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.ReturnAll())
            {
                // One tile per sprite from profileDataAsset.ReturnAll(), with no unlock filtering
                // in this lower grid.
                var go = Instantiate(gridItem, contentGridAvatarTransform);
                allGridItems.Add(go.transform);
                go.GetComponent<ContentGridItem>().SetContent(storyData, sprite, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
                go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
                {
                    profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
                });
            }

            //update grids
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
            // The header is left on the Char category, even though tile taps set it to Avatar.
            profileItem2.UpdateHeaderStatus(ContentCategory.Char);
        }
    }

    /// <summary>
    /// Fills the upper grid from event avatar ids, starting at index 0, and the lower grid from
    /// ReturnAll_Frame sprites.
    /// </summary>
    public void PopulateGamePassFramesOwned(LobbyStoryData storyData, ProfileItem2 profileItem2)
    {
        //clear active grid items list
        {
            allGridItems.Clear();

            Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);

            //set page titles
            defaultAvatarTitle.SetActive(true);
            liveAvatarTitle.SetActive(false);

            //live themes
            List<int> allThemes = GetEventAvatarIds();
            List<int> unlockedThemes = Account.Instance2.CompletedChapterIds;

            //check if gamePass is expired
            PassProductInfo gamePassEventData = EntryRegistry.FindEntryByKeyOrAlt(PassCategory.gamePass, true);
            bool gamePassExpired = false;
            // Here a found gamePass entry with PassType 1 sets the flag, which unlocks every theme
            // for a non-null profile.
            if (gamePassEventData != null && gamePassEventData.PassType == 1)
            {
                //expired
                gamePassExpired = true;
            }

            if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsSelectionValid() || gamePassExpired))
            {
                unlockedThemes = new List<int>(allThemes);
            }

            // The threshold is above 0 here, so a single unlocked theme still builds the upper
            // grid and hides the notification.
            if (unlockedThemes.Count > 0)
            {
                liveAvatarsNotification.SetActive(false);
                contentGridAvatarFramesTransform.gameObject.SetActive(true);

                for (int i = 0; i < allThemes.Count; i++)
                {
                    int theme = allThemes[i];
                    if (unlockedThemes.Contains(theme))
                    {
                        // Only the frame lookup is used as the fallback check in this method. Ids
                        // with no live theme and no frame are skipped.
                        if (!AssetLookup.HasLiveProfileTheme(theme)
                            && null == AssetsManager.Instance2.profileDataAsset.ReturnFrame(theme))
                        {
                            continue;
                        }

                        var go = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(go.transform);
                        // Tiles here use the banner variant of the numbered-tile init.
                        go.GetComponent<ContentGridItem>().SetContentLive(storyData, theme, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                        go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
                        {
                            profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
                        });
                    }
                }

                moreLiveAvatarsButton.transform.SetAsLastSibling();

                LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
                LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
            }
            else
            {
                liveAvatarsNotification.SetActive(true);
                // Unlike most other methods, this path calls the immediate CreateAndRegister
                // variant for the thumbnail.
                ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
            }

            //default themes
            foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.ReturnAll_Frame())
            {
                var go = Instantiate(gridItem, contentGridAvatarTransform);
                allGridItems.Add(go.transform);
                // Frame sprites get the outline rule and the Char category.
                go.GetComponent<ContentGridItem>().SetContent(storyData, sprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
                {
                    profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
                });
            }

            //update grids
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
            // The header ends on Char after the grids are rebuilt.
            profileItem2.UpdateHeaderStatus(ContentCategory.Char);
        }
    }

    /// <summary>
    /// Shows both titles, builds theme tiles from the second live avatar id onward, and fills the
    /// lower grid with avatar sprites. The header ends on Avatar.
    /// </summary>
    public void PopulateLiveAvatarGrid(LobbyStoryData storyData, ProfileItem2 profileItem2)
    {
        allGridItems.Clear();

        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);

        //set page titles
        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);

        //live themes
        List<int> allThemes = GetAvailableLiveProfileThemeIds();
        List<int> unlockedThemes = Account.Instance2.CompletedChapterIds;

        //check if gamePass is expired
        PassProductInfo gamePassEventData = EntryRegistry.GetGamePassProgress(PassCategory.gamePass, false);
        // The flag starts true and the branch only sets true again, so any non-null profile
        // unlocks all themes regardless of IsIndexValid.
        bool gamePassExpired = true;
        if (gamePassEventData != null && gamePassEventData.PassType == 0)
        {
            //expired
            gamePassExpired = true;
        }

        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() || gamePassExpired))
        {
            unlockedThemes = new List<int>(allThemes);
        }

        // The count must exceed 1, and the loop starts at 1, so allThemes[0] is never shown.
        // Example: three themes give two tiles.
        if (unlockedThemes.Count > 1)
        {
            liveAvatarsNotification.SetActive(true);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 1; i < allThemes.Count; i++)
            {
                int theme = allThemes[i];
                if (unlockedThemes.Contains(theme))
                {
                    if (!AssetLookup.HasLiveProfileTheme(theme)
                        && null == AssetsManager.Instance2.profileDataAsset.ReturnTheme(theme))
                    {
                        continue;
                    }

                    var go = Instantiate(gridItem, contentGridAvatarFramesTransform);
                    allGridItems.Add(go.transform);
                    go.GetComponent<ContentGridItem>().SetContentLive(storyData, theme, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                    go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
                    {
                        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
                    });
                }
            }

            moreLiveAvatarsButton.transform.SetAsLastSibling();
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }
        else
        {
            // With too few unlocked themes, the notification is hidden and the thumbnail is
            // registered with value 1.
            liveAvatarsNotification.SetActive(false);
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 1);
        }

        //default themes
        foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.ReturnAll_Avartar())
        {
            var go = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(go.transform);
            // Avatar sprites use the outline rule with the Avatar category.
            go.GetComponent<ContentGridItem>().SetContent(storyData, sprite, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
            go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
            {
                profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
            });
        }

        //update grids
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    /// <summary>
    /// Builds the event-pass variant: the upper grid from CollectLiveAvatarIdsSkipFirst ids
    /// starting at index 0, checked against event frames, and the lower grid from event frame
    /// sprites.
    /// </summary>
    public void PopulateEventPassFrames(LobbyStoryData storyData, ProfileItem2 profileItem2)
    {
        allGridItems.Clear();

        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);

        //set page titles
        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);

        //live themes
        List<int> allThemes = GetEventAvatarIds();
        List<int> unlockedThemes = Account.Instance2.CompletedChapterIds;

        //check if eventPass is expired
        PassProductInfo eventPassData = EntryRegistry.FindEntryByKeyOrDefault(PassCategory.eventPass, true);
        // eventPassExpired is true before and after the check, so a non-null profile replaces the
        // unlocked list with every theme.
        bool eventPassExpired = true;
        if (eventPassData != null && eventPassData.PassType == 1)
        {
            //expired
            eventPassExpired = true;
        }

        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() || eventPassExpired))
        {
            unlockedThemes = new List<int>(allThemes);
        }

        // A single unlocked theme is enough here. The notification is hidden while tiles are
        // shown.
        if (unlockedThemes.Count > 0)
        {
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            
            for (int i = 0; i < allThemes.Count; i++)
            {
                int theme = allThemes[i];
                if (unlockedThemes.Contains(theme))
                {
                    // The fallback asset check uses ReturnEventFrame, so an id with no live theme
                    // and no event frame gets no tile.
                    if (!AssetLookup.HasLiveProfileTheme(theme)
                        && null == AssetsManager.Instance2.profileDataAsset.ReturnEventFrame(theme))
                    {
                        continue;
                    }

                    var go = Instantiate(gridItem, contentGridAvatarFramesTransform);
                    allGridItems.Add(go.transform);
                    go.GetComponent<ContentGridItem>().SetContentLive(storyData, theme, ContentCategory.Char, viewportUpDownMargins, allGridItems);
                    go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
                    {
                        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
                    });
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

        //default themes
        foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.ReturnAllEventFrames())
        {
            var go = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(go.transform);
            // Event frame sprites use the card rule with the Char category.
            go.GetComponent<ContentGridItem>().SetContent(storyData, sprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
            {
                profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
            });
        }

        //update grids
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        // The header ends on Char after both grids are rebuilt.
        profileItem2.UpdateHeaderStatus(ContentCategory.Char);
    }

    /// <summary>
    /// Shows only the live title and the upper grid container, and builds tiles into
    /// it. The lower grid gets character avatar sprites.
    /// </summary>
    public void PopulateLiveAvatarsOnly(LobbyStoryData storyData, ProfileItem2 profileItem2)
    {
        allGridItems.Clear();

        // Margins come from GetViewportVerticalBounds here, not CalculateViewportUpDownMargins as
        // in the other methods.
        Vector2 viewportUpDownMargins = profileItem2.GetViewportVerticalBounds(avatarScrollView);

        //set page titles
        defaultAvatarTitle.SetActive(false);
        liveAvatarTitle.SetActive(true);

        //live themes
        List<int> allThemes = CollectLiveAvatarIdsFromStart();
        List<int> unlockedThemes = Account.Instance2.CompletedChapterIds;

        //check if gamePass is expired
        PassProductInfo gamePassEventData = EntryRegistry.FindLatestEntryByKey(PassCategory.gamePass, false);
        // The flag starts true and is cleared only when a latest gamePass entry with PassType 0 is
        // found. With no entry, every theme is unlocked for a non-null profile.
        bool gamePassExpired = true;
        if (gamePassEventData != null && gamePassEventData.PassType == 0)
        {
            gamePassExpired = false;
        }

        if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsIndexValid() || gamePassExpired))
        {
            unlockedThemes = new List<int>(allThemes);
        }

        // The count must exceed 1 to enter, yet the loop starts at 0. Example: two unlocked themes
        // give two tiles.
        if (unlockedThemes.Count > 1)
        {
            liveAvatarsNotification.SetActive(true);
            // The container is set active before its children are created, so these tiles are
            // visible once built.
            contentGridAvatarFramesTransform.gameObject.SetActive(true);

            for (int i = 0; i < allThemes.Count; i++)
            {
                int theme = allThemes[i];
                if (unlockedThemes.Contains(theme))
                {
                    // ReturnThemeFrame is the fallback lookup for ids without a live profile
                    // theme.
                    if (!AssetLookup.HasLiveProfileTheme(theme)
                        && null == AssetsManager.Instance2.profileDataAsset.ReturnThemeFrame(theme))
                    {
                        continue;
                    }

                    var go = Instantiate(gridItem, contentGridAvatarFramesTransform);
                    allGridItems.Add(go.transform);
                    // Live tiles use SetContentLive with the Avatar category.
                    go.GetComponent<ContentGridItem>().SetContentLive(storyData, theme, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
                    go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
                    {
                        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
                    });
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

        //default themes
        foreach (Sprite sprite in AssetsManager.Instance2.profileDataAsset.ReturnAllCharacterAvatars())
        {
            var go = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(go.transform);
            // Character sprites use plain SetContent with the Char category.
            go.GetComponent<ContentGridItem>().SetContent(storyData, sprite, ContentCategory.Char, viewportUpDownMargins, allGridItems);
            go.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(delegate ()
            {
                profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
            });
        }

        //update grids
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        // The header ends on Avatar, matching the tile tap handlers.
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    /// <summary>
    /// Closes the profile in a way that the close handlers can tell apart from a normal close.
    /// </summary>
    public void CloseProfileAndOpenWheel2()
    {
        // The flag is set before any button fires so their listeners already see it.
        closeProfileAndOpenWheelOfFortune = true;

        // Back runs first to leave the avatar page, then close shuts the profile. Both listener
        // sets run synchronously in this order.
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }
}
