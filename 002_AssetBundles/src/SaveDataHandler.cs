/*
 * Gives the save system a fixed set of read and write hooks for save sections. Each ApplySection
 * method takes a section's JSON and leaves all state as it was. Each CreateSection method builds a
 * new, empty JSON object for its section. The two families are numbered on their own, so
 * ApplySectionN and CreateSectionN are not matched pairs, and the code needs no call order between
 * them.
 */
using SimpleJSON;

public class SaveDataHandler
{
    public LobbyStoryData SectionData;

    /// <summary>
    /// Ignores whatever data holds. Since data is never dereferenced, a null argument passes
    /// through without an exception, and so does an object with unexpected keys.
    /// </summary>
    public void ApplySection1(JSONObject data)
    {
    }

    public void ApplySection2(JSONObject data)
    {
    }

    /// <summary>
    /// Each call allocates a fresh JSONObject, so a caller may fill or change the result without
    /// affecting what this or any other Create hook returns later.
    /// </summary>
    public JSONObject CreateSection1()
    {
        return new JSONObject();
    }

    public void ApplySection3(JSONObject data)
    {
    }

    public JSONObject CreateSection2()
    {
        return new JSONObject();
    }

    public void ApplySection4(JSONObject data)
    {
    }

    public void ApplySection5(JSONObject data)
    {
    }

    /// <summary>
    /// CreateSection3 sits between ApplySection5 and ApplySection6, which shows that the Create and
    /// Apply numbers advance independently and their positions in the class carry no meaning.
    /// </summary>
    public JSONObject CreateSection3()
    {
        return new JSONObject();
    }

    public void ApplySection6(JSONObject data)
    {
    }

    public void ApplySection7(JSONObject data)
    {
    }

    public JSONObject CreateSection4()
    {
        return new JSONObject();
    }

    public void ApplySection8(JSONObject data)
    {
    }

    /// <summary>
    /// Returns an empty object, so serializing it gives an empty JSON object rather than null, and
    /// a reader of that section sees no keys.
    /// </summary>
    public JSONObject CreateSection5()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection6()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection7()
    {
        return new JSONObject();
    }

    public void ApplySection9(JSONObject data)
    {
    }

    public void ApplySection10(JSONObject data)
    {
    }

    public void ApplySection11(JSONObject data)
    {
    }

    public JSONObject CreateSection8()
    {
        return new JSONObject();
    }

    public void ApplySection12(JSONObject data)
    {
    }

    public void ApplySection13(JSONObject data)
    {
    }

    public void ApplySection14(JSONObject data)
    {
    }

    public JSONObject CreateSection9()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection10()
    {
        return new JSONObject();
    }

    public void ApplySection15(JSONObject data)
    {
    }

    public JSONObject CreateSection11()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection12()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection13()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection14()
    {
        return new JSONObject();
    }

    /// <summary>
    /// ApplySection16 through ApplySection20 come one after another with no Create hook between
    /// them. Each still only receives its argument and returns without effect.
    /// </summary>
    public void ApplySection16(JSONObject data)
    {
    }

    public void ApplySection17(JSONObject data)
    {
    }

    public void ApplySection18(JSONObject data)
    {
    }

    public void ApplySection19(JSONObject data)
    {
    }

    public void ApplySection20(JSONObject data)
    {
    }

    public JSONObject CreateSection15()
    {
        return new JSONObject();
    }

    public void ApplySection21(JSONObject data)
    {
    }

    public JSONObject CreateSection16()
    {
        return new JSONObject();
    }

    public void ApplySection22(JSONObject data)
    {
    }

    public void ApplySection23(JSONObject data)
    {
    }

    public JSONObject CreateSection17()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection18()
    {
        return new JSONObject();
    }

    public void ApplySection24(JSONObject data)
    {
    }

    public JSONObject CreateSection19()
    {
        return new JSONObject();
    }

    public void ApplySection25(JSONObject data)
    {
    }

    public JSONObject CreateSection20()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection21()
    {
        return new JSONObject();
    }

    public void ApplySection26(JSONObject data)
    {
    }

    public void ApplySection27(JSONObject data)
    {
    }

    public void ApplySection28(JSONObject data)
    {
    }

    public void ApplySection29(JSONObject data)
    {
    }

    /// <summary>
    /// Two consecutive Create hooks each return their own new instance, so the objects from
    /// CreateSection22 and CreateSection23 are never the same reference.
    /// </summary>
    public JSONObject CreateSection22()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection23()
    {
        return new JSONObject();
    }

    public void ApplySection30(JSONObject data)
    {
    }

    public void ApplySection31(JSONObject data)
    {
    }

    public void ApplySection32(JSONObject data)
    {
    }

    public void ApplySection33(JSONObject data)
    {
    }

    public void ApplySection34(JSONObject data)
    {
    }

    public void ApplySection35(JSONObject data)
    {
    }

    public void ApplySection36(JSONObject data)
    {
    }

    public void ApplySection37(JSONObject data)
    {
    }

    public JSONObject CreateSection24()
    {
        return new JSONObject();
    }

    public void ApplySection38(JSONObject data)
    {
    }

    public void ApplySection39(JSONObject data)
    {
    }

    public void ApplySection40(JSONObject data)
    {
    }

    public JSONObject CreateSection25()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection26()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection27()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection28()
    {
        return new JSONObject();
    }

    public JSONObject CreateSection29()
    {
        return new JSONObject();
    }

    public void ApplySection41(JSONObject data)
    {
    }

    /// <summary>
    /// The class ends with ApplySection42 and CreateSection29, so there are 42 Apply hooks against
    /// 29 Create hooks, and the two lists differ in length.
    /// </summary>
    public void ApplySection42(JSONObject data)
    {
    }
}
