/*
 * Drives one chapter-snapshot entry in a list. Initialize takes a PlayerProgress and an index,
 * stores them, and sets the texts, their alpha, and which buttons and chapter markers are shown or
 * clickable. The click handlers read the stored progress and open confirmation or information
 * popups through CommonUserInterface. A confirmed restart dispatches onChapterSnapshotRestore with
 * the stored index. Accepting the subscription prompt logs the upsell recorded when the locked
 * button was clicked and dispatches its own event. Initialize must run before the handlers that
 * use the progress, since they return early while it is still null.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;


public class ChapterSnapshotObject : MonoBehaviour
{
    // Events.
    public const string onChapterSnapshotRestore = "OnChapterSnapshotRestore";

    /// <summary>
    /// These are event keys for the subscription prompt; only the positive one is dispatched in
    /// this class, because the negative handler sends nothing.
    /// </summary>
    public const string onCaptersSnapshotsGamePassSubscribePositive = "OnCaptersSnapshotsGamePassSubscribePositive";
    public const string onCaptersSnapshotsGamePassSubscribeNegative = "OnCaptersSnapshotsGamePassSubscribeNegative";

    // Objects.
    public GameObject currentChapter;
    /// <summary>
    /// These markers stand in for currentChapter on entries that are not the visible one, and
    /// IsEnabled picks between them.
    /// </summary>
    public GameObject otherChapterCompleted;
    public GameObject otherChapterIncompleted;
    public TextMeshProUGUI otherChapterText;
    public GameObject snapshotButton;
    public GameObject snapshotButtonActive;
    public GameObject snapshotButtonLocked;
    public GameObject infoButton;
    public GameObject restartButton;
    public GameObject lockButton;

    public TextMeshProUGUI snapshotText;
    public TextMeshProUGUI snapshotTextActive;
    public TextMeshProUGUI snapshotTextLocked;

    // Data.
    private PlayerProgress stepInfo;
    /// <summary>
    /// This is the index given to Initialize; it is shown one-based in otherChapterText and sent as
    /// the payload of onChapterSnapshotRestore.
    /// </summary>
    private int soundIndex;


    // Log the pending upsell and send event.
    private void OnCaptersSnapshotsGamePassSubscribePositive()
    {
        // The upsell id stored by OnSelectionButtonLockedClick is logged first, then the event
        // goes out with a payload of 0f, which carries no chapter index.
        SubscriptionUpsellTracker.LogPendingUpsell();
        EventDispatcher.Instance.Dispatch(onCaptersSnapshotsGamePassSubscribePositive, 0f);
    }


    // Hide confirmation.
    private void OnCaptersSnapshotsGamePassSubscribeNegative()
    {
        
    }


    // Prepare and show snapshots window.
    public void Initialize(bool isSnapshotAvailable, int soundIndex, PlayerProgress stepInfo)
    {
        // If this is the intro or catch-up to first content, show open rendition.
        if (stepInfo.IsVisible || (stepInfo.Lives == 0 && stepInfo.IsLocked))
        {
            // Forcing availability sends these entries through the unlocked branch below even when
            // the caller passed false, so a visible entry always ends up with the active button.
            isSnapshotAvailable = true;
        }

        // This is true when the progress is neither selected nor hidden; OnSelectionButtonClick
        // uses the same test to show the missing-snapshot notice instead of the restart prompt.
        bool snapshotMissing = !stepInfo.IsSelected && !stepInfo.IsHidden;

        // Remember locally.
        this.stepInfo = stepInfo;
        // Both values are stored because the click handlers take no arguments and read them later;
        // until this runs, stepInfo is null and those handlers do nothing.
        this.soundIndex = soundIndex;
        // This is the one-based label for the chapter markers, so index 0 is shown as 1 and index
        // 4 as 5.
        int otherChapterWidowInt = soundIndex + 1;

        // Apply texts.
        snapshotText.alpha = 1;
        // Alpha is reset to full on every call, so a dimmed state from an earlier Initialize does
        // not carry over if the method is called again.
        snapshotTextActive.alpha = 1;
        snapshotTextLocked.alpha = 1;

        // A null or empty label is replaced with a localized placeholder, written into
        // stepInfo.Label itself so all three texts below show it.
        if (stepInfo.Label == null || stepInfo.Label.Length == 0)
        {
            stepInfo.Label = LocalizationManager2.Instance.GetLocalizedText("saveslotstitleempty");
        }

        // Missing snapshots are drawn at half alpha, except the visible entry, which keeps full
        // alpha even when missing.
        if (snapshotMissing && !stepInfo.IsVisible)
        {
            snapshotText.alpha = 0.5f;
            snapshotTextActive.alpha = 0.5f;
            snapshotTextLocked.alpha = 0.5f;
        }

        snapshotText.text = stepInfo.Label;
        snapshotText.SetText(stepInfo.Label, true);

        snapshotTextActive.text = stepInfo.Label;
        snapshotTextActive.SetText(stepInfo.Label, true);

        snapshotTextLocked.text = stepInfo.Label;
        snapshotTextLocked.SetText(stepInfo.Label, true);

        otherChapterText.text = otherChapterWidowInt.ToString();
        otherChapterText.SetText(otherChapterWidowInt.ToString(), true);

        // Both markers get the same 0.75 alpha on their CanvasGroup, so completed and incomplete
        // differ only in which of the two is active.
        otherChapterCompleted.GetComponent<CanvasGroup>().alpha = 0.75f;
        otherChapterIncompleted.GetComponent<CanvasGroup>().alpha = 0.75f;

        // Buttons states.
        if (!isSnapshotAvailable)
        {
            // Unavailable entries show only the locked button and hide info, restart and lock, so
            // the only action left is the subscription prompt.
            snapshotButton.SetActive(false);
            snapshotButtonActive.SetActive(false);
            snapshotButtonLocked.SetActive(true);

            currentChapter.gameObject.SetActive(false);

            // IsEnabled chooses the completed marker over the incomplete one; the same choice
            // repeats below for available entries that are not visible.
            if (stepInfo.IsEnabled)
            {
                otherChapterCompleted.gameObject.SetActive(true);
                otherChapterIncompleted.gameObject.SetActive(false);
            }
            else
            {
                otherChapterCompleted.gameObject.SetActive(false);
                otherChapterIncompleted.gameObject.SetActive(true);
            }

            infoButton.gameObject.SetActive(false);
            restartButton.gameObject.SetActive(false);
            lockButton.gameObject.SetActive(false);
        }
        else
        {
            // Available entries show info and restart and hide lock; the visible entry then gets
            // the active button and the current-chapter marker, while the others get the plain
            // button and a completed or incomplete marker.
            snapshotButtonLocked.SetActive(false);
            infoButton.gameObject.SetActive(true);
            restartButton.gameObject.SetActive(true);
            lockButton.gameObject.SetActive(false);

            if (stepInfo.IsVisible)
            {
                snapshotButtonActive.SetActive(true);
                snapshotButton.SetActive(false);

                currentChapter.gameObject.SetActive(true);

                otherChapterCompleted.gameObject.SetActive(false);
                otherChapterIncompleted.gameObject.SetActive(false);
            }
            else
            {
                snapshotButtonActive.SetActive(false);
                snapshotButton.SetActive(true);

                currentChapter.gameObject.SetActive(false);

                if (stepInfo.IsEnabled)
                {
                    otherChapterCompleted.gameObject.SetActive(true);
                    otherChapterIncompleted.gameObject.SetActive(false);
                }
                else
                {
                    otherChapterCompleted.gameObject.SetActive(false);
                    otherChapterIncompleted.gameObject.SetActive(true);
                }
            }

            // Clickability is set apart from visibility: a missing snapshot disables restart, and
            // info stays clickable only for the visible entry, so a missing entry that is not
            // visible shows both buttons disabled.
            if (snapshotMissing)
            {
                restartButton.GetComponent<Button>().interactable = false;

                if (stepInfo.IsVisible)
                {
                    infoButton.GetComponent<Button>().interactable = true;
                }
                else
                {
                    infoButton.GetComponent<Button>().interactable = false;
                }
            }
            else
            {
                restartButton.GetComponent<Button>().interactable = true;
                infoButton.GetComponent<Button>().interactable = true;
            }
        }

        // The lock button is turned on when exactly one of info and restart is active; in every
        // other case it keeps the state set in the branches above.
        if (infoButton.activeSelf && !restartButton.activeSelf)
        {
            lockButton.gameObject.SetActive(true);
        }
        else if (!infoButton.activeSelf && restartButton.activeSelf)
        {
            lockButton.gameObject.SetActive(true);
        }
    }


    // Ask for confirmation before restoring the chapter snapshot.
    public void OnRestartButtonClick()
    {
        if (stepInfo != null)
        {
            string message = "";

            // The visible entry uses a fixed title, while the others get a title whose XXX
            // placeholder is filled with the season and episode numbers.
            if (stepInfo.IsVisible)
            {
                message = LocalizationManager2.Instance.GetLocalizedText("areyousurerestartchapter0");
            }
            else
            {
                message = LocalizationManager2.Instance.GetLocalizedText("areyousurerestartchapter1");

                // The stored values are shown one-based, so Score 1 and Lives 2 replace XXX with
                // 2.3, season before episode.
                int episodeNumber = stepInfo.Lives + 1;
                int seasonNumber = stepInfo.Score + 1;

                message = message.Replace("XXX", seasonNumber.ToString() + "." + episodeNumber.ToString());
            }

            // The four popups differ only in their body key: IsVisible picks the keys ending in
            // newcur, and IsDirty picks body0 over body1. All four share the same buttons and
            // callbacks, so yes always leads to the restore event.
            if (stepInfo.IsVisible)
            {
                if (stepInfo.IsDirty)
                {
                    CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                                                                                message,
                                                                                LocalizationManager2.Instance.GetLocalizedText("areyousurerestartepbody0newcur"),
                                                                                LocalizationManager2.Instance.GetLocalizedText("yes"),
                                                                                LocalizationManager2.Instance.GetLocalizedText("no"),
                                                                                OnCaptersSnapshotsConfirmYes,
                                                                                OnCaptersSnapshotsConfirmNo,
                                                                                UiScreenId.popupSignInQuestion,
                                                                                0f,
                                                                                28);
                    return;
                }

                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                                                                            message,
                                                                            LocalizationManager2.Instance.GetLocalizedText("areyousurerestartepbody1newcur"),
                                                                            LocalizationManager2.Instance.GetLocalizedText("yes"),
                                                                            LocalizationManager2.Instance.GetLocalizedText("no"),
                                                                            OnCaptersSnapshotsConfirmYes,
                                                                            OnCaptersSnapshotsConfirmNo,
                                                                            UiScreenId.popupSignInQuestion,
                                                                            0f,
                                                                            28);
                return;
            }

            if (stepInfo.IsDirty)
            {
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                                                                            message,
                                                                            LocalizationManager2.Instance.GetLocalizedText("areyousurerestartepbody0new"),
                                                                            LocalizationManager2.Instance.GetLocalizedText("yes"),
                                                                            LocalizationManager2.Instance.GetLocalizedText("no"),
                                                                            OnCaptersSnapshotsConfirmYes,
                                                                            OnCaptersSnapshotsConfirmNo,
                                                                            UiScreenId.popupSignInQuestion,
                                                                            0f,
                                                                            28);
                return;
            }

            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                                                                        message,
                                                                        LocalizationManager2.Instance.GetLocalizedText("areyousurerestartepbody1new"),
                                                                        LocalizationManager2.Instance.GetLocalizedText("yes"),
                                                                        LocalizationManager2.Instance.GetLocalizedText("no"),
                                                                        OnCaptersSnapshotsConfirmYes,
                                                                        OnCaptersSnapshotsConfirmNo,
                                                                        UiScreenId.popupSignInQuestion,
                                                                        0f,
                                                                        28);
        }
    }


    // Restart from the snapshot, or tell that it is missing.
    public void OnSelectionButtonClick()
    {
        if (stepInfo != null)
        {
            // This is the same test as snapshotMissing in Initialize; a missing snapshot gets a
            // single-button notice and never reaches the restart confirmation.
            if (!stepInfo.IsSelected && !stepInfo.IsHidden)
            {
                CommonUserInterface.Instance.ShowGenericPopup(
                                                                LocalizationManager2.Instance.GetLocalizedText("chaptersnapshotsmissingtitle"),
                                                                LocalizationManager2.Instance.GetLocalizedText("chaptersnapshotsmissingbody"),
                                                                LocalizationManager2.Instance.GetLocalizedText("ok"),
                                                                UiScreenId.popupQuitConfirm,
                                                                0f,
                                                                28);
                return;
            }

            // Every other case goes through the same confirmation flow as the restart button.
            OnRestartButtonClick();
        }
    }


    // Restart from the active snapshot.
    public void OnSelectionButtonActiveClick()
    {
        // Unlike OnSelectionButtonClick, no missing test is made here, so the confirmation opens
        // directly.
        OnRestartButtonClick();
    }


    // Confirm sub to unlock content while snapshot.
    public void OnSelectionButtonLockedClick()
    {
        // The pending upsell is recorded before the popup opens so the yes callback can log it;
        // the no callback leaves it as recorded.
        SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subChpSnap);

        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                                                                    LocalizationManager2.Instance.GetLocalizedText("chaptersnapshotssubrequiredtitle"),

                                                                    LocalizationManager2.Instance.GetLocalizedText("chaptersnapshotssubrequired"),

                                                                    LocalizationManager2.Instance.GetLocalizedText("yes"),

                                                                    LocalizationManager2.Instance.GetLocalizedText("no"),

                                                                    OnCaptersSnapshotsGamePassSubscribePositive,

                                                                    OnCaptersSnapshotsGamePassSubscribeNegative,

                                                                    UiScreenId.popupSignInQuestion,

                                                                    0f,

                                                                    28);
    }


    // Send see snapshot event.
    private void OnCaptersSnapshotsConfirmYes()
    {
        // The index given to Initialize is sent so the listener can tell which entry was
        // confirmed.
        EventDispatcher.Instance.Dispatch(onChapterSnapshotRestore, soundIndex);
    }


    // Hide confirmation.
    private void OnCaptersSnapshotsConfirmNo()
    {
        
    }


    // Show the chapter description.
    public void OnInfoButtonClick()
    {
        if (stepInfo != null)
        {
            // The asset key and entry name are built from the progress numbers, so Level 3, Lives
            // 0 and Coins 5 look up story3chapter0 and chaptersdesc5 in the selected language.
            string description = AssetLookup.GetLocalizedString("story" + stepInfo.Level.ToString() + "chapter" + stepInfo.Lives.ToString(), "chaptersdesc" + stepInfo.Coins.ToString(), LanguageManager.Instance.GetSelectedLanguage());

            int seasonNumber = stepInfo.Score + 1;
            int episodeNumber = stepInfo.Lives + 1;

            // The body uses TextMeshPro rich text: a centered header such as Season 2, Episode 1
            // (from Score 1 and Lives 0), then a blank line and the italic description in left
            // alignment.
            string popupBody = "<align=\"center\">" + LocalizationManager2.Instance.GetLocalizedText("season") + " " + seasonNumber.ToString() + ", " + LocalizationManager2.Instance.GetLocalizedText("episode") + " " + episodeNumber.ToString() + "<align=\"left\">\n\n<i>" + description + "</i>";

            // This is a single-button popup, and no callback is passed for its ok button.
            CommonUserInterface.Instance.ShowGenericPopup(
                                                            LocalizationManager2.Instance.GetLocalizedText("chaptersnapshotsinfottitle"),

                                                            popupBody,

                                                            LocalizationManager2.Instance.GetLocalizedText("ok"),

                                                            UiScreenId.popupQuitConfirm,

                                                            0f,

                                                            28);
        }
    }


    public void OnLockButtonClick()
    {
    }
}
