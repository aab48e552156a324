/*
 * A non-blocking cutscene step that records a chapter number parsed from its command text. It goes
 * from start to done in one Advance, and IsAtTarget compares the state's integer with target2.
 */
using System;

public class ChapterStartCommand : CutsceneStep
{
    public enum ChapterState
    {
        start,
        done,
    }

    public int ChapterId;
    public ChapterState CurrentState;

    public override bool IsDone()
    {
        return CurrentState == ChapterState.done;
    }

    public override bool IsAtTarget()
    {
        return (int)CurrentState == target2;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override string GetStateName()
    {
        return CurrentState.ToString();
    }

    public ChapterStartCommand(string commandText)
    {
        Type = CommandType.chapterStart;
        // ChapterId takes whatever ParseFirstInt returns for the id( marker up to the closing
        // parenthesis.
        ChapterId = LocalizationTextParser.ParseFirstInt(commandText, "id(", ')', true);
    }

    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            CurrentState = (ChapterState)((int)CurrentState + steps);
        }
    }
}
