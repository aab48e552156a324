/*
 * Each rendered frame, this copies the three intensity sliders into the glitch material's
 * properties and blits the source through it to the destination. Colour, flip-up and flip-down
 * each have a timer that advances by frame time scaled by its slider. When a timer passes its
 * random period, fresh random shader values are drawn and the period is redrawn. Displacement is
 * instead rolled every frame.
 */
using System;
using UnityEngine;

public class GlitchEffect : UnityStandardAssets.ImageEffects.ImageEffectBase
{
    public Texture2D displacementMap;

    /// <summary>
    /// The timers grow by deltaTime times their slider, so a zero slider freezes them and they
    /// never trigger.
    /// </summary>
    private float flipUpTimer;
    private float flipDownTimer;
    private float glitchTimer;

    [Header("Glitch Intensity")]
    [Range(0f, 1f)]
    public float intensity;
    [Range(0f, 1f)]
    public float flipIntensity;
    [Range(0f, 1f)]
    public float colorIntensity;

    private float flipUpTime = 0.05f;
    private float flipDownTime = 0.05f;
    private float glitchTime = 0.5f;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetFloat("_Intensity", intensity);
        material.SetFloat("_ColorIntensity", colorIntensity);
        material.SetTexture("_DispTex", displacementMap);
        glitchTimer += Time.deltaTime * colorIntensity;

        if (glitchTimer > glitchTime)
        {
            material.SetFloat("filterRadius", UnityEngine.Random.Range(-3f, 3f) * colorIntensity);
            material.SetVector("direction", Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360) * colorIntensity, Vector3.forward) * Vector4.one);

            glitchTimer = 0.0f;
            glitchTime = UnityEngine.Random.value;
        }
        // A frozen timer would leave the last random radius set, so zero intensity forces it back
        // to zero here.
        if (colorIntensity == 0.0f)
        {
            material.SetFloat("filterRadius", 0.0f);
        }

        flipUpTimer += Time.deltaTime * flipIntensity;
        if (flipUpTimer > flipUpTime)
        {
            // The chance of a band per period is ten percent times the slider, for example 5% at
            // flipIntensity 0.5.
            if (UnityEngine.Random.value < 0.1f * flipIntensity)
                material.SetFloat("flip_up", UnityEngine.Random.Range(0f, 1f) * flipIntensity);
            else
                material.SetFloat("flip_up", 0f);

            flipUpTimer = 0f;
            // New periods fall between 0 and 0.1 scaled seconds.
            flipUpTime = UnityEngine.Random.value / 10.0f;
        }
        if (flipIntensity == 0.0f)
        {
            material.SetFloat("flip_up", 0f);
        }

        flipDownTimer += Time.deltaTime * flipIntensity;
        if (flipDownTimer > flipDownTime)
        {
            if (UnityEngine.Random.value < 0.1f * flipIntensity)
                material.SetFloat("flip_down", 1.0f - UnityEngine.Random.Range(0f, 1f) * flipIntensity);
            else
                material.SetFloat("flip_down", 1f);

            flipDownTimer = 0.0f;
            flipDownTime = UnityEngine.Random.value / 10.0f;
        }
        if (flipIntensity == 0.0f)
        {
            material.SetFloat("flip_down", 1f);
        }

        // With intensity 1 this fires on about 5% of frames; otherwise displace is cleared but
        // scale keeps its last value.
        if (UnityEngine.Random.value < 0.05 * intensity)
        {
            material.SetFloat("displace", UnityEngine.Random.value * intensity);
            material.SetFloat("scale", 1.0f - UnityEngine.Random.value * intensity);
        }
        else
            material.SetFloat("displace", 0f);

        Graphics.Blit(source, destination, material);
    }
}
