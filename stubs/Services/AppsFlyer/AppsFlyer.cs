// Stands in for the AppsFlyer attribution SDK (namespace AppsFlyerSDK): start, debug flag, in-app
// events, ad revenue, its log helper and callback parsing. Nothing is sent: events and ad revenue
// are kept in SentEvents and AdRevenue (tests read them) and logged. No conversion data arrives.
using System.Collections.Generic;
using System.Text.Json;

namespace AppsFlyerSDK
{
    public interface IAppsFlyerConversionData
    {
        void onConversionDataSuccess(string conversionData);
        void onConversionDataFail(string error);
        void onAppOpenAttribution(string attributionData);
        void onAppOpenAttributionFailure(string error);
    }

    public enum MediationNetwork { GoogleAdMob, IronSource, ApplovinMax, Fyber, Appodeal, Admost, Topon, Tradplus, Yandex, ChartBoost, Unity, ToponPte, Custom, DirectMonetization }

    public static class AFInAppEvents
    {
        public const string PURCHASE = "af_purchase";
        public const string SUBSCRIBE = "af_subscribe";
        public const string REVENUE = "af_revenue";
        public const string CURRENCY = "af_currency";
        public const string QUANTITY = "af_quantity";
        public const string CONTENT_ID = "af_content_id";
        public const string ORDER_ID = "af_order_id";
    }

    public class AFAdRevenueData
    {
        public string MonetizationNetwork { get; }
        public MediationNetwork MediationNetwork { get; }
        public string CurrencyIso4217Code { get; }
        public double EventRevenue { get; }
        public AFAdRevenueData(string monetizationNetwork, MediationNetwork mediationNetwork, string currencyIso4217Code, double eventRevenue)
        {
            MonetizationNetwork = monetizationNetwork; MediationNetwork = mediationNetwork;
            CurrencyIso4217Code = currencyIso4217Code; EventRevenue = eventRevenue;
        }
    }

    public static class AppsFlyer
    {
        public static readonly List<KeyValuePair<string, Dictionary<string, string>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();
        public static readonly List<AFAdRevenueData> AdRevenue = new List<AFAdRevenueData>();
        public static bool IsStarted { get; private set; }
        public static bool IsDebug { get; private set; }

        public static void setIsDebug(bool isDebug) { IsDebug = isDebug; }

        public static void startSDK()
        {
            IsStarted = true;
            UnityEngine.Debug.Log("AppsFlyer: started");
        }

        public static void sendEvent(string eventName, Dictionary<string, string> eventValues)
        {
            var values = eventValues != null ? new Dictionary<string, string>(eventValues) : new Dictionary<string, string>();
            lock (SentEvents)
            {
                SentEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, values));
            }
            UnityEngine.Debug.Log("AppsFlyer: event " + eventName + " " + JsonSerializer.Serialize(values));
        }

        public static void logAdRevenue(AFAdRevenueData adRevenueData, Dictionary<string, string> additionalParameters)
        {
            lock (AdRevenue)
            {
                AdRevenue.Add(adRevenueData);
            }
            UnityEngine.Debug.Log("AppsFlyer: ad revenue " + adRevenueData.MonetizationNetwork + " " + adRevenueData.EventRevenue + " " + adRevenueData.CurrencyIso4217Code);
        }

        public static void AFLog(string methodName, string str)
        {
            if (IsDebug)
            {
                UnityEngine.Debug.Log("AppsFlyer_Unity_v: " + methodName + " called with " + str);
            }
        }

        /// <summary>Turns a JSON object text into a dictionary; nested objects and arrays become dictionaries and lists.</summary>
        public static Dictionary<string, object> CallbackStringToDictionary(string str)
        {
            var result = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(str))
            {
                return result;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(str))
                {
                    if (doc.RootElement.ValueKind == JsonValueKind.Object)
                    {
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            result[p.Name] = ToValue(p.Value);
                        }
                    }
                }
            }
            catch (JsonException e)
            {
                UnityEngine.Debug.Log("AppsFlyer: cannot parse callback data: " + e.Message);
            }
            return result;
        }

        static object ToValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = ToValue(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(ToValue(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
