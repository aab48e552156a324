/*
 * Access to the game's hidden string table (GetString(table, index)). The table is the game's own
 * obfuscated strings; it is not decoded here, so a lookup throws and callers fall back the way
 * their error handling does (AssetsManager keeps the plain depot URL as its analytics label).
 */
using System;

public static class PluginManager
{
    public static string GetString(int table, int index)
    {
        throw new NotSupportedException("Hidden string " + table + "/" + index + " is not decoded.");
    }
}
