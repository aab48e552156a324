/*
 * Pings a list of base URLs by starting one coroutine per URL at once, but lets each one send only
 * when its index is within a moving allowance, so requests go out in batches of the caller's size.
 * StartPing resets all state and releases the first batch. ContinuePing widens the allowance for
 * the next batch and raises the timeout. Pause and Resume hold requests that have not been sent
 * yet. Each finished request files its base URL as pingable or failed, and GetPingableUrl picks
 * one pingable URL and keeps it until Next or RemovePingableUrl moves it to the failed list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Random = System.Random;

public class UrlPingManager : MonoBehaviour {
    /// <summary>
    /// Recomputed by StartPing and ContinuePing as baseTimeoutMs plus timeoutStepMs times pingStep,
    /// so each later batch waits longer.
    /// </summary>
    private int maxRequestTimeMs = 5000;      //   [!] maximum time for one request, milliseconds
    private int activeRequests = 0;
    private int batchRequests = 0;
    /// <summary>
    /// Seconds since the last StartPing, summed in Update; IsOutdated compares against it.
    /// </summary>
    private float elapsedTime = 0;
    /// <summary>
    /// Highest coroutine index allowed to send: with parallelCount 3, indices 0 to 2 go first, and
    /// ContinuePing(3,…) then releases 3 to 5.
    /// </summary>
    private int allowedIndex = 0;
    /// <summary>
    /// StartPing never resets this, so timeouts keep growing across restarts.
    /// </summary>
    private int pingStep = 0;
    private bool paused;
    private int expectedContentSize = 0;
    private List<string> pingableUrls = new List<string>();
    private List<string> failedUrls = new List<string>();
    /// <summary>
    /// Empty means no URL is chosen; GetPingableUrl returns the same value until Next clears it.
    /// </summary>
    private string currentUrl = "";
    private List<UnityWebRequest> sentRequests = new List<UnityWebRequest>();

    public bool IsOutdated(float time) {
        return elapsedTime > time;
    }

    public void Resume() {
        paused = false;
    }

    void Update() {
        elapsedTime += Time.deltaTime;
    }

    public bool IsProcessedUrl(string url) {
        return GameUtils.MatchesAnyPrefix(url, pingableUrls) || GameUtils.MatchesAnyPrefix(url, failedUrls);
    }

    public string GetPingableUrl(List<string> preferredUrls) {
        // A new URL is picked only when none is held; with no pingable URLs the empty string comes
        // back.
        if (currentUrl.Length == 0 && pingableUrls.Count > 0) {
            if (preferredUrls == null || preferredUrls.Count == 0) {
                // do random search
                Random random = new Random();
                int i = random.Next(0, pingableUrls.Count);
                currentUrl = pingableUrls[i];
            } else {
                // known region, try to return country specific map
                for (int i = 0; i < preferredUrls.Count; i++) {
                    // try to find with world specific domain zone
                    for (int j = 0; j < pingableUrls.Count; j++) {
                        // The match works in either direction, so a preferred full URL matches its
                        // base entry and the reverse.
                        if (preferredUrls[i].StartsWith(pingableUrls[j]) || pingableUrls[j].StartsWith(preferredUrls[i])) {
                            currentUrl = pingableUrls[j];
                            break;
                        }
                    }
                    if (currentUrl.Length > 0) {
                        break;
                    }
                }
                // The recursion ends at once, because null takes the random branch and the
                // pingable list is non-empty here.
                if (currentUrl.Length == 0) {
                    // okay, just do random search
                    return GetPingableUrl(null);
                }
            }
        }
        return currentUrl;
    }

    public bool IsPaused() {
        return paused;
    }

    public bool IsPingableUrl(string url) {
        return GameUtils.MatchesAnyPrefix(url, pingableUrls);
    }

    public bool IsInitialized() {
        return pingableUrls.Count > 0 || failedUrls.Count > 0 || activeRequests > 0;
    }

    public void StartPing(List<string> urls, string resourcePath, int parallelCount, int baseTimeoutMs, int timeoutStepMs, int expectedSize = 0) {
        // Stops coroutines from an earlier run so they cannot add results to the new lists created
        // below.
        StopAllCoroutines();
        foreach (var sentRequest in sentRequests) {
            sentRequest.Dispose();
        }
        sentRequests.Clear();
        expectedContentSize = expectedSize;
        // Example: base 5000, step 1000, third call with pingStep 2 gives 7000 ms.
        maxRequestTimeMs = baseTimeoutMs + timeoutStepMs * pingStep;
        allowedIndex = parallelCount - 1;
        elapsedTime = 0;
        activeRequests = 0;
        batchRequests = 0;
        pingableUrls = new List<string>();
        failedUrls = new List<string>();
        currentUrl = "";

        int i = 0;
        foreach (var url in urls) {
            // Every URL gets its coroutine now; its index decides which batch it belongs to.
            StartCoroutine(PingUrl(url, resourcePath, i++));
        }
        pingStep++;
    }

    public bool PingableUrlInUse() {
        return currentUrl.Length > 0;
    }

    public void ContinuePing(int parallelCount, int baseTimeoutMs, int timeoutStepMs) {
        maxRequestTimeMs = baseTimeoutMs + timeoutStepMs * pingStep;
        allowedIndex += parallelCount;
        pingStep++;
    }

    public bool IsBusy() {
        return activeRequests > 0;
    }

    public int GetPingableUrlsCount() {
        return pingableUrls.Count;
    }

    IEnumerator PingUrl(string url, string resourcePath, int index) {
        // Counted before waiting, so IsBusy and IsInitialized include queued requests.
        activeRequests++;
        while (index > allowedIndex) {
            yield return new WaitForEndOfFrame();
        }
        // Counts only requests released past the allowance, which IsBusyBatch reports.
        batchRequests++;

        // Pause holds only unsent requests; ones already in flight finish normally.
        while (paused) {
            yield return new WaitForEndOfFrame();
        }

        string fullUrl = url + resourcePath;
        using (UnityWebRequest request = UnityWebRequest.Get(fullUrl)) {
            // Integer division to whole seconds: 7500 ms becomes 7 s.
            request.timeout = maxRequestTimeMs / 1000;    // specify with seconds
            sentRequests.Add(request);
            yield return request.SendWebRequest();
            sentRequests.Remove(request);

            if (request.result == UnityWebRequest.Result.Success) {
                int contentSize = 0;
                if (request.downloadHandler != null && request.downloadHandler.data != null) {
                    contentSize = request.downloadHandler.data.Length;       // maybe downloadHandler is NULL if size is 0
                }
                // An expected size of zero turns the check off; any other mismatch counts as a
                // failure even on a successful reply.
                if (expectedContentSize == 0 || expectedContentSize == contentSize) {
                    pingableUrls.Add(url);
                    GameUtils.LogDebugIfEnabledFlag("HTTP ok: " + fullUrl + " (" + request.timeout + "s, " + contentSize + " bytes)");
                } else {
                    failedUrls.Add(url);
                    GameUtils.LogDebugIfEnabled("HTTP fail: " + fullUrl + " : content size " + contentSize + " instead of " +
                                                          expectedContentSize + " - block page suspected (" + request.timeout + "s)");
                }
            } else {
                failedUrls.Add(url);
                GameUtils.LogDebugIfEnabled("HTTP fail: " + fullUrl + " : " + request.error + " (" + request.timeout + "s)");
            }
        }
        activeRequests--;
        batchRequests--;
    }

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    public void RemovePingableUrl(string url) {
        if (string.IsNullOrEmpty(url)) {
            return;
        }
        for (int i = 0; i < pingableUrls.Count; i++) {
            // Only the first entry sharing a prefix either way is removed and moved to the failed
            // list.
            if (url.StartsWith(pingableUrls[i]) || pingableUrls[i].StartsWith(url)) {
                string removedUrl = pingableUrls[i];
                pingableUrls.RemoveAt(i);
                if (removedUrl.Length > 0) {
                    failedUrls.Add(removedUrl);
                }
                return;
            }
        }
    }

    public void Pause() {
        paused = true;
    }

    public bool IsBusyBatch() {
        return batchRequests > 0;
    }

    // move from searchable to unsearchable url
    public void Next(string url) {
        // Drops both the held URL and the given one, so the next GetPingableUrl picks afresh from
        // what remains.
        RemovePingableUrl(currentUrl);
        RemovePingableUrl(url);
        currentUrl = "";
    }

    public bool IsReady() {
        return pingableUrls.Count > 0;
    }
}
