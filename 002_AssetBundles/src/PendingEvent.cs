/*
 * One event that EventDispatcher holds back until its delay has passed. The StartTimer variants
 * set the due time (delay in seconds of real time from now); IsReady and IsExpired report that it
 * is due and not yet finished, and the Finish variants mark it done once it has been fired.
 */
using UnityEngine;

public class PendingEvent
{
    public string EventName;

    private float dueTime;

    private bool finished;

    public void StartTimer(float delay)
    {
        dueTime = Time.realtimeSinceStartup + delay;
        finished = false;
    }

    public void StartTimerB(float delay)
    {
        StartTimer(delay);
    }

    public void StartTimerC(float delay)
    {
        StartTimer(delay);
    }

    public bool IsReady()
    {
        return !finished && Time.realtimeSinceStartup >= dueTime;
    }

    public bool IsExpired()
    {
        return IsReady();
    }

    public void Finish()
    {
        finished = true;
    }

    public void FinishB()
    {
        Finish();
    }
}
