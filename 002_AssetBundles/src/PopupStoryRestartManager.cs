/*
 * Shows a restart popup for one story. Initialize, which RestartOptionsAvailable also runs, labels
 * the season and episode buttons and picks which usable or Off variant of each is visible. It also
 * decides whether each price badge shows and stores the story index. The click handlers read that
 * state. A gated restart goes through only when the account score amount is positive or a free-tea
 * or free-story live event is active; otherwise the handler flags the lobby, asks for the
 * no-energy popup and hides this one. InitializeVariants separately hides every artwork group and
 * turns on at most one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PopupStoryRestartManager : MonoBehaviour {
    /// <summary>
    /// Names of the events dispatched once a restart is allowed; the Story0 event is the only one
    /// that never goes through the energy gate.
    /// </summary>
    public const string onPopupStoryRestartManagerRestartChapter = "OnPopupStoryRestartManagerRestartChapter";
    public const string onPopupStoryRestartManagerRestartStory = "OnPopupStoryRestartManagerRestartStory";
    public const string onPopupStoryRestartManagerRestartStory0 = "OnPopupStoryRestartManagerRestartStory0";
    public const string onPopupStoryRestartManagerRestartStory1 = "OnPopupStoryRestartManagerRestartStory1";
    public const string onPopupStoryRestartManagerRestartStory2 = "OnPopupStoryRestartManagerRestartStory2";
    public const string onPopupStoryRestartManagerRestartStory3 = "OnPopupStoryRestartManagerRestartStory3";
    public const string onPopupStoryRestartManagerRestartStory4 = "OnPopupStoryRestartManagerRestartStory4";
    /// <summary>
    /// Each button comes as a usable and an Off variant; Initialize keeps each pair in step, and
    /// RestartOptionsAvailable judges the popup only by which of these objects are active.
    /// </summary>
    public Button buttonRestartChapter;
    public Button buttonRestartChapterOff;
    public Button buttonRestartStory;
    public Button buttonRestartStoryOff;
    public Button buttonRestartStory0;
    /// <summary>
    /// Labels rewritten by Initialize as the localized restart text plus a one-based season or
    /// episode number.
    /// </summary>
    public TextMeshProUGUI storyRestartText;
    public TextMeshProUGUI storyRestartTextOff;
    public TextMeshProUGUI storyRestartText0;
    public TextMeshProUGUI chapterRestartText;
    public TextMeshProUGUI chapterRestartTextOff;
    /// <summary>
    /// Price badges; RestartChapter and RestartStory use their active state to decide whether a
    /// restart needs the energy check at all.
    /// </summary>
    public GameObject currencyInfoEpisode;
    public GameObject currencyInfoSeason;
    /// <summary>
    /// Static, so every instance shares it; Initialize and InitializeVariants count saved episode
    /// progress only while this is true.
    /// </summary>
    public static bool currentChapterAvailableForSelectedLanguage = true;
    /// <summary>
    /// Artwork groups; DisableAllVariants hides them all, Initialize then shows only varOldObjects,
    /// and InitializeVariants shows a single numbered group.
    /// </summary>
    public List<GameObject> varOldObjects;
    public List<GameObject> var1Objects;
    public List<GameObject> var2Objects;
    public List<GameObject> var3Objects;
    public List<GameObject> var4Objects;
    public List<GameObject> var5Objects;
    public List<GameObject> var6Objects;
    public List<GameObject> var7Objects;
    public List<GameObject> var8Objects;
    public List<GameObject> var9Objects;
    public List<GameObject> var10Objects;
    public List<GameObject> var11Objects;
    public List<GameObject> var12Objects;
    public List<GameObject> var13Objects;
    public List<GameObject> var14Objects;
    public List<GameObject> var15Objects;
    public List<GameObject> var16Objects;
    public List<GameObject> var17Objects;
    public List<GameObject> var18Objects;
    public List<GameObject> var19Objects;
    public List<GameObject> var20Objects;
    /// <summary>
    /// Written only by Initialize and read by every gated handler for the free-story event check;
    /// before the first Initialize it holds the default 0.
    /// </summary>
    private int currentStoryIndex;

    /// <summary>
    /// Gates without looking at any badge: passes when the score amount is above zero or either
    /// free event is active. Otherwise it writes -1 to the lobby result, requests the no-energy
    /// popup and then closes this popup.
    /// </summary>
    public void NewRestartChapterTea() {
        if (Account.Instance2.CurrentScore.Value() > 0 || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, currentStoryIndex, -1)) {
            EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartChapter, 0f);
            return;
        }
        SceneLobbyManager2.startPlayChapterBackendOperationResult = -1;
        EventDispatcher.Instance.Dispatch("OnNeedToShowNoMoreEnergyPopup", 0f);
        Hide();
    }

    /// <summary>
    /// Restarts the first season with no energy or event check.
    /// </summary>
    public void NewRestartStory0Free() {
        EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory0, 0f);
    }

    /// <summary>
    /// Same gate as NewRestartChapterTea; the Story1 to Story4 handlers differ only in the event
    /// they dispatch.
    /// </summary>
    public void NewRestartStory1Tea() {
        if (Account.Instance2.CurrentScore.Value() > 0 || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, currentStoryIndex, -1)) {
            EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory1, 0f);
            return;
        }
        SceneLobbyManager2.startPlayChapterBackendOperationResult = -1;
        EventDispatcher.Instance.Dispatch("OnNeedToShowNoMoreEnergyPopup", 0f);
        Hide();
    }

    public void NewRestartStory2Tea() {
        if (Account.Instance2.CurrentScore.Value() > 0 || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, currentStoryIndex, -1)) {
            EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory2, 0f);
            return;
        }
        SceneLobbyManager2.startPlayChapterBackendOperationResult = -1;
        EventDispatcher.Instance.Dispatch("OnNeedToShowNoMoreEnergyPopup", 0f);
        Hide();
    }

    public void NewRestartStory3Tea() {
        if (Account.Instance2.CurrentScore.Value() > 0 || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, currentStoryIndex, -1)) {
            EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory3, 0f);
            return;
        }
        SceneLobbyManager2.startPlayChapterBackendOperationResult = -1;
        EventDispatcher.Instance.Dispatch("OnNeedToShowNoMoreEnergyPopup", 0f);
        Hide();
    }

    public void NewRestartStory4Tea() {
        if (Account.Instance2.CurrentScore.Value() > 0 || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, currentStoryIndex, -1)) {
            EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory4, 0f);
            return;
        }
        SceneLobbyManager2.startPlayChapterBackendOperationResult = -1;
        EventDispatcher.Instance.Dispatch("OnNeedToShowNoMoreEnergyPopup", 0f);
        Hide();
    }

    /// <summary>
    /// Applies the energy gate only while the episode badge is visible. When Initialize has hidden
    /// the badge, for example for a milestone episode or during a free event, the restart is
    /// dispatched straight away.
    /// </summary>
    public void RestartChapter() {
        if (currencyInfoEpisode.gameObject.activeSelf) {
            if (Account.Instance2.CurrentScore.Value() > 0 || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, currentStoryIndex, -1)) {
                EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartChapter, 0f);
                return;
            }
            SceneLobbyManager2.startPlayChapterBackendOperationResult = -1;
            EventDispatcher.Instance.Dispatch("OnNeedToShowNoMoreEnergyPopup", 0f);
            Hide();
            return;
        }
        EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartChapter, 0f);
    }

    /// <summary>
    /// Same rule as RestartChapter, keyed on the season badge and dispatching the season restart.
    /// </summary>
    public void RestartStory() {
        if (currencyInfoSeason.gameObject.activeSelf) {
            if (Account.Instance2.CurrentScore.Value() > 0 || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, currentStoryIndex, -1)) {
                EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory, 0f);
                return;
            }
            SceneLobbyManager2.startPlayChapterBackendOperationResult = -1;
            EventDispatcher.Instance.Dispatch("OnNeedToShowNoMoreEnergyPopup", 0f);
            Hide();
            return;
        }
        EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory, 0f);
    }

    /// <summary>
    /// Dispatches the first-season restart whatever the season badge shows.
    /// </summary>
    public void RestartStory0() {
        if (currencyInfoSeason.gameObject.activeSelf) {
            EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory0, 0f);
            return;
        }
        EventDispatcher.Instance.Dispatch(onPopupStoryRestartManagerRestartStory0, 0f);
    }

    /// <summary>
    /// Turns every object in every group off, so a later call can show one group without leftovers
    /// from an earlier story; empty lists are simply skipped.
    /// </summary>
    public void DisableAllVariants() {
        for (int i = 0; i < varOldObjects.Count; i++) {
            varOldObjects[i].SetActive(false);
        }
        for (int i = 0; i < var1Objects.Count; i++) {
            var1Objects[i].SetActive(false);
        }
        for (int i = 0; i < var2Objects.Count; i++) {
            var2Objects[i].SetActive(false);
        }
        for (int i = 0; i < var3Objects.Count; i++) {
            var3Objects[i].SetActive(false);
        }
        for (int i = 0; i < var4Objects.Count; i++) {
            var4Objects[i].SetActive(false);
        }
        for (int i = 0; i < var5Objects.Count; i++) {
            var5Objects[i].SetActive(false);
        }
        for (int i = 0; i < var6Objects.Count; i++) {
            var6Objects[i].SetActive(false);
        }
        for (int i = 0; i < var7Objects.Count; i++) {
            var7Objects[i].SetActive(false);
        }
        for (int i = 0; i < var8Objects.Count; i++) {
            var8Objects[i].SetActive(false);
        }
        for (int i = 0; i < var9Objects.Count; i++) {
            var9Objects[i].SetActive(false);
        }
        for (int i = 0; i < var10Objects.Count; i++) {
            var10Objects[i].SetActive(false);
        }
        for (int i = 0; i < var11Objects.Count; i++) {
            var11Objects[i].SetActive(false);
        }
        for (int i = 0; i < var12Objects.Count; i++) {
            var12Objects[i].SetActive(false);
        }
        for (int i = 0; i < var13Objects.Count; i++) {
            var13Objects[i].SetActive(false);
        }
        for (int i = 0; i < var14Objects.Count; i++) {
            var14Objects[i].SetActive(false);
        }
        for (int i = 0; i < var15Objects.Count; i++) {
            var15Objects[i].SetActive(false);
        }
        for (int i = 0; i < var16Objects.Count; i++) {
            var16Objects[i].SetActive(false);
        }
        for (int i = 0; i < var17Objects.Count; i++) {
            var17Objects[i].SetActive(false);
        }
        for (int i = 0; i < var18Objects.Count; i++) {
            var18Objects[i].SetActive(false);
        }
        for (int i = 0; i < var19Objects.Count; i++) {
            var19Objects[i].SetActive(false);
        }
        for (int i = 0; i < var20Objects.Count; i++) {
            var20Objects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Deactivates the whole popup object; the failed gate paths call this after requesting the
    /// no-energy popup.
    /// </summary>
    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs the full Initialize as a side effect, leaving the popup laid out for this story. It
    /// returns false only when both Off buttons are active and none of the three usable buttons is.
    /// For example, episode 0 of a first season with no progress and more than one episode shows
    /// both Off buttons and hides Story0, giving false. Any exception is logged and answered with
    /// true.
    /// </summary>
    public bool RestartOptionsAvailable(AssetStoryHeader storyHeader, StorySaveData saveData, int chapterIndex, int storyIndex) {
        try {
            Initialize(storyHeader, saveData, chapterIndex, storyIndex);
            if (buttonRestartChapterOff.gameObject.activeSelf && buttonRestartStoryOff.gameObject.activeSelf && !buttonRestartChapter.gameObject.activeSelf && !buttonRestartStory.gameObject.activeSelf && !buttonRestartStory0.gameObject.activeSelf) {
                return false;
            }
            return true;
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
            return true;
        }
    }

    /// <summary>
    /// Picks one artwork group. It first finds the season position, as Initialize does. A record
    /// whose default slot value is from 1 to 5 and equals the anthology's maxStories then shows
    /// that season's last group and stops. Otherwise the season position, progress and episode
    /// index choose the group.
    /// </summary>
    public void InitializeVariants(AssetStoryHeader storyHeader, StorySaveData saveData, int chapterIndex, int storyIndex) {
        DisableAllVariants();
        // Stays 0 when no anthology is found or the story is not listed in it, so such a story
        // takes the first-season branch.
        int index = 0;
        AssetAnthology anthology = AssetLookup.GetAnthologyByStorySafe(storyHeader.index);
        if (null != anthology) {
            for (int i = 0; i < anthology.header.availableStories.Count; i++) {
                if (anthology.header.availableStories[i] == storyHeader.index) {
                    index = i;
                    break;
                }
            }
        }
        AnthologySave chapterStates = null != anthology ? Account.Instance2.GetOrCreateRecord(anthology.header.index) : null;
        // Example: a value of 3 with maxStories 3 shows var11Objects. This is the same group the
        // third season gets below when there is no usable progress and the episode index is not 0.
        if (null != chapterStates && chapterStates.GetDefaultSlotValue(-1) == 1 && chapterStates.GetDefaultSlotValue(-1) == anthology.header.maxStories) {
            for (int i = 0; i < var3Objects.Count; i++) {
                var3Objects[i].SetActive(true);
            }
            return;
        }
        if (null != chapterStates && chapterStates.GetDefaultSlotValue(-1) == 2 && chapterStates.GetDefaultSlotValue(-1) == anthology.header.maxStories) {
            for (int i = 0; i < var7Objects.Count; i++) {
                var7Objects[i].SetActive(true);
            }
            return;
        }
        if (null != chapterStates && chapterStates.GetDefaultSlotValue(-1) == 3 && chapterStates.GetDefaultSlotValue(-1) == anthology.header.maxStories) {
            for (int i = 0; i < var11Objects.Count; i++) {
                var11Objects[i].SetActive(true);
            }
            return;
        }
        if (null != chapterStates && chapterStates.GetDefaultSlotValue(-1) == 4 && chapterStates.GetDefaultSlotValue(-1) == anthology.header.maxStories) {
            for (int i = 0; i < var15Objects.Count; i++) {
                var15Objects[i].SetActive(true);
            }
            return;
        }
        if (null != chapterStates && chapterStates.GetDefaultSlotValue(-1) == 5 && chapterStates.GetDefaultSlotValue(-1) == anthology.header.maxStories) {
            for (int i = 0; i < var19Objects.Count; i++) {
                var19Objects[i].SetActive(true);
            }
            return;
        }
        // Same availability test as Initialize: saved episode progress and the static language
        // flag must both hold.
        bool isAvailable = false;
        if (saveData.HasPack() && currentChapterAvailableForSelectedLanguage) {
            isAvailable = true;
        }
        // Groups are spaced four apart per season. For index 0, progress gives var1 on episode 0
        // and var2 on later episodes, and no progress gives var3.
        if (index == 0) {
            if (isAvailable) {
                if (chapterIndex == 0) {
                    for (int i = 0; i < var1Objects.Count; i++) {
                        var1Objects[i].SetActive(true);
                    }
                    return;
                }
                for (int i = 0; i < var2Objects.Count; i++) {
                    var2Objects[i].SetActive(true);
                }
            } else {
                for (int i = 0; i < var3Objects.Count; i++) {
                    var3Objects[i].SetActive(true);
                }
            }
            return;
        }
        // From the second season on, progress gives the middle group (var6, var10, var14, var18)
        // on any episode. Without progress, episode 0 gives the season's first group and later
        // episodes its last group.
        if (index == 1) {
            if (isAvailable) {
                for (int i = 0; i < var6Objects.Count; i++) {
                    var6Objects[i].SetActive(true);
                }
                return;
            }
            if (chapterIndex == 0) {
                for (int i = 0; i < var5Objects.Count; i++) {
                    var5Objects[i].SetActive(true);
                }
                return;
            }
            for (int i = 0; i < var7Objects.Count; i++) {
                var7Objects[i].SetActive(true);
            }
            return;
        }
        if (index == 2) {
            if (isAvailable) {
                for (int i = 0; i < var10Objects.Count; i++) {
                    var10Objects[i].SetActive(true);
                }
                return;
            }
            if (chapterIndex == 0) {
                for (int i = 0; i < var9Objects.Count; i++) {
                    var9Objects[i].SetActive(true);
                }
                return;
            }
            for (int i = 0; i < var11Objects.Count; i++) {
                var11Objects[i].SetActive(true);
            }
            return;
        }
        if (index == 3) {
            if (isAvailable) {
                for (int i = 0; i < var14Objects.Count; i++) {
                    var14Objects[i].SetActive(true);
                }
                return;
            }
            if (chapterIndex == 0) {
                for (int i = 0; i < var13Objects.Count; i++) {
                    var13Objects[i].SetActive(true);
                }
                return;
            }
            for (int i = 0; i < var15Objects.Count; i++) {
                var15Objects[i].SetActive(true);
            }
            return;
        }
        // Index 5 and above match no branch, so every group stays hidden after DisableAllVariants.
        if (index == 4) {
            if (isAvailable) {
                for (int i = 0; i < var18Objects.Count; i++) {
                    var18Objects[i].SetActive(true);
                }
                return;
            }
            if (chapterIndex == 0) {
                for (int i = 0; i < var17Objects.Count; i++) {
                    var17Objects[i].SetActive(true);
                }
                return;
            }
            for (int i = 0; i < var19Objects.Count; i++) {
                var19Objects[i].SetActive(true);
            }
        }
    }

    public void Initialize(AssetStoryHeader storyHeader, StorySaveData saveData, int chapterIndex, int storyIndex) {
        currentStoryIndex = storyIndex;
        DisableAllVariants();
        for (int i = 0; i < varOldObjects.Count; i++) {
            varOldObjects[i].SetActive(true);
        }
        // Example: availableStories [12, 15, 20] with storyHeader.index 15 gives index 1, so the
        // season labels show the restartseason text followed by 2.
        int index = 0;
        AssetAnthology anthology = AssetLookup.GetAnthologyByStorySafe(storyHeader.index);
        if (null != anthology) {
            for (int i = 0; i < anthology.header.availableStories.Count; i++) {
                if (anthology.header.availableStories[i] == storyHeader.index) {
                    index = i;
                    break;
                }
            }
        }
        storyRestartText.SetText(LocalizationManager2.Instance.GetLocalizedText("restartseason") + " " + (index + 1).ToString(), true);
        // The Story0 label always shows number 1, whatever the current season index is.
        storyRestartText0.SetText(LocalizationManager2.Instance.GetLocalizedText("restartseason") + " " + (1).ToString(), true);
        storyRestartTextOff.SetText(LocalizationManager2.Instance.GetLocalizedText("restartseason") + " " + (index + 1).ToString(), true);
        chapterRestartText.SetText(LocalizationManager2.Instance.GetLocalizedText("restartepisode") + " " + (chapterIndex + 1).ToString(), true);
        chapterRestartTextOff.SetText(LocalizationManager2.Instance.GetLocalizedText("restartepisode") + " " + (chapterIndex + 1).ToString(), true);
        // With usable progress the episode button is enabled and its badge is hidden only for a
        // milestone episode. Without usable progress the Off variant shows and the badge is
        // hidden.
        bool isAvailable = false;
        if (saveData.HasPack() && currentChapterAvailableForSelectedLanguage) {
            isAvailable = true;
            if (Account.Instance2.IsMilestone(storyIndex, chapterIndex)) {
                currencyInfoEpisode.SetActive(false);
            } else {
                currencyInfoEpisode.SetActive(true);
            }
            buttonRestartChapterOff.gameObject.SetActive(false);
            buttonRestartChapter.gameObject.SetActive(true);
        } else {
            currencyInfoEpisode.SetActive(false);
            buttonRestartChapterOff.gameObject.SetActive(true);
            buttonRestartChapter.gameObject.SetActive(false);
        }
        // The season badge follows the milestone state of episode 0 of this story.
        if (Account.Instance2.IsMilestone(storyIndex, 0)) {
            currencyInfoSeason.SetActive(false);
        } else {
            currencyInfoSeason.SetActive(true);
        }
        // The season restart starts out enabled. On episode 0 with no usable progress, both
        // restarts fall back to their Off variants and the season badge hides.
        buttonRestartStory.gameObject.SetActive(true);
        buttonRestartStoryOff.gameObject.SetActive(false);
        if (chapterIndex == 0 && buttonRestartChapterOff.gameObject.activeSelf) {
            buttonRestartStory.gameObject.SetActive(false);
            buttonRestartStoryOff.gameObject.SetActive(true);
            currencyInfoSeason.SetActive(false);
        }
        // Story0 is offered only from the second season on.
        if (index == 0) {
            buttonRestartStory0.gameObject.SetActive(false);
        } else {
            buttonRestartStory0.gameObject.SetActive(true);
        }
        // On episode 0 of a later season with a usable episode button, the season button switches
        // to Off and the episode badge is forced on. Story0 and the episode restart remain the
        // usable options.
        if (chapterIndex == 0 && index > 0 && buttonRestartChapter.gameObject.activeSelf && buttonRestartStory.gameObject.activeSelf) {
            buttonRestartStory.gameObject.SetActive(false);
            currencyInfoSeason.gameObject.SetActive(false);
            buttonRestartStoryOff.gameObject.SetActive(true);
            currencyInfoEpisode.gameObject.SetActive(true);
        }
        // These two run after the milestone checks, so in later seasons every usable button shows
        // its badge even on a milestone episode.
        if (index > 0 && buttonRestartChapter.gameObject.activeSelf) {
            currencyInfoEpisode.gameObject.SetActive(true);
        }
        if (index > 0 && buttonRestartStory.gameObject.activeSelf) {
            currencyInfoSeason.gameObject.SetActive(true);
        }
        // Comes after the other badge rules, so an active free event hides both badges.
        // RestartChapter and RestartStory then skip the energy check.
        if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, storyIndex, -1)) {
            currencyInfoEpisode.gameObject.SetActive(false);
            currencyInfoSeason.gameObject.SetActive(false);
        }
        // Applies to a single-episode story not yet completed. With progress, all season buttons
        // and the season badge are removed, leaving only the episode restart. Without progress,
        // the episode buttons and badge go, and the season button is shown with the episode text
        // and its badge. Because this runs last, it overrides the earlier badge choices, the
        // free-event one included.
        if (storyHeader.totalChaptersCount == 1 && !saveData.Header.IsProgressResolved()) {
            if (isAvailable) {
                buttonRestartStory.gameObject.SetActive(false);
                buttonRestartStory0.gameObject.SetActive(false);
                buttonRestartStoryOff.gameObject.SetActive(false);
                currencyInfoSeason.gameObject.SetActive(false);
                return;
            }
            buttonRestartChapter.gameObject.SetActive(false);
            buttonRestartChapterOff.gameObject.SetActive(false);
            currencyInfoEpisode.SetActive(false);
            buttonRestartStory.gameObject.SetActive(true);
            buttonRestartStoryOff.gameObject.SetActive(false);
            storyRestartText.SetText(LocalizationManager2.Instance.GetLocalizedText("restartepisode"), true);
            currencyInfoSeason.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Empty Unity callback; nothing is laid out until Initialize, RestartOptionsAvailable or
    /// InitializeVariants is called.
    /// </summary>
    private void Start() {
    }
}
