/// <summary>
/// highEnd is 0 and lowEnd is 2, so the value rises as the tier drops.
/// </summary>
public enum DeviceTier
{
	highEnd,
	midEnd,
	lowEnd
}
