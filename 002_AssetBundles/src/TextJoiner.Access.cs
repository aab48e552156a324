/// <summary>
/// Names under which the top-match code (story and header screens) reads the number slots and the
/// text of a TextJoiner. Each one reads and writes the slot the lobby and story loaders fill:
/// SecondNumber is the percent, EighthNumber the percent saved before, ThirdNumber the lock flag,
/// FourthNumber the up/down change, SixthNumber the profile row, SeventhNumber the shown flag,
/// NinthNumber/TenthNumber the minimum chapter position and paragraph, EleventhNumber the wardrobe
/// index and Tail the sprite name.
/// </summary>
public partial class TextJoiner
{
    public int progression { get { return SecondNumber; } set { SecondNumber = value; } }
    public int previousProgression { get { return EighthNumber; } set { EighthNumber = value; } }
    public int clickable { get { return ThirdNumber; } set { ThirdNumber = value; } }
    public int improvement { get { return FourthNumber; } set { FourthNumber = value; } }
    public int index { get { return SixthNumber; } set { SixthNumber = value; } }
    public int relevance { get { return SeventhNumber; } set { SeventhNumber = value; } }
    public int minPos { get { return NinthNumber; } set { NinthNumber = value; } }
    public int minPara { get { return TenthNumber; } set { TenthNumber = value; } }
    public int skinIndex { get { return EleventhNumber; } set { EleventhNumber = value; } }


    /// <summary>
    /// The key two entries are matched by (the same chain text the lobby merges on).
    /// </summary>
    public string GetLocal()
    {
        return ChainText();
    }
}
