/*
 * Story logo step that takes its logo id from the script text and walks through the StepPhase
 * values in order until done, blocking only while it waits for input.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class StoryLogoStep : CutsceneStep
{	
		public StoryLogoStep.StepPhase Phase;

		public string Id7 = "";

		public override string GetStateName()
		{
			return this.Phase.ToString();
		}

		public override bool IsDone()
		{
			return this.Phase == StoryLogoStep.StepPhase.done;
		}

		public override bool IsBlocking()
		{
			return this.Phase == StoryLogoStep.StepPhase.waitForInput;
		}

		public override void Advance(int steps = 1)
		{
			if (this.IsDone())
			{
				return;
			}
			// The phase moves by the enum's declared order, so reordering StepPhase changes the
			// step's sequence.
			this.Phase += steps;
		}

		public override bool IsAtTarget()
		{
			return (int)this.Phase == this.target2;
		}

		public StoryLogoStep(string command)
		{
			this.Type = CommandType.storyLogo;
			this.Id7 = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
		}

		public enum StepPhase
		{
			show,
			showDialog,
			waitForInput,
			hide,
			done
		}
}
