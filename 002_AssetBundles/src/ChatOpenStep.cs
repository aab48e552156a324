/*
 * A chat-open cutscene step that reads an optional session id and persistent flag from its source
 * text. Its state goes from start to done as it is advanced. It never blocks, and it counts as
 * done once its state reaches done.
 */
using System;

public class ChatOpenStep : CutsceneStep
{
    public enum StepState
    {
        start,
        done
    }

    public ChatOpenStep.StepState State;

    public bool Persistent;

    public string SessionId = "";

    public string Source = "";

    public ChatOpenStep(string source)
    {
        Type = CutsceneStep.CommandType.chatOpen;

        Source = source;

        // Only sources that contain "session" are searched for an id.
        if (source.Contains("session"))
        {
            SessionId = LocalizationTextParser.ExtractValueAfter(source, "session(", ')', true);
        }
        // With no id found, a random five-character id is used and the constructor returns, so
        // persistent is never read and Persistent stays false.
        if (SessionId.Length == 0)
        {
            SessionId = GameUtils.GenerateRandomAlphanumeric(5);
            return;
        }

        if (source.Contains("persistent"))
        {
            Persistent = LocalizationTextParser.ParseFirstInt(source, "persistent(", ')', true) == 1;
        }
    }

    public override bool IsDone()
    {
        return State == ChatOpenStep.StepState.done;
    }

    public override bool IsAtTarget()
    {
        // Compares the state's integer value (start 0, done 1) with target2.
        return (int)State == target2;
    }

    public override void Advance(int count = 1)
    {
        if (!IsDone())
        {
            // Enum arithmetic: one call moves start (0) to done (1). After that, the IsDone guard
            // makes further calls do nothing.
            State += count;
        }
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override string GetStateName()
    {
        return State.ToString();
    }
}
