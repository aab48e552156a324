/// <summary>
/// LikelyReal is 0, so default(IntegrityVerdict) and any unassigned field hold it.
/// </summary>
public enum IntegrityVerdict
{
    LikelyReal,

    Unknown,

    Unsupported
}
