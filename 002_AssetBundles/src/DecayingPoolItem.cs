/*
 * Keeps up to 2000 countdown timers in one static array, and advances each of them on every call
 * to TickAllFinish. Factory methods build an item, make sure the array exists, and put the item in
 * the lowest empty slot. Release methods empty that slot again. Each Advance subtracts frame time
 * scaled by speed and direction. It skips the item while its guard key equals the shared static
 * active key. When time first runs out, it records the overshoot ratio, sets the finished and
 * pending flags, and dispatches the item's event name once.
 */
using UnityEngine;

public class DecayingPoolItem
{
    /// <summary>
    /// Slot in the static pool, or -1 while the item is not registered; release methods check it so
    /// a second release does nothing.
    /// </summary>
    private int poolIndex = -1;
    private float duration;
    private float remaining;
    /// <summary>
    /// Starts at 1 and is only overwritten when Advance sees the timer run out.
    /// </summary>
    private float lastRatio = 1f;
    private bool finished;
    /// <summary>
    /// A one-shot latch that Advance sets, read and cleared by TryConsumePendingFlag.
    /// </summary>
    private bool pending;
    private string eventName;
    /// <summary>
    /// Stays null for items built without a name, so those items never dispatch an event.
    /// </summary>
    private string defaultEventName;
    private string guardKey = "";

    private float speed;
    /// <summary>
    /// Set to -1 for count-up items; with a positive speed, Advance then adds time to remaining
    /// instead of subtracting it.
    /// </summary>
    private int direction = 1;
    private const int PoolSize = 2000;

    public bool IsExpired() { return finished; }
    public void SetDecaySpeed(float value) { speed = value; }
    public float GetElapsed() { return duration - remaining; }

    public void Restart(float value)
    {
        finished = pending = true;
        duration = remaining = value;
        eventName = defaultEventName;
    }

    public void SetGuardKey(string key) { guardKey = key; }

    public static void ClearActiveKey() { activeKey = ""; }

    public static DecayingPoolItem CreateAndRegister(bool countDown = true)
    {
        EnsurePool(); DecayingPoolItem item = new DecayingPoolItem(countDown);
        item.poolIndex = FindFreeSlot(); if (item.poolIndex >= 0) pool[item.poolIndex] = item; return item;
    }

    public float GetRemaining() { return remaining; }

    public float GetElapsedSeconds() { return duration - remaining; }
    public bool IsFinished() { return finished; }
    public float GetElapsedAmount() { return duration - remaining; }

    /// <summary>
    /// Every constructor starts with speed 1 and calls ResetTo, so finished and pending begin
    /// false.
    /// </summary>
    private DecayingPoolItem(bool countDown = true) { if (!countDown) direction = -1; speed = 1; ResetTo(0f); }

    public float GetProgress() { return duration - remaining; }

    public float GetLastRatio() { return lastRatio; }

    public static void ClearPool() { pool = null; }

    public float GetElapsedValue() { return duration - remaining; }

    public float GetRemainingValue() { return remaining; }

    public bool IsCompleted() { return finished; }

    public static void SetActiveKey(string key) { activeKey = key; }

    /// <summary>
    /// Restores eventName from defaultEventName, which re-arms the single dispatch that Advance
    /// cleared.
    /// </summary>
    public void ResetTo(float value) { finished = pending = false; duration = remaining = value; eventName = defaultEventName; }

    public void SetSpeedValue(float value) { speed = value; }

    public float GetRemainingAmount() { return remaining; }

    public void SetSpeedAmount(float value) { speed = value; }

    public void SetGuardKeyValue(string key) { guardKey = key; }

    private DecayingPoolItem(float value, bool countDown = true) { if (!countDown) direction = -1; speed = 1; ResetTo(value); }

    private DecayingPoolItem(float value, string name, bool countDown = true) { if (!countDown) direction = -1; speed = 1; ResetTo(value); eventName = defaultEventName = name; }

    public static void ResetPool() { pool = null; }

    /// <summary>
    /// Empties the slot and sets the index to -1, so the slot can be reused and a repeated release
    /// is ignored.
    /// </summary>
    public static void ReleaseInstance(DecayingPoolItem item) { if (item != null && pool != null && item.poolIndex >= 0) { pool[item.poolIndex] = null; item.poolIndex = -1; } }

    public static DecayingPoolItem CreateWithKeyEntry(float value, string name, bool countDown = true)
    {
        EnsurePool(); DecayingPoolItem item = new DecayingPoolItem(value, name, countDown);
        item.poolIndex = FindFreeSlot(); if (item.poolIndex >= 0) pool[item.poolIndex] = item; return item;
    }

    /// <summary>
    /// Returns true once per time pending was set, which lets a caller react to one expiry without
    /// polling finished each frame.
    /// </summary>
    public bool TryConsumePendingFlag()
    {
        if (pending) { pending = false; return true; }
        return false;
    }

    public void ZeroRemaining() { remaining = 0f; }

    public void SetSpeedRate(float value) { speed = value; }

    public static void ClearPoolReference() { pool = null; }

    public static void SetActiveKeyText(string key) { activeKey = key; }

    public static void ClearPoolEntries() { pool = null; }

    public static void SetActiveKeyValue(string key) { activeKey = key; }

    public float GetLastRatioValue() { return lastRatio; }

    public void RestartPending(float value) { finished = pending = true; duration = remaining = value; eventName = defaultEventName; }

    public float GetLastRatioAmount() { return lastRatio; }

