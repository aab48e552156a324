/*
 * Tells the avatar screen which avatar pack bundles must stay loaded when it closes: with an
 * owned game pass every avatar-screen pack and extension pack is part of the subscription, so
 * none of them is destroyed; without one the other keep rules of the screen decide.
 */
public static class PackUsageChecker
{
	/// <summary>
	/// True when the pack stays available through the owned pass. A negative pack index is no
	/// pack and is never kept.
	/// </summary>
	public static bool IsAvatarPackForPromo(bool ownsPass, int packIndex)
	{
		return ownsPass && packIndex >= 0;
	}

	/// <summary>
	/// Same rule for avatar extension packs (AR items).
	/// </summary>
	public static bool IsArItemInSubscription(bool ownsPass, int extensionPackIndex)
	{
		return ownsPass && extensionPackIndex >= 0;
	}
}
