/*
 * Accepts analytics calls for installs, purchases, sessions, logins, levels and similar events,
 * and returns at once from each, so no event data is read, stored or sent. Its only behaviour is
 * in Awake, which keeps the hosting GameObject alive across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
public class AppsFlyerManagerSteam : MonoBehaviour
{
	/// <summary>
	/// Every handler body is empty, so a null or empty eventName or eventValues never raises an
	/// error, and the dictionary is left unchanged.
	/// </summary>
	public void HandleInstallEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleLaunchEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void SendEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandlePurchaseEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleSessionEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleAttributionEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleDeeplinkEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleConversionEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleRetargetEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleOpenEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleLoginEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleSignupEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleRewardEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleLevelEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleAchievementEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	private void Awake()
	{
		// This applies to the whole GameObject, which Unity keeps only if it is a root object. No
		// check for an existing instance is made, so each load of a scene containing it adds
		// another persisting copy.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}
	public void HandleCloseEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
	public void HandleShareEvent(string eventName, Dictionary<string, object> eventValues)
	{
	}
}
