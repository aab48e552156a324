/*
 * Tracks one on-demand resource checkpoint as a phase enum that callers step through by number.
 * The step never blocks, reports its current phase name as its state, and counts as done at the
 * last phase.
 */
using System;
using UnityEngine;

#nullable disable
public class AssetLoadStep : CutsceneStep
{
  public int ResourceIndex;
  public AssetLoadStep.LoadPhase CurrentPhase;

  public override string GetStateName() => this.CurrentPhase.ToString();

  public override bool IsBlocking() => false;

  public override void Advance(int steps = 1)
  {
    if (this.IsDone())
      return;
    // The phase moves by an integer offset, so the enum's declared order is the phase sequence;
    // once done, calls are ignored.
    this.CurrentPhase = (AssetLoadStep.LoadPhase) ((int) this.CurrentPhase + steps);
  }

  public override bool IsAtTarget()
  {
    return (int) this.CurrentPhase == this.target2;
  }

  public override bool IsDone()
  {
    return this.CurrentPhase == AssetLoadStep.LoadPhase.done;
  }

  public AssetLoadStep(string command)
  {
    this.Type = CutsceneStep.CommandType.onDemandResoucesCheckpointHit;
    // Reads the number between "index(" and ')' in the command.
    this.ResourceIndex = LocalizationTextParser.ParseFirstInt(command, "index(", ')', true);
  }

  public enum LoadPhase
  {
    start,
    destroyAssets,
    cleanMemory,
    downloadAssets,
    saveCheckpoint,
    done,
  }
}
