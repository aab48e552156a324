/*
 * Adds one step each time the frame time reaches the interval, stopping at the end of the current
 * stage, and maps the overall fill onto the start–end range with Lerp. Set a speed preset first,
 * then call InitSegmentsD, tick every frame, and call AddStageA when a stage ends.
 */
using UnityEngine;
public class StagedFillTimer {
    private int segmentCount;
    private int stepsPerSegment = 1000;
    private int totalSteps;
    private int currentSegment;
    private int currentStep;
    private float stepInterval = 0.04f;
    private float elapsed;
    private float startValue;
    private float endValue = 1f;

    public void SetValueRange(float from, float to) {
        startValue = from;
        endValue = to;
    }

    /// <summary>
    /// Must run before InitSegmentsD, because that method builds totalSteps from stepsPerSegment.
    /// Every preset keeps the 0.04 s interval.
    /// </summary>
    public void ApplyTierPresetE(SpeedPreset preset) {
        if (preset == 0) {
            stepsPerSegment = 1000;
            stepInterval = 0.04f;
        } else if (preset == SpeedPreset.Normal) {
            stepsPerSegment = 250;
            stepInterval = 0.04f;
        } else if (preset == SpeedPreset.Fast) {
            stepsPerSegment = 125;
            stepInterval = 0.04f;
        }
    }

    public void InitSegmentsD(int segments) {
        segmentCount = segments;
        totalSteps = segmentCount * stepsPerSegment;
        currentSegment = 0;
        currentStep = 0;
    }

    public void TickFillResetA() {
        elapsed += Time.deltaTime;
        if (elapsed >= stepInterval) {
            // Resetting to zero instead of subtracting drops leftover time, so a frame adds at
            // most one step.
            elapsed = 0f;
            // With 250 steps per segment, segment 0 stops at step 250 until AddStageA moves it on.
            if (currentStep < (currentSegment + 1) * stepsPerSegment) {
                currentStep++;
            }
        }
    }

    public void AddStageA(int count = 1) {
        currentSegment += count;
        currentStep = currentSegment * stepsPerSegment;
        elapsed = 0f;
    }

    private float GetFillRatio() {
        return totalSteps == 0 ? 0f : (float)currentStep / (float)totalSteps;
    }

    public float GetLerpedValueD() {
        return Mathf.Lerp(startValue, endValue, GetFillRatio());
    }

    public float GetStageRatioC() {
        return totalSteps == 0 ? 0f : (float)currentSegment / (float)segmentCount;
    }

    // The loaders reach the setup and read-out under several names each: the value range
    // (SetValueRange), the speed preset (ApplyTierPresetE), the stage count (InitSegmentsD) and
    // the lerped fill (GetLerpedValueD).
    public void SetRange(float from, float to) { SetValueRange(from, to); }
    public void SetAllocatedAssetBundleRange(float from, float to) { SetValueRange(from, to); }
    public void SetProgressTargets(float from, float to) { SetValueRange(from, to); }
    public void SetProgressRange(float from, float to) { SetValueRange(from, to); }
    public void SetDownloadSize(float from, float to) { SetValueRange(from, to); }
    public void Resync(float from, float to) { SetValueRange(from, to); }
    public void SetSpeed(SpeedPreset preset) { ApplyTierPresetE(preset); }
    public void SetType(SpeedPreset preset) { ApplyTierPresetE(preset); }
    public void SetSpeedPreset(SpeedPreset preset) { ApplyTierPresetE(preset); }
    public void SyncToQueue(SpeedPreset preset) { ApplyTierPresetE(preset); }
    public void SetProgressCutie(SpeedPreset preset) { ApplyTierPresetE(preset); }
    public void EnableProgress(SpeedPreset preset) { ApplyTierPresetE(preset); }
    public void InitializeWithWeightAndMaximum(int segments) { InitSegmentsD(segments); }
    public void SetProgress(int segments) { InitSegmentsD(segments); }
    public void SetStage(int segments) { InitSegmentsD(segments); }
    public void SetStep(int segments) { InitSegmentsD(segments); }
    public void ResetProgress(int segments) { InitSegmentsD(segments); }
    public void Reset(int segments = 0) { InitSegmentsD(segments); }
    public float GetProgress() { return GetLerpedValueD(); }
}
