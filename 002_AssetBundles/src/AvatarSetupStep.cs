/*
 * A cutscene step that parses an avatar setup command string into lists of clothes, hair, trinkets
 * and overlays plus an environment value. It then moves through a three-stage state as it is
 * advanced. It never blocks, and it finishes when the state reaches done.
 */
using System;
using System.Collections.Generic;

public class AvatarSetupStep : CutsceneStep
{
    public LoadoutState currentState;
    public enum LoadoutState
    {
        start = 0,
        avatarConfig = 1,
        done = 2
    }
    public string environment = "";
    public List<string> clothes2 = new List<string>();
    public List<string> hair2 = new List<string>();
    public List<string> trinkets = new List<string>();
    public List<string> overlays = new List<string>();

    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            // Adds steps to the enum's integer value, so start plus 2 gives done. Once the state
            // is done, further calls change nothing.
            currentState = (LoadoutState)((int)currentState + steps);
        }
    }

    public override string GetStateName()
    {
        return currentState.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override bool IsDone()
    {
        return currentState == LoadoutState.done;
    }

    public AvatarSetupStep(string commandText)
    {
        Type = CommandType.avatarSetup;
        // Each list is parsed only when its keyword appears in the text; otherwise the empty list
        // from the field initializer stays.
        if (commandText.Contains("clothes"))
        {
            clothes2 = LocalizationTextParser.SplitList(commandText, "clothes(", ')', true);
        }
        if (commandText.Contains("hair"))
        {
            hair2 = LocalizationTextParser.SplitList(commandText, "hair(", ')', true);
        }
        if (commandText.Contains("trinket"))
        {
            trinkets = LocalizationTextParser.SplitList(commandText, "trinket(", ')', true);
        }
        if (commandText.Contains("overlay"))
        {
            overlays = LocalizationTextParser.SplitList(commandText, "overlay(", ')', true);
        }
        if (commandText.Contains("env"))
        {
            environment = LocalizationTextParser.ExtractValueAfter(commandText, "env(", ')', true);
        }
        // A negative NoneCode skips decoding. A value of 0 passes an empty suffix, and a positive
        // value such as 3 passes "+3". The suffix is applied to all four lists but not to
        // environment.
        if (NoneCode >= 0)
        {
            string text = "";
            if (NoneCode > 0)
            {
                text = "+" + NoneCode.ToString();
            }
            clothes2 = LocalizationTextParser.DecodeList(clothes2, text);
            hair2 = LocalizationTextParser.DecodeList(hair2, text);
            trinkets = LocalizationTextParser.DecodeList(trinkets, text);
            overlays = LocalizationTextParser.DecodeList(overlays, text);
        }
    }

    public override bool IsAtTarget()
    {
        // Compares the state's integer value to target2, so a target2 of 1 matches avatarConfig.
        return (int)currentState == this.target2;
    }
}
