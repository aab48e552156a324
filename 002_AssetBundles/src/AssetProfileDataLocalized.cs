/*
 * Keeps an editor-created list of profile story sprites, with lookups that return one sprite by
 * exact name or by a suffix built from a fixed text plus an integer, and also defines a two-state
 * cutscene step. The exact-name lookups return null when nothing matches. The suffix lookups scan
 * the list in order and return the first hit, or else a fixed entry. The step class moves from
 * start to done through Advance and reports that state to the cutscene code through its overrides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu attribute lets designers create instances as assets, so the sprite list is filled in the
/// inspector rather than in code.
/// </summary>
[CreateAssetMenu(fileName = "assetProfileDataLocalizedX", menuName = "ROMANCE/Create assetProfileDataLocalizedX", order = 1)]
public class AssetProfileDataLocalized : ScriptableObject {

	/// <summary>
	/// Order matters: suffix lookups return the earliest match, and their fallbacks read entry 0 or
	/// 1 directly, so reordering the list changes what callers get when nothing matches.
	/// </summary>
	public List<Sprite> publicProfileStories;
	/// <summary>
	/// List.Find returns the first sprite whose name equals spriteName exactly, with case counting,
	/// or null if none does; every FindSpriteByName method here uses this same test.
	/// </summary>
	public Sprite FindSpriteByName01(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName02(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	/// <summary>
	/// Builds the suffix by appending the integer's text, so index 12 looks for a name ending in
	/// that text followed by "12"; a name ending in "2" after the text does not match index 12.
	/// With no match the method returns entry 1, so the list needs at least two sprites.
	/// </summary>
	public Sprite FindSpriteEndingWithIndex01(int index) {
		for (int i = 0; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("profilenametitleshort" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	public Sprite FindSpriteByName03(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName04(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName05(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName06(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName07(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName08(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName09(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName10(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	/// <summary>
	/// Same first-match scan as the other suffix lookups, with entry 1 as the result when no name
	/// ends with the built suffix.
	/// </summary>
	public Sprite FindSpriteEndingWithIndex03(int index) {
		for (int i = 0; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("favchrstr2" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	/// <summary>
	/// Starts at 1, so entry 0 is never tested against the suffix, and the no-match result is entry
	/// 1 itself.
	/// </summary>
	public Sprite FindSpriteEndingWithIndex04(int index) {
		for (int i = 1; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("OnLoungePremiumChoicesHistorySuccess" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	public Sprite FindSpriteByName11(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteEndingWithIndex05(int index) {
		for (int i = 1; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("n" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	public Sprite FindSpriteEndingWithIndex06(int index) {
		for (int i = 1; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("RT REPORT - ChoiceExtendedManager - " + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	public Sprite FindSpriteByName12(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteEndingWithIndex09(int index) {
		for (int i = 0; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("kind" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	public Sprite FindSpriteByName13(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteEndingWithIndex10(int index) {
		for (int i = 1; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("＃" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	public Sprite FindSpriteByName14(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	/// <summary>
	/// Unlike most suffix lookups, the no-match result here is entry 0, so one sprite in the list
	/// is enough.
	/// </summary>
	public Sprite FindSpriteEndingWithIndex12(int index) {
		for (int i = 0; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("OnPopupCardOptionsSendGiftClick" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[0];
	}
	public Sprite FindSpriteByName15(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName16(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName17(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName18(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName19(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteEndingWithIndex15(int index) {
		for (int i = 0; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("abtp" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	public Sprite FindSpriteByName20(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	/// <summary>
	/// The suffix is a single letter plus the number, so any name that ends in that letter followed
	/// by those digits matches; the earliest such entry wins, and entry 0 is returned otherwise.
	/// </summary>
	public Sprite FindSpriteEndingWithIndex16(int index) {
		for (int i = 0; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("y" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[0];
	}
	public Sprite FindSpriteByName21(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName22(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName23(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	/// <summary>
	/// Skips entry 0 like the other scans that start at 1; a name matches only if its final
	/// characters equal the text plus the index digits.
	/// </summary>
	public Sprite FindSpriteEndingWithIndex18(int index) {
		for (int i = 1; i < publicProfileStories.Count; i++) {
			if (publicProfileStories[i].name.EndsWith("excgp" + index.ToString()))
				return publicProfileStories[i];
		}	return publicProfileStories[1];
	}
	public Sprite FindSpriteByName24(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName25(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
	public Sprite FindSpriteByName26(string spriteName) {
		return publicProfileStories.Find(delegate(Sprite n) { return n.name == spriteName; });
	}
}

/// <summary>
/// A cutscene step that never blocks and has two states, start and done, which Advance steps
/// through.
/// </summary>
public class UseDynamicMetaStep : CutsceneStep {

	public enum ProgressState {
		start = 0,
		done	//1
	}

	public ProgressState currentState;

	public override bool IsBlocking() { return false; }
	/// <summary>
	/// Adds steps to the state's integer value only while the step is not done; from start with the
	/// default of 1 this gives 0 + 1 = 1, which is done, and later calls change nothing.
	/// </summary>
	public override void Advance(int steps = 1) {
		if (!(IsDone()))
			currentState = (ProgressState)((int)currentState + steps);
	}
	public override bool IsDone() {
		return (currentState == ProgressState.done);
	}
	/// <summary>
	/// Compares the state's integer value with target2 from the base class, so start matches a
	/// value of 0 and done matches 1.
	/// </summary>
	public override bool IsAtTarget() {
		return ((int)currentState == target2);
	}
	public override string GetStateName() {
		return currentState.ToString();
	}
	/// <summary>
	/// Only sets the command type; the name argument is not stored, and currentState starts at
	/// start because that is the enum's zero value.
	/// </summary>
	public UseDynamicMetaStep(string name) { Type =
	CutsceneStep.CommandType.useDynamicMeta; }
}
