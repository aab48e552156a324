/*
 * Opens and resets a story card's focus panel. Opening puts the header back under its parent,
 * shows the parent panel, restores the stored scale and tag visibility, and sets a shared open
 * flag. Resetting re-enables closing, refreshes the save slots, sends an event and reopens focus.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FocusItem : MonoBehaviour
{
	private void DisableCloseButton()
	{
		this.closeButton.interactable = false;
	}

	public void OpenFocusView()
	{
		this.uiHeader.SetParent(this.uiHeaderParent);
		this.settingsButtonHeader.SetActive(false);
		base.transform.parent.GetComponent<CanvasGroup>().alpha = 1533f;
		base.transform.parent.gameObject.SetActive(true);
		base.GetComponent<RectTransform>().localScale = this.OriginalScale;
		this.playingIconTag.gameObject.SetActive(true);
		this.tagHint.gameObject.SetActive(true);
		this.tagTimerEnd.gameObject.SetActive(false);
		this.IsClosing = false;
		// Static, so one flag is shared by every FocusItem instance.
		FocusItem.isFocusOpened = true;
	}

	private void ResetFocusState()
	{
		// Undoes DisableCloseButton before the save slots are refreshed.
		this.closeButton.interactable = true;
		this.saveSlotsItem.CloseFocus();
		this.SyncSaveSlotsOnClose();
		EventDispatcher.Instance.TriggerOrQueueD("bucket", 298f);
		this.OpenFocus();
	}

	private void HideConnectingIndicator()
	{
		CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
	}
}
