/// <summary>
/// A cutscene step that parses a snapshot command into flags for which avatar parts to capture,
/// plus an optional index and persistent value. It then moves through a non-blocking two-state
/// progress, start then done, as the cutscene runner advances it.
/// </summary>
public class AvatarSnapshotTask : CutsceneStep
{
  public AvatarSnapshotTask(string command) {
    Type = CutsceneStep.CommandType.takeAvatarSnapshot;

    var target = LocalizationTextParser.SplitList(command, "target(", ')', true);
    for (int i = 0; i < target.Count; i++)
    {
      // Each target entry sets at most one flag, the first keyword that matches, so an entry "hair
      // body" sets only HasHair.
      if (target[i].Contains("hair")) HasHair = true;
      else if (target[i].Contains("body")) HasBody = true;
      else if (target[i].Contains("clothes")) HasClothes = true;
      else if (target[i].Contains("face")) HasFace = true;
      else if (target[i].Contains("trinket")) HasTrinket = true;
      else if (target[i].Contains("overlay")) HasOverlay = true;
    }

    // Face and body are always captured together, so either one implies both.
    if (HasFace || HasBody)
    {
      HasFace = HasBody = true;
    }

    // sometimes we don't specify targets, defaulting to all
    if (!HasHair && !HasFace && !HasBody &&
      !HasClothes && !HasTrinket && !HasOverlay)
    {
      HasFace = HasBody = HasHair =
      HasClothes = HasTrinket = HasOverlay = true;
    }


    // Index keeps -1 and PersistentValue keeps 0 when their groups are absent.
    if (command.Contains("index("))
    {
      Index = LocalizationTextParser.ParseFirstInt(command, "index(", ')', true);
    }

    if (command.Contains("persistent("))
    {
      PersistentValue = LocalizationTextParser.ParseFirstInt(command, "persistent(", ')', true);
    }

  }

  public enum AvatarSnapshotTaskState { start, done }
  public AvatarSnapshotTaskState State;

  public int Index = -1;
  public bool HasHair, HasFace, HasBody,
    HasClothes, HasTrinket, HasOverlay;
  public int PersistentValue;

  public override bool IsDone()
  {
    return State == AvatarSnapshotTaskState.done;
  }
  public override bool IsBlocking()
  {
    return false;
  }
  public override string GetStateName()
  {
    return State.ToString();
  }
  public override bool IsAtTarget()
  {
    return (int)State == target2;
  }
  /// <summary>
  /// Has no effect once the step is done.
  /// </summary>
  public override void Advance(int steps = 1)
  {
    if (!IsDone()) State += steps;
  }

}
