/*
 * The per-frame step driver of the story scene (called from Update after the entries were
 * advanced). It moves the steps queued since the last frame into the active list and hands the
 * newest one to its manager: dialogue lines (narrator, title, character and player lines) get
 * their dialog box, which stays until the reader taps on (or picks one of the line's choices,
 * after which the chosen ink branch is taken); a choice meta step becomes the pendingChoice that
 * prices the next line's choices; the chapter end opens the reward scene; a save-cutscene step
 * shows the save-cutscene button and is what a save records (storyStateTracker); any other step runs
 * through its stages on its own. Once the newest step is done and the ink story can go on, the
 * next ink line is read, the chapter is marked as being read and the ink state is saved to the
 * active story (except a line priced by the choice meta before it: the meta stays the saved place), and
 * the step built from it is queued. A story restored from the save first shows again the line the reader was on.
 * While the pass's auto-reader or fast-forward runs, a line waiting for the reader moves on by itself.
 * Start begins the scene load once the story scene has been loaded from its pack.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class SceneStoryManager : MonoBehaviour
{
    /// <summary>
    /// The dialog box of the newest line, while it shows.
    /// </summary>
    private GameObject shownDialog;

    private void Start()
    {
        StartCoroutine(SceneLoadRoutine());
    }

    private void UpdateStoryDriver()
    {
        ScreenOverlay.FlushPendingCommands();
        // a step queued beside the line the reader is on (a saved cutscene's note) runs on its own
        for (int i = 0; i < ScreenOverlay.GetCommandCount() - 1; i++)
        {
            if (!ScreenOverlay.GetEntry(i).IsBlocking())
            {
                ShowStep(ScreenOverlay.GetEntry(i).GetStep());
            }
        }
        if (ScreenOverlay.GetCommandCount() > 0)
        {
            ShowStep(ScreenOverlay.GetLastEntry().GetStep());
            if (!ScreenOverlay.GetLastEntry().IsDone())
            {
                ReadOnByItself();
                return;
            }
        }
        if (null == inkStory)
        {
            return;
        }
        if (ScreenOverlay.GetCommandCount() == 0 && inkStory.currentText.Length > 0)
        {
            ScreenOverlay.ParseAndQueue(inkStory.currentText, inkStory.currentTags, inkStory.currentChoices, false, false, false, true);
            return;
        }
        if (!inkStory.canContinue)
        {
            return;
        }
        inkStory.Continue();
        // the chapter being read is marked apart from the last completed one, which keeps the
        // saved place valid for the next load (equal marks mean no chapter is being read)
        storyProgress.Header.Progress[1] = chapterIndex;
        // the line a choice meta prices is not saved over the meta, so a restored story prices its choices again
        if (null == pendingChoice)
        {
            SaveStoryState();
        }
        ScreenOverlay.ParseAndQueue(inkStory.currentText, inkStory.currentTags, inkStory.currentChoices, false, false, false, true);
    }

    /// <summary>
    /// Moves the newest step on by what its stage asks for; a line waiting for the reader is left
    /// as it is.
    /// </summary>
    private void ShowStep(CutsceneStep step)
    {
        switch (step.Type)
        {
            case CutsceneStep.CommandType.dialogNarrator:
                StoryDialogue narration = (StoryDialogue)step;
                if (narration.CurrentStep == StoryDialogue.PresentationStep.show)
                {
                    if (narration.Lines.Count > 0)
                    {
                        narration.Narrator = pendingChoice;
                    }
                    shownDialog = ShowDialog(dialogNarratorPrefab, narratorDialogPivot);
                    shownDialog.GetComponent<DialogNarratorManager>().Initialize(narration, storyProgress, GetStoryChoices());
                    shownDialog.GetComponent<DialogNarratorManager>().AppearAnimation();
                    Debug.Log("story: " + localizedLine);
                    narration.Advance(2);
                }
                else if (narration.CurrentStep == StoryDialogue.PresentationStep.executeChoice)
                {
                    TakeChoice(narration.Lines, narration.GetCheckpoint());
                    narration.Advance();
                }
                else if (narration.CurrentStep == StoryDialogue.PresentationStep.hide)
                {
                    StartCoroutine(DeleteObjectsIterator(new List<BundleViewHolder> { new BundleViewHolder { Target = shownDialog } }));
                    narration.Advance();
                }
                break;
            case CutsceneStep.CommandType.dialogTitle:
                DialogueCommand title = (DialogueCommand)step;
                if (title.CurrentState == DialogueCommand.DialogueState.show)
                {
                    shownDialog = ShowDialog(dialogTitlePrefab, titleDialogPivot);
                    shownDialog.GetComponent<DialogTitleManager>().Initialize(title);
                    shownDialog.GetComponent<DialogTitleManager>().AppearAnimation();
                    Debug.Log("story title: " + shownDialog.GetComponent<DialogTitleManager>().textBody.text);
                    title.Advance(2);
                }
                else if (title.CurrentState == DialogueCommand.DialogueState.hide)
                {
                    StartCoroutine(DialogTitleDisappearRoutine(new List<BundleViewHolder> { new BundleViewHolder { Target = shownDialog } }));
                    title.Advance();
                }
                break;
            case CutsceneStep.CommandType.dialogNonPlayerCharacter:
                AcompStep npcLine = (AcompStep)step;
                if (npcLine.State == AcompStep.DialogueState.show)
                {
                    shownDialog = ShowDialog(dialogNonPlayerCharacterPrefab, nonPlayerCharacterPivot);
                    shownDialog.GetComponent<DialogNonPlayerCharacterManager>().PreInitialize(npcLine);
                    shownDialog.GetComponent<DialogNonPlayerCharacterManager>().Initialize(npcLine);
                    shownDialog.GetComponent<DialogNonPlayerCharacterManager>().AppearAnimation(AnimationPhase.animationAppear);
                    Debug.Log("story: " + localizedLine);
                    npcLine.Advance(3);
                }
                else if (npcLine.State == AcompStep.DialogueState.hide)
                {
                    shownDialog.GetComponent<DialogNonPlayerCharacterManager>().DisappearAnimation(AnimationPhase.animationAppear);
                    Destroy(shownDialog, DialogNonPlayerCharacterManager.GetDisappearAnimationLength());
                    npcLine.Advance();
                }
                break;
            case CutsceneStep.CommandType.dialogPlayerCharacter:
                DialogueStep playerLine = (DialogueStep)step;
                if (playerLine.State == DialogueStep.DialogueState.show)
                {
                    if (playerLine.Choices.Count > 0)
                    {
                        playerLine.Character = pendingChoice;
                    }
                    shownDialog = ShowDialog(dialogPlayerCharacterPrefab, playerCharacterPivot);
                    shownDialog.GetComponent<DialogPlayerCharacterManager>().PreInitialize(playerLine);
                    shownDialog.GetComponent<DialogPlayerCharacterManager>().Initialize(playerLine, storyProgress, GetStoryChoices());
                    shownDialog.GetComponent<DialogPlayerCharacterManager>().AppearAnimation(AnimationPhase.animationAppear);
                    Debug.Log("story: " + localizedLine);
                    playerLine.Advance(3);
                }
                else if (playerLine.State == DialogueStep.DialogueState.executeChoice)
                {
                    TakeChoice(playerLine.Choices, playerLine.GetCheckpoint());
                    playerLine.Advance();
                }
                else if (playerLine.State == DialogueStep.DialogueState.hide)
                {
                    shownDialog.GetComponent<DialogPlayerCharacterManager>().DisappearAnimation(AnimationPhase.animationAppear);
                    Destroy(shownDialog, DialogPlayerCharacterManager.GetDisappearAnimationLength());
                    playerLine.Advance();
                }
                break;
            case CutsceneStep.CommandType.choiceMeta:
                if (!step.IsDone())
                {
                    pendingChoice = (StoryStepChoiceMeta)step;
                    step.Advance();
                }
                break;
            case CutsceneStep.CommandType.chapterEnd:
                if (!step.IsDone())
                {
                    step.Advance();
                    LoadRewardScene();
                }
                break;
            case CutsceneStep.CommandType.saveCutscene:
                if (!step.IsDone())
                {
                    storyStateTracker = (SaveCutsceneStep)step;
                    saveCutsceneButton.gameObject.SetActive(true);
                    step.Advance();
                }
                break;
            default:
                step.Advance();
                break;
        }
    }

    private GameObject ShowDialog(GameObject prefab, GameObject pivot)
    {
        GameObject dialog = Instantiate(prefab);
        dialog.transform.SetParent(pivot.transform, false);
        return dialog;
    }

    /// <summary>
    /// Takes the ink branch of the picked choice; the choice meta that priced it is used up.
    /// </summary>
    private void TakeChoice(List<StoryRowReader> choices, int picked)
    {
        if (choices.Count > 0 && picked >= 0 && picked < choices.Count)
        {
            inkStory.ChooseChoiceIndex(choices[picked].SourceChoice.index);
            pendingChoice = null;
        }
    }

    /// <summary>
    /// The pass's reading aids move on from the line the reader is on as a tap does: the auto-reader
    /// once the line's reading time has passed, fast-forward at each of its ticks (both only while
    /// they run); a line with choices still waits for one of them.
    /// </summary>
    private void ReadOnByItself()
    {
        if (!ScreenOverlay.GetLastEntry().IsBlocking())
        {
            return;
        }
        bool readOn = false;
        if (null != autoReaderManager && autoReaderManager.gameObject.activeInHierarchy)
        {
            autoReaderManager.TickAdvanceProgress(true, System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(ScreenOverlay.GetLastEntry().GetStep()).ToString(), localizedLine);
            readOn = autoReaderManager.PopIntervalHit();
        }
        if (null != fastForwardManager && fastForwardManager.gameObject.activeInHierarchy && fastForwardManager.PopIntervalHit())
        {
            readOn = true;
        }
        if (readOn)
        {
            OnScreenTap();
        }
    }

    /// <summary>
    /// A tap on the story screen moves on from the line the reader is on; a line with choices waits
    /// for one of its choice buttons instead.
    /// </summary>
    public void OnScreenTap()
    {
        if (ScreenOverlay.GetCommandCount() == 0 || !ScreenOverlay.GetLastEntry().IsBlocking())
        {
            return;
        }
        CutsceneStep step = ScreenOverlay.GetLastEntry().GetStep();
        if ((step is DialogueStep playerLine && playerLine.Choices.Count > 0) || (step is StoryDialogue narration && narration.Lines.Count > 0))
        {
            return;
        }
        ScreenOverlay.GetLastEntry().Advance(0f, 1);
    }
}
