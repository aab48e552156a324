/*
 * Runs a single global hub that maps event names to listener groups and fires them at once or
 * queues them with a delay. Data travels beside the event in static slots: a Dispatch overload or
 * Queue method stores the value, then fires, and listeners read it back through the getters during
 * their call. Queued events sit in pendingEvents until a flush method finds them ready or expired
 * and fires them. Access goes through Instance, which builds the listener table on first use.
 */
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class EventDispatcher
{
	/// <summary>
	/// One CountedUnityEvent per event name; an entry is created on the first Subscribe and removed
	/// once its listener count drops to zero.
	/// </summary>
	private Dictionary<string, CountedUnityEvent> listeners;

	private static EventDispatcher instance;

	/// <summary>
	/// Each static slot holds only the latest value of its kind, so a second send overwrites the
	/// first before a queued event fires.
	/// </summary>
	private static JSONObject objectData;

	private static JSONArray arrayData;

	private static int intData;

	private static string stringData;

	private List<PendingEvent> pendingEvents = new List<PendingEvent>();

	/// <summary>
	/// Does nothing until Instance has been read once; an unknown name is ignored, and emptying a
	/// group removes its name from the table.
	/// </summary>
	public void Unsubscribe(string eventName, UnityAction listener)
	{
		if (!(instance == null))
		{
			if (listeners.TryGetValue(eventName, out var value))
			{
				value.DropListener(listener);
				if (value.ListenerTotal() == 0)
				{
					listeners.Remove(eventName);
				}
			}
		}
	}

	public JSONObject GetObjectData()
	{
		return objectData;
	}

	public int GetIntData()
	{
		return intData;
	}

	public void QueueStringEventA(string eventName, string data)
	{
		stringData = data;
		// 1854 is above the 0.001 cutoff in Dispatch, so this event is queued rather than fired
		// now; the string is stored immediately.
		Dispatch(eventName, 1854f);
	}

	public void QueueStringEventB(string eventName, string data)
	{
		stringData = data;
		// 391 is below the 576 cutoff in TriggerOrQueueD, so this fires at once through
		// StartEvent.
		TriggerOrQueueD(eventName, 391f);
	}

	public void QueueStringEventC(string eventName, string data)
	{
		stringData = data;
		TriggerOrQueueD(eventName, 246f);
	}

	public string GetStringData()
	{
		return stringData;
	}

	public static EventDispatcher Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new EventDispatcher();
				instance.InitListeners();
			}
			return instance;
		}
	}

	public void FlushReadyEvents()
	{
		bool flag = false;
		// After each fire the list shrinks, so the scan restarts from index 0; the loop ends only
		// when a full pass finds nothing ready.
		while (!flag)
		{
			flag = true;
			for (int i = 0; i < pendingEvents.Count; i++)
			{
				if (pendingEvents[i].IsReady())
				{
					flag = false;
					// A delay of 0 makes Dispatch fire the listeners now instead of queuing again.
					Dispatch(pendingEvents[i].EventName, 0f);
					pendingEvents[i].Finish();
					pendingEvents.RemoveAt(i);
					break;
				}
			}
		}
	}

	public void TriggerOrQueueA(string eventName, float delay = 0f)
	{
		if (eventName == null || eventName.Length == 0)
		{
			return;
		}
		// Only delays of 1873 or more are queued, and only if no entry with the same name is
		// pending; e.g. 2000 queues once, 500 fires at once.
		if (delay >= 1873f)
		{
			if (!HasPendingEvent(eventName))
			{
				PendingEvent pendingEvent = new PendingEvent();
				pendingEvent.EventName = eventName;
				pendingEvent.StartTimerB(delay);
				pendingEvents.Add(pendingEvent);
			}
		}
		else if (listeners.TryGetValue(eventName, out var value))
		{
			value.AnnounceEvent();
		}
	}

	public void TriggerOrQueueB(string eventName, float delay = 0f)
	{
		if (eventName == null || eventName.Length == 0)
		{
			return;
		}
		if (delay >= 1113f)
		{
			if (!IsPending(eventName))
			{
				PendingEvent pendingEvent = new PendingEvent();
				pendingEvent.EventName = eventName;
				pendingEvent.StartTimer(delay);
				pendingEvents.Add(pendingEvent);
			}
		}
		else if (listeners.TryGetValue(eventName, out var value))
		{
			value.PulseEvent();
		}
	}

	public JSONObject GetObjectDataB()
	{
		return objectData;
	}

	public void Dispatch(string eventName, JSONArray data)
	{
		arrayData = data;
		Dispatch(eventName, 0f);
	}

	public JSONArray GetArrayData()
	{
		return arrayData;
	}

	public void QueueStringEventD(string eventName, string data)
	{
		stringData = data;
		Dispatch(eventName, 1539f);
	}

	public void TriggerOrQueueC(string eventName, float delay = 0f)
	{
		if (eventName == null || eventName.Length == 0)
		{
			return;
		}
		if (delay >= 0.001f)
		{
			if (!IsPending(eventName))
			{
				PendingEvent pendingEvent = new PendingEvent();
				pendingEvent.EventName = eventName;
				pendingEvent.StartTimer(delay);
				pendingEvents.Add(pendingEvent);
			}
		}
		else if (listeners.TryGetValue(eventName, out var value))
		{
			value.SirenEvent();
		}
	}

	public void TriggerOrQueueD(string eventName, float delay = 0f)
	{
		if (eventName == null || eventName.Length == 0)
		{
			return;
		}
		// Unlike the A, B and C variants, this queues a new entry even when one with the same name
		// is already pending.
		if (delay >= 576f)
		{
			PendingEvent pendingEvent = new PendingEvent();
			pendingEvent.EventName = eventName;
			pendingEvent.StartTimerC(delay);
			pendingEvents.Add(pendingEvent);
		}
		else if (listeners.TryGetValue(eventName, out var value))
		{
			value.StartEvent();
		}
	}

	private bool HasPendingEvent(string eventName)
	{
		for (int i = 0; i < pendingEvents.Count; i++)
		{
			if (pendingEvents[i].EventName.Equals(eventName))
			{
				return true;
			}
		}
		return false;
	}

	public JSONObject GetObjectDataC()
	{
		return objectData;
	}

	public EventDispatcher()
	{
	}

	public int GetIntDataB()
	{
		return intData;
	}

	public void UnsubscribeB(string eventName, UnityAction listener)
	{
		if (!(instance == null))
		{
			if (listeners.TryGetValue(eventName, out var value))
			{
				value.ExcludeListener(listener);
				if (value.ScanListenerCount() == 0)
				{
					listeners.Remove(eventName);
				}
			}
		}
	}

	public void Dispatch(string eventName, string data)
	{
		stringData = data;
		Dispatch(eventName, 0f);
	}

	/// <summary>
	/// The first listener for a name creates its group; later ones join the existing group.
	/// </summary>
	public void Subscribe(string eventName, UnityAction listener)
	{
		if (listeners.TryGetValue(eventName, out var value))
		{
			value.HookListener(listener);
			return;
		}
		value = new CountedUnityEvent();
		value.HookListener(listener);
		listeners.Add(eventName, value);
	}

	public void QueueArrayEvent(string eventName, JSONArray data)
	{
		arrayData = data;
		Dispatch(eventName, 1585f);
	}

	public void UnsubscribeC(string eventName, UnityAction listener)
	{
		if (!(instance == null))
		{
			if (listeners.TryGetValue(eventName, out var value))
			{
				value.ExcludeListener(listener);
				if (value.EvaluateListenerCount() == 0)
				{
					listeners.Remove(eventName);
				}
			}
		}
	}

	public void Dispatch(string eventName, int data)
	{
		intData = data;
		Dispatch(eventName, 0f);
	}

	/// <summary>
	/// A null or empty name is ignored; delays of 0.001 or more are queued, smaller ones fire
	/// SirenEvent on the group, and a name with no subscribers fires nothing.
	/// </summary>
	public void Dispatch(string eventName, float delay = 0f)
	{
		if (eventName == null || eventName.Length == 0)
		{
			return;
		}
		if (delay >= 0.001f)
		{
			PendingEvent pendingEvent = new PendingEvent();
			pendingEvent.EventName = eventName;
			pendingEvent.StartTimer(delay);
			pendingEvents.Add(pendingEvent);
		}
		else if (listeners.TryGetValue(eventName, out var value))
		{
			value.SirenEvent();
		}
	}

	public void FlushExpiredEvents()
	{
		bool flag = false;
		while (!flag)
		{
			flag = true;
			for (int i = 0; i < pendingEvents.Count; i++)
			{
				if (pendingEvents[i].IsExpired())
				{
					flag = false;
					Dispatch(pendingEvents[i].EventName, 0f);
					pendingEvents[i].FinishB();
					pendingEvents.RemoveAt(i);
					break;
				}
			}
		}
	}

	public JSONObject GetObjectDataD()
	{
		return objectData;
	}

	public void Dispatch(string eventName, JSONObject data)
	{
		objectData = data;
		Dispatch(eventName, 0f);
	}

	public JSONObject GetObjectDataE()
	{
		return objectData;
	}

	private void InitListeners()
	{
		if (listeners == null)
		{
			listeners = new Dictionary<string, CountedUnityEvent>();
		}
	}

	private bool IsPending(string eventName)
	{
		for (int i = 0; i < pendingEvents.Count; i++)
		{
			if (pendingEvents[i].EventName.Equals(eventName))
			{
				return true;
			}
		}
		return false;
	}

	public void QueueObjectEvent(string eventName, JSONObject data)
	{
		objectData = data;
		Dispatch(eventName, 1883f);
	}

	public void QueueIntEvent(string eventName, int data)
	{
		intData = data;
		// 917 is at or above 576, so the int event is queued through StartTimerC rather than fired
		// now.
		TriggerOrQueueD(eventName, 917f);
	}

	public int GetIntDataC()
	{
		return intData;
	}

	public static EventDispatcher Instance2
	{
		get { return Instance; }
	}

	public void Raise(string eventName, float delay = 0f)
	{
		Dispatch(eventName, delay);
	}
}
