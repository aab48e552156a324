/// <summary>
/// The step built from a $USETRANSLATIONV2 line. Switches the chapter to the second translation format.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class UseTranslationV2Step : InstantStep
{
    public UseTranslationV2Step(string line)
    {
        Type = CommandType.useTranslationV2;
    }
}
