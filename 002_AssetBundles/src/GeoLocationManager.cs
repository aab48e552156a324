using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.Networking;

public class GeoLocationManager : MonoBehaviour {
	const string GeoFileName = "geo.json";
	static JSONObject resolvedGeo, cachedGeo;
	static bool cachedGeoLoaded, isResolving;
	static int blockedNetworkEvidence;
	static string cachedCountryCode;

	// Country-specific related logics
	public static bool GeoResolved() {
		return null != resolvedGeo;
	}

	private IEnumerator CheckGeoRoutine() {
		isResolving = true;
		try {
			for (int round = 0; round < AppConfig.MaxSlotCount && null == resolvedGeo; ++round) {// try every endpoint in turn; if none resolves, retry them all the next round after a growing pause
				for (int i = 0; i < geoEndpoints.Count && null == resolvedGeo; ++i) {
					UnityWebRequest www = null;
					try {
						www = UnityWebRequest.Get(geoEndpoints[i]);
						www.timeout = AppConfig.MaxItemCount + AppConfig.MaxPageCount * round; // escalate the timeout on later rounds to outlast a slow or throttled link
					} catch (System.Exception ee) {
						GameUtils.LogException3(ee);
						www = null;
					}
					if(null != www) {
						yield return www.SendWebRequest();
						try {
							if(www.result == UnityWebRequest.Result.Success && www.responseCode == 200L) {
								JSONObject fromNetwork = ParseGeo(geoEndpoints[i], www.downloadHandler.text);
								if(null != fromNetwork) {
									resolvedGeo = fromNetwork;
									SaveGeo(fromNetwork);
									GameUtils.LogDebugIfEnabled("=== RU FIREWALL === geo RESOLVED as " + GetCountryCode() + " via " + EndpointForLog(geoEndpoints[i]) + " on round " + round);
									FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.srvGeoResolved.ToString(), GetCountryCodeAnalyticsBucket(), i.ToString(), false, false);
								} else {
									GameUtils.LogDebugIfEnabled("=== RU FIREWALL === geo endpoint " + EndpointForLog(geoEndpoints[i]) + " answered but carried no usable country (blocked page, rate limit or unexpected shape)");
								}
							} else {
								GameUtils.LogDebugIfEnabled("=== RU FIREWALL === geo endpoint " + EndpointForLog(geoEndpoints[i]) + " failed after " + www.timeout + "s: " + www.error + " (http " + www.responseCode + ")");
							}
						} catch (System.Exception e) {
							GameUtils.LogException3(e);
						}
						try {
							www.Dispose();
						} catch (System.Exception e) {
							GameUtils.LogException3(e);
						}
						www = null;
					}
				}
				if(null == resolvedGeo && round < AppConfig.MaxSlotCount - 1) {
					yield return new WaitForSeconds(AppConfig.SaveIntervalSeconds * (round + 1));
				}
			}
			if(null == resolvedGeo) {
				try {
					GameUtils.LogDebugIfEnabled("GeoLocationManager - could not resolve the country, using the cached one:" + GetCountryCode());
					FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.srvGeoFailed.ToString(), GetCountryCodeAnalyticsBucket(), "", false, false);
				} catch (System.Exception e) {
					GameUtils.LogException3(e);
				}
			}
		} finally {
			isResolving = false;
		}
		yield break;
	}

	/// <summary>
	//Return the current country code for geo validation, or "xx" as an error code.
	/// </summary>
	/// <returns></returns>
	public static string GetCountryCode() {
		try {
			if (null != resolvedGeo && resolvedGeo["countryCode"] != null) {
				string code = resolvedGeo["countryCode"];
				if (IsValidCountryCode(code)) {
					return code.ToLower();
				}
			}
			string cached = ReadCachedCountryCode();
			if (cached.Length > 0) {
				return cached;
			}
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
		return "xx";
	}

	public static bool ConfirmGeo(string countryCode) {
		try {
			return GetCountryCode().Equals(countryCode);
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			return false;
		}
	}

	public static bool IsRussia() {
		try {
			return GetCountryCodeLive().Equals("ru");
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			return false;
		}
	}

	public static bool CachedCountryIsRussia() {
		try {
			return ReadCachedCountryCode().Equals("ru");
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			return false;
		}
	}

	//the in-process resolve, without touching disk or the network
	public static string GetCountryCodeLive() {
		try {
			if(null != resolvedGeo && resolvedGeo["countryCode"] != null) {
				string code = resolvedGeo["countryCode"];
				if(IsValidCountryCode(code)) {
					return code.ToLower();
				}
			}
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
		return "xx";
	}

	public static string GetIpAddress() {
		try {
			if(null != resolvedGeo && resolvedGeo["query"] != null) {
				return resolvedGeo["query"];
			}
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
		return "";
	}

	// shape check so only a clean two-letter code is ever returned
	static bool IsValidCountryCode(string code) {
		if(code == null || code.Length != 2) {
			return false;
		}
		if(code.Equals("xx", System.StringComparison.OrdinalIgnoreCase)) {
			return false;
		}
		return char.IsLetter(code[0]) && char.IsLetter(code[1]);
	}

	// feature-specific logics
	/// <summary>
	//record one more piece of evidence that the network is blocking requests
	/// </summary>
	public static void ReportBlockedNetworkEvidence() {
		blockedNetworkEvidence = blockedNetworkEvidence + 1;
	}
	/// <summary>
	//clear the blocked-network evidence collected
	/// </summary>
	public static void ClearBlockedNetworkEvidence() {
		blockedNetworkEvidence = 0;
	}
	/// <summary>
	//Bounded-size country bucket for analytics events.
	/// </summary>
	/// <returns></returns>
	public static string GetCountryCodeAnalyticsBucket() {
		try {
			string zone = GetCountryCode();
			if(zone.Equals("ru") || zone.Equals("xx")) {
				return zone;
			}
			return "other";
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			return "xx";
		}
	}
	//whether requests from this device may be going through the firewall
	public static bool GeoZoneMayBeFirewalled(LanguageCode zone) {
		try {
			string country = GetCountryCode();
			bool blocked;
			if(country.Equals("ru")) {
				blocked = true;
			} else if(GeoResolved() && !country.Equals("xx")) {
				if(zone == LanguageCode.ru || Application.systemLanguage == SystemLanguage.Russian) {
					blocked = ReadCachedCountryCodeOnce().Equals("ru");
				} else {
					blocked = false;
				}
			} else {
				blocked = NetworkLooksBlocked() || zone == LanguageCode.ru || Application.systemLanguage == SystemLanguage.Russian;
			}
			return blocked;
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			return false;
		}
	}
	//true once enough blocked-network evidence has been reported
	public static bool NetworkLooksBlocked() {
		try {
			return blockedNetworkEvidence >= AppConfig.RetryAttempts;
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			return false;
		}
	}

	void OnApplicationPause(bool isPaused) {
		if(!isPaused && null == resolvedGeo && !isResolving) {
			try {
				StartCoroutine(CheckGeoRoutine());
			} catch (System.Exception e) {
				GameUtils.LogException3(e);
			}
		}
	}

	//the disk-cached country code, read once per process
	static string ReadCachedCountryCodeOnce() {
		if (cachedCountryCode == null) {
			try {
				cachedCountryCode = "";
				if(PersistentFileHelper.PersistentFileExists(GeoFileName)) {
					string d = PersistentFileHelper.ReadPersistentSlashFile(GeoFileName);
					if (d != null && d.Length > 0) {
						JSONObject o = (JSONObject)JSON.Parse(d);
						string code = o["cc"];
						if (IsValidCountryCode(code) && GetTimestamp() - o["t"].AsInt <= AppConfig.ThirtyDaysSeconds) {
							cachedCountryCode = code.ToLower();
						}
					}
				}
			} catch (System.Exception e) {
				GameUtils.LogException3(e);
				cachedCountryCode = "";
			}
		}
		return cachedCountryCode;
	}

	//the disk-cached country code, or the empty string when missing or expired
	static string ReadCachedCountryCode() {
		try {
			if (!cachedGeoLoaded) {
				cachedGeoLoaded = true;
				if (PersistentFileHelper.PersistentFileExists(GeoFileName)) {
					string d = PersistentFileHelper.ReadPersistentSlashFile(GeoFileName);
					if (d != null && d.Length > 0) {
						cachedGeo = (JSONObject)JSON.Parse(d);
					}
				}
			}
			if (null != cachedGeo) {
				string code = cachedGeo["cc"];
				if (IsValidCountryCode(code) && GetTimestamp() - cachedGeo["t"].AsInt <= AppConfig.ThirtyDaysSeconds) {
					return code.ToLower();
				}
			}
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
		return "";
	}

	static string EndpointForLog(string url) {
		int query = url.IndexOf('?');
		return query >= 0 ? url.Substring(0, query) : url;
	}

	static JSONObject ParseGeo(string url, string json) {
		try {
			if (json == null || json.Length == 0) {
				return null;
			}
			string code = "";
			string ip = "";
			if (url.Contains("cdn-cgi/trace")) { //cloudflare trace: key=value lines
				string[] lines = json.Split('\n');
				for (int i = 0; i < lines.Length; ++i) {
					if (lines[i].StartsWith("loc=")) {
						code = lines[i].Substring(4).Trim();
					} else if (lines[i].StartsWith("ip=")) {
						ip = lines[i].Substring(3).Trim();
					}
				}
			} else {
				JSONNode node = JSON.Parse(json);
				if(!(node is JSONObject)) {
					return null;
				}
				JSONObject o = (JSONObject)node;
				if (url.Contains("ip-api.com")) {
					if (!"success".Equals((string)o["status"])) {
						return null;
					}
					code = o["countryCode"];
					ip = o["query"];
				} else if (url.Contains("ipwho.is")) {
					if (!o["success"].AsBool) {
						return null;
					}
					code = o["country_code"];
					ip = o["ip"];
				} else { //ipapi.co
					code = o["country_code"];
					ip = o["ip"];
				}
			}
			if (!IsValidCountryCode(code)) {
				return null;
			}
			JSONObject normalized = new JSONObject();
			normalized["countryCode"] = code;
			if(ip != null) {
				normalized["query"] = ip;
			}
			return normalized;
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			return null;
		}
	}
	static int GetTimestamp() {
		return (int)(System.DateTime.UtcNow - new System.DateTime(2017, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
	}

	void Start() {
		try {
			StartCoroutine(CheckGeoRoutine());
		} catch (System.Exception e) {
			resolvedGeo = null;
			GameUtils.LogException3(e);
		}
	}

	//persist a resolved geo to the disk cache
	static void SaveGeo(JSONObject geo) {
		try {
			ReadCachedCountryCodeOnce();
			JSONObject o = new JSONObject();
			o["cc"] = (string)geo["countryCode"];
			o["t"] = GetTimestamp();
			cachedGeo = o;
			cachedGeoLoaded = true;
			PersistentFileHelper.PublishTextToPersistent(o.ToString(), GeoFileName);
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	static List<string> geoEndpoints = new List<string> {
		"https://pro.ip-api.com/json?key=YOUR_IP_API_KEY",
		"https://ipwho.is/",
		"https://ipapi.co/json/",
		"https://www.cloudflare.com/cdn-cgi/trace"
	};
}
