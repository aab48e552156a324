/// <summary>
/// A non-blocking cutscene step that parses a set(...) target and a value(...) list of per-language
/// texts from its command string. At run time, one of its getters picks one text by reading a
/// language value from a LanguageManager accessor and using it as an index into that list. The step
/// has two states, start and done: Advance moves it forward, IsDone and IsAtTarget compare against
/// that state, and GetStateName reports it.
/// </summary>
public class LocalizedVariableStep : CutsceneStep
{
    /// <summary>
    /// Stays 0 unless the command text contains "ignoreprefs"; in that case the first integer
    /// inside ignoreprefs(...) is stored.
    /// </summary>
    public int IgnorePrefs;
    /// <summary>
    /// Indexed by a language enum cast to int, so the entries in value(...) must be in the same
    /// order as that enum; a language whose number is at or past the array length throws
    /// IndexOutOfRangeException.
    /// </summary>
    private string[] values;
    public LocalizedStepState State;
    /// <summary>
    /// Holds the text inside set(...), the expression that receives the chosen text.
    /// </summary>
    public string SetExpression = "";

    public LocalizedVariableStep(string commandText)
    {
        Type = CommandType.setVar;
        SetExpression = LocalizationTextParser.ExtractValueAfter(commandText, "set(", ')', true);
        // The raw value(...) content is split into one string per language, which gives the lookup
        // table used by every getter below.
        values = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(commandText, "value(", ')', false), false);
        // This is a plain case-sensitive substring test, so "ignoreprefs" anywhere in the command
        // enables parsing.
        if (commandText.Contains("ignoreprefs"))
        {
            IgnorePrefs = LocalizationTextParser.ParseFirstInt(commandText, "ignoreprefs(", ')', true);
        }
    }

    /// <summary>
    /// Adding to the enum moves it by number: from start (0), Advance() reaches done (1), and after
    /// that the IsDone guard stops any further change.
    /// </summary>
    public override void Advance(int amount = 1)
    {
        if (!IsDone())
        {
            State += amount;
        }
    }

    /// <summary>
    /// Every Get...Value method works the same way: it asks a LanguageManager accessor for a
    /// language, casts it to int and indexes values with it. For example, a language numbered 2
    /// returns the third text from value(...).
    /// </summary>
    public string GetPrimaryValue()
    {
        return values[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageThree()];
    }

    public string GetSecondaryValue()
    {
        return values[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageOne()];
    }

    public string GetTredenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageFive()];
    }

    public override bool IsDone()
    {
        return State == LocalizedStepState.done;
    }

    public string GetTertiaryValue()
    {
        return values[(int)LanguageManager.GetInstanceFive().GetCurrentLanguageSix()];
    }

    public string GetQuaternaryValue()
    {
        return values[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFour()];
    }

    public string GetQuinaryValue()
    {
        return values[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFive()];
    }

    public string GetVigenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageOne()];
    }

    public string GetVigenaryValueAlt()
    {
        return values[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFive()];
    }

    public string GetVigenaryValueB()
    {
        return values[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageFive()];
    }

    public string GetVigenaryValueC()
    {
        return values[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageOne()];
    }

    public string GetVigenaryValueD()
    {
        return values[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFour()];
    }

    public string GetSenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageFour()];
    }

    public string GetSeptenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageOne()];
    }

    public string GetSelectedValue()
    {
        return values[(int)LanguageManager.GetInstanceEight().GetSelectedLanguage()];
    }

    public string GetOctaryValue()
    {
        return values[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageThree()];
    }

    public string GetVigenaryValueE()
    {
        return values[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageFour()];
    }

    public string GetVigenaryValueF()
    {
        return values[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageTwo()];
    }

    public string GetVigenaryValueG()
    {
        return values[(int)LanguageManager.GetInstanceEleven().GetCurrentLanguageFour()];
    }

    public string GetVigenaryValueH()
    {
        return values[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()];
    }

    public string GetVigenaryValueI()
    {
        return values[(int)LanguageManager.GetInstanceSeven().GetCurrentLanguageFour()];
    }

    public string GetVigenaryValueJ()
    {
        return values[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageThree()];
    }

    /// <summary>
    /// target2 is inherited from CutsceneStep; the numeric state is compared with it, so start
    /// matches 0 and done matches 1.
    /// </summary>
    public override bool IsAtTarget()
    {
        return (int)State == target2;
    }

    /// <summary>
    /// Always false for this step.
    /// </summary>
    public override bool IsBlocking()
    {
        return false;
    }

    public string GetSelectedValueAlt()
    {
        return values[(int)LanguageManager.GetInstanceOne().GetSelectedLanguage()];
    }

    public string GetNonaryValue()
    {
        return values[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageSix()];
    }

    public string GetSexdenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageOne()];
    }

    public string GetSeptendenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageTwo()];
    }

    public string GetUndenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceSeven().GetSelectedLanguage()];
    }

    public string GetOctodenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageFour()];
    }

    public string GetNovendenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceTen().GetCurrentLanguageFour()];
    }

    public string GetDuodenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceOne().GetCurrentLanguageSix()];
    }

    public string GetDenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceNine().GetCurrentLanguageOne()];
    }

    public string GetVigenaryValueK()
    {
        return values[(int)LanguageManager.GetInstanceThree().GetCurrentLanguageThree()];
    }

    public string GetQuindenaryValue()
    {
        return values[(int)LanguageManager.GetInstanceTwo().GetCurrentLanguageOne()];
    }

    public string GetVigenaryValueL()
    {
        return values[(int)LanguageManager.GetInstanceSix().GetCurrentLanguageFive()];
    }

    /// <summary>
    /// Reads the selected language through LanguageManager.Instance instead of a numbered accessor,
    /// then applies the same indexing rule.
    /// </summary>
    public string GetQuattuordenaryValue()
    {
        return values[(int)LanguageManager.Instance.GetSelectedLanguage()];
    }

    /// <summary>
    /// Returns "start" or "done", or the bare number if State has been pushed past the defined
    /// values.
    /// </summary>
    public override string GetStateName()
    {
        return State.ToString();
    }

    /// <summary>
    /// Advance and IsAtTarget depend on this order, with start = 0 and done = 1.
    /// </summary>
    public enum LocalizedStepState
    {
        start,
        done
    }
}
