/*
 * Keeps one public IPv4 address for the whole app in static state, fetched from a component that
 * persists across scenes. Callers ask for a fetch with RefreshOnce or clear the working value with
 * Invalidate. Update starts the fetch coroutine only when the working value is empty and no fetch
 * is running. The coroutine walks the URL list from a rotation offset and accepts the first
 * cleaned reply that passes the IPv4 check. That reply is also copied into the cached value that
 * GetIpAddress returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Fetches the public IPv4 address via GET from a list of URLs, one URL at a time. Keeps the last
/// non-empty result on failure. While <see cref="Enable"/> is on, the working value is cleared every
/// <see cref="AppConfig.OneHourSeconds"/> so that a requested refresh fetches it again.
/// </summary>
public class IPAddressManager : MonoBehaviour
{
    private static bool isEnabled;
    private static string cachedIpAddress = "";
    private static string currentIpAddress = "";
    private static float elapsedTime = 0;
    private static int refreshCounter = 0;
    private static bool fetchInFlight;
    /// <summary>
    /// Only ever grows and is reduced modulo the list size where it is used, so with 8 URLs a value
    /// of 9 starts at the second URL.
    /// </summary>
    private static int urlRoundRobin;
    private static List<string> urls = new List<string>()
    {
        "https://checkip.amazonaws.com/",
        "https://ipv4.icanhazip.com/",
        "https://wtfismyip.com/text",
        "https://api.ipify.org/",
        "https://ipinfo.io/ip",
        "https://trackip.net/ip",
        "https://ipecho.net/plain",
        "https://ifconfig.co/ip"
    };

    public static void Enable() { isEnabled = true; }
    public static void Disable() { isEnabled = false; }

    /// <summary>Replaces the URL list with the given URL strings. Empty arrays are ignored.</summary>
    public static void UpdateIpFetchUrlsList(JSONArray ja)
    {
        if (ja == null || ja.Count == 0) {
            return;
        }
        try {
            // A null or empty array returned above, keeping the current list; otherwise the list
            // is replaced, not merged.
            urls.Clear();
            for (int i = 0; i < ja.Count; i++) {
                urls.Add(ja[i]);
            }
        } catch (Exception) {
        }
    }

    private void Awake() { DontDestroyOnLoad(this.gameObject); }

    private void OnEnable() { RefreshOnce(); }

    private void OnApplicationPause(bool pause) {
        // Resuming clears the working address; a fetch still waits for a refresh request.
        if (!pause) { Invalidate(); }
    }

    // Update is called once per frame
    private void Update() {
        // Time counts even while disabled, so the first enabled frame after a long gap can clear
        // the address at once.
        elapsedTime += Time.deltaTime;

        if (urls.Count == 0 || !isEnabled) { return; }

        if (elapsedTime > AppConfig.OneHourSeconds) {
            if (!fetchInFlight) {
                // While a fetch runs the value is kept but the timer still resets, so that
                // interval's clear is skipped.
                currentIpAddress = "";
            }
            elapsedTime = 0;
        }

        // The request is spent even when no fetch starts: RefreshOnce while an address is present
        // does nothing more.
        if (refreshCounter > 0) {
            refreshCounter--;
            if (currentIpAddress.Length == 0 && !fetchInFlight) {
                StartCoroutine(UpdateExternalIpAddress());
            }
        }
    }

    /// <summary>
    /// Tries the URLs one at a time, starting at the rotation offset, until one returns an IPv4 address.
    /// </summary>
    private IEnumerator UpdateExternalIpAddress() {

        if (!isEnabled) { yield break; }

        fetchInFlight = true;

        for (int i = 0; i < urls.Count; i++) {

            // With 8 URLs and offset 2, the order is indices 2 to 7, then 0 and 1.
            string url = urls[(i + urlRoundRobin) % urls.Count];

            GameUtils.LogDebugIfEnabledFlag($"UpdateExternalIpAddress() fetch from {url}");

            using (UnityWebRequest request = UnityWebRequest.Get(url)) {
                if (request == null) { continue; }
                yield return request.SendWebRequest();

                // Fetches start only with an empty working value, so a failed reply leaves it
                // empty and the loop goes on.
                if (string.IsNullOrEmpty(request.error) && !string.IsNullOrEmpty(request.downloadHandler.text)) {
                    currentIpAddress = CleanXXX(request.downloadHandler.text);
                    if (IsIPv4(currentIpAddress) == false) {
                        currentIpAddress = "";
                    }
                }
            }

            if (currentIpAddress.Length > 0) {
                cachedIpAddress = currentIpAddress;
                break;
            }

            // Failed URLs are spaced one frame apart.
            yield return new WaitForEndOfFrame();
        }

        // Also reached when every URL fails; the cached address then keeps its last good value.
        fetchInFlight = false;
    }

    // Extracting IP address from the service response
    private string CleanXXX(string src) {
        string lastClean = "";

        // Line breaks go first, then the last non-empty comma-separated piece is returned, or
        // empty if none.
        src = src.Replace("\n", "");
        src = src.Replace("\r", "");

        if (string.IsNullOrEmpty(src) == false) {
            string[] cleanList = GameUtils.SplitString(src, ',');
            for (int i = cleanList.Length - 1; i >= 0; i--) {
                if (string.IsNullOrEmpty(cleanList[i]) == false) {
                    lastClean = cleanList[i];
                    break;
                }
            }
        }

        return lastClean;
    }

    private static bool IsIPv4(string text) {
        if (text != null && text.Length > 0) {
            // A loose check: a colon rejects, and any text with exactly three dots passes, digits
            // and ranges unchecked.
            if (text.Contains(":")) { return false; }
            int count = 0;
            for (int i = 0; i < text.Length; i++) {
                if (text[i] == '.') { count++; }
            }
            if (count == 3) { return true; } 
        }
        return false;
    }

    public static bool IsReady() {
        // True while disabled so callers need not wait; when enabled, a cached address alone is
        // not enough.
        return (!isEnabled || (currentIpAddress.Length > 0));
    }

    // Return cached external IP address
    public static string GetIpAddress() { return cachedIpAddress; }

    // Clears the current IP unless a fetch is running; newIp moves the URL rotation on by one.
    public static void Invalidate(bool newIp = false) {
        if (fetchInFlight == false) {
            // Ignored during a fetch; otherwise the next fetch starts one URL later.
            if (newIp == true) { urlRoundRobin++; }
            currentIpAddress = "";
        }
    }

    public static bool IsBusy() { return fetchInFlight; }

    // Refresh one time only
    public static void RefreshOnce() { refreshCounter = 1; }

    /// <summary>
    /// Drops a refresh request that Update has not yet used.
    /// </summary>
    public static void ClearRefreshCountdown() { refreshCounter = 0; }
}

public class FetchOptions {
    public int Attempts;
    public string Label = "";
}
