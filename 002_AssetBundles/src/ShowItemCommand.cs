/*
 * Runs an item-display cutscene step by walking an ItemStatus value through its stages in declared
 * order, with fields filled once from the command text.
 */
using System;
using UnityEngine;

public class ShowItemCommand : CutsceneStep {
    public ItemStatus Status;
    public string Id8;
    public string Title;
    public string Action;
    public bool IsFullscreen;

    /// <summary>
    /// Compares the status's integer position with target2, so this depends on the order of the
    /// enum members.
    /// </summary>
    public override bool IsAtTarget() { return (int)Status == target2; }

    public ShowItemCommand(string commandText) {
        Type = CommandType.showItem;
        Id8 = LocalizationTextParser.ExtractValueAfter(commandText, "id(", ')', true);
        // Title and Action stay null when their keywords are absent.
        if (commandText.Contains("title")) {
            Title = LocalizationTextParser.ExtractValueAfter(commandText, "title(", ')', true);
        }
        if (commandText.Contains("action")) {
            Action = LocalizationTextParser.ExtractValueAfter(commandText, "action(", ')', true);
        }
        if (commandText.Contains("fullscreen")) {
            // Only a parsed value of exactly 1 turns fullscreen on.
            IsFullscreen = LocalizationTextParser.ParseFirstInt(commandText, "fullscreen(", ')', true) == 1;
        }
    }

    public override bool IsDone() { return Status == ItemStatus.done; }

    public override bool IsBlocking() { return Status == ItemStatus.waitForInput; }

    public override void Advance(int steps = 1) {
        if (!IsDone()) {
            // Adds steps to the enum index, e.g. show (0) advanced by 2 becomes executeItemShown
            // (2).
            Status = (ItemStatus)((int)Status + steps);
        }
    }

    public override string GetStateName() { return Status.ToString(); }

    /// <summary>
    /// Member order defines the step sequence used by Advance and IsAtTarget.
    /// </summary>
    public enum ItemStatus {
        show,
        waitForInput,
        executeItemShown,
        hide,
        done
    }
}
