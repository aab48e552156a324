/*
 * A non-blocking cutscene step that parses avatar item lists from a config string and moves
 * through two stages, start then done. Advance only moves the stage while it is not done.
 * IsAtTarget compares the stage's integer value with target2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TryAvatarConfigStep : CutsceneStep
{
	public enum EquipStage
	{
		start,
		done
	}

	public EquipStage CurrentStage;

	public List<string> Clothes = new List<string>();
	public List<string> Hair = new List<string>();
	public List<string> Body = new List<string>();
	public List<string> Face = new List<string>();
	public List<string> Trinkets = new List<string>();
	public List<string> Overlays = new List<string>();

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			// Adds to the enum's integer value: from start (0), one step reaches done (1).
			CurrentStage += steps;
		}
	}

	public TryAvatarConfigStep(string config)
	{
		Type = CommandType.tryAvatarConfig;
		
		// Each list holds the entries found after its keyword up to the closing ')'.
		Clothes = LocalizationTextParser.SplitList(config, "clothes(", ')', true);
		
		Hair = LocalizationTextParser.SplitList(config, "hair(", ')', true);
		
		Face = LocalizationTextParser.SplitList(config, "face(", ')', true);
		
		Trinkets = LocalizationTextParser.SplitList(config, "trinket(", ')', true);
		
		Body = LocalizationTextParser.SplitList(config, "body(", ')', true);
		
		Overlays = LocalizationTextParser.SplitList(config, "overlay(", ')', true);

		// Decoding runs only when NoneCode is zero or more. The suffix is empty for 0 and "+N"
		// when positive; for example, NoneCode 3 gives "+3".
		if (NoneCode >= 0)
		{
			string arg = "";
			
			if (NoneCode > 0)
			{
				arg = "+" + NoneCode;
			}
			Clothes = LocalizationTextParser.DecodeList(Clothes, arg);
			
			Hair = LocalizationTextParser.DecodeList(Hair, arg);
			
			Trinkets = LocalizationTextParser.DecodeList(Trinkets, arg);
			
			Body = LocalizationTextParser.DecodeList(Body, arg);
			
			Overlays = LocalizationTextParser.DecodeList(Overlays, arg);
			
			Face = LocalizationTextParser.DecodeList(Face, arg);
		}
	}

	public override string GetStateName()
	{
		return CurrentStage.ToString();
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override bool IsAtTarget()
	{
		return (int)CurrentStage == target2;
	}

	public override bool IsDone()
	{
		return CurrentStage == EquipStage.done;
	}
}
