/// <summary>
/// The step built from a $USETRANSLATIONV2 line. Switches the chapter to the second translation format.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class PHandler2 : InstantStep
{
    public PHandler2(string line)
    {
        Type = CommandType.useTranslationV2;
    }
}
