/*
 * Cutscene step for copying chosen avatar parts between character slots: the constructor parses
 * the source slot, the destination slot and a target list into per-part flags, and the phase runs
 * from start to done without blocking.
 */
using System.Collections.Generic;

public class AvatarSyncTask : CutsceneStep {
    public int SourceId;
    public int DestinationId;

    /// <summary>
    /// Set only by the constructor; face and body always end up equal, and all six are set when the
    /// target list names none.
    /// </summary>
    public bool TargetsHair;
    public bool TargetsFace;
    public bool TargetsBody;
    public bool TargetsClothes;
    public bool TargetsTrinket;
    public bool TargetsOverlay;

    public enum AvatarSyncPhase {
        start,
        done
    }
    
    public AvatarSyncTask.AvatarSyncPhase CurrentPhase;

    public override void Advance(int step = 1)
    {
        if (!IsDone())
        {
            CurrentPhase += step;
        }
    }
    
    public override bool IsAtTarget()
    {
        return (int)CurrentPhase == target2;
    }
    
    public override string GetStateName()
    {
        return CurrentPhase.ToString();
    }
    
    public override bool IsDone() {
        return CurrentPhase == AvatarSyncTask.AvatarSyncPhase.done;
    }

    public AvatarSyncTask(string line) {
        Type = CutsceneStep.CommandType.syncAvatar;

        SourceId = LocalizationTextParser.ParseFirstInt(line, "src(", ')', true);
        DestinationId = LocalizationTextParser.ParseFirstInt(line, "dst(", ')', true);
        // from( and to( override src( and dst( when both appear, so "src(1) from(3)" gives
        // SourceId 3.
        if (line.Contains("from(")) SourceId = LocalizationTextParser.ParseFirstInt(line, "from(", ')', true);
        if (line.Contains("to(")) DestinationId = LocalizationTextParser.ParseFirstInt(line, "to(", ')', true);

        // Each entry sets at most one flag, checked in this order, so an entry containing both
        // hair and body only sets TargetsHair.
        List<string> list = LocalizationTextParser.SplitList(line, "target(", ')', true);
        for (int i = 0; i < list.Count; i++) {
            if (list[i].Contains("hair")) TargetsHair = true;
            else if (list[i].Contains("body")) TargetsBody = true;
            else if (list[i].Contains("clothes")) TargetsClothes = true;
            else if (list[i].Contains("face")) TargetsFace = true;
            else if (list[i].Contains("trinket")) TargetsTrinket = true;
            else if (list[i].Contains("overlay")) TargetsOverlay = true;
        }
        // Face and body are synced together, so naming either one turns on both.
        if (TargetsFace || TargetsBody) { TargetsFace = TargetsBody = true; }
        // With no recognised target, every part is synced.
        if (!TargetsHair && !TargetsFace && !TargetsBody && !TargetsClothes && !TargetsTrinket && !TargetsOverlay) { TargetsFace = TargetsBody = TargetsHair = TargetsClothes = TargetsTrinket = TargetsOverlay = true; }
    }
    
    public override bool IsBlocking() {
        return false;
    }
}
