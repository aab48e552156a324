/*
 * Parses the avatar part names out of a cutscene command once, at construction, then tracks a
 * two-value state that the script runner advances, polls for completion and compares against
 * target2. The step never blocks.
 */
using System;
using CommandType = CutsceneStep.CommandType;

public class RemoveAvatarComponentStep : CutsceneStep{
	public enum State {
		start,
		done
	};
	
	public State CurrentState;
	public string Clothes = "";
	public string Hair = "";
	public string Body = "";
	public string Face = "";
	public string Trinket = "";
	public string Overlay = "";
	
	public RemoveAvatarComponentStep(string command){
		Type = CommandType.removeAvatarComponent;

		Clothes = LocalizationTextParser.ExtractValueAfter(command, "clothes(", ')', true);
		Hair = LocalizationTextParser.ExtractValueAfter(command, "hair(", ')', true);
		Face = LocalizationTextParser.ExtractValueAfter(command, "face(", ')', true);
		Trinket = LocalizationTextParser.ExtractValueAfter(command, "trinket(", ')', true);
		Body = LocalizationTextParser.ExtractValueAfter(command, "body(", ')', true);
		Overlay = LocalizationTextParser.ExtractValueAfter(command, "overlay(", ')', true);
		// A negative NoneCode skips decoding and leaves the extracted values as they are. Zero
		// decodes with an empty suffix, and a positive value such as 3 passes "+3" to every part.
		if (CutsceneStep.NoneCode >= 0) {
			string suffix = "";
			if (CutsceneStep.NoneCode > 0) {
				suffix = "+" + CutsceneStep.NoneCode;
			}
			Clothes = LocalizationTextParser.DecodeValue(Clothes, suffix);
			Hair = LocalizationTextParser.DecodeValue(Hair, suffix);
			Trinket = LocalizationTextParser.DecodeValue(Trinket, suffix);
			Body = LocalizationTextParser.DecodeValue(Body, suffix);
			Overlay = LocalizationTextParser.DecodeValue(Overlay, suffix);
			Face = LocalizationTextParser.DecodeValue(Face, suffix);
		}
	}
	public override bool IsDone(){
		return CurrentState == State.done;
	}
	public override void Advance(int steps = 1){
		if (IsDone() == false) {
			// Adds the step count to the enum's underlying int, so Advance(1) turns start (0) into
			// done (1). Once the step is done, further calls are ignored.
			CurrentState += steps;
			if (CurrentState > State.done) {
				CurrentState = State.done;
			}
		}
	}
	public override bool IsBlocking(){
		return false;
	}
	public override bool IsAtTarget(){
		return (int)CurrentState == target2;
	}
	public override string GetStateName(){
		return CurrentState.ToString();
	}

};
