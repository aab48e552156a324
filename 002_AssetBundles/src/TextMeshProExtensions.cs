/*
 * Writes one string into a label and every active TextMeshProUGUI nested under it.
 */
using TMPro;
using UnityEngine;

public static class TextMeshProExtensions
{
    public static void SetTextInChildren(this TextMeshProUGUI label, string text)
    {
        // The result includes the label itself, while inactive children are skipped.
        TextMeshProUGUI[] labels = label.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (TextMeshProUGUI item in labels)
        {
            item.SetText(text);
        }
    }
}
