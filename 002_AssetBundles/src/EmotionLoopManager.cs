/*
 * Keeps a static table of timed expression loops, one entry per emotion name, with the expression
 * sequence, per-step durations, option labels, current step index and time left on that step.
 * RegisterEmotionLoop adds or replaces an entry, and TickPlayOnceLoop is called each frame to
 * count time down and move to the next step. The other methods remove one entry, rewind it, reload
 * its timer, or empty the whole table. Every caller shares the one static list, and each lookup
 * scans it by name and stops at the first match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EmotionLoopManager {
	// Simulated Nested Array Implementation
	// Column 1: emotion name
	// Column 2: list of emotion loop
	// Column 3: emotion current counter (NOT loop counter)
	// Column 4: list of interval time between emotion expression
	// Column 5: list of loop options (playonce, pauseonend)
	// Column 6: current interval time for each emotion expression
	static List<DataBatch> loopTable = new List<DataBatch>();

	/// <summary>
	/// Removes the entry with this name; an unknown or null name matches nothing, so nothing
	/// changes.
	/// </summary>
	public static void RemoveLoopFromStart(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable.RemoveAt(i1);
				return;
			}
		}   
	}
	/// <summary>
	/// Resets the time left to the full duration of the current step without moving to another
	/// step; nothing happens if the step index is past the end of the list.
	/// </summary>
	public static void UpdateLoopFrameFromStart(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion) && loopTable[i1].Level < loopTable[i1].Values.Count) {
				loopTable[i1].Weight = loopTable[i1].Values[loopTable[i1].Level];
				return;
			}
		}
	}
	public static void ForgetLoop(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable.RemoveAt(i1);
				return;
			}
		}  
	}
	public static void SyncLoopDuration(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion) && loopTable[i1].Level < loopTable[i1].Values.Count) {
				loopTable[i1].Weight = loopTable[i1].Values[loopTable[i1].Level];
				return;
			}
		}
	}
	public static void SetCurrentLoopFrame(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion) && loopTable[i1].Level < loopTable[i1].Values.Count) {
				loopTable[i1].Weight = loopTable[i1].Values[loopTable[i1].Level];
				return;
			}
		}
	}
	public static void EndLoop(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable.RemoveAt(i1);
				return;
			}
		}
	}
	public static void DetachLoop(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable.RemoveAt(i1);
				return;
			}
		}
	}
	public static void EvictLoop(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable.RemoveAt(i1);
				return;
			}
		}
	}
	/// <summary>
	/// The label list is stored as given without a check; the other inputs must be non-null and
	/// non-empty, and there must be one duration per expression.
	/// </summary>
	public static void RegisterEmotionLoop(string p_emotion, List<CharacterEmotion> p_emotionList, List<float> p_emotionIntervalList, List<string> p_propFilenameList) {
		if (p_emotion == null || p_emotionList == null || p_emotionIntervalList == null
		|| p_emotionList.Count == 0 || p_emotionIntervalList.Count == 0
		|| p_emotionList.Count != p_emotionIntervalList.Count) {
			GameUtils.LogDebugIfOn("EmotionLoopManager.RegisterEmotionLoop(): Input data is invalid.");
			return;
		}
		// An entry with the same name is overwritten and restarted at step 0, so names stay
		// unique. The caller's lists are stored by reference, not copied.
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable[i1].Items = p_emotionList;
				loopTable[i1].Values = p_emotionIntervalList;
				loopTable[i1].Labels = p_propFilenameList;
				loopTable[i1].Level = 0;
				loopTable[i1].Weight = p_emotionIntervalList[0];
				return;
			}
		}
		DataBatch newPortraitLoop = new DataBatch();
		newPortraitLoop.Title = p_emotion;
		newPortraitLoop.Items = p_emotionList;
		newPortraitLoop.Values = p_emotionIntervalList;
		newPortraitLoop.Labels = p_propFilenameList;
		newPortraitLoop.Level = 0;
		newPortraitLoop.Weight = p_emotionIntervalList[0];
		loopTable.Add(newPortraitLoop);
	}
	/// <summary>
	/// Returns the expression that just became current, or CharacterEmotion.count when nothing
	/// changed or the name is unknown. Example: with items [A, B] and durations [0.5, 1.0], once
	/// 0.5s of deltaTime has passed, Level becomes 1, the time left becomes 1.0 and B is returned.
	/// </summary>
	public static CharacterEmotion TickPlayOnceLoop(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable[i1].Weight -= Time.deltaTime;
				// Moves at most one step per call, and any overshoot below zero is dropped when
				// the next step's full duration is loaded.
				if (loopTable[i1].Weight <= 0f) {
					loopTable[i1].Level = loopTable[i1].Level + 1;
					// "playonce" is checked first and removes the entry. With "pauseonend", Level
					// keeps rising by one on each later call while count is returned. Otherwise
					// the loop wraps back to step 0.
					if(loopTable[i1].Level >= loopTable[i1].Items.Count) {
						if (loopTable[i1].Labels.Contains("playonce")) {
							loopTable.RemoveAt(i1);
							return CharacterEmotion.count;
						} else if (loopTable[i1].Labels.Contains("pauseonend")) {
							return CharacterEmotion.count;
						} else {
							loopTable[i1].Level = 0;
						}
					}
					loopTable[i1].Weight = loopTable[i1].Values[loopTable[i1].Level];
					return loopTable[i1].Items[loopTable[i1].Level];
				} else {
					// Do nothing
					return CharacterEmotion.count;
				}
			}
		}
		return CharacterEmotion.count;
	}
	/// <summary>
	/// Each of these parameterless methods drops every registered loop.
	/// </summary>
	public static void FlushLoops() {
		loopTable.Clear();
	}
	public static void ClearLoops() {
		loopTable.Clear();
	}
	public static void ResetLoops() {
		loopTable.Clear();
	}
	public static void EmptyLoops() {
		loopTable.Clear();
	}
	public static void ClearLoopList() {
		loopTable.Clear();
	}
	public static void DiscardLoops() {
		loopTable.Clear();
	}
	public static void ClearRegistry() {
		loopTable.Clear();
	}
	public static void ClearQueue() {
		loopTable.Clear();
	}
	/// <summary>
	/// Only the step goes back to 0; the time left is kept, so step 0 first runs on whatever time
	/// remained unless the timer is reloaded afterward.
	/// </summary>
	public static void RewindLoop(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable[i1].Level = 0;
				return;
			}
		}

	}
	public static void ResetLoopPosition(string p_emotion) {
		for (int i1 = 0; i1 < loopTable.Count; i1++) {
			if (loopTable[i1].Title.Equals(p_emotion)) {
				loopTable[i1].Level = 0;
				return;
			}
		}
	}
	public static void WipeLoops() {
		loopTable.Clear();
	}
	public static void ClearPending() {
		loopTable.Clear();
	}
}
