/*
 * Shows the saved avatar collections for the current wardrobe as a paged list of cards, with one
 * fixed entry card in front of them. InitializeCollections copies the collections from scene
 * avatar manager 0, grows a pool of card objects and initializes each card, then ShowPage
 * activates only the cards on the current page. Card 0 is always the entry card and collection i
 * is always card i + 1, while the dispatched events carry the zero-based collection index. The
 * event handlers change the data through the scene avatar manager and then rebuild the whole list.
 * Renaming goes through an input popup, with the pending index kept in
 * PopupAvatarCollectionsInput.extraData between OnAvatarCollectionEdit and the end-edit or cancel
 * event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;

public class AvatarCollectionsItem : MonoBehaviour
{
    // constants
    public const string onAvatarCollectionsItemClose = "OnAvatarCollectionsItemClose";

    // exposed references
    public AnimatedPopupManager animatedPopupManager;
    public GameObject collectionObjectPrefab;
    public GameObject collectionObjectsParent;
    /// <summary>
    /// Pool of card objects that only grows; cards beyond the current count stay hidden and are
    /// reused on the next rebuild.
    /// </summary>
    private List<AvatarCollectionObject> collectionObjects = new List<AvatarCollectionObject>();
    /// <summary>
    /// Local copy of the collections, rebuilt on every InitializeCollections call; the event
    /// indices refer to positions in this list.
    /// </summary>
    private List<AvatarSaveData> avatarCollections = new List<AvatarSaveData>();
    public Button buttonScrollPrev;
    public Button buttonScrollNext;
    public TextMeshProUGUI pageText;

    // variables
    private int page = 0;

    // constants
    private const int numberAvatarCollectionsInRowEntry = 5;

    /// <summary>
    /// Subscribes on every enable and rebuilds, so the list reflects changes made while the popup
    /// was hidden.
    /// </summary>
    void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("OnAvatarCollectionSelect", OnAvatarCollectionSelect);
        EventDispatcher.Instance.Subscribe("OnAvatarCollectionRestoreEntry", OnAvatarCollectionRestoreEntry);
        EventDispatcher.Instance.Subscribe("OnAvatarCollectionEdit", OnAvatarCollectionEdit);
        EventDispatcher.Instance.Subscribe("OnAvatarCollectionDelete", OnAvatarCollectionDelete);
        EventDispatcher.Instance.Subscribe("OnAvatarCollectionsGamePassSubscribePositive", OnAvatarCollectionsGamePassSubscribePositive);
        EventDispatcher.Instance.Subscribe("OnPopupAvatarCollectionsInputEndEdit", OnPopupAvatarCollectionsInputEndEdit);
        EventDispatcher.Instance.Subscribe("OnPopupAvatarCollectionsInputCancel", OnPopupAvatarCollectionsInputCancel);

        InitializeCollections();
    }

    /// <summary>
    /// Unsubscribing here keeps the handlers from running against stale data while the popup is
    /// inactive.
    /// </summary>
    void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC("OnAvatarCollectionSelect", OnAvatarCollectionSelect);
        EventDispatcher.Instance.UnsubscribeC("OnAvatarCollectionRestoreEntry", OnAvatarCollectionRestoreEntry);
        EventDispatcher.Instance.UnsubscribeC("OnAvatarCollectionEdit", OnAvatarCollectionEdit);
        EventDispatcher.Instance.UnsubscribeC("OnAvatarCollectionDelete", OnAvatarCollectionDelete);
        EventDispatcher.Instance.UnsubscribeC("OnAvatarCollectionsGamePassSubscribePositive", OnAvatarCollectionsGamePassSubscribePositive);
        EventDispatcher.Instance.UnsubscribeC("OnPopupAvatarCollectionsInputEndEdit", OnPopupAvatarCollectionsInputEndEdit);
        EventDispatcher.Instance.UnsubscribeC("OnPopupAvatarCollectionsInputCancel", OnPopupAvatarCollectionsInputCancel);
    }

    public void InitializeCollections()
    {
        avatarCollections = new List<AvatarSaveData>();
        SceneAvatarManager sceneAvatarManager = AssetsManager.Instance2.GetSceneAvatarManager(0);
        if (null == sceneAvatarManager)
        {
            GameUtils.LogDebugIfOn("AvatarCollectionsItem.InitializeCollections(): SceneAvatarManager is not available");
        }
        else
        {
            List<AvatarSaveData> sceneAvatarCollections = sceneAvatarManager.GetAvatarCollectionsForCurrentWardrobe();
            if (null != sceneAvatarCollections)
            {
                for (int i = 0; i < sceneAvatarCollections.Count; i++)
                {
                    avatarCollections.Add(sceneAvatarCollections[i]);
                }
            }
        }

        // One extra slot for the entry card, so n is at least 1 even when there are no collections
        // or no scene avatar manager.
        int n = avatarCollections.Count + 1;


        // hide
        for (int i = collectionObjects.Count; i < n; i++)
        {
            GameObject go = Instantiate<GameObject>(collectionObjectPrefab, collectionObjectsParent.transform, false);
            collectionObjects.Add(go.GetComponent<AvatarCollectionObject>());
        }

        // Hides every pooled card, including leftovers from a longer earlier list, because
        // ShowPage only touches the first n cards.
        for (int i = 0; i < collectionObjects.Count; i++)
        {
            collectionObjects[i].gameObject.SetActive(false);
        }

        // isGamePassSubscriptionActive
        bool isGamePassSubscriptionActive = true;
        if (null != EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true))
        {
            isGamePassSubscriptionActive = true;
        }
        else
        {
            isGamePassSubscriptionActive = false;
        }

        // structure
        AvatarSaveData selectedAvatarCollection = null;
        // A null filter means no collection is chosen, which marks the entry card as the selected
        // one.
        if (null != sceneAvatarManager)
        {
            selectedAvatarCollection = sceneAvatarManager.GetSelectedAvatarCollectionFilter();
        }

        // entry
        collectionObjects[0].gameObject.SetActive(true);
        collectionObjects[0].InitializeAsEntryRow(selectedAvatarCollection == null);
        collectionObjects[0].gameObject.SetActive(false);

        // avatar collections
        int selectedIndex = 0;
        for (int i = 0; i < avatarCollections.Count; i++)
        {
            bool isSelected = (null != selectedAvatarCollection) && (selectedAvatarCollection == avatarCollections[i]);
            if (isSelected)
            {
                // Shifted by one because card 0 is the entry card, so selectedIndex is a card
                // position rather than a collection index.
                selectedIndex = i + 1;
            }

            collectionObjects[i + 1].gameObject.SetActive(true);
            collectionObjects[i + 1].Initialize(isGamePassSubscriptionActive, i, avatarCollections[i], isSelected);
            collectionObjects[i + 1].gameObject.SetActive(false);
        }

        // show first page containing chosen card
        page = 0;
        // Opens the page holding the selected card, at five cards per page; for example, a
        // selected collection at index 5 is card 6, which is on page 6 / 5 = 1. With no selection
        // the index stays 0, giving page 0.
        ShowPage(selectedIndex / numberAvatarCollectionsInRowEntry);
    }

    void OnAvatarCollectionSelect()
    {
        int index = EventDispatcher.Instance.GetIntDataC();
        if (index >= 0 && index < avatarCollections.Count)
        {
            SceneAvatarManager sceneAvatarManager = AssetsManager.Instance2.GetSceneAvatarManager(0);
            if (null != sceneAvatarManager)
            {
                // The rebuild must follow the selection so that the selected flags on the cards
                // match the new filter before the popup closes.
                sceneAvatarManager.SelectAvatarCollectionFilterFromPopup(avatarCollections[index]);
                InitializeCollections();
            }

            // Closes the popup after a short delay; the coroutine belongs to this component, so it
            // stops if the object is deactivated first.
            StartCoroutine(LoadSelectedAvatarPackCoroutine());
        }
        else
        {
            GameUtils.LogDebugIfOn("AvatarCollectionsItem.OnAvatarCollectionSelect(): index out of range");
        }
    }

    void OnAvatarCollectionRestoreEntry()
    {
        SceneAvatarManager sceneAvatarManager = AssetsManager.Instance2.GetSceneAvatarManager(0);
        if (null != sceneAvatarManager)
        {
            sceneAvatarManager.RestoreEntryAvatarComponents();
            InitializeCollections();
        }

        StartCoroutine(LoadSelectedAvatarPackCoroutine());
    }

    void OnAvatarCollectionEdit()
    {
        int index = EventDispatcher.Instance.GetIntDataC();
        if (index >= 0 && index < avatarCollections.Count)
        {
            // Keeps the collection index until the input popup reports a result; -1 elsewhere
            // means no rename is pending.
            PopupAvatarCollectionsInput.extraData = index;
            CommonUserInterface.Instance.ShowPopupAvatarCollectionsInput(avatarCollections[index].Tag);
            // result handled in OnPopupAvatarCollectionsInputEndEdit()
        }
        else
        {
            GameUtils.LogDebugIfOn("AvatarCollectionsItem.OnAvatarCollectionEdit(): index out of range");
        }
    }

    void OnAvatarCollectionDelete()
    {
        int index = EventDispatcher.Instance.GetIntDataC();
        if (index >= 0 && index < avatarCollections.Count)
        {
            SceneAvatarManager sceneAvatarManager = AssetsManager.Instance2.GetSceneAvatarManager(0);
            if (null != sceneAvatarManager)
            {
                // The rebuild jumps to the selected card's page, so the current page is saved
                // first and restored afterwards.
                int savedPage = page;
                sceneAvatarManager.DeleteAvatarCollection(avatarCollections[index], true);
                InitializeCollections();
                // Clamps to the last page when the list got shorter; for example, six cards over
                // two pages, minus one collection, leave one page, so page 1 becomes 0.
                // GetNumberOfPages is never below 1, so the result never goes negative.
                if (savedPage > (GetNumberOfPages() - 1))
                {
                    savedPage = GetNumberOfPages() - 1;
                }

                ShowPage(savedPage);
            }
        }
        else
        {
            GameUtils.LogDebugIfOn("AvatarCollectionsItem.OnAvatarCollectionDelete(): index out of range");
        }
    }

    void OnAvatarCollectionsGamePassSubscribePositive()
    {
        // Deactivating this object also triggers OnDisable, which removes all subscriptions before
        // the game pass screen appears.
        gameObject.SetActive(false);
        CommonUserInterface.Instance.ShowGamePasses();
    }

    void OnPopupAvatarCollectionsInputEndEdit()
    {
        // Ignores end-edit events that no edit from this list started.
        if (PopupAvatarCollectionsInput.extraData < 0)
        {
            return;
        }

        int index = PopupAvatarCollectionsInput.extraData;
        // Cleared before any other check, so a single popup result is consumed at most once.
        PopupAvatarCollectionsInput.extraData = -1;

        // Checked again because the list may have shrunk while the popup was open.
        if (index >= avatarCollections.Count)
        {
            GameUtils.LogDebugIfOn("AvatarCollectionsItem.OnPopupAvatarCollectionsInputEndEdit(): index out of range");
            return;
        }

        // An empty or null result after filtering falls back to a localized default name, and
        // anything longer than 64 characters is cut to its first 64.
        string name = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
        if (null == name || name.Length == 0)
        {
            name = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsuntitle");
        }

        const int MaxSize = 64;
        if (name.Length > MaxSize)
        {
            name = name.Substring(0, MaxSize);
        }

        SceneAvatarManager sceneAvatarManager = AssetsManager.Instance2.GetSceneAvatarManager(0);
        if (null != sceneAvatarManager)
        {
            // Same save, rebuild and clamp sequence as in deletion, so a rename keeps the user on
            // the current page.
            int savedPage = page;
            sceneAvatarManager.RenameAvatarCollection(avatarCollections[index], name);
            InitializeCollections();

            if (savedPage > (GetNumberOfPages() - 1))
            {
                savedPage = GetNumberOfPages() - 1;
            }
            ShowPage(savedPage);
        }
    }

    void OnPopupAvatarCollectionsInputCancel()
    {
        PopupAvatarCollectionsInput.extraData = -1;
    }

    private IEnumerator LoadSelectedAvatarPackCoroutine()
    {
        const float delay = 0.1f;
        yield return new WaitForSeconds(delay);

        OnCloseClick();
    }

    //

    public void OnCloseClick()
    {
        animatedPopupManager.HideAndDispatchEvent(onAvatarCollectionsItemClose, 0.01f);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void OnInfoButtonClick()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionstitle"), LocalizationManager2.Instance.GetLocalizedText("avatarcollectionstutorial"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    //

    // the entry row plus one object per collection, split into pages
    private int GetNumberOfPages()
    {
        // Card count including the entry card, rounded up to whole pages of five; for example,
        // seven collections give 8 cards, and 8 / 5 = 1 with a remainder, so there are 2 pages.
        int size = avatarCollections.Count + 1;

        int result;

        result = size / numberAvatarCollectionsInRowEntry;
        if (size % numberAvatarCollectionsInRowEntry != 0)
        {
            result++;
        }

        return result;
    }

    //

    public void ShowPage(int page)
    {
        // The parameter shadows the field, so this line stores the zero-based page and every later
        // use of page refers to the parameter.
        this.page = page;
        int numPages = GetNumberOfPages();

        for (int i = 0, n = avatarCollections.Count + 1; i < n; i++)
        {
            // Page p covers cards 5p to 5p + 4, so page 1 shows cards 5 to 9 and card 0 is only
            // ever on page 0.
            if (i >= page * numberAvatarCollectionsInRowEntry && i < (page + 1) * numberAvatarCollectionsInRowEntry)
            {
                collectionObjects[i].gameObject.SetActive(true);
            }
            else
            {
                collectionObjects[i].gameObject.SetActive(false);
            }
        }

        if (page > 0)
        {
            buttonScrollPrev.interactable = true;
        }
        else
        {
            buttonScrollPrev.interactable = false;
        }

        if (page < numPages - 1)
        {
            buttonScrollNext.interactable = true;
        }
        else
        {
            buttonScrollNext.interactable = false;
        }

        // Only the local parameter becomes one-based for display, while the field keeps the
        // zero-based value; page 0 of 2 is shown as 1/2.
        page = page + 1;
        pageText.text = page.ToString() + "/" + numPages.ToString();
        pageText.SetText(page.ToString() + "/" + numPages.ToString(), true);
    }

    public void ScrollPageLeft()
    {
        // Both scroll methods stay within the valid page range and still redraw, so the buttons
        // and the label are refreshed even when the page does not change.
        if (page > 0)
        {
            page--;
        }
        ShowPage(page);
    }

    public void ScrollPageRight()
    {
        if (page < GetNumberOfPages() - 1)
        {
            page++;
        }
        ShowPage(page);
    }
}
