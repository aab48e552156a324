/*
 * Languages an anthology supports for players in one country, overriding its global list.
 */
using System;

[Serializable]
public class SupportedLanguageGeoOverride
{
    public string countryCode;
    public string[] supportedLanguages;
}
