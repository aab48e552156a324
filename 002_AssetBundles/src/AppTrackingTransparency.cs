/*
 * A component that survives scene loads and answers a set of static feature and tracking checks
 * with fixed values. Every caller gets the same answer whatever the device or game state.
 */
using UnityEngine;

public class AppTrackingTransparency : MonoBehaviour
{
    /// <summary>
    /// Each static check returns a constant and reads no state, so its result never changes during
    /// a session.
    /// </summary>
    public static bool IsTrackingDisabled()  { return false;  }

    public static bool IsAdTrackingAllowed()  { return true;  }
     
    public static bool IsIdfaSupported()  { return true;  }
     
    public static bool IsSimulatedMode()  {  return false; }
     
    public static bool IsFallbackEnabled()  { return false;  }
     
    public static bool IsDebugLogging()  { return false; }
     
    /// <summary>
    /// Keeps this object alive across scene loads instead of destroying it with the scene.
    /// </summary>
    void Awake() { DontDestroyOnLoad(gameObject); }
     
    public static bool IsStoreBuild()  {  return true; }
     
    public static bool IsTrialExpired()  { return false; }
     
    public static bool IsPremiumLocked()  { return false; }
     
    public static bool IsStoryUnlocked()  {  return true; }
     
    public static bool IsRewardPending()  { return false; }
     
    public static bool IsOfflineOnly()  { return false; }
     
    public static bool IsAnalyticsEnabled()  {  return true; }
     
    public static bool IsNotificationSuppressed()  { return false; }
     
    public static bool IsAvatarUnlocked()  {  return true; }
     
    public static bool IsTutorialComplete()  {  return true; }
     
    public static bool IsCloudSyncEnabled()  {  return true;}
     
    public static bool IsLegacyMode()  {  return false; }
     
    public static bool IsAvailable()  { return true; }
     
    public static bool IsBetaChannel()  {  return false; }
     
    public static bool IsPromoActive()  {  return false; }
     
    /// <summary>
    /// Starts a coroutine that waits one second and then ends.
    /// </summary>
    void Start() { StartCoroutine (WaitBeforeStart());}
     
    public static bool IsRetryNeeded()  {  return false; }
     
    public static bool IsLoungeOpen()  {  return true; }
     
    public static bool IsGuestSession()  { return false; }

    /// <summary>
    /// Always true, so any caller that gates work on this check goes ahead at once.
    /// </summary>
    public static bool CanStartIDFADependantSDKs()  { return true; }
     
    public static bool IsFriendsListVisible()  {  return true;}
     
    System.Collections.IEnumerator WaitBeforeStart() { yield return new WaitForSeconds(1f); }
}
