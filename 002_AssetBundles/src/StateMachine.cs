/*
 * Holds data for one menu card group, and defines a non-blocking cutscene step that moves from
 * start to done and keeps an identifier taken from its command text.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardGroup
{
    public UnityEngine.GameObject Root;
    public int Order;
    public int Slot;
    public StoryFilter Filter = StoryFilter.filterNone;
    public List<CardEntry> Entries = new List<CardEntry>();
    public List<CoverCardItem> Covers = new List<CoverCardItem>();
}

public class RemoveSuperMappingStep : CutsceneStep
{
    public StageKind Stage;

    public override void Advance(int amount = 1)
    {
        if (!IsDone())
        {
            // The enum is advanced by its integer value: with the default amount of 1, start (0)
            // becomes done (1).
            Stage += amount;
        }
    }

    public string Identifier = "";
    public RemoveSuperMappingStep(string command)
    {
        Type = CommandType.removeSuperMapping;
        // The identifier comes from the command, using the "id(" marker and the ')' terminator.
        Identifier = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
    }

    public override bool IsDone()
    {
        return Stage == StageKind.done;
    }

    public override bool IsAtTarget()
    {
        return (int)Stage == target2;
    }

    public override string GetStateName()
    {
        return Stage.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public enum StageKind
    {
        start,
        done
    }
}
