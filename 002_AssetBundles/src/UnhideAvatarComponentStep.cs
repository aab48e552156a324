/*
 * Builds a cutscene step from one script command. The constructor pulls six lists of avatar part
 * names (clothes, hair, face, trinkets, body, overlays), each from the text between a keyword such
 * as "clothes(" and the next ')'. It may then decode all six lists with a shared suffix. The step
 * runs through two phases, start and done: Advance moves it forward, and other methods report the
 * phase name, whether it is done and whether it matches target2. It reports itself as never
 * blocking.
 */
using System.Collections.Generic;



public class UnhideAvatarComponentStep : CutsceneStep
{
    public enum LoadPhase

    {

        start,

        done

    }



    public LoadPhase phase;



    public override void Advance(int steps = 1)

    {

        if (!IsDone())

        {

            // Enum arithmetic on the underlying value: start is 0 and done is 1, so the default
            // single step moves start to done.
            phase += steps;

        }

    }



    public override string GetStateName()

    {

        return phase.ToString();

    }



    public List<string> Clothes = new List<string>();



    public List<string> Hair = new List<string>();



    public List<string> Body = new List<string>();



    public List<string> Face = new List<string>();



    public List<string> Trinkets = new List<string>();



    public List<string> Overlays = new List<string>();



    public UnhideAvatarComponentStep(string command)

    {

        Type = CommandType.unhideAvatarComponent;

        Clothes = LocalizationTextParser.SplitList(command, "clothes(", ')', true);

        Hair = LocalizationTextParser.SplitList(command, "hair(", ')', true);

        Face = LocalizationTextParser.SplitList(command, "face(", ')', true);

        Trinkets = LocalizationTextParser.SplitList(command, "trinket(", ')', true);

        Body = LocalizationTextParser.SplitList(command, "body(", ')', true);

        Overlays = LocalizationTextParser.SplitList(command, "overlay(", ')', true);



        // A negative NoneCode leaves the lists as split. Zero decodes with an empty suffix, and a
        // positive value such as 3 decodes with "+3".
        if (NoneCode >= 0)

        {

            string suffix = "";

            if (NoneCode > 0)

            {

                suffix = "+" + NoneCode.ToString();

            }

            Clothes = LocalizationTextParser.DecodeList(Clothes, suffix);

            Hair = LocalizationTextParser.DecodeList(Hair, suffix);

            Trinkets = LocalizationTextParser.DecodeList(Trinkets, suffix);

            Body = LocalizationTextParser.DecodeList(Body, suffix);

            Overlays = LocalizationTextParser.DecodeList(Overlays, suffix);

            Face = LocalizationTextParser.DecodeList(Face, suffix);

        }

    }



    public override bool IsBlocking()

    {

        return false;

    }



    public override bool IsAtTarget()

    {

        // Compares the phase as an integer, so start matches a target2 of 0 and done matches 1.
        return (int)phase == target2;

    }



    public override bool IsDone()

    {

        return phase == LoadPhase.done;

    }

}
