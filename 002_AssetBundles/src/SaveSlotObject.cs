/*
 * Drives one save-slot entry in the anthology save-slot list and turns clicks on it into popups
 * and dispatched events. Initialize has to run first: it stores the slot's index, save, and
 * unlocked, selected and empty flags, then sets the labels and which buttons and images are
 * visible. Popup callbacks carry out selection, deletion, copy marking, duplication requests and
 * unlocking through a web purchase page. The copy marker lives in static fields on SaveSlotsItem
 * shared by every slot, so one slot marks itself as the source and an empty slot later offers to
 * duplicate it. RefreshMoreButton recomputes whether the more button is clickable after each state
 * change.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class SaveSlotObject : MonoBehaviour
{
    /// <summary>
    /// Event names passed to EventDispatcher.Instance.Dispatch; listeners match on these exact
    /// strings, so changing a value breaks the link to them.
    /// </summary>
    public const string onSaveSlotsUnlockContinueToPurchasingScreen = "OnSaveSlotsUnlockContinueToPurchasingScreen";
    public const string onSaveSlotSelect = "OnSaveSlotSelect";
    public const string onSaveSlotDelete = "OnSaveSlotDelete";
    public const string onSaveSlotCopyMarked = "OnSaveSlotCopyMarked";
    public const string onSaveSlotDuplicateRequested = "OnSaveSlotDuplicateRequested";

    public GameObject activityImage;
    public GameObject inactivityImage;
    public TextMeshProUGUI inactivityImageText;

    public GameObject selectionButton;
    public GameObject selectionButtonActive;
    public GameObject selectionButtonInactive;

    public GameObject editButton;
    /// <summary>
    /// Inspector data stored under the name deleteButton still loads into this field.
    /// </summary>
    [FormerlySerializedAs("deleteButton")] public GameObject moreButton;
    public GameObject lockButton;
    public TextMeshProUGUI slotText;
    public TextMeshProUGUI slotTextActive;
    public TextMeshProUGUI slotTextInactive;

    /// <summary>
    /// Zero-based slot position; the number shown to the player is slotIndex + 1, so index 0
    /// appears as "1". It stays -1 until Initialize sets it.
    /// </summary>
    private int slotIndex = -1;

    /// <summary>
    /// These three flags are set by Initialize; isEmpty is also changed later by a confirmed delete
    /// and by OnDuplicated.
    /// </summary>
    private bool isUnlocked = false;
    private bool isSelected = false;
    private bool isEmpty = false;
    private AnthologySave anthologySave;

    private void OnLockedPopupDismissed()
    {
    }

    /// <summary>
    /// True when the save holds a custom, non-empty display name for this slot.
    /// </summary>
    private bool HasSlotName()
    {
        string slotName = anthologySave.GetDisplayName(slotIndex);
        return slotName != null && slotName.Length > 0;
    }

    /// <summary>
    /// Duplication needs all four conditions: this slot is empty, it is not the marked copy source,
    /// SaveSlotsItem.SlotIsCovered accepts its index, and the copy marker is valid for this
    /// anthology's save.
    /// </summary>
    private bool CanDuplicateHere()
    {
        return isEmpty && SaveSlotsItem.copySourceSlotIndex != slotIndex && SaveSlotsItem.SlotIsCovered(slotIndex) && SaveSlotsItem.CopyMarkerValid(anthologySave);
    }

    /// <summary>
    /// The localized message has YYY replaced by the value from GetSspaid and ZZZ by the localized
    /// cost text. "Yes" starts the unlock purchase, while "No" and the close button both go to an
    /// empty handler, so they only dismiss the popup.
    /// </summary>
    private void ShowLockedPopup()
    {
        string message = LocalizationManager2.Instance.GetLocalizedText("saveslotslocked");
        message = message.Replace("YYY", GameBalance.Instance.GetSspaid().ToString());
        message = message.Replace("ZZZ", SaveSlotsItem.GetLocalizedCostData());

        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), OnUnlockConfirmed, OnLockedPopupDismissed, OnLockedPopupDismissed, UiScreenId.popupTools, 0f, 28);
    }

    /// <summary>
    /// Clicking the slot that is already selected does nothing. An unlocked slot announces itself
    /// as the new selection, and a locked slot shows the unlock offer instead.
    /// </summary>
    public void OnSelectionButtonClick()
    {
        if (isSelected == true)
        {
            return;
        }

        if (isUnlocked == true)
        {
            EventDispatcher.Instance.Dispatch(onSaveSlotSelect, slotIndex);
        }
        else
        {
            ShowLockedPopup();
        }
    }

    public void OnEditButtonClick()
    {
        // The slot index goes through a static field, so it has to be set before the rename popup
        // is shown for the popup to know which slot to edit.
        PopupSaveSlotInput.extraData = slotIndex;
        CommonUserInterface.Instance.ShowPopupSaveSlotInput();
    }

    private void OnDeleteOptionClick()
    {
        // Reaches the delete confirmation from the options popup and passes a 0.25 delay on to
        // that popup.
        OnDeleteButtonClick(0.25f);
    }

    /// <summary>
    /// Deletion from the options menu applies only to a slot that is counted as empty, is not
    /// selected and still carries a custom name; deleting it then clears that name.
    /// </summary>
    private bool CanDelete()
    {
        return isEmpty && !isSelected && HasSlotName();
    }

    /// <summary>
    /// Returns early when the button or save is missing, or when the slot is locked. A non-empty
    /// slot always gets a clickable button. An empty slot gets one only if it can receive a
    /// duplicate or be deleted. The method runs last in Initialize, UpdateTitle, OnDuplicated and
    /// OnDeleteConfirmed, so its result replaces the interactable values those methods set earlier.
    /// </summary>
    public void RefreshMoreButton()
    {
        if (null == moreButton || anthologySave == null)
        {
            return;
        }

        if (isUnlocked == false)
        {
            return;
        }

        bool interactable = false;

        if (isEmpty == false)
        {
            interactable = true;
        }
        else
        {
            if (CanDuplicateHere())
            {
                interactable = true;
            }

            if (CanDelete())
            {
                interactable = true;
            }
        }

        moreButton.GetComponent<Button>().interactable = interactable;
    }

    /// <summary>
    /// Resets this slot's save for each story in the anthology's available list: the story state is
    /// reset and its sync level set to 0. The slot counter is then zeroed, the name cleared, and
    /// every label switched to the dimmed empty title.
    /// </summary>
    private void OnDeleteConfirmed()
    {
        AssetAnthology anthology = AssetLookup.FindAnthology(anthologySave.AnthologyIndex);
        if (null != anthology)
        {
            for (int i = 0; i < anthology.header.availableStories.Count; i++)
            {
                StorySaveData storySave = Account.Instance2.FindStorySave(anthology.header.availableStories[i], slotIndex);
                if (storySave != null)
                {
                    storySave.ResetState(true);
                    storySave.Header.SetSyncLevel(0);
                }
            }

            anthologySave.SetCounter(0, slotIndex);
            anthologySave.SetSlotNameTen(slotIndex, "");

            string title = LocalizationManager2.Instance.GetLocalizedText("saveslotstitleempty");
            slotText.text = title;
            slotText.SetText(title);
            slotTextActive.text = title;
            slotTextActive.SetText(title);
            slotTextInactive.text = title;
            slotTextInactive.SetText(title);

            slotText.alpha = 0.5f;
            slotTextActive.alpha = 0.5f;
            slotTextInactive.alpha = 0.5f;

            // A static flag that other code can read to learn that a slot was deleted.
            SaveSlotsItem.slotDeleted = true;

            // A selected slot reports its deletion through an event. Any other slot shows an info
            // popup and disables its own more button.
            if (isSelected == true)
            {
                EventDispatcher.Instance.Dispatch(onSaveSlotDelete, slotIndex);
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("saveslotsdeletepos"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.25f, 28);
                moreButton.GetComponent<Button>().interactable = false;
            }

            // This is set after the branch above. Because the name is now empty, CanDelete returns
            // false, so the refresh below makes the button clickable only if a duplicate can be
            // placed here.
            isEmpty = true;

            // If this slot in this anthology was the copy source, the marker is cleared so the
            // deleted data can no longer be duplicated.
            if (SaveSlotsItem.copySourceSlotIndex == slotIndex && SaveSlotsItem.copySourceAnthologyIndex == anthologySave.AnthologyIndex)
            {
                SaveSlotsItem.ClearCopyMarker();
            }

            RefreshMoreButton();

            // Sent so other slots re-evaluate their duplicate option; the 0f payload carries no
            // slot data.
            EventDispatcher.Instance.Dispatch(onSaveSlotCopyMarked, 0f);
        }
        else
        {
            GameUtils.LogDebugIfOn("OnDeleteButtonPositive(): currentAnthology is null");
        }

        // Runs even when the anthology lookup failed.
        Account.Instance2.CommitCurrentStory();
    }

    private void OnDeleteCancelled()
    {
    }

    private void OnDuplicateOptionClick()
    {
        // Only requests duplication into this slot; copying the data is left to whoever handles
        // the event.
        EventDispatcher.Instance.Dispatch(onSaveSlotDuplicateRequested, slotIndex);
    }

    /// <summary>
    /// Labels start at full opacity. An empty title falls back to placeholders: an empty slot gets
    /// the "empty" text, dimmed to 0.5 unless selected. A filled slot gets "saveslotstitle" with
    /// XXX replaced by the slot number, so index 2 reads "3".
    /// </summary>
    public void UpdateTitle(string title)
    {
        slotText.alpha = 1;
        slotTextActive.alpha = 1;
        slotTextInactive.alpha = 1;

        if (title == null || title.Length == 0)
        {
            int slotNumber = slotIndex + 1;

            if (isEmpty == true)
            {
                title = LocalizationManager2.Instance.GetLocalizedText("saveslotstitleempty");

                if (isSelected == false)
                {
                    slotText.alpha = 0.5f;
                    slotTextActive.alpha = 0.5f;
                    slotTextInactive.alpha = 0.5f;
                }
            }
            else
            {
                title = LocalizationManager2.Instance.GetLocalizedText("saveslotstitle").Replace("XXX", slotNumber.ToString());

                if (isSelected == false)
                {
                    moreButton.GetComponent<Button>().interactable = true;
                }
            }
        }
        else
        {
            if (isSelected == false)
            {
                moreButton.GetComponent<Button>().interactable = true;
            }
        }

        // Each of the three labels gets both a text assignment and a SetText call with the same
        // title.
        slotText.text = title;
        slotText.SetText(title);

        slotTextActive.text = title;
        slotTextActive.SetText(title);

        slotTextInactive.text = title;
        slotTextInactive.SetText(title);

        // Recomputes the more button, replacing any interactable value set above.
        RefreshMoreButton();
    }

    private void OnCopyOptionClick()
    {
        if (anthologySave == null)
        {
            return;
        }

        // An empty slot cannot be a copy source; only the button state is refreshed.
        if (isEmpty == true)
        {
            RefreshMoreButton();

            return;
        }

        // Marks this slot as the shared copy source. The anthology index is stored alongside it,
        // so the marker can be told apart between anthologies.
        SaveSlotsItem.copySourceSlotIndex = slotIndex;
        SaveSlotsItem.copySourceAnthologyIndex = anthologySave.AnthologyIndex;

        // Two copy events are logged: a generic one and one whose id has the slot index appended,
        // so slot 2 logs the id followed by "2".
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.saveSlts.ToString(), ClientEventCode.sltCopy.ToString(), AnalyticsEventId.slt.ToString(), false, false);
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.saveSlts.ToString(), ClientEventCode.sltCopy.ToString(), AnalyticsEventId.slt.ToString() + slotIndex.ToString(), false, false);

        // Lets every slot recheck CanDuplicateHere now that a source is marked.
        EventDispatcher.Instance.Dispatch(onSaveSlotCopyMarked, 0f);

        string title = LocalizationManager2.Instance.GetLocalizedText("saveslotscopymarked").Replace("XXX", SaveSlotsItem.GetSlotDisplayTitle(anthologySave, slotIndex));
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), title, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.25f, 28);
    }

    /// <summary>
    /// Needs both the store's product data and the balance entry for the save-slot SKU. When both
    /// exist, it opens the online resources popup with the text from ChooseLocalizedText01 followed
    /// by a uid query parameter carrying the device id. Otherwise it only logs.
    /// </summary>
    public void PurchaseProductWeb()
    {
        IPurchaseManager purchaseManager = PurchaseManagerBridge.Instance.GetPurchaseManager();
        LocalizedTextResolver productData = purchaseManager.GetProductData(GameBalance.Instance.GetSsskuText());
        ProductInfo productBalance = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetSsskuText());
        if (productData != null && productBalance != null)
        {
            CommonUserInterface.Instance.ShowPopupOnlineResources(productBalance.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId, 2);
        }
        else
        {
            GameUtils.LogDebugIfOn("SaveSlotObject.PurchaseProductWeb(): productData or productBalanceData is null");
        }
    }

    private void OnOptionsPopupClose()
    {
    }

    public void OnMoreButtonClick()
    {
        // Does nothing for a locked slot, before story flag 25 is set, or while another generic
        // popup is open, which prevents popups from stacking.
        if (anthologySave == null || isUnlocked == false)
        {
            return;
        }

        if (!Account.Instance2.IsStoryFlagSet(25))
        {
            return;
        }

        if (CommonUserInterface.Instance.AnyGenericPopupIsActive())
        {
            return;
        }

        string slotTitle = SaveSlotsItem.GetSlotDisplayTitle(anthologySave, slotIndex);
        string title;

        // A filled slot offers copy. It also offers delete only when it is not selected, so the
        // active save cannot be deleted from here.
        if (isEmpty == false)
        {
            title = LocalizationManager2.Instance.GetLocalizedText("saveslotsoptionsbody").Replace("XXX", slotTitle);

            if (isSelected == true)
            {
                CommonUserInterface.Instance.ShowGenericPopupOneOverride(slotTitle, title, LocalizationManager2.Instance.GetLocalizedText("saveslotsoptioncopy"), OnCopyOptionClick, UiScreenId.popupTools, 0f, 28);
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(slotTitle, title, LocalizationManager2.Instance.GetLocalizedText("saveslotsoptiondelete"), LocalizationManager2.Instance.GetLocalizedText("saveslotsoptioncopy"), OnDeleteOptionClick, OnCopyOptionClick, OnOptionsPopupClose, UiScreenId.popupTools, 0f, 28);
            }

            return;
        }

        // An empty slot may offer duplicate, delete, both or neither. Duplicate takes priority in
        // choosing the popup, and its texts name the source slot's title.
        bool canDuplicate = CanDuplicateHere();
        bool canDelete = CanDelete();

        if (canDuplicate)
        {
            string sourceTitle = SaveSlotsItem.GetSlotDisplayTitle(anthologySave, SaveSlotsItem.copySourceSlotIndex);
            string duplicateBody = LocalizationManager2.Instance.GetLocalizedText("saveslotsduplicatebody").Replace("XXX", sourceTitle);
            string duplicateButton = LocalizationManager2.Instance.GetLocalizedText("saveslotsoptionduplicate").Replace("XXX", sourceTitle);

            if (canDelete == true)
            {
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(slotTitle, duplicateBody, duplicateButton, LocalizationManager2.Instance.GetLocalizedText("saveslotsoptiondelete"), OnDuplicateOptionClick, OnDeleteOptionClick, OnOptionsPopupClose, UiScreenId.popupTools, 0f, 28);
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopupOneOverride(slotTitle, duplicateBody, duplicateButton, OnDuplicateOptionClick, UiScreenId.popupTools, 0f, 28);
            }

            return;
        }

        if (canDelete)
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(slotTitle, LocalizationManager2.Instance.GetLocalizedText("saveslotsoptionsbody").Replace("XXX", slotTitle), LocalizationManager2.Instance.GetLocalizedText("saveslotsoptiondelete"), OnDeleteOptionClick, UiScreenId.popupTools, 0f, 28);
        }
        else
        {
            // With no option available, the button state is corrected instead of showing a popup.
            RefreshMoreButton();
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// The flag must change before UpdateTitle so the title and button logic treat the slot as
    /// filled.
    /// </summary>
    public void OnDuplicated(string title)
    {
        isEmpty = false;
        UpdateTitle(title);
        RefreshMoreButton();
    }

    /// <summary>
    /// Stores the state, then picks a title the same way UpdateTitle does. The inactivity badge
    /// shows the slot number.
    /// </summary>
    public void Initialize(AnthologySave anthology, bool unlocked, bool selected, string title, int index, bool empty)
    {
        isSelected = selected;
        anthologySave = anthology;
        isUnlocked = unlocked;
        slotIndex = index;
        isEmpty = empty;

        int slotNumber = slotIndex + 1;

        slotText.alpha = 1;
        slotTextActive.alpha = 1;
        slotTextInactive.alpha = 1;

        bool showsEmptyTitle = false;

        if (title == null || title.Length == 0)
        {
            if (isEmpty == true)
            {
                title = LocalizationManager2.Instance.GetLocalizedText("saveslotstitleempty");
                if (selected == false)
                {
                    slotText.alpha = 0.5f;
                    slotTextActive.alpha = 0.5f;
                    slotTextInactive.alpha = 0.5f;
                }
                showsEmptyTitle = true;
            }
            else
            {
                title = LocalizationManager2.Instance.GetLocalizedText("saveslotstitle").Replace("XXX", slotNumber.ToString());
            }
        }

        slotText.text = title;
        slotText.SetText(title);

        slotTextActive.text = title;
        slotTextActive.SetText(title);

        slotTextInactive.text = title;
        slotTextInactive.SetText(title);

        inactivityImageText.text = slotNumber.ToString();
        inactivityImageText.SetText(slotNumber.ToString());

        // The inactivity image is drawn at 0.75 opacity.
        inactivityImage.GetComponent<CanvasGroup>().alpha = 0.75f;

        // A locked slot shows only the inactive selection button and the inactivity image; the
        // edit, more and lock buttons are hidden.
        if (unlocked == false)
        {
            selectionButton.SetActive(false);
            selectionButtonActive.SetActive(false);
            selectionButtonInactive.SetActive(true);

            activityImage.gameObject.SetActive(false);
            inactivityImage.gameObject.SetActive(true);
            editButton.gameObject.SetActive(false);
            moreButton.gameObject.SetActive(false);
            lockButton.gameObject.SetActive(false);
        }
        else
        {
            selectionButtonInactive.SetActive(false);
            editButton.gameObject.SetActive(true);

            // In an unlocked slot, a selected slot starts with a disabled more button, and an
            // unselected one starts with it enabled.
            if (selected == true)
            {
                selectionButtonActive.SetActive(true);
                selectionButton.SetActive(false);

                activityImage.gameObject.SetActive(true);
                inactivityImage.gameObject.SetActive(false);

                moreButton.gameObject.SetActive(true);
                moreButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                selectionButtonActive.SetActive(false);
                selectionButton.SetActive(true);

                activityImage.gameObject.SetActive(false);
                inactivityImage.gameObject.SetActive(true);

                moreButton.gameObject.SetActive(true);
                moreButton.GetComponent<Button>().interactable = true;
            }

            lockButton.gameObject.SetActive(false);
        }

        // An empty slot showing the placeholder title starts with the more button disabled.
        if (isEmpty & showsEmptyTitle)
        {
            moreButton.GetComponent<Button>().interactable = false;
        }

        // The lock button appears only when exactly one of the edit and more buttons is active.
        if (editButton.activeSelf == true || moreButton.activeSelf == true)
        {
            if (editButton.activeSelf == false || moreButton.activeSelf == false)
            {
                lockButton.gameObject.SetActive(true);
            }
        }

        // The final word on the more button for unlocked slots; a locked slot makes it return
        // early.
        RefreshMoreButton();
    }

    private void OnUnlockConfirmed()
    {
        // The purchase manager is initialized before the product lookup in PurchaseProductWeb uses
        // it.
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        PurchaseProductWeb();
    }

    public void OnLockButtonClick()
    {
        ShowLockedPopup();
    }

    /// <summary>
    /// When there is no custom name, the confirmation names the slot by its number, so index 0
    /// reads "1". The delay is forwarded to the popup, and "yes" runs OnDeleteConfirmed.
    /// </summary>
    public void OnDeleteButtonClick(float delay = 0.0f)
    {
        string message = LocalizationManager2.Instance.GetLocalizedText("saveslotsdelete");
        string slotName = anthologySave.GetDisplayName(slotIndex);

        if (slotName.Length == 0)
        {
            slotName = (slotIndex + 1).ToString();
        }

        message = message.Replace("XXX", slotName);

        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), message, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), OnDeleteConfirmed, OnDeleteCancelled, UiScreenId.popupSignInQuestion, delay, 28);
    }
}
