/*
 * Builds a give-item cutscene step from a command string, taking its id and its optional title and
 * action. It then moves through states in enum order from show to done, blocking only while
 * waiting for input.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class GiveItemStep : CutsceneStep
{
    public enum UseItemStep
    {
        show,
        showNote,
        waitForInput,
        executeItemCollected,
        hide,
        done,
    }

    public UseItemStep State;

    public string Id12;
    public string Title;
    public string Action;

    public override bool IsBlocking()
    {
        return State == UseItemStep.waitForInput;
    }
    public override string GetStateName()
    {
        return State.ToString();
    }
    public override bool IsDone()
    {
        return State == UseItemStep.done;
    }
    public override void Advance(int stepCount = 1) 
    {
        if (!IsDone())
        {
            // States advance in enum order: from show, one Advance gives showNote, and a stepCount
            // of 2 gives waitForInput.
            State = (UseItemStep)((int)State + stepCount);
        }
    }

    public GiveItemStep(string definition)
    {
        Type = CommandType.giveItem;

        Id12 = LocalizationTextParser.ExtractValueAfter(definition, "id(", ')', true);
        // Title and Action stay null when their keywords are absent from the definition.
        if (definition.Contains("title"))
        {
            Title = LocalizationTextParser.ExtractValueAfter(definition, "title(", ')', true);
        }
        if (definition.Contains("action"))
        {
            Action = LocalizationTextParser.ExtractValueAfter(definition, "action(", ')', true);
        }
    }

    public override bool IsAtTarget()
    {
        // Compares the state's ordinal with target2.
        return (int)State == target2;
    }
}
