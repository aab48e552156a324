/*
 * Keeps one attribution bridge object alive across scene loads and forwards named game events,
 * with their value dictionaries, to the Unity-side AppsFlyer manager. Callers reach it through the
 * static Instance property or one of the Find methods. These all share one cached static
 * reference, search the scene on first use and log an error when no bridge is found. Awake
 * activates the manager's GameObject, and OnDestroy clears the cache so that a later lookup
 * searches again.
 */
using UnityEngine;

public class AppsFlyerManagerBridge : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the Inspector, because Awake and every forwarding method use it without
    /// a null check.
    /// </summary>
    public AppsFlyerManagerUnity appsflyerManagerUnity;
    public AppsFlyerManagerSteam appsflyerManagerSteam;
    /// <summary>
    /// Shared by Instance and all the Find methods, and set only by their lookup, never in Awake.
    /// </summary>
    static private AppsFlyerManagerBridge instance = null;

    /// <summary>
    /// SendEvent and SendEventToUnity make the same call, so either can be used.
    /// </summary>
    public void SendEvent(string eventName, System.Collections.Generic.Dictionary<string, object> eventValues)
    {
        appsflyerManagerUnity.SendEvent(eventName, eventValues);
    }

    public void SendEventToUnity(string eventName, System.Collections.Generic.Dictionary<string, object> eventValues)
    {
        appsflyerManagerUnity.SendEvent(eventName, eventValues);
    }

    /// <summary>
    /// Goes to the manager's player-event path, and TrackEventInUnityQueued makes the same call.
    /// </summary>
    public void TrackEventInUnity(string eventName, System.Collections.Generic.Dictionary<string, object> eventValues)
    {
        appsflyerManagerUnity.SendPlayerEvent(eventName, eventValues);
    }

    public void TrackEventInUnityQueued(string eventName, System.Collections.Generic.Dictionary<string, object> eventValues)
    {
        appsflyerManagerUnity.SendPlayerEvent(eventName, eventValues);
    }

    public void ForwardRevenueEvent(string eventName, System.Collections.Generic.Dictionary<string, object> eventValues)
    {
        appsflyerManagerUnity.SendTrackedEvent(eventName, eventValues);
    }

    public void ForwardCustomEvent(string eventName, System.Collections.Generic.Dictionary<string, object> eventValues)
    {
        appsflyerManagerUnity.SendSessionEvent(eventName, eventValues);
    }

    void Start()
    {
    }
    
    void Awake () {
        // Keeps this GameObject, and so the cached reference, valid when a new scene loads.
        DontDestroyOnLoad (gameObject);
        // Sets the manager's GameObject active as soon as the bridge wakes.
        appsflyerManagerUnity.gameObject.SetActive (true);
    }

    void OnDestroy () 
    {
        // Clears the cache only when the destroyed object is the cached one, so destroying a
        // duplicate leaves the live reference in place.
        if (instance == this) 
        {
            instance = null;
        }
    }
    
    static public AppsFlyerManagerBridge Instance 
    {
        get 
        {
            if (instance == null) 
            {
                // FindObjectOfType searches active objects only, so the result is cached, and with
                // several bridges present it returns just one of them.
                instance = FindObjectOfType (typeof(AppsFlyerManagerBridge)) as AppsFlyerManagerBridge;
                if (instance == null) 
                {
                    Debug.LogError ("AppsFlyerManagerBridge.Instance() - there needs to be one active AppsFlyerManagerBridge script on a GameObject in your scene."); 
                }
            }
            // Returns null when no bridge exists, so callers must check the result before
            // forwarding.
            return instance; 
        }
    }

    /// <summary>
    /// Uses the same lookup and caching as Instance and differs only in the logged message.
    /// </summary>
    static public AppsFlyerManagerBridge FindOrWarnBridge()
    {
        if (instance == null) 
        {
            instance = FindObjectOfType (typeof(AppsFlyerManagerBridge)) as AppsFlyerManagerBridge;
            if (instance == null) 
            {
                Debug.LogError ("socialdequeufrdelete"); 
            }
        }
        return instance; 
    }

    static public AppsFlyerManagerBridge FindBridgeWarnMulti()
    {
        if (instance == null) 
        {
            instance = FindObjectOfType (typeof(AppsFlyerManagerBridge)) as AppsFlyerManagerBridge;
            if (instance == null) 
            {
                Debug.LogError ("StoriesSearchBalance - more than "); 
            }
        }
        return instance; 
    }

    static public AppsFlyerManagerBridge FindBridgeWarnPreview()
    {
        if (instance == null) 
        {
            instance = FindObjectOfType (typeof(AppsFlyerManagerBridge)) as AppsFlyerManagerBridge;
            if (instance == null) 
            {
                Debug.LogError (" preview part(s) ("); 
            }
        }
        return instance; 
    }

    static public AppsFlyerManagerBridge FindBridgeWarnImage()
    {
        if (instance == null) 
        {
            instance = FindObjectOfType (typeof(AppsFlyerManagerBridge)) as AppsFlyerManagerBridge;
            if (instance == null) 
            {
                Debug.LogError ("imagehard"); 
            }
        }
        return instance; 
    }

    static public AppsFlyerManagerBridge FindBridgeWarnSlash()
    {
        if (instance == null) 
        {
            instance = FindObjectOfType (typeof(AppsFlyerManagerBridge)) as AppsFlyerManagerBridge;
            if (instance == null) 
            {
                Debug.LogError ("/"); 
            }
        }
        return instance; 
    }

    static public AppsFlyerManagerBridge FindBridgeWarnTitle()
    {
        if (instance == null) 
        {
            instance = FindObjectOfType (typeof(AppsFlyerManagerBridge)) as AppsFlyerManagerBridge;
            if (instance == null) 
            {
                Debug.LogError ("importanttitle"); 
            }
        }
        return instance; 
    }
}
