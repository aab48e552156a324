/*
 * Invokes onTap only when a click's release lands within a density-scaled distance of its press;
 * exceptions are logged via GameUtils.LogException3.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class LoungeTapGuard : MonoBehaviour, IPointerClickHandler
{
    public Action onTap;

    private const float TAP_THRESHOLD = 12f;

    public void OnPointerClick(PointerEventData eventData) {
        try {
            if (onTap == null || eventData == null) return;

            // Scale is dpi/160, so 320 dpi gives 2 and a 24-pixel limit; a dpi of 1 or less keeps
            // 12.
            float dpi = 1f;
            if (Screen.dpi > 1f) {
                dpi = Screen.dpi / 160f;
            }

            float similarityThreshold = TAP_THRESHOLD * dpi;
            if (Vector2.Distance(eventData.pressPosition, eventData.position) > similarityThreshold) return;

            onTap.Invoke();
        } catch (Exception err) {
            GameUtils.LogException3(err);
        }
    }
}
