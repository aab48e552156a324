/*
 * Builds the profile's avatar picker and closes the profile with or without the prize wheel.
 * PopulateContentAvatar resets the shared allGridItems list, fills the live-avatar grid with
 * collected ids that are both available and backed by a theme asset, then always fills the default
 * grid with character sprites, rebuilding each grid's layout afterwards. Every tile gets the same
 * margins and list, and a click that calls CallOpenAvartarUIBK on the profile item. The close
 * methods set closeProfileAndOpenWheelOfFortune before pressing the back and close buttons, so
 * their listeners can read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class ContentAvatarPage : MonoBehaviour
{
    public void PopulateContentAvatar(LobbyStoryData playerData, ProfileItem2 profileItem2)
    {
        // Every tile created below is given this list, so it is emptied before any tile is added.
        allGridItems.Clear();
        Vector2 viewportUpDownMargins = profileItem2.CalculateViewportUpDownMargins(avatarScrollView);
        defaultAvatarTitle.SetActive(true);
        liveAvatarTitle.SetActive(true);
        List<int> liveProfileThemeIds = CollectLiveAvatarIdsFromStart();

        // By default only these ids count as available; the check below can replace this with
        // every collected id.
        List<int> availableLiveProfileThemeIds = Account.Instance2.CompletedChapterIds;
        var currentEventPass = EntryRegistry.GetGamePassProgress(PassCategory.gamePass, true);
        var forceDummyEventPass = false;
        if (currentEventPass != null && currentEventPass.PassType == 1)
        {
            forceDummyEventPass = true;
        }
        
        // The single | evaluates IsIndexValid even when the pass already forces it. Example:
        // collected [3,7] and completed [7] shows only 7, but a true condition copies [3,7] and
        // shows both.
        if (Account.Instance2.Profile != null && (Account.Instance2.Profile
            .IsIndexValid() | forceDummyEventPass))
        {
            availableLiveProfileThemeIds = new List<int>(liveProfileThemeIds);
        }
        // With nothing available, only the notification and the thumb animator appear, and the
        // live grid is not switched on here.
        if (availableLiveProfileThemeIds.Count <= 0)
        {
            liveAvatarsNotification.SetActive(true);
            ThemedFrameAnimator.CreateAndRegister(avatarImageThumb, 0);
        }
        else
        {
            liveAvatarsNotification.SetActive(false);
            contentGridAvatarFramesTransform.gameObject.SetActive(true);
            for (int i = 0; i < liveProfileThemeIds.Count; i++)
            {
                int liveProfileThemeId = liveProfileThemeIds[i];

                // A tile is made only when the id is available and either lookup finds its theme.
                if (availableLiveProfileThemeIds.Contains(liveProfileThemeId))
                {
                    if (AssetLookup.HasLiveProfileTheme(liveProfileThemeId) || null != AssetsManager.Instance2.profileDataAsset.GetLiveProfileThemeByIndex(liveProfileThemeId))
                    {
                        GameObject itemCreated = Instantiate(gridItem, contentGridAvatarFramesTransform);
                        allGridItems.Add(itemCreated.transform);
                        itemCreated.GetComponent<ContentGridItem>().SetContentLive(playerData, liveProfileThemeId, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
                        itemCreated.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(() =>
                        {
                            
                            profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
                        });
                    }
                }
            }
            // Keeps the more-avatars button after the newly added tiles.
            moreLiveAvatarsButton.transform.SetAsLastSibling();
            // The grid is rebuilt before its parent, so the parent measures the grid's new size.
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarFramesTransform.parent.GetComponent<RectTransform>());
        }



        foreach (var sprite in AssetsManager.Instance2.profileDataAsset.AvatarDefaultCharacter())
        {
            GameObject itemCreated = Instantiate(gridItem, contentGridAvatarTransform);
            allGridItems.Add(itemCreated.transform);
            itemCreated.GetComponent<ContentGridItem>().SetContent(playerData, sprite, ContentCategory.Avatar, viewportUpDownMargins, allGridItems);
            itemCreated.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(() =>
            {
                
                profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
            });
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentGridAvatarTransform.parent.GetComponent<RectTransform>());
        
        profileItem2.UpdateHeaderStatus(ContentCategory.Avatar);
    }

    public void CloseProfileForWheelOfFortune()
    {
        // The flag is set before the buttons are pressed so their handlers see the new value.
        closeProfileAndOpenWheelOfFortune = true;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }
    
    public void CloseProfileWithoutWheelOfFortune()
    {
        closeProfileAndOpenWheelOfFortune = false;
        backAvartarButton.onClick.Invoke();
        closeProfileButton.onClick.Invoke();
    }
}