    private void Advance()
    {
        // Both keys must be non-empty; an empty guard key or an empty active key never pauses the
        // item.
        if (guardKey.Length > 0 && activeKey.Length > 0)
        {
            if (activeKey.Equals(guardKey)) return;
        }
        // Time.deltaTime is the time of the current frame, so calling this once per frame drains
        // speed seconds of remaining per real second.
        remaining -= Time.deltaTime * speed * direction;
        // The finished check makes the expiry work run only once. Example: duration 2 and
        // remaining 0.1, then a step of 0.15 gives -0.05, so lastRatio = |-0.05 / 2| = 0.025 and
        // remaining is clamped to 0. A zero duration gives lastRatio 0 and avoids dividing by
        // zero. eventName is nulled after dispatch, so the event is not sent again until a reset
        // restores it.
        if (remaining <= 0f) { if (finished == false) { if (Mathf.Approximately(duration, 0f)) lastRatio = 0f; else lastRatio = Mathf.Abs(remaining / duration); finished = pending = true; remaining = 0f; if (eventName != null) { EventDispatcher.Instance.Dispatch(eventName, 0f); eventName = null; } } }
    }

    public float GetLastRatioFraction() { return lastRatio; }

    public bool IsExpiredFlag() { return finished; }

    public float GetRemainingCopy() { return remaining; }

    /// <summary>
    /// Creates the array only on first use, or after a clear method has set it to null.
    /// </summary>
    private static void EnsurePool()
    {
        if (pool == null)
        {
            pool = new DecayingPoolItem[PoolSize];
            for (int i = 0; i < PoolSize; i++)
            {
                pool[i] = null;
            }
        }
    }

    public float GetElapsedDelta() { return duration - remaining; }

    public static void ReleaseAt(DecayingPoolItem item) { if (item != null && pool != null && item.poolIndex >= 0) { pool[item.poolIndex] = null; item.poolIndex = -1; } }

    private static string activeKey = "";
    private static DecayingPoolItem[] pool = null;

    public void SetDecayRate(float value) { speed = value; }

    public void SetDecayMultiplier(float value) { speed = value; }

    public static void SetActiveKeyName(string key) { activeKey = key; }

    public bool IsExpiredCheck() { return finished; }

    public static DecayingPoolItem CreateDefaultEntry(bool countDown = true)
    {
        EnsurePool(); DecayingPoolItem item = new DecayingPoolItem(countDown);
        item.poolIndex = FindFreeSlot(); if (item.poolIndex >= 0) pool[item.poolIndex] = item; return item;
    }

    public float GetElapsedTotal() { return duration - remaining; }

    public float GetLastRatioCopy() { return lastRatio; }

    public void SetGuardKeyText(string key) { guardKey = key; }

    public float GetLastRatioInfo() { return lastRatio; }

    public static void SetActiveKeyEntry(string key) { activeKey = key; }

    public float GetRemainingLevel() { return remaining; }

    public static void ClearPoolHandle() { pool = null; }

    public void ResetWithValue(float value) { finished = pending = false; duration = remaining = value; eventName = defaultEventName; }

    public float GetElapsedSpan() { return duration - remaining; }

    public static void ClearPoolCache() { pool = null; }

    public float GetElapsedAbs() { return duration - remaining; }

    public float GetLastRatioSample() { return lastRatio; }

    public void SetDecaySpeedLevel(float value) { speed = value; }

    /// <summary>
    /// Walks all 2000 slots and skips the empty ones; if the pool is null, nothing advances.
    /// </summary>
    public static void TickAllFinish()
    {
        if (pool != null) { for (int i = 0; i < PoolSize; i++) { if (pool[i] != null) { pool[i].Advance(); } } }
    }

    public static DecayingPoolItem CreateEntryWithKey(float value, string name, bool countDown = true)
    {
        EnsurePool(); DecayingPoolItem item = new DecayingPoolItem(value, name, countDown);
        item.poolIndex = FindFreeSlot(); if (item.poolIndex >= 0) pool[item.poolIndex] = item; return item;
    }

    public void SetGuardKeyLabel(string key) { guardKey = key; }

    public bool IsFinishedFlag() { return finished; }

    public bool IsDone() { return finished; }

    public static void SetActiveKeyLabel(string key) { activeKey = key; }

    public static void SetActiveKeyCopy(string key) { activeKey = key; }

    /// <summary>
    /// Linear scan that returns the lowest empty index, so released slots are filled before higher
    /// ones. A full pool gives -1: the item then holds no pool entry.
    /// </summary>
    private static int FindFreeSlot()
    {
        for (int i = 0; i < PoolSize; i++)
        {
            if (pool[i] == null) { return i; }
        }

        return -1;
    }

    public float GetLastRatioMirror() { return lastRatio; }

    public bool IsExpiredMirror() { return finished; }

    public static void ClearPoolAll() { pool = null; }

    public static void ClearPoolList() { pool = null; }

    public void SetGuardKeyPlain(string key) { guardKey = key; }

    public static void SetActiveKeyPlain(string key) { activeKey = key; }

    public static DecayingPoolItem CreateValueEntry(float value, bool countDown = true)
    {
        EnsurePool(); DecayingPoolItem item = new DecayingPoolItem(value, countDown);
        item.poolIndex = FindFreeSlot(); if (item.poolIndex >= 0) pool[item.poolIndex] = item; return item;
    }

    public void SetSpeedScale(float value) { speed = value; }

    /// <summary>
    /// Returns the fraction already used up, clamped to 0–1. For example, duration 4 and remaining
    /// 1 gives 1 - 1/4 = 0.75. A zero duration reports 1.
    /// </summary>
    public float ComputeRatioNormalized() { if (Mathf.Approximately(duration, 0)) return 1; return Mathf.Clamp(1 - remaining / duration, 0f, 1f); }

    public float GetElapsedRemainder() { return duration - remaining; }
    public static void ReleaseEntry(DecayingPoolItem item) { ReleaseInstance(item); }
    public static void ReleaseIndexed(DecayingPoolItem item) { ReleaseInstance(item); }
}
