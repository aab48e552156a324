/*
 * Debug switches of the native debug menu that PlatformChecks reads: backend availability,
 * login, enablement and access overrides. A release build has no debug menu, so every switch is
 * off.
 */
public static partial class DebugActionStubs
{
	public static bool DebugFlag45()
	{
		return false;
	}

	public static bool DebugFlag46()
	{
		return false;
	}

	public static bool DebugFlag60()
	{
		return false;
	}

	public static bool DebugFlag75()
	{
		return false;
	}
}
