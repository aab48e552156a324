/*
 * Raises a sprite's alpha from 0 up to 1 over the given time on a coroutine run by the host
 * behaviour, then passes the renderer to an optional callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class SpriteFadeExtensions
{
    public static void FadeOut(this SpriteRenderer renderer, MonoBehaviour host, float duration, Action<SpriteRenderer> callback = null) => host.StartCoroutine(FadeRoutine(renderer, duration, callback));

    private static IEnumerator FadeRoutine(SpriteRenderer renderer, float duration, Action<SpriteRenderer> callback)
    {
        float startTime = Time.time;
        while (Time.time <= startTime + duration)
        {
            Color color = renderer.color;
            // Alpha is elapsed time over duration, so 0.5 s into a 2 s fade gives 0.25.
            color.a = Mathf.Clamp01((Time.time - startTime) / duration);
            renderer.color = color;
            yield return new WaitForEndOfFrame();
        }
        Color finalColor = renderer.color;
        finalColor.a = 1f;
        renderer.color = finalColor;
        callback?.Invoke(renderer);
    }
}
