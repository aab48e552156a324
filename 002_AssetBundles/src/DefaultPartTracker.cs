/// <summary>
/// Two cutscene steps that never block, each moving through two phases, start (0) and done (1).
/// Advance adds steps to the phase and then stops changing it once the phase is done. IsAtTarget
/// compares the phase number with the base's target2. AvatarRestoreStep reads target(...) entries
/// from its command to choose which avatar parts to restore. AssetPreloadStep only sets its command
/// type.
/// </summary>
public class AvatarRestoreStep : CutsceneStep
{
	//----------------Fields----------------
	public AvatarRestoreStep.Phase CurrentPhase;
	public bool HasHair;
	public bool HasFace;
	public bool HasBody;
	public bool HasClothes;
	public bool HasTrinket;
	public bool HasOverlay;
	//----------------Methods----------------
	public AvatarRestoreStep (string command)
	{
		Type = CutsceneStep.CommandType.takeAndRestoreAvatarSnapshot;
		// Each entry is checked by substring, and only the first matching part counts, so
		// "target(hairface)" sets only HasHair.
		System.Collections.Generic.List<string> targets = LocalizationTextParser.SplitList (command, "target(", ')', true);
		for (int i = 0; i < targets.Count; i++) {
			if (targets [i].Contains ("hair")) {
				HasHair = true;
			} else if (targets [i].Contains ("body")) {
				HasBody = true;
			} else if (targets [i].Contains ("clothes")) {
				HasClothes = true;
			} else if (targets [i].Contains ("face")) {
				HasFace = true;
			} else if (targets [i].Contains ("trinket")) {
				HasTrinket = true;
			} else if (targets [i].Contains ("overlay")) {
				HasOverlay = true;
			}
		}
		// Face and body are always restored together: asking for either one sets both.
		if (HasFace || HasBody) {
			HasFace = HasBody = true;
		}
		// If the command has no recognised target, for example no target(...) entries at all, all
		// six parts are flagged.
		if (!HasHair && !HasFace && !HasBody && !HasClothes && !HasTrinket && !HasOverlay) {
			HasFace = HasBody = HasHair = HasClothes = HasTrinket = HasOverlay = true;
		}
	}

	public override string GetStateName ()
	{
		return CurrentPhase.ToString ();
	}
	public override bool IsBlocking ()
	{
		return false;
	}
	public override bool IsAtTarget ()
	{
		// With target2 equal to 1, this becomes true once the phase reaches done.
		return (int)CurrentPhase == target2;
	}
	public override bool IsDone ()
	{
		return CurrentPhase == AvatarRestoreStep.Phase.done;
	}
	public override void Advance (int steps = 1)
	{
		if (!IsDone ()) {
			// When steps is 1 and the phase is start, the phase becomes done (0 + 1 = 1).
			CurrentPhase = (AvatarRestoreStep.Phase)((int)CurrentPhase + steps);
		}
	}
	//----------------Nested----------------
	public enum Phase : int
	{
		start = 0,
		done = 1
	}

}
public class AssetPreloadStep : CutsceneStep
{
	//----------------Fields----------------
	public AssetPreloadStep.Phase CurrentPhase;
	//----------------Methods----------------
	public override bool IsDone ()
	{
		return CurrentPhase == AssetPreloadStep.Phase.done;
	}

	public override void Advance (int steps = 1)
	{
		if (!IsDone ()) {
			CurrentPhase = (AssetPreloadStep.Phase)((int)CurrentPhase + steps);
		}
	}

	public override string GetStateName ()
	{
		return CurrentPhase.ToString ();
	}

	public AssetPreloadStep (string command)
	{
		Type = CutsceneStep.CommandType.preloadAsset;
	}

	public override bool IsAtTarget ()
	{
		// Works the same as in AvatarRestoreStep: a phase of done (1) matches a target2 of 1.
		return (int)CurrentPhase == target2;
	}

	public override bool IsBlocking ()
	{
		return false;
	}
	//----------------Nested----------------
	public enum Phase : int
	{
		start = 0,
		done = 1
	}

}
