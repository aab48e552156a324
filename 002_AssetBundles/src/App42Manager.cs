/*
 * The game's client of its App42 cloud-code backend, one persistent object. Requests are built by
 * BackendOperationsManager and handed over by name with a JSON body. QueueCustomCode and
 * PostponeCustomCode only park a request; RunCustomCode adds its own request and sends everything
 * parked as one batch ({"req":[{"rt":name,"p":body}, ...]}: the queued requests first, then the
 * run request, then the postponed ones) on the next frame. Runs go out one at a time in call
 * order. A reply is applied through BackendOperationsManager.ProcessApp42Success and then the
 * run's success event is dispatched; a failure dispatches its exception event. A connection
 * failure is retried after the run's delay until its attempts are used up, and a run that waits
 * longer than BackendOperationsManager's safe-to-kill timeout for its kind is dropped as failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using com.shephertz.app42.paas.sdk.csharp;

public class App42Manager : MonoBehaviour
{
	/// <summary>
	/// While set, finished requests dispatch none of their events (replies are still applied).
	/// </summary>
	public static bool doNotDispatchEvents;

	/// <summary>
	/// App42 application keys, given to the SDK on Awake.
	/// </summary>
	public string apiKey = "";
	public string secretKey = "";

	private static App42Manager instance;

	/// <summary>
	/// One request of a run: its batch, the events to send and how to retry it.
	/// </summary>
	private class RunRequest
	{
		public string name;
		public BackendRequestKind kind;
		public JSONObject batch;
		public int retryDelaySeconds;
		public int attempts;
		public Action<JSONObject> onResponse;
		public string successEvent;
		public string exceptionEvent;
		public bool cacheRequest;
		public string cachedLabel;
	}

	private readonly List<JSONObject> queuedRequests = new List<JSONObject>();
	private readonly List<JSONObject> postponedRequests = new List<JSONObject>();
	private readonly Queue<RunRequest> pendingRuns = new Queue<RunRequest>();
	private RunRequest currentRun;
	private Coroutine currentRoutine;

	private OperationResultCode lastOperationCode = OperationResultCode.success;
	/// <summary>
	/// Lifetimes in seconds of the latest answered requests, at most MaxLifeTimeSamples.
	/// </summary>
	private readonly List<float> requestLifeTimes = new List<float>();
	private const int MaxLifeTimeSamples = 20;
	private bool killInfiniteRequestPremature;
	private bool customCodeUrlsPinged;

	/// <summary>
	/// Finds the scene's App42Manager, or makes one on a new persistent object when none exists.
	/// </summary>
	public static App42Manager Instance
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType(typeof(App42Manager)) as App42Manager;
				if (!instance)
				{
					instance = new GameObject("App42Manager").AddComponent<App42Manager>();
				}
			}
			return instance;
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		App42API.Initialize(apiKey, secretKey);
	}

	/// <summary>
	/// The platform the client reports to the backend and to analytics.
	/// </summary>
	public static RuntimePlatform GetOsName()
	{
		return Application.platform;
	}

	/// <summary>
	/// True while a run is being sent or waits for its turn.
	/// </summary>
	public bool IsBusy()
	{
		return currentRun != null || pendingRuns.Count > 0;
	}

	/// <summary>
	/// True while requests are still going out; callers wait for false before sending their own.
	/// </summary>
	public bool IsAppReady()
	{
		return IsBusy();
	}

	/// <summary>
	/// Parks a request for the next run. A request of the same name already parked takes the new
	/// body instead of being added twice.
	/// </summary>
	public App42Manager QueueCustomCode(string name, JSONObject body)
	{
		for (int i = 0; i < queuedRequests.Count; i++)
		{
			if (((string)queuedRequests[i]["rt"]).Equals(name))
			{
				GameUtils.LogDebugIfEnabledFlag("QueueCustomCode() already contains this request:" + name);
				queuedRequests[i]["p"] = body ?? new JSONObject();
				return this;
			}
		}
		queuedRequests.Add(MakeRequest(name, body));
		return this;
	}

	public App42Manager QueueCustomCodeSkippingFirst(string name, JSONObject body)
	{
		return QueueCustomCode(name, body);
	}

	/// <summary>
	/// Parks a request that travels at the end of the next run's batch. Each call adds one.
	/// </summary>
	public void PostponeCustomCode(string name, JSONObject body)
	{
		postponedRequests.Add(MakeRequest(name, body));
	}

	public bool HasQueuedCustomCode(string name)
	{
		for (int i = 0; i < queuedRequests.Count; i++)
		{
			if (((string)queuedRequests[i]["rt"]).Equals(name))
			{
				return true;
			}
		}
		for (int i = 0; i < postponedRequests.Count; i++)
		{
			if (((string)postponedRequests[i]["rt"]).Equals(name))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sends the request with everything parked. A connection failure is tried again after
	/// retryDelaySeconds (real time) until attempts sends have failed. onResponse, when given, gets
	/// the reply after it is applied. With cacheRequest the outcome is also stored under
	/// cachedLabel in BackendOperationsManager's request cache.
	/// </summary>
	public void RunCustomCode(string name, JSONObject body, int retryDelaySeconds, int attempts, Action<JSONObject> onResponse, string successEvent, string exceptionEvent, bool cacheRequest, string cachedLabel = "")
	{
		var requests = new JSONArray();
		for (int i = 0; i < queuedRequests.Count; i++)
		{
			requests.Add(queuedRequests[i]);
		}
		requests.Add(MakeRequest(name, body));
		for (int i = 0; i < postponedRequests.Count; i++)
		{
			requests.Add(postponedRequests[i]);
		}
		queuedRequests.Clear();
		postponedRequests.Clear();

		var batch = new JSONObject();
		batch["req"] = requests;

		var run = new RunRequest();
		run.name = name;
		run.kind = BackendOperationsManager.StringToBackendRequestType(name);
		run.batch = batch;
		run.retryDelaySeconds = retryDelaySeconds;
		run.attempts = Mathf.Max(1, attempts);
		run.onResponse = onResponse;
		run.successEvent = successEvent;
		run.exceptionEvent = exceptionEvent;
		run.cacheRequest = cacheRequest;
		run.cachedLabel = cachedLabel ?? "";

		if (cacheRequest)
		{
			BackendOperationsManager.Instance2.RegisterCachedRequest(run.cachedLabel);
		}

		pendingRuns.Enqueue(run);
		if (currentRun == null)
		{
			StartNextRun();
		}
	}

	public void RunEnvironmentCustomCode(string name, JSONObject body, int retryDelaySeconds, int attempts, Action<JSONObject> onResponse, string successEvent, string exceptionEvent, bool cacheRequest, string cachedLabel = "")
	{
		RunCustomCode(name, body, retryDelaySeconds, attempts, onResponse, successEvent, exceptionEvent, cacheRequest, cachedLabel);
	}

	/// <summary>
	/// Outcome of the latest finished run.
	/// </summary>
	public OperationResultCode GetApp42OperationCode()
	{
		return lastOperationCode;
	}

	/// <summary>
	/// Mean lifetime in seconds of the latest answered requests; 0 before any was answered.
	/// </summary>
	public float GetAverageRequestLifeTime()
	{
		if (requestLifeTimes.Count == 0)
		{
			return 0f;
		}
		float sum = 0f;
		for (int i = 0; i < requestLifeTimes.Count; i++)
		{
			sum += requestLifeTimes[i];
		}
		return sum / requestLifeTimes.Count;
	}

	public bool CanKillInfiniteRequestPrematureBasedOnMedianRequestsLifeTime()
	{
		return killInfiniteRequestPremature;
	}

	public void EnableKillInfiniteRequestPrematureBasedOnMedianRequestsLifeTime()
	{
		killInfiniteRequestPremature = true;
	}

	/// <summary>
	/// Drops the run being sent, if any, without applying a reply or dispatching its events; the
	/// runs waiting behind it go on.
	/// </summary>
	public void ForceSilentKillCurrentRequestIfAny()
	{
		if (currentRun == null)
		{
			return;
		}
		GameUtils.LogDebugIfEnabledFlag("App42Manager: silently killed " + currentRun.name);
		if (currentRoutine != null)
		{
			StopCoroutine(currentRoutine);
			currentRoutine = null;
		}
		currentRun = null;
		StartNextRun();
	}

	/// <summary>
	/// The backend has a single custom-code address, so there is nothing to choose between: the
	/// pinging is over at once and the address in use is the first.
	/// </summary>
	public void TryPingCustomCodeUrls()
	{
		customCodeUrlsPinged = true;
	}

	public bool CustomCodeUrlsHaveBeenPinged()
	{
		return customCodeUrlsPinged;
	}

	public int GetCustomCodeUrlOffset()
	{
		return 0;
	}

	private static JSONObject MakeRequest(string name, JSONObject body)
	{
		var request = new JSONObject();
		request["rt"] = name;
		request["p"] = body ?? new JSONObject();
		return request;
	}

	private void StartNextRun()
	{
		if (pendingRuns.Count == 0)
		{
			return;
		}
		currentRun = pendingRuns.Dequeue();
		currentRoutine = StartCoroutine(SendRun(currentRun));
	}

	private IEnumerator SendRun(RunRequest run)
	{
		// Sent on the next frame, so the caller finishes its own work before any reply arrives.
		yield return null;

		float startTime = Time.realtimeSinceStartup;
		int attempt = 0;
		while (true)
		{
			attempt++;
			float sendTime = Time.realtimeSinceStartup;
			Exception failure = null;
			JSONObject reply = null;
			try
			{
				App42API.SetLoggedInUser(Account.Instance2.DeviceId);
				reply = App42API.BuildCustomCodeService().RunJavaCode(run.name, run.batch);
			}
			catch (Exception e)
			{
				failure = e;
			}

			if (failure == null)
			{
				AddLifeTime(Time.realtimeSinceStartup - sendTime);
				Finish(run, reply, null);
				yield break;
			}

			if (attempt >= run.attempts || !IsConnectionFailure(failure))
			{
				Finish(run, null, failure);
				yield break;
			}

			GameUtils.LogDebugIfEnabledFlag("App42Manager: retrying " + run.name + " after " + failure.Message);
			float retryAt = Time.realtimeSinceStartup + run.retryDelaySeconds;
			while (Time.realtimeSinceStartup < retryAt)
			{
				if (IsOverdue(run, startTime))
				{
					Finish(run, null, failure);
					yield break;
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// A run waiting this long is given up when the premature kill is allowed for its kind; its
	/// kind's timeout then grows for the next time.
	/// </summary>
	private bool IsOverdue(RunRequest run, float startTime)
	{
		if (Time.realtimeSinceStartup - startTime <= BackendOperationsManager.GetSafeToKillRequestPrematureTimeout(run.kind)
			|| !BackendOperationsManager.SafeToKillRequestPremature(run.kind))
		{
			return false;
		}
		BackendOperationsManager.IncrementSafeToKillRequestPrematureTimeout(run.kind);
		if (BackendOperationsManager.ShowKillRequestPrematureTimeoutWarning(run.kind))
		{
			GameUtils.LogDebugIfOn("App42Manager: " + run.name + " took too long and was dropped.");
		}
		return true;
	}

	private void Finish(RunRequest run, JSONObject reply, Exception failure)
	{
		currentRun = null;
		currentRoutine = null;
		try
		{
			if (failure == null)
			{
				lastOperationCode = OperationResultCode.success;
				// a cached run's reply and event are kept for the call that replays them
				BackendOperationsManager.Instance2.ProcessApp42Success(reply, run.cacheRequest, run.cachedLabel);
				if (run.onResponse != null)
				{
					run.onResponse(reply);
				}
				BackendOperationsManager.Instance2.FinishRequest(run.cacheRequest, run.cachedLabel, OperationOutcome.success);
				if (run.cacheRequest) BackendOperationsManager.Instance2.BroadcastEvent(run.successEvent, true, run.cachedLabel);
				else DispatchIfAllowed(run.successEvent);
			}
			else
			{
				lastOperationCode = ToOperationCode(failure);
				GameUtils.LogDebugIfOn("App42Manager: " + run.name + " failed (" + lastOperationCode + "): " + failure.Message);
				BackendOperationsManager.Instance2.FinishRequest(run.cacheRequest, run.cachedLabel, OperationOutcome.exception);
				DispatchIfAllowed(run.exceptionEvent);
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		StartNextRun();
	}

	private static void DispatchIfAllowed(string eventName)
	{
		if (!doNotDispatchEvents && eventName != null && eventName.Length > 0)
		{
			EventDispatcher.Instance.Dispatch(eventName, 0f);
		}
	}

	private void AddLifeTime(float seconds)
	{
		requestLifeTimes.Add(seconds);
		if (requestLifeTimes.Count > MaxLifeTimeSamples)
		{
			requestLifeTimes.RemoveAt(0);
		}
	}

	/// <summary>
	/// No HTTP answer at all, or a gateway/server-unavailable answer: worth sending again.
	/// </summary>
	private static bool IsConnectionFailure(Exception failure)
	{
		App42Exception app42 = failure as App42Exception;
		if (app42 == null)
		{
			return failure is System.Net.WebException || failure is System.IO.IOException;
		}
		int code = app42.GetHttpErrorCode();
		return code == 0 || code == 502 || code == 503 || code == 504;
	}

	private static OperationResultCode ToOperationCode(Exception failure)
	{
		App42Exception app42 = failure as App42Exception;
		if (app42 == null)
		{
			return IsConnectionFailure(failure) ? OperationResultCode.APIClientConnectionError : OperationResultCode.ClientRequestFailed;
		}
		int code = app42.GetHttpErrorCode();
		if (code == 0)
		{
			return OperationResultCode.APIClientConnectionError;
		}
		if (code == 401 || code == 403)
		{
			return OperationResultCode.AuthorizationFailed;
		}
		if (code == 400)
		{
			return OperationResultCode.RequestWasInvalid;
		}
		if (code == 500)
		{
			return OperationResultCode.APIInternalServerError;
		}
		if (code == 502 || code == 503 || code == 504)
		{
			return OperationResultCode.APIServerConnectionError;
		}
		if (code >= 400 && code < 500)
		{
			return OperationResultCode.APIProcessingError;
		}
		return OperationResultCode.APIUnknownError;
	}
}
