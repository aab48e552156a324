/*
 * Steps a cutscene through showing an item, waiting for the player to use it, running that use,
 * and hiding it. The command string supplies the item id and an optional title and action.
 */
using UnityEngine;

public class UseItemStep : CutsceneStep
{
    public StepState State;
    public string Id5;
    public string Title;
    public string Action;

    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            // Moves by enum position, so show plus one becomes waitForInput. State stops changing
            // once it equals done.
            State += steps;
        }
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public override bool IsBlocking()
    {
        return State == StepState.waitForInput;
    }

    public override bool IsDone()
    {
        return State == StepState.done;
    }

    public override bool IsAtTarget()
    {
        return (int)State == target2;
    }

    public UseItemStep(string command)
    {
        Type = CommandType.useItem;
        Id5 = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
        // Title and Action are parsed only when their keyword appears in the command; otherwise
        // they stay null.
        if (command.Contains("title"))
        {
            Title = LocalizationTextParser.ExtractValueAfter(command, "title(", ')', true);
        }
        if (command.Contains("action"))
        {
            Action = LocalizationTextParser.ExtractValueAfter(command, "action(", ')', true);
        }
    }

    public enum StepState
    {
        show,
        waitForInput,
        executeItemUsed,
        hide,
        done
    }
}
