/// <summary>
/// Two build variants; full is 0 and therefore the default.
/// </summary>
public enum BuildVariant
{
	full,
	lite
}
