/*
 * Shared per-frame state of the running game. AppManager.Update ticks it once a frame, before the
 * ready events are flushed, so readers see how many frames have run and when the last one started
 * (unscaled real time, so a stopped game clock does not hold it back).
 */
using UnityEngine;

public static class StateHub
{
	/// <summary>
	/// Frames ticked since the game started.
	/// </summary>
	public static long FrameCount { get; private set; }

	/// <summary>
	/// Time.realtimeSinceStartup at the last tick.
	/// </summary>
	public static float LastTickTime { get; private set; }

	public static void Tick()
	{
		FrameCount++;
		LastTickTime = Time.realtimeSinceStartup;
	}
}
