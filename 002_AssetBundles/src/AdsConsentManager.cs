/*
 * Decides whether ad privacy consent is needed from the player's resolved country. It stores the
 * answer, an answered flag and the UTC day in PlayerPrefs, and pushes the choice to the ad and
 * offerwall services. Every country lookup goes through GetCountryCode, which turns null or "xx"
 * into an empty string; every check reads that empty string as unknown. Consent reads are cached
 * in a static field, and SaveConsentChoice keeps that field in step with storage. Saving always
 * ends by reapplying consent to both services.
 */
using UnityEngine;
using System; 

public static class AdsConsentManager  
{ 
    const string ConsentAnsweredKey   = "adsConsentAnswered";
    const string ConsentGivenKey   = "adsConsentGiven";
    const string ConsentDateKey    = "adsConsentDate"; 

    public static bool IsConsentRequired()   
    { 
        // Returns false unless at least one of the two platform checks holds; only then does the
        // country decide.
        if (!PlatformChecks.IsUnsupported()   && !PlatformChecks.IsDisabledDefault())         
            return false;

        return IsInEeaCountry();    
    } 

    public static bool IsGeoResolved()  
    { 
        // Any exception from the lookup is logged and treated the same as not resolved.
        try { return GeoLocationManager.GeoResolved(); }         
        catch (Exception e)         { GameUtils.LogException3(e); }         
        return false;     
    }    
 
    public static void ApplyConsentToAds()    
    {        
        // Ad errors are caught here on their own, so the offerwall step below still runs even if
        // this one throws.
        try {             
            if (null != AdsManagerLP.Instance)                  
                AdsManagerLP.Instance.ApplyConsent(IsConsentGiven());        
        }        
        catch (Exception e)         { GameUtils.LogException3(e); }        

        ApplyOfferwallPrivacy();  
    }   

    // Country code of the resolved country (empty when unknown).
    static string GetCountryCode()     
    {         
        string countryCode = GeoLocationManager.GetCountryCode();         
        // Null and "xx" both collapse to an empty string, so callers only need to test Length.
        if (null == countryCode || "xx" == countryCode)             
            return "";         
        return countryCode;     
    }

    // GDPR applicability by resolved country.
    static readonly string[] GdprCountries = { "at", "be", "bg", "hr", "cy", "cz", "dk", "ee", "fi", "fr", "de", "gr", "hu", "ie", "it", "lv", "lt", "lu", "mt", "nl", "pl", "pt", "ro", "sk", "si", "es", "se", "is", "li", "no", "gb", "ch",         "gf", "gp", "mq", "re", "yt", "mf", "ax" }; // EEA/UK/CH overseas territories

    /// <summary>
    /// -1 means not loaded yet; once loaded it holds 0 or 1, matching the stored value.
    /// </summary>
    static int cachedConsent = -1;

    public static string GetConsentDate()  
    { 
        return PlayerPrefs.GetString(ConsentDateKey, ""); 
    }

    // Store the decision and propagate it to every ad SDK at once.
    public static void SaveConsentChoice(bool consentGiven)    
    {        
        int value = 0;        
        if (consentGiven)             
            value = 1;        

        PlayerPrefs.SetInt(ConsentGivenKey, value);        
        // Updating the cache here stops IsConsentGiven from returning a value read before this
        // save.
        cachedConsent = value;        
        
        PlayerPrefs.SetInt(ConsentAnsweredKey, 1);        
        // Stored as a ten-character UTC year-month-day string; GetConsentDate returns an empty
        // string until this runs.
        PlayerPrefs.SetString(ConsentDateKey, System.DateTime.UtcNow.ToString("yyyy-MM-dd"));
        // Writes the prefs to disk before the services are notified.
        PlayerPrefs.Save();        
        GameUtils.LogDebugIfEnabledFlag("AdsConsentManager: choice stored, consent given = " + consentGiven.ToString());        
        ApplyConsentToAds();    
    } 

    // Whether the player's resolved country falls under GDPR.
    public static bool IsInEeaCountry()    
    {        
        try {             
            string countryCode = GetCountryCode();             
            // Matching is exact and case-sensitive against the lowercase list, so "DE" would not
            // match "de".
            if (0 == countryCode.Length)                 
                return false;             
            for (int i = 0; i < GdprCountries.Length; ++i)                 
                if (GdprCountries[i] == countryCode)                     
                    return true;        
        }        
        catch (Exception e)         { GameUtils.LogException3(e); }        
        return false;    
    }    

    public static bool IsConsentGiven()    
    {        
        if (-1 == cachedConsent)             
            cachedConsent = PlayerPrefs.GetInt(ConsentGivenKey, 1);        
        return 1 == cachedConsent;    
    }

    // True once a consent choice was recorded.
    public static bool IsConsentAnswered()    
    {        
        // Only SaveConsentChoice sets this key, so any saved choice, given or refused, counts as
        // answered.
        return 1 == PlayerPrefs.GetInt(ConsentAnsweredKey, 0);    
    }

    // Whether the country code has been resolved.
    public static bool HasCountryCode()    
    {        
        try {
            return GetCountryCode().Length > 0;    
        }        
        catch (Exception e)         { GameUtils.LogException3(e); }        
        return false;    
    }    

    // Whether the dialog should be shown right now: a GDPR region, no
    // decision before, and at least one active slot.
    public static bool CanShowConsentPrompt()    
    {        
        if (!IsConsentRequired())             
            return false;         
        if (IsConsentAnswered())             
            return false;         
        // Without an account instance no slots can be counted, so the prompt stays hidden.
        if (null == Account.Instance2)             
            return false;         
        return Account.Instance2.CountActiveSlots() >= 1;    
    }

    // Apply the privacy values to the Offerwall.
    public static void ApplyOfferwallPrivacy()    
    {        
        try {             
            if (!OfferwallManagerTJ.Exists())                 
                return;             
            // With a known country, the EEA result is sent along with consent; otherwise only the
            // consent value is sent.
            if (HasCountryCode())                 
                OfferwallManagerTJ.Instance.ApplyPrivacy(IsInEeaCountry(), IsConsentGiven());             
            else                 
                OfferwallManagerTJ.Instance.ApplyPrivacyRegionUnknown(IsConsentGiven());        
        }        
        catch (Exception e)         { GameUtils.LogException3(e); }    
    }
}
