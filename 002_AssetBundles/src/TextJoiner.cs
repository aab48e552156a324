/// <summary>
/// Holds two public strings that start empty and eleven public int slots. Every text method returns
/// Head + Tail with no separator, so any one of them can replace another, and none of them reads or
/// changes the number slots.
/// </summary>
public partial class TextJoiner
{
    /// <summary>
    /// These int slots default to zero, and no method in this class uses them.
    /// </summary>
    public int FirstNumber;
    public int SecondNumber;
    public int ThirdNumber;
    public int FourthNumber;
    public int FifthNumber;
    public int SixthNumber;
    public int SeventhNumber;
    public int EighthNumber;
    public int NinthNumber;
    public int TenthNumber;
    public int EleventhNumber;
    /// <summary>
    /// C# string + treats a null operand as empty, so if Head is "ab" and Tail is set to null, the
    /// result is "ab" and no exception is thrown.
    /// </summary>
    public string CombineText()
    {
        return Head + Tail;
    }
    public string JoinText()
    {
        return Head + Tail;
    }
    public string ConcatenateText()
    {
        return Head + Tail;
    }
    public string MergeText()
    {
        return Head + Tail;
    }
    public string ComposeText()
    {
        return Head + Tail;
    }
    public string AssembleText()
    {
        return Head + Tail;
    }
    public string BuildText()
    {
        return Head + Tail;
    }
    public string FormatText()
    {
        return Head + Tail;
    }
    public string StitchText()
    {
        return Head + Tail;
    }
    public string SpliceText()
    {
        return Head + Tail;
    }
    public string PairText()
    {
        return Head + Tail;
    }
    public string LinkText()
    {
        return Head + Tail;
    }
    public string FuseText()
    {
        return Head + Tail;
    }
    /// <summary>
    /// Because Head starts as "", reading it directly never gives null until someone assigns null.
    /// </summary>
    public string Head = "";
    public string Tail = "";
    public TextJoiner()
    {

    }
    public string WeaveText()
    {
        return Head + Tail;
    }
    public string TieText()
    {
        return Head + Tail;
    }
    public string BindText()
    {
        return Head + Tail;
    }
    public string AppendText()
    {
        return Head + Tail;
    }
    public string ChainText()
    {
        return Head + Tail;
    }
    public string StringifyText()
    {
        return Head + Tail;
    }
    public string RenderText()
    {
        return Head + Tail;
    }
    /// <summary>
    /// Nothing is escaped or delimited here, so Head "a" with Tail "bc" and Head "ab" with Tail "c"
    /// both give "abc".
    /// </summary>
    public string SerializeText()
    {
        return Head + Tail;
    }
}
