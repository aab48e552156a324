/// <summary>
/// The four kinds _int to _list are 0 to 3; count equals 4, the number of kinds.
/// </summary>
public enum ValueKind
{
    _int,
    _string,
    _bool,
    _list,
    count
}
