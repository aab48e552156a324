/*
 * Access to the game's hidden strings (FHCGEDOLIAP(encoded)). They are the game's own obfuscated
 * strings and are not decoded here: a lookup throws, as PluginManager.GetString does.
 */
using System;

public static class HandleCommandClass
{
    public static string FHCGEDOLIAP(string encoded)
    {
        throw new NotSupportedException("Hidden string " + encoded + " is not decoded.");
    }
}
