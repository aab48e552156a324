/*
 * A non-blocking cutscene step that parses its variable names out of the source text once, at
 * construction, and moves from start to done as it is advanced.
 */
using System.Collections.Generic;

public class ImportVariablesStep : CutsceneStep{
    public enum StepState {
        start=0,
        done=1,
    }
    public StepState CurrentState;
    public override string GetStateName() {
        return CurrentState.ToString();
    }
    public override bool IsDone() {
        return CurrentState == StepState.done;
    }
    public List<string> VariableNames = new List<string>();
    public ImportVariablesStep(string source) {
        this.Type = CommandType.importVars;
        VariableNames = LocalizationTextParser.SplitList(source, "name(", ')', true);
    }
    public override bool IsAtTarget() {
        // Compares the numeric state (start 0, done 1) with the inherited target2.
        return ((int)this.CurrentState == this.target2);
    }
    public override bool IsBlocking() {
        return false;
    }
    public override void Advance(int steps = 1) {
        if (!IsDone()) {
            this.CurrentState = (StepState)((int)this.CurrentState + steps);
        }
    }
}
