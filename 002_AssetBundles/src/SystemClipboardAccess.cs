/*
 * Backs the value-store interface with the system clipboard: each write replaces the clipboard
 * text, and each read returns it.
 */
using UnityEngine;

internal class SystemClipboardAccess : IKeyValueStore
{
    public void WriteValue(string value)
    {
        GUIUtility.systemCopyBuffer = (value);
    }

    public string ReadValue()
    {
        return GUIUtility.systemCopyBuffer;
    }
}
