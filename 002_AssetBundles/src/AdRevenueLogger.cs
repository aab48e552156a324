/*
 * Reports ad revenue to AppsFlyer from two sources, LevelPlay impressions and offerwall points.
 * Both public methods build a dictionary of string parameters and pass it to one private method,
 * which writes a debug line and then sends the revenue in USD. Exceptions from the AppsFlyer call
 * are caught and logged there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AppsFlyerSDK;
using UnityEngine;
using Unity.Services.LevelPlay;

public static class AdRevenueLogger
{
    private static void LogAdRevenue(string networkName, MediationNetwork mediationNetwork, double revenue, Dictionary<string, string> parameters)
    {
        // Four decimals in the invariant culture keep the log text the same in every locale.
        GameUtils.LogDebugIfEnabledFlag("AppsFlyerAdRevenue: " + networkName + " / " + mediationNetwork.ToString() + " "
            + revenue.ToString("F4", System.Globalization.CultureInfo.InvariantCulture) + " " + RevenueCurrency);
        try
        {
            AppsFlyer.logAdRevenue(new AFAdRevenueData(networkName, mediationNetwork, RevenueCurrency, revenue), parameters);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    public static void LogLevelPlayImpression(LevelPlayImpressionData impressionData)
    {
        if (impressionData == null) return;
        // Impressions with missing, zero or negative revenue are skipped, so only positive amounts
        // are sent.
        if (!impressionData.Revenue.HasValue || impressionData.Revenue.Value <= 0)
        {
            GameUtils.LogDebugIfEnabledFlag("AppsFlyerAdRevenue: LevelPlay impression without revenue, nothing logged");
            return;
        }
        var parameters = new Dictionary<string, string>();
        AddIfNotEmpty(parameters, "country", impressionData.Country);
        AddIfNotEmpty(parameters, "ad_unit", impressionData.MediationAdUnitName);
        AddIfNotEmpty(parameters, "ad_type", impressionData.AdFormat);
        AddIfNotEmpty(parameters, "placement", impressionData.Placement);
        var networkName = impressionData.AdNetwork;
        // A missing network name is replaced with a fixed value, so every event names a network.
        if (string.IsNullOrEmpty(networkName)) networkName = UnknownNetworkName;
        LogAdRevenue(networkName, MediationNetwork.IronSource, impressionData.Revenue.Value, parameters);
    }

    public static void LogOfferwallRevenue(int points)
    {
        if (points <= 0) return;
        var parameters = new Dictionary<string, string>();
        parameters.Add("ad_type", OfferwallAdType);
        parameters.Add("placement", OfferwallRewards.OfferwallItemNames[4]);
        int remaining = points;
        // Points are sent in chunks of at most MaxChunkAmount, all sharing the same parameters.
        // For example, 2500 points are logged as 9.99, 9.99 and 5.02.
        while (remaining > 0)
        {
            int chunk = remaining;
            if (chunk > MaxChunkAmount) chunk = MaxChunkAmount;
            // Dividing by 100.0 gives a fractional result, so 250 points become 2.5 rather than 2.
            double value = chunk / 100.0;
            LogAdRevenue(TapjoyNetworkName, MediationNetwork.Custom, value, parameters);
            remaining -= chunk;
        }
    }

    private static void AddIfNotEmpty(Dictionary<string, string> parameters, string key, string value)
    {
        if (string.IsNullOrEmpty(value)) return;
        // Add throws on a duplicate key, so each caller must pass distinct keys.
        parameters.Add(key, value);
    }

    public const int CentsPerDollar = 100;
    public const int MaxChunkAmount = 999;
    public const string TapjoyNetworkName = "tapjoy";
    public const string OfferwallAdType = "offerwall";
    public const string RevenueCurrency = "USD";
    public const string UnknownNetworkName = "unknown";
}
