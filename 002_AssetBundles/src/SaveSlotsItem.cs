/*
 * Runs the save-slot panel for one story collection. InitializeSlots looks up the collection's
 * AnthologySave and sets up each SaveSlotObject row: whether it is usable, whether it is active,
 * its name and whether it is empty. While the panel is enabled, dispatcher events for select,
 * delete, copy-mark, duplicate, rename and refresh are routed to handlers here, and OnDisable
 * removes them again. The static flags and copy marker are public state: the flags are reset each
 * time the panel opens, and the marker is cleared on close or after any duplicate attempt. Every
 * exit path goes through CloseFocus, which restores focus and hides the parent object.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// The component sits under a parent holding a CanvasGroup, because closing fades and deactivates
/// that parent rather than this object.
/// </summary>
public class SaveSlotsItem : MonoBehaviour
{
	/// <summary>
	/// Row i shows slot i, so DuplicateSlot and the rename handler index this list directly with a
	/// slot index.
	/// </summary>
	public List<SaveSlotObject> saveSlots = new List<SaveSlotObject>();
	/// <summary>
	/// These four flags start false on every OnEnable and are set by the matching handlers, so they
	/// describe only the current opening of the panel.
	/// </summary>
	public static bool slotChanged = false;
	public static bool slotDeleted = false;
	public static bool slotEdited = false;
	public static bool slotDuplicated = false;
	/// <summary>
	/// A value of -1 in both marker fields means no slot is marked as a copy source;
	/// CopyMarkerValid rejects any other mismatch too.
	/// </summary>
	public static int copySourceSlotIndex = -1;
	public static int copySourceAnthologyIndex = -1;
	/// <summary>
	/// Holds the title written by the last successful duplicate, before the marker is cleared.
	/// </summary>
	public static string duplicatedSlotTitle = "";

	public const float menuPopupDelay = 0.25f;
	/// <summary>
	/// Source titles longer than 15 characters are cut to this many characters before "..." is
	/// added.
	/// </summary>
	public const int duplicatedTitleSourceMaxLength = 12;
	public const string onSaveSlotsItemClose = "OnSaveSlotsItemClose";
	public const string onSaveSlotsItemSlotChanged = "OnSaveSlotsItemSlotChanged";
	public const string onSaveSlotsItemSlotDeleted = "OnSaveSlotsItemSlotDeleted";
	public const string onSaveSlotsItemSlotDuplicated = "OnSaveSlotsItemSlotDuplicated";
	public const string onSaveSlotsExpiredPassSubscribePositive = "OnSaveSlotsExpiredPassSubscribePositive";

	/// <summary>
	/// Hard upper bound for slot indices in the static checks, which do not know how many rows
	/// saveSlots holds.
	/// </summary>
	private const int maxSaveSlots = 10;
	/// <summary>
	/// Story flag that records whether the info popup has been shown once already.
	/// </summary>
	private const int saveSlotsInfoFlag = 25;

	/// <summary>
	/// Captured in Start and written back in PreCloseFocus, so the panel reopens at its original
	/// scale.
	/// </summary>
	private Vector3 initialScale;
	private AnthologySave anthologySave;
	/// <summary>
	/// Used whenever the marked source is no longer usable: it drops the marker and refreshes every
	/// row's more button before showing the popup.
	/// </summary>
	private void ShowCopyLostPopup()
	{
		ClearCopyMarker();
		RefreshMoreButtons();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("saveslotscopylost"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, menuPopupDelay, 28);
	}

	/// <summary>
	/// The checks run from cheapest to strictest, and each failure stops the copy before Account is
	/// touched.
	/// </summary>
	public void DuplicateSlot(int targetSlotIndex)
	{
		if (anthologySave == null)
		{
			GameUtils.LogDebugIfOn("SaveSlotsItem.DuplicateSlot(): anthologySave is null");
			return;
		}

		// The target must fit both the row list and the 10-slot limit; otherwise
		// saveSlots[targetSlotIndex] below could go out of range.
		if (targetSlotIndex < 0 || targetSlotIndex >= saveSlots.Count || targetSlotIndex >= maxSaveSlots)
		{
			GameUtils.LogDebugIfOn("SaveSlotsItem.DuplicateSlot(): wrong target slot index:" + targetSlotIndex.ToString());
			return;
		}

		// Copying a slot onto itself counts as a lost marker, so the user sees the same popup as
		// for an invalid source.
		if (!CopyMarkerValid(anthologySave) || copySourceSlotIndex == targetSlotIndex)
		{
			ShowCopyLostPopup();
			return;
		}

		// A target that is locked or already holds progress is skipped without a popup, so
		// existing saves are never overwritten.
		if (!SlotIsCovered(targetSlotIndex) || SlotHasData(anthologySave.AnthologyIndex, targetSlotIndex))
		{
			RefreshMoreButtons();
			return;
		}

		// The source index goes into a local because ClearCopyMarker below resets the static
		// field.
		int sourceSlotIndex = copySourceSlotIndex;
		string newTitle = BuildDuplicatedSlotTitle(GetSlotDisplayTitle(anthologySave, sourceSlotIndex));
		// If Account reports failure, the marker is cleared through the lost-copy popup and
		// nothing else changes.
		if (!Account.Instance2.DuplicateSaveSlot(anthologySave.AnthologyIndex, sourceSlotIndex, targetSlotIndex, newTitle))
		{
			ShowCopyLostPopup();
			return;
		}
		duplicatedSlotTitle = newTitle;
		ClearCopyMarker();

		// The second event adds the slot number to the id (slot 3 gives "slt3"), so there is one
		// total and one count per slot.
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.saveSlts.ToString(), ClientEventCode.sltDup.ToString(), AnalyticsEventId.slt.ToString(), false, false);
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.saveSlts.ToString(), ClientEventCode.sltDup.ToString(), AnalyticsEventId.slt.ToString() + targetSlotIndex.ToString(), false, false);

		// Duplicating into an inactive slot keeps the panel open: the data is saved, the row shows
		// the new title and a confirmation popup appears.
		if (targetSlotIndex != anthologySave.ActiveSaveSlot)
		{
			slotDuplicated = true;
			Account.Instance2.SaveAll();
			saveSlots[targetSlotIndex].OnDuplicated(newTitle);
			RefreshMoreButtons();
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("saveslotsduplicatepos").Replace("XXX", newTitle), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, menuPopupDelay, 28);
			return;
		}

		// When the target is the active slot, ActiveAnthologyIndex is set to -1 in the same way as
		// a slot switch, and the panel closes.
		Account.Instance2.ActiveAnthologyIndex = -1;
		slotChanged = true;
		EventDispatcher.Instance.Dispatch(onSaveSlotsItemSlotDuplicated, targetSlotIndex);
		CloseFocus();
	}

	/// <summary>
	/// Can be called again at any time to rebuild every row, for example after a purchase or a sync
	/// changes premium access.
	/// </summary>
	public void InitializeSlots(int anthologyIndex)
	{
		anthologySave = Account.Instance2.FindAnthologyEntry(anthologyIndex);

		if (anthologySave != null)
		{
			for (int slotIndex = 0; slotIndex < saveSlots.Count; slotIndex++)
			{
				StorySaveData storySave = null;
				// Each slot's emptiness is read from the collection's first story; with no such
				// story, every row counts as empty.
				int storyIndex = AssetLookup.GetFirstStoryIndex(anthologySave.AnthologyIndex);
				if (storyIndex >= 0)
				{
					storySave = Account.Instance2.FindStorySave(storyIndex, slotIndex);
				}

				bool isEmpty = true;
				if (storySave != null && !storySave.Header.IsProgressUnset())
				{
					isEmpty = false;
				}

				// A row is usable with premium, below the free count, or when it is the active
				// slot; with 3 free slots and slot 5 active, rows 0, 1, 2 and 5 are usable without
				// premium.
				saveSlots[slotIndex].Initialize(anthologySave,
					Account.Instance2.HasPremiumAccess() ||
					slotIndex < GameBalance.Instance.GetSsfree() ||
					slotIndex == anthologySave.ActiveSaveSlot,
					slotIndex == anthologySave.ActiveSaveSlot,
					anthologySave.GetDisplayName(slotIndex),
					slotIndex,
					isEmpty
				);
			}
		}
		else
		{
			GameUtils.LogDebugIfOn("SaveSlotsItem.InitializeSlots(): anthologySave is null");
		}

		// The info popup opens by itself only until ShowInfoDelayed sets this flag.
		if (!Account.Instance2.IsStoryFlagSet(saveSlotsInfoFlag))
		{
			StartCoroutine(ShowInfoDelayed());
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		initialScale = transform.localScale;
	}

	private void OnEnable()
	{
		// Resetting here means the flags read after closing reflect only this session of the
		// panel.
		slotChanged = false;
		slotDeleted = false;
		slotEdited = false;
		slotDuplicated = false;

		// Each subscription has a matching UnsubscribeC in OnDisable, so handlers never fire while
		// the panel is hidden.
		EventDispatcher.Instance.Subscribe("OnSaveSlotSelect", new UnityEngine.Events.UnityAction(OnSaveSlotSelect));
		EventDispatcher.Instance.Subscribe("OnSaveSlotDelete", new UnityEngine.Events.UnityAction(OnSaveSlotDelete));
		EventDispatcher.Instance.Subscribe("OnSaveSlotCopyMarked", new UnityEngine.Events.UnityAction(OnSaveSlotCopyMarked));
		EventDispatcher.Instance.Subscribe("OnSaveSlotDuplicateRequested", new UnityEngine.Events.UnityAction(OnSaveSlotDuplicateRequested));
		EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", new UnityEngine.Events.UnityAction(OnPurchasingViewLeave));
		EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", new UnityEngine.Events.UnityAction(OnApplicationFocusBasicSyncSuccess));
		EventDispatcher.Instance.Subscribe("OnPopupSaveSlotInputEndEdit", new UnityEngine.Events.UnityAction(OnPopupSaveSlotInputEndEdit));
		EventDispatcher.Instance.Subscribe("OnPopupSaveSlotInputCancel", new UnityEngine.Events.UnityAction(OnPopupSaveSlotInputCancel));
	}

	private void OnDisable()
	{
		// Clearing the marker on disable keeps a copy source from carrying over into a later
		// opening or another collection.
		ClearCopyMarker();
		EventDispatcher.Instance.UnsubscribeC("OnSaveSlotSelect", new UnityEngine.Events.UnityAction(OnSaveSlotSelect));
		EventDispatcher.Instance.UnsubscribeC("OnSaveSlotDelete", new UnityEngine.Events.UnityAction(OnSaveSlotDelete));
		EventDispatcher.Instance.UnsubscribeC("OnSaveSlotCopyMarked", new UnityEngine.Events.UnityAction(OnSaveSlotCopyMarked));
		EventDispatcher.Instance.UnsubscribeC("OnSaveSlotDuplicateRequested", new UnityEngine.Events.UnityAction(OnSaveSlotDuplicateRequested));
		EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", new UnityEngine.Events.UnityAction(OnPurchasingViewLeave));
		EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", new UnityEngine.Events.UnityAction(OnApplicationFocusBasicSyncSuccess));
		EventDispatcher.Instance.UnsubscribeC("OnPopupSaveSlotInputEndEdit", new UnityEngine.Events.UnityAction(OnPopupSaveSlotInputEndEdit));
		EventDispatcher.Instance.UnsubscribeC("OnPopupSaveSlotInputCancel", new UnityEngine.Events.UnityAction(OnPopupSaveSlotInputCancel));
	}

	private void OnSaveSlotSelect()
	{
		// The dispatcher's int payload is the selected slot; indices outside 0 to 9 are ignored.
		int slotIndex = EventDispatcher.Instance.GetIntDataC();
		if (slotIndex >= 0 && slotIndex < maxSaveSlots)
		{
			string message = LocalizationManager2.Instance.GetLocalizedText("saveslotsswitch");
			string slotName = anthologySave.GetDisplayName(slotIndex);
			// An unnamed slot shows its 1-based number, so slot 0 appears as "1".
			if (slotName.Length == 0)
			{
				slotName = (slotIndex + 1).ToString();
			}

			message = message.Replace("XXX", slotName);
			// The no button and closing the popup both call the empty negative handler, so they
			// only dismiss it.
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityEngine.Events.UnityAction(OnSaveSlotSwitchConfirmPositive), new UnityEngine.Events.UnityAction(OnSaveSlotSwitchConfirmNegative), new UnityEngine.Events.UnityAction(OnSaveSlotSwitchConfirmNegative), UiScreenId.popupTools, 0f, 28);
		}
	}

	private void OnPopupSaveSlotInputEndEdit()
	{
		// The slot being renamed comes from PopupSaveSlotInput.extraData; an empty title or a
		// negative index leaves the name unchanged.
		string title = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
		if (title != null && title.Length > 0 && PopupSaveSlotInput.extraData >= 0)
		{
			// Titles longer than 16 characters keep 16 and end in "...", so a 20-character name is
			// stored as 19 characters.
			if (title.Length > 16)
			{
				title = title.Substring(0, 16);
				title += "...";
			}

			anthologySave.SetSlotNameTen(PopupSaveSlotInput.extraData, title);
			saveSlots[PopupSaveSlotInput.extraData].UpdateTitle(title);
			slotEdited = true;
		}
	}

	private void OnSaveSlotSwitchConfirmPositive()
	{
		// The slot index is read from the dispatcher's int payload when the user confirms, not
		// from the earlier select event.
		int slotIndex = EventDispatcher.Instance.GetIntDataC();
		if (anthologySave != null)
		{
			Account.Instance2.ActiveAnthologyIndex = -1;

			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.saveSlts.ToString(), ClientEventCode.sltChng.ToString(), AnalyticsEventId.slt.ToString(), false, false);
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.saveSlts.ToString(), ClientEventCode.sltChng.ToString(), AnalyticsEventId.slt.ToString() + slotIndex.ToString(), false, false);

			anthologySave.ActiveSaveSlot = slotIndex;
			slotChanged = true;

			EventDispatcher.Instance.Dispatch(onSaveSlotsItemSlotChanged, slotIndex);
			CloseFocus();
		}
		else
		{
			GameUtils.LogDebugIfOn("SaveSlotsItem.OnSaveSlotSwitchConfirmPositive(): anthologySave is null");
		}
	}

	private void OnSaveSlotSwitchConfirmNegative()
	{
	}

	private void OnSaveSlotDelete()
	{
		// Deletion is only passed on through onSaveSlotsItemSlotDeleted, and then the panel
		// closes.
		EventDispatcher.Instance.Dispatch(onSaveSlotsItemSlotDeleted, 0f);
		CloseFocus();
	}

	private void OnSaveSlotCopyMarked()
	{
		RefreshMoreButtons();
	}

	private void OnPopupSaveSlotInputCancel()
	{
	}

	private void OnSaveSlotDuplicateRequested()
	{
		// The dispatcher's int payload is the target slot; the source comes from the static copy
		// marker.
		DuplicateSlot(EventDispatcher.Instance.GetIntDataC());
	}

	private void OnPurchasingViewLeave()
	{
		// Rebuilds the rows because usability depends on HasPremiumAccess, which a purchase can
		// change.
		InitializeSlots(anthologySave.AnthologyIndex);
	}

	private void OnApplicationFocusBasicSyncSuccess()
	{
		// Same rebuild after a sync, which can also change premium access or slot data.
		InitializeSlots(anthologySave.AnthologyIndex);
	}

	public void OnSaveSlotsItemClose()
	{
		CloseFocus();
	}

	public void ShowExpiredPassHint()
	{
		StartCoroutine(ShowExpiredPassHintDelayed());
	}

	private void OnExpiredPassSubscribePositive()
	{
		// Logs the upsell that ShowExpiredPassHintDelayed marked as pending before the offer was
		// shown.
		SubscriptionUpsellTracker.LogPendingUpsell();
		EventDispatcher.Instance.Dispatch(onSaveSlotsExpiredPassSubscribePositive, 0f);
	}

	private void OnExpiredPassSubscribeNegative()
	{
	}

	/// <summary>
	/// Each row redraws its own more button, which lets a row's menu follow changes to the copy
	/// marker.
	/// </summary>
	public void RefreshMoreButtons()
	{
		for (int slotIndex = 0; slotIndex < saveSlots.Count; slotIndex++)
		{
			saveSlots[slotIndex].RefreshMoreButton();
		}
	}

	public static void ClearCopyMarker()
	{
		copySourceSlotIndex = -1;
		copySourceAnthologyIndex = -1;
	}

	/// <summary>
	/// A marker is valid only for the current collection and only while its slot can be opened and
	/// still holds progress.
	/// </summary>
	public static bool CopyMarkerValid(AnthologySave save)
	{
		if (save == null)
		{
			return false;
		}

		if (copySourceSlotIndex < 0 || copySourceSlotIndex >= maxSaveSlots)
		{
			return false;
		}

		if (copySourceAnthologyIndex != save.AnthologyIndex)
		{
			return false;
		}

		// The source may be a locked slot only if it is the active one, which matches the usable
		// rule in InitializeSlots.
		if (!SlotIsCovered(copySourceSlotIndex) && copySourceSlotIndex != save.ActiveSaveSlot)
		{
			return false;
		}

		return SlotHasData(save.AnthologyIndex, copySourceSlotIndex);
	}

	/// <summary>
	/// Unlike InitializeSlots, this check does not treat the active slot as usable, so callers add
	/// that case themselves.
	/// </summary>
	public static bool SlotIsCovered(int slotIndex)
	{
		if (slotIndex < 0 || slotIndex >= maxSaveSlots)
		{
			return false;
		}

		if (Account.Instance2.HasPremiumAccess())
		{
			return true;
		}

		if (slotIndex < GameBalance.Instance.GetSsfree())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true only when the collection's first story has a non-empty save header in that
	/// slot.
	/// </summary>
	public static bool SlotHasData(int anthologyIndex, int slotIndex)
	{
		if (slotIndex < 0 || slotIndex >= maxSaveSlots)
		{
			return false;
		}

		int storyIndex = AssetLookup.GetFirstStoryIndex(anthologyIndex);
		if (storyIndex < 0)
		{
			return false;
		}

		StorySaveData storySave = Account.Instance2.FindStorySave(storyIndex, slotIndex);
		if (storySave == null)
		{
			return false;
		}

		return !storySave.Header.IsProgressUnset();
	}

	/// <summary>
	/// The parent is made transparent and the scale reset before it is deactivated; deactivating it
	/// also runs OnDisable here.
	/// </summary>
	public void PreCloseFocus()
	{
		transform.parent.GetComponent<CanvasGroup>().alpha = 0;
		GetComponent<RectTransform>().localScale = initialScale;
		EventDispatcher.Instance.Dispatch(onSaveSlotsItemClose, 0.01f);

		transform.parent.gameObject.SetActive(false);
	}

	public void CloseFocus()
	{
		// Focus is restored before the close event is dispatched in PreCloseFocus.
		ApplicationFocusManager.Restore();
		PreCloseFocus();
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Matches titles built from the "saveslotstitle" template with a number of one or two digits:
	/// for a template "Slot XXX", "Slot 7" matches, while "Slot 123" and "Slot " do not.
	/// </summary>
	public static bool IsDefaultSlotTitle(string title)
	{
		if (title == null || title.Length == 0)
		{
			return false;
		}

		string template = LocalizationManager2.Instance.GetLocalizedText("saveslotstitle");
		int placeholderIndex = -1;
		if (template != null)
		{
			placeholderIndex = template.IndexOf("XXX", System.StringComparison.Ordinal);
		}

		if (placeholderIndex < 0)
		{
			return false;
		}

		string prefix = template.Substring(0, placeholderIndex);
		string suffix = template.Substring(placeholderIndex + 3);
		if (title.Length <= prefix.Length + suffix.Length)
		{
			return false;
		}

		if (!title.StartsWith(prefix, System.StringComparison.Ordinal) || !title.EndsWith(suffix, System.StringComparison.Ordinal))
		{
			return false;
		}

		string number = title.Substring(prefix.Length, title.Length - prefix.Length - suffix.Length);
		if (number.Length > 2)
		{
			return false;
		}

		for (int charIndex = 0; charIndex < number.Length; charIndex++)
		{
			if (!char.IsDigit(number[charIndex]))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// For a template "Copy of XXX" and the source "Copy of My long adventure...", the old prefix
	/// and "..." are removed, the 17-character "My long adventure" is cut to "My long adve", and
	/// the result is "Copy of My long adve...".
	/// </summary>
	public static string BuildDuplicatedSlotTitle(string sourceTitle)
	{
		string title = "";
		if (sourceTitle != null)
		{
			title = sourceTitle;
		}

		string template = LocalizationManager2.Instance.GetLocalizedText("saveslotscopyof");

		string prefix = "";
		string suffix = "";
		int placeholderIndex = -1;

		if (template != null)
		{
			placeholderIndex = template.IndexOf("XXX", System.StringComparison.Ordinal);
		}

		if (placeholderIndex >= 0)
		{
			prefix = template.Substring(0, placeholderIndex);
			suffix = template.Substring(placeholderIndex + 3);
		}

		// Removing an existing prefix and suffix first keeps copies of copies from stacking "Copy
		// of" twice; an empty or placeholder-free template skips this step.
		if (prefix.Length + suffix.Length > 0 && title.Length > prefix.Length + suffix.Length && title.StartsWith(prefix, System.StringComparison.Ordinal) && title.EndsWith(suffix, System.StringComparison.Ordinal))
		{
			title = title.Substring(prefix.Length, title.Length - prefix.Length - suffix.Length);
		}

		bool truncated = false;
		// A trailing "..." from an earlier cut is removed and added back later, so it never
		// appears twice.
		if (title.EndsWith("...", System.StringComparison.Ordinal))
		{
			title = title.Substring(0, title.Length - 3);
			truncated = true;
		}

		// Default titles such as slot-number names are never cut, even when longer than 15
		// characters.
		if (title.Length > 15 && !IsDefaultSlotTitle(title))
		{
			int cutLength = duplicatedTitleSourceMaxLength;
			// If the cut would split a surrogate pair, one fewer character is kept so no half
			// character is left.
			if (char.IsHighSurrogate(title[cutLength - 1]))
			{
				cutLength--;
			}
			title = title.Substring(0, cutLength);

			truncated = true;
		}

		title = title.TrimEnd();

		if (truncated)
		{
			title += "...";
		}

		// The final Trim removes spaces that an empty title would leave next to the prefix or
		// suffix.
		return (prefix + title + suffix).Trim();
	}

	/// <summary>
	/// An unnamed slot gets the numbered default title, a form that IsDefaultSlotTitle recognizes.
	/// </summary>
	public static string GetSlotDisplayTitle(AnthologySave save, int slotIndex)
	{
		string displayTitle = "";
		if (save != null)
		{
			displayTitle = save.GetDisplayName(slotIndex);
		}

		if (displayTitle == null || displayTitle.Length == 0)
		{
			int slotNumber = slotIndex + 1;
			displayTitle = LocalizationManager2.Instance.GetLocalizedText("saveslotstitle").Replace("XXX", slotNumber.ToString());
		}

		return displayTitle;
	}

	private IEnumerator ShowInfoDelayed()
	{
		// The flag is set only after the popup has opened, so the info opens by itself once.
		yield return new WaitForSeconds(0.5f);
		OnInfoButtonClick();
		Account.Instance2.AddToBucket(saveSlotsInfoFlag);
	}

	public void OnInfoButtonClick()
	{
		string message = LocalizationManager2.Instance.GetLocalizedText("saveslotsinfo");
		// XXX is replaced by the free slot count, YYY by the paid count and ZZZ by the price
		// label.
		message = message.Replace("XXX", GameBalance.Instance.GetSsfree().ToString());
		message = message.Replace("YYY", GameBalance.Instance.GetSspaid().ToString());
		message = message.Replace("ZZZ", GetLocalizedCostData());

		// Russian gets 24 instead of 22 as the last popup argument; every other language uses
		// 22.
		if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0, 24);
		}
		else
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0, 22);
		}
	}

	public static string GetLocalizedCostData()
	{
		// Both lookups use the same SKU text, and a label is built only when both succeed.
		LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetSsskuText());
		ProductInfo productInfo = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetSsskuText());

		if (productData != null && productInfo != null)
		{
			if (productInfo.CanShowCoverCard())
			{
				return productInfo.BuildRubLabel();
			}
			else
			{
				return "USD " + productInfo.Suffix;
			}
		}

		// An empty result means the ZZZ placeholder is replaced by nothing.
		GameUtils.LogDebugIfOn("SaveSlotsItem.GetLocalizedCostData() - productData is null.");
		return "";
	}

	private IEnumerator ShowExpiredPassHintDelayed()
	{
		// After the delay, the offer is dropped if any popup or the full-screen block is already
		// active, so it never stacks on top of other UI.
		yield return new WaitForSeconds(0.15f);

		if (CommonUserInterface.Instance.genericPopupTwoButtons.gameObject.activeSelf)
		{
			yield break;
		}

		if (CommonUserInterface.Instance.genericPopup.gameObject.activeSelf)
		{
			yield break;
		}

		if (CommonUserInterface.Instance.delayedFullScreenBlock.activeSelf)
		{
			yield break;
		}

		// The upsell is marked as pending before the popup, so OnExpiredPassSubscribePositive can
		// log it if the user accepts.
		SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subSaveSlt);
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("saveslotsexpiredpass"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityEngine.Events.UnityAction(OnExpiredPassSubscribePositive), new UnityEngine.Events.UnityAction(OnExpiredPassSubscribeNegative), new UnityEngine.Events.UnityAction(OnExpiredPassSubscribeNegative), UiScreenId.popupTools, 0, 28);
	}
}
