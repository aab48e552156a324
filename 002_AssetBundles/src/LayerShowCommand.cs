/// <summary>
/// The step built from a $LAYERSHOW line. It reads the same settings as the $LAYERHIDE step
/// (ids, alpha, time, delay, audio, shake) and differs only in its command type.
/// </summary>
public class LayerShowCommand : ScriptCommand
{
    public LayerShowCommand(string line) : base(line)
    {
        Type = CommandType.layerShow;
    }
}
