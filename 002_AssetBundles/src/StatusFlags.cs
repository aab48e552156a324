/// <summary>
/// Holds a level number and two independent flags, Active and Enabled. Sixteen parameterless
/// accessors each return Active unchanged, so every one of them reports the same value, and none
/// reads Enabled or Level. Callers may use any accessor interchangeably. Changing what one accessor
/// returns leaves the others still returning Active directly, since none calls another.
/// </summary>
public class StatusFlags
{
    public int Level;

    public bool Active;

    public bool Enabled;

    public bool CheckActive()
    {
        return Active;
    }

    public bool QueryActive()
    {
        return Active;
    }

    public bool VerifyActive()
    {
        return Active;
    }

    public bool TestActive()
    {
        return Active;
    }

    public bool ProbeActive()
    {
        return Active;
    }

    public bool InspectActive()
    {
        return Active;
    }

    public bool ReadActive()
    {
        return Active;
    }

    public bool PollActive()
    {
        return Active;
    }

    public bool ConfirmActive()
    {
        return Active;
    }

    public bool ValidateActive()
    {
        return Active;
    }

    public bool DetectActive()
    {
        return Active;
    }

    public bool ScanActive()
    {
        return Active;
    }

    public bool SenseActive()
    {
        return Active;
    }

    public bool ObserveActive()
    {
        return Active;
    }

    public bool WatchActive()
    {
        return Active;
    }

    public bool MonitorActive()
    {
        return Active;
    }
}
