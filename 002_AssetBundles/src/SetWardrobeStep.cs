/*
 * A wardrobe-setup cutscene step that takes an index from its command text, then moves from start
 * to done as the sequence advances it.
 */
using System;

public class SetWardrobeStep : CutsceneStep
{
    public StepState State;
    
    public int Index = -1;
    public enum StepState
    {
        start,
        done,
    }

    public SetWardrobeStep(string command)
    {
        Type = CommandType.setWardrobe;
        // Reads the first integer after "index(" up to the closing parenthesis, so "index(3)"
        // gives 3.
        Index = LocalizationTextParser.ParseFirstInt(command, "index(", ')', true);
    }


    public override bool IsBlocking()
    {
        return false;
    }
    
    public override bool IsDone()
    {
        return State == StepState.done;
    }
    
    public override bool IsAtTarget()
    {
        // Compares the state's numeric value (start is 0, done is 1) with target2.
        return (int)State == target2;
    }
    
    public override string GetStateName()
    {
        return State.ToString();
    }
    
    public override void Advance(int steps = 1)
    {
        // Once the step is done, further calls leave its state unchanged.
        if (IsDone() == false)
        {
            State = (StepState)((int)State + steps);
        }
    }
    
    
}
