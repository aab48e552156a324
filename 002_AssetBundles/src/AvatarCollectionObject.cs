/*
 * A Unity UI row that shows either one avatar collection slot or a special entry row, and turns
 * its button clicks into named events on EventDispatcher. The owner calls InitializeAsEntryRow or
 * Initialize to set the labels and to choose which of the normal, active or locked selection
 * buttons and the edit, delete and lock buttons are visible. The stored avatarData, index and
 * isEntry then decide what each click does. Select and edit dispatch straight away, while delete
 * and subscribe first open a yes/no popup, and only the yes callback dispatches.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class AvatarCollectionObject : MonoBehaviour
{
    // messaging
    public const string onAvatarCollectionSelect = "OnAvatarCollectionSelect";
    public const string onAvatarCollectionRestoreEntry = "OnAvatarCollectionRestoreEntry";
    public const string onAvatarCollectionEdit = "OnAvatarCollectionEdit";
    public const string onAvatarCollectionDelete = "OnAvatarCollectionDelete";
    public const string onAvatarCollectionsGamePassSubscribePositive = "OnAvatarCollectionsGamePassSubscribePositive";
    public const string onAvatarCollectionsGamePassSubscribeNegative = "OnAvatarCollectionsGamePassSubscribeNegative";
    public GameObject selectedFilterMarker;
    public GameObject indexBadge;
    public GameObject indexBadgeAlternative;
    public TextMeshProUGUI indexText;
    public GameObject selectionButton;
    public GameObject selectionButtonActive;
    public GameObject selectionButtonLocked;
    public GameObject editButton;
    public GameObject deleteButton;
    public GameObject lockButton;
    public TextMeshProUGUI selectionText;
    public TextMeshProUGUI selectionTextActive;
    public TextMeshProUGUI selectionTextLocked;
    /// <summary>
    /// Null for the entry row, so the edit and delete click handlers do nothing there and non-entry
    /// selection is skipped.
    /// </summary>
    private AvatarSaveData avatarData;
    /// <summary>
    /// Zero-based slot position, -1 for the entry row, and shown to the user as index + 1.
    /// </summary>
    private int index;
    /// <summary>
    /// Makes OnSelectionButtonClick take the subscription check path instead of dispatching a
    /// select event.
    /// </summary>
    private bool isEntry;

    /// <summary>
    /// Sets up the row that has no save data; the edit and delete buttons stay visible but cannot
    /// be clicked, and the lock button is hidden.
    /// </summary>
    public void InitializeAsEntryRow(bool isSelected)
    {
        this.avatarData = null;
        this.isEntry = true;
        this.index = -1;
        string slotLabel = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsentrytitle");
        this.selectionText.text = slotLabel;
        // Each label gets the same string through both the text property and SetText.
        this.selectionText.SetText(slotLabel, true);
        this.selectionTextActive.text = slotLabel;
        this.selectionTextActive.SetText(slotLabel, true);
        this.selectionTextLocked.text = slotLabel;
        this.selectionTextLocked.SetText(slotLabel, true);
        this.indexText.text = "";
        this.indexText.SetText("", true);
        this.indexBadge.SetActive(true);
        this.indexBadge.GetComponent<CanvasGroup>().alpha = 1;
        this.indexBadgeAlternative.SetActive(false);
        this.selectionButtonLocked.SetActive(false);
        this.editButton.gameObject.SetActive(true);
        // Alpha stays at 1, so the disabled buttons look unchanged and only lose interaction and
        // raycasts.
        SetButtonAsDisabled(this.editButton, true);
        this.deleteButton.gameObject.SetActive(true);
        SetButtonAsDisabled(this.deleteButton, true);
        this.lockButton.gameObject.SetActive(false);
        // A selected row swaps the plain selection button for the active one, shows the marker and
        // hides the index badge.
        if (isSelected)
        {
            this.selectionButtonActive.SetActive(true);
            this.selectionButton.SetActive(false);
            this.selectedFilterMarker.SetActive(true);
            this.indexBadge.SetActive(false);
        }
        else
        {
            this.selectionButtonActive.SetActive(false);
            this.selectionButton.SetActive(true);
            this.selectedFilterMarker.SetActive(false);
        }
    }

    /// <summary>
    /// Expects a non-null avatarData, because Tag is read without a check. It re-enables edit and
    /// delete, which undoes what InitializeAsEntryRow applies.
    /// </summary>
    public void Initialize(bool isUnlocked, int index, AvatarSaveData avatarData, bool isActive)
    {
        this.isEntry = false;
        SetButtonAsDisabled(this.editButton, false);
        SetButtonAsDisabled(this.deleteButton, false);
        this.avatarData = avatarData;
        this.index = index;
        // Display numbering is one-based, so index 0 shows "1".
        int viewIndex = index + 1;
        string slotLabel = avatarData.Tag;
        if ((null == slotLabel) || (slotLabel.Length == 0))
        {
            // An empty or null Tag falls back to the localized empty-slot title before truncation.
            slotLabel = LocalizationManager2.Instance.GetLocalizedText("saveslotstitleempty");
        }
        slotLabel = GameUtils.TruncateAtIndex(slotLabel, 16, "...");
        this.selectionText.text = slotLabel;
        this.selectionText.SetText(slotLabel, true);
        this.selectionTextActive.text = slotLabel;
        this.selectionTextActive.SetText(slotLabel, true);
        this.selectionTextLocked.text = slotLabel;
        this.selectionTextLocked.SetText(slotLabel, true);
        this.indexText.text = viewIndex.ToString();
        this.indexText.SetText(viewIndex.ToString(), true);
        this.indexBadge.SetActive(true);
        this.indexBadge.GetComponent<CanvasGroup>().alpha = 1;
        this.indexBadgeAlternative.SetActive(false);
        // A locked slot shows only the locked selection button and hides the marker and all action
        // buttons.
        if (!isUnlocked)
        {
            this.selectionButton.SetActive(false);
            this.selectionButtonActive.SetActive(false);
            this.selectionButtonLocked.SetActive(true);
            this.selectedFilterMarker.SetActive(false);
            this.editButton.gameObject.SetActive(false);
            this.deleteButton.gameObject.SetActive(false);
            this.lockButton.gameObject.SetActive(false);
        }
        else
        {
            this.selectionButtonLocked.SetActive(false);
            this.editButton.gameObject.SetActive(true);
            this.deleteButton.gameObject.SetActive(true);
            this.lockButton.gameObject.SetActive(false);
            // An active slot mirrors the selected entry row: active button and marker on, index
            // badge off.
            if(isActive)
            {
                this.selectionButtonActive.SetActive(true);
                this.selectionButton.SetActive(false);
                this.selectedFilterMarker.SetActive(true);
                this.indexBadge.SetActive(false);
            }
            else
            {
                this.selectionButtonActive.SetActive(false);
                this.selectionButton.SetActive(true);
                this.selectedFilterMarker.SetActive(false);
            }
        }
    }

    public void OnLockButtonClick()
    {

    }

    /// <summary>
    /// Adds a CanvasGroup when the button has none, so callers never need to set one up; both
    /// states keep alpha at 1 and differ only in interactable and blocksRaycasts.
    /// </summary>
    private void SetButtonAsDisabled(GameObject targetButton, bool isDisabled)
    {
        CanvasGroup canvasGroup = targetButton.GetComponent<CanvasGroup>();
        if (null == canvasGroup)
        {
            canvasGroup = targetButton.AddComponent<CanvasGroup>();
        }
        if (isDisabled)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
        else
        {
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Builds the confirmation text by replacing "XXX" in the localized message with the slot
    /// label; an empty Tag uses the one-based number instead, e.g. index 2 gives "3".
    /// </summary>
    public void OnDeleteButtonClick()
    {
        if (null != this.avatarData)
        {
            string deleteMessage = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsdelete");
            string slotLabel = this.avatarData.Tag;
            if ((null == slotLabel) || (slotLabel.Length == 0))
            {
                slotLabel = (this.index + 1).ToString();
            }
            slotLabel = GameUtils.TruncateAtIndex(slotLabel, 16, "...");
            deleteMessage = deleteMessage.Replace("XXX", slotLabel);
            // Nothing is deleted here; only the yes button reaches OnDeleteConfirm.
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), deleteMessage, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(OnDeleteConfirm), new UnityAction(OnDeleteCancel), UiScreenId.popupSignInQuestion, 0f, 28);
        }
    }

    private void OnDeleteConfirm()
    {
        // Sends the zero-based index, not the number the user sees.
        EventDispatcher.Instance.Dispatch(onAvatarCollectionDelete, this.index);
    }

    private void OnDeleteCancel()
    {

    }

    public void OnEditButtonClick()
    {
        if (null != this.avatarData)
        {
            EventDispatcher.Instance.Dispatch(onAvatarCollectionEdit, this.index);
        }
    }

    public void OnSelectionButtonClick()
    {
        // For the entry row, a null result from EntryRegistry.FindActiveEntryByKey for the game
        // pass opens the subscription prompt; otherwise the restore event is dispatched.
        if (this.isEntry)
        {
            if (EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true) == null)
            {
                OnSelectionButtonLockedClick();
            }
            else
            {
                EventDispatcher.Instance.Dispatch(onAvatarCollectionRestoreEntry, 0f);
            }
        }
        else
        {
            if (null != this.avatarData)
            {
                EventDispatcher.Instance.Dispatch(onAvatarCollectionSelect, this.index);
            }
        }
    }

    public void OnSelectionButtonActiveClick()
    {
        // Clicking the already active button behaves exactly like the normal one, so reselecting
        // re-dispatches the same event.
        OnSelectionButtonClick();
    }

    public void OnSelectionButtonLockedClick()
    {
        // The pending upsell is recorded before the popup, so OnSubscribeConfirm can log it if the
        // user accepts.
        SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subAvColl);
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequiredtitle"), LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequired2"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(OnSubscribeConfirm), new UnityAction(OnSubscribeCancel), UiScreenId.popupSignInQuestion, 0f, 28);
    }

    private void OnSubscribeConfirm()
    {
        // Logs the recorded upsell before the positive subscribe event goes out; the no button
        // does nothing.
        SubscriptionUpsellTracker.LogPendingUpsell();
        EventDispatcher.Instance.Dispatch(onAvatarCollectionsGamePassSubscribePositive, 0f);
    }

    private void OnSubscribeCancel()
    {

    }
}
