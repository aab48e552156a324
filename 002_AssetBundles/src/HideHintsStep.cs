/*
 * A cutscene step that never blocks and moves its state from start to done; Advance adds amount
 * only while not done, and IsAtTarget compares the state's number with target2.
 */
using UnityEngine;

public class HideHintsStep : CutsceneStep {

	public enum StepState { start, done };
	public StepState CurrentState;

	public override void Advance( int amount = 1 ) {
		if( !IsDone() ) {
			CurrentState += amount;
		}
	}

	public override bool IsBlocking() {
		return false;
	}

	public override bool IsAtTarget() {
		return (int)CurrentState == target2;
	}

	public override string GetStateName() {
		return CurrentState.ToString();
	}

	public override bool IsDone() {
		return CurrentState == StepState.done;
	}

	public HideHintsStep( string data ) {
		Type = CommandType.hideHints;
	}
}
