/*
 * Holds timed live-event records built from a JSON array and answers lookups over them. Initialize
 * clears the current list and then fills it in array order, so later queries see only the latest
 * data. Queries scan the list in order and return on the first match. Kind queries also test each
 * record's PrimaryBucket and SecondaryBucket timing and, when a level is given, MatchesValue7. A
 * single instance is found lazily through Instance and kept across scene loads.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class LiveEventsManager : MonoBehaviour
{
    [HideInInspector] public List<RemoteConfigRecord> liveEvents = new List<RemoteConfigRecord>();

    private static LiveEventsManager _application;

    public static LiveEventsManager Instance
    {
        get
        {
            // The search runs on first access or after the instance is destroyed; if no instance
            // exists, Instance returns null, so callers should check the result.
            if (!_application)
            {
                _application = FindObjectOfType(typeof(LiveEventsManager)) as LiveEventsManager;

                if (!_application)
                    GameUtils.LogDebugIfOn("There needs to be one active LiveEventsManager script on a GameObject in your scene.");
            }

            return _application;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    private void OnEnable()
    {
    }

    public List<RemoteConfigRecord> GetLiveEvents()
    {
        return liveEvents;
    }

    /// <summary>
    /// Returns the first record whose Fallback equals groupName; later duplicates are never
    /// reached, and no match gives null.
    /// </summary>
    public RemoteConfigRecord GetLiveEvent(string groupName)
    {
        for (int i = 0; i < liveEvents.Count; i++)
        {
            if (liveEvents[i].Fallback.Equals(groupName))
            {
                return liveEvents[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Matches on Fallback only and skips the bucket timing tests that the kind overload applies.
    /// </summary>
    public bool LiveEventActive(string groupName)
    {
        for (int i = 0; i < liveEvents.Count; i++)
        {
            if (liveEvents[i].Fallback.Equals(groupName))
            {
                return true;
            }
        }

        return false;
    }

    public bool LiveEventActive(LiveEventRewardKind kind, int neededlevel = -1, int noneKind = -1)
    {
        // noneKind is the caller's sentinel, so a kind that equals it returns false without
        // scanning.
        if ((int)kind == noneKind)
        {
            return false;
        }

        // A negative level skips the MatchesValue7 test; both branches otherwise apply the same
        // timing tests.
        if (neededlevel < 0)
        {
            for (int i = 0; i < liveEvents.Count; i++)
            {
                if (liveEvents[i].Kind == kind)
                {
                    // Passes while PrimaryBucket (the end) has not run out or its Minutes() is above
                    // 1; the next test then needs SecondaryBucket (the start) run out or its
                    // Minutes() at most 1.
                    if (!liveEvents[i].PrimaryBucket.IsInFuture() || liveEvents[i].PrimaryBucket.Minutes() > 1f)
                    {
                        if (liveEvents[i].SecondaryBucket.IsInFuture() || liveEvents[i].SecondaryBucket.Minutes() <= 1f)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < liveEvents.Count; i++)
            {
                if (liveEvents[i].Kind == kind)
                {
                    if (!liveEvents[i].PrimaryBucket.IsInFuture() || liveEvents[i].PrimaryBucket.Minutes() > 1f)
                    {
                        if (liveEvents[i].SecondaryBucket.IsInFuture() || liveEvents[i].SecondaryBucket.Minutes() <= 1f)
                        {
                            if (liveEvents[i].MatchesValue7(neededlevel))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    private void Cleanup()
    {
        for (int i = 0; i < liveEvents.Count; i++)
        {
            liveEvents[i].ResetBuckets26();
        }

        // A new list replaces the old one, so a list returned earlier by GetLiveEvents still holds
        // the reset records.
        liveEvents = new List<RemoteConfigRecord>();
    }

    private void OnDestroy()
    {
        Cleanup();

        // Only the registered instance clears the static field, so destroying a duplicate leaves
        // it set.
        if (_application == this)
            _application = null;
    }

    public void Initialize(JSONArray liveEventsArray)
    {
        // Clearing first makes a repeated call replace the events instead of adding to them.
        Cleanup();

        for (int i = 0; i < liveEventsArray.Count; i++)
        {
            // Each array element is read as an object and applied to a fresh record at the end of
            // the list.
            liveEvents.Add(new RemoteConfigRecord());
            liveEvents[liveEvents.Count - 1].ApplyJsonRecord12(liveEventsArray[i].AsObject);
        }
    }
}
