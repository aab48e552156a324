/*
 * Opens links outside the game: a mail draft through a mailto: URL (subject and body escaped).
 */
using System;
using UnityEngine;

public static class UrlLauncher
{
    public static void OpenMailtoLink(string address, string subject, string body)
    {
        string url = "mailto:" + address + "?subject=" + Uri.EscapeDataString(subject ?? "") + "&body=" + Uri.EscapeDataString(body ?? "");
        Application.OpenURL(url);
    }
}
