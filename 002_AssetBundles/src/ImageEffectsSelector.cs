/*
 * Caches the camera object's post-processing and glitch components and switches them on or off
 * from per-tier presets. AwakeEffects looks up each component once on the same GameObject and
 * keeps null for any that is absent. When showOnAwake is set, it then applies the presets straight
 * away. ShowAllEffects and ShowAllEffectsWithTag read the current tier from DisplayTuning and copy
 * each effect's preset for that tier into its enabled flag, while the Hide methods force enabled
 * to false. The tagged versions touch only effects whose tag string equals the argument, and every
 * method skips effects whose cached reference is null.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects ;
using Kino;

using VideoGlitches;

/*
* Usage:
* ImageEffectsSelector selector = Camera.main.GetComponent<ImageEffectsSelector>();
* selector.ShowAllEffects();
*/

public class ImageEffectsSelector : MonoBehaviour
{
    /// <summary>
    /// Each preset array holds one enabled state per quality tier and is indexed by the tier value
    /// cast to int. With three entries, only a tier of 0, 1 or 2 is valid; anything else throws
    /// IndexOutOfRangeException in the Show methods. Each paired Tag string groups effects for the
    /// tagged Show and Hide calls, and the default empty string puts every effect in the group
    /// reached by calling those methods with no argument.
    /// </summary>
    public bool[] bloomOptimized = { false, false, false };
    public string bloomOptimizedTag = "";


    public bool[] bloom = { false, false, false };
    public string bloomTag = "";


    public bool[] blurOptimized = { false, false, false };
    public string blurOptimizedTag = "";


    public bool[] vignetteAndChromaticAberation = { false, false, false };
    public string vignetteAndChromaticAberationTag = "";


    public bool[] noiseAndGrain = { false, false, false };
    public string noiseAndGrainTag = "";


    public bool[] grayscale = { false, false, false };
    public string grayscaleTag = "";


    public bool[] teal = { false, false, false };
    public string tealTag = "";


    public bool[] analogGlitch = { false, false, false};
    public string analogGlitchTag = "";


    public bool[] analogGlitch20 = { false, false, false};
    public string analogGlitch20Tag = "";


    public bool[] digitalGlitch = { false, false, false };
    public string digitalGlitchTag = "";


    public bool[] videoGlitchNoiseAnalog = { false, false, false };
    public string videoGlitchNoiseAnalogTag = "";


    public bool[] videoGlitchNoiseDigital = { false, false, false };
    public string videoGlitchNoiseDigitalTag = "";


    public bool[] videoGlitchOldVHS = { false, false, false };
    public string videoGlitchOldVHSTag = "";


    public bool[] videoGlitchSpectrumOffset = { false, false, false };
    public string videoGlitchSpectrumOffsetTag = "";


    public bool[] videoGlitchVHSPause = { false, false, false };
    public string videoGlitchVHSPauseTag = "";



    /// <summary>
    /// When true, the first AwakeEffects call applies the tier presets; when false, each effect
    /// keeps the enabled state it already had on the GameObject until a Show method is called.
    /// </summary>
    public bool showOnAwake = true;







    /// <summary>
    /// Cached component references filled once by AwakeEffects; any left null because the
    /// GameObject lacks that component is skipped by every method below.
    /// </summary>
    BloomOptimized bloomOptimizedEffect;
    Bloom bloomEffect;
    BlurOptimized blurOptimizedEffect;
    VignetteAndChromaticAberration vignetteAndChromaticAberationEffect;
    NoiseAndGrain noiseAndGrainEffect;
    Grayscale grayscaleEffect;

    TealTone tealEffect;

    AnalogGlitch analogGlitchEffect;
    AnalogGlitch20 analogGlitchEffect20;
    DigitalGlitch digitalGlitchEffect;

    VideoGlitchNoiseAnalog videoGlitchEffectNoiseAnalog;
    VideoGlitchNoiseDigital videoGlitchEffectNoiseDigital;
    VideoGlitchOldVHS videoGlitchEffectOldVHS;
    VideoGlitchSpectrumOffset videoGlitchEffectSpectrumOffset;
    VideoGlitchVHSPause videoGlitchEffectVHSPause;

    
    /// <summary>
    /// Set by the first AwakeEffects call so later calls do not repeat the lookups; it is never
    /// reset, so components added or removed afterwards are not re-cached.
    /// </summary>
    bool flag_awake = false;

    /// <summary>
    /// Awake, Start and OnEnable all route to AwakeEffects; whichever runs first does the work and
    /// the flag turns the others into no-ops.
    /// </summary>
    void Awake()
    {
        AwakeEffects();
    }

    void Start()
    {
        AwakeEffects();
    }

    /// <summary>
    /// OnEnable runs after Awake, so on first activation the lookups have already happened;
    /// re-enabling the component later neither re-reads components nor reapplies presets.
    /// </summary>
    void OnEnable()
    {
        AwakeEffects();
    }

    /// <summary>
    /// Each getter returns the cached reference, which is null when the component is missing or
    /// when AwakeEffects has not run yet.
    /// </summary>
    public UnityStandardAssets.ImageEffects.BloomOptimized GetBloomOptimizedEffect()
    {
        return bloomOptimizedEffect;
    }

    public UnityStandardAssets.ImageEffects.Bloom GetBloomEffect()
    {
        return bloomEffect;
    }

    public UnityStandardAssets.ImageEffects.BlurOptimized GetBlurOptimizedEffect()
    {
        return blurOptimizedEffect;
    }

    public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration GetVignetteAndChromaticAberrationEffect()
    {
        return vignetteAndChromaticAberationEffect;
    }

    public UnityStandardAssets.ImageEffects.NoiseAndGrain GetNoiseAndGrainEffect()
    {
        return noiseAndGrainEffect;
    }

    public UnityStandardAssets.ImageEffects.Grayscale GetGrayscaleEffect()
    {
        return grayscaleEffect;
    }

    public UnityStandardAssets.ImageEffects.TealTone GetTealEffect()
    {
        return tealEffect;
    }

    //API METHODS ----- START

    public void HideAllEffects()
    {
        // Does not call AwakeEffects, so before the cache is filled every reference is null and
        // nothing changes. Unity's overloaded null check also treats a destroyed component as
        // null, so it is skipped rather than raising an exception.
        if (null != bloomEffect) { bloomEffect.enabled = false; }
        if (null != bloomOptimizedEffect) { bloomOptimizedEffect.enabled = false; }
        if (null != blurOptimizedEffect) { blurOptimizedEffect.enabled = false; }
        if (null != vignetteAndChromaticAberationEffect) { vignetteAndChromaticAberationEffect.enabled = false; }
        if (null != noiseAndGrainEffect) { noiseAndGrainEffect.enabled = false; }
        if (null != grayscaleEffect) { grayscaleEffect.enabled = false; }
        if (null != tealEffect) { tealEffect.enabled = false; }

        if (null != analogGlitchEffect) { analogGlitchEffect.enabled = false; }
        if (null != analogGlitchEffect20) { analogGlitchEffect20.enabled = false; }
        if (null != digitalGlitchEffect) { digitalGlitchEffect.enabled = false; }

        if (null != videoGlitchEffectNoiseAnalog) { videoGlitchEffectNoiseAnalog.enabled = false; }
        if (null != videoGlitchEffectNoiseDigital) { videoGlitchEffectNoiseDigital.enabled = false; }
        if (null != videoGlitchEffectOldVHS) { videoGlitchEffectOldVHS.enabled = false; }
        if (null != videoGlitchEffectSpectrumOffset) { videoGlitchEffectSpectrumOffset.enabled = false; }
        if (null != videoGlitchEffectVHSPause) { videoGlitchEffectVHSPause.enabled = false; }

    }

    public void ShowAllEffects()
    {        
        // Calling AwakeEffects first lets this work even when invoked before this component's own
        // Awake. If this is the first call, it may already apply the presets through showOnAwake,
        // and the assignments below simply repeat them.
        AwakeEffects();
        // The tier is read on every call, so calling ShowAllEffects again after the tier changes
        // applies the matching column of every preset array.
        RiskLevel REGIME = DisplayTuning.GetHighQualityTier();

        // The preset value itself is assigned rather than true, so this can also switch effects
        // off. For example, with bloom = {false, true, true}, a tier casting to 0 disables Bloom
        // and one casting to 1 enables it.
        if (null != bloomOptimizedEffect) { bloomOptimizedEffect.enabled = bloomOptimized[(int)REGIME]; }
        if (null != bloomEffect) { bloomEffect.enabled = bloom[(int)REGIME]; }
        if (null != blurOptimizedEffect) { blurOptimizedEffect.enabled = blurOptimized[(int)REGIME]; }
        if (null != vignetteAndChromaticAberationEffect) { vignetteAndChromaticAberationEffect.enabled = vignetteAndChromaticAberation[(int)REGIME]; }
        if (null != noiseAndGrainEffect) { noiseAndGrainEffect.enabled = noiseAndGrain[(int)REGIME]; }
        if (null != grayscaleEffect) { grayscaleEffect.enabled = grayscale[(int)REGIME]; }
        if (null != tealEffect) { tealEffect.enabled = teal[(int)REGIME]; }

        if (null != analogGlitchEffect) { analogGlitchEffect.enabled = analogGlitch[(int)REGIME]; }
        if (null != analogGlitchEffect20) { analogGlitchEffect20.enabled = analogGlitch20[(int)REGIME]; }
        if (null != digitalGlitchEffect) { digitalGlitchEffect.enabled = digitalGlitch[(int)REGIME]; }

        if (null != videoGlitchEffectNoiseAnalog) { videoGlitchEffectNoiseAnalog.enabled = videoGlitchNoiseAnalog[(int)REGIME]; }
        if (null != videoGlitchEffectNoiseDigital) { videoGlitchEffectNoiseDigital.enabled = videoGlitchNoiseDigital[(int)REGIME]; }
        if (null != videoGlitchEffectOldVHS) { videoGlitchEffectOldVHS.enabled = videoGlitchOldVHS[(int)REGIME]; }
        if (null != videoGlitchEffectSpectrumOffset) { videoGlitchEffectSpectrumOffset.enabled = videoGlitchSpectrumOffset[(int)REGIME]; }
        if (null != videoGlitchEffectVHSPause) { videoGlitchEffectVHSPause.enabled = videoGlitchVHSPause[(int)REGIME]; }

    }

    public void ShowAllEffectsWithTag(string tag = "")
    {
        AwakeEffects();
        RiskLevel REGIME = DisplayTuning.GetHighQualityTier();

        // Equals is an exact, case-sensitive comparison, so a tag of "Menu" does not match "menu".
        // Calling ShowAllEffectsWithTag("menu") with only bloomTag set to "menu" applies the bloom
        // preset and leaves every other effect untouched, including those with the default empty
        // tag. A null argument matches no effect.
        if (null != bloomOptimizedEffect && bloomOptimizedTag.Equals(tag)) { bloomOptimizedEffect.enabled = bloomOptimized[(int)REGIME]; }
        if (null != bloomEffect  && bloomTag.Equals(tag)) { bloomEffect.enabled = bloom[(int)REGIME]; }
        if (null != blurOptimizedEffect  && blurOptimizedTag.Equals(tag)) { blurOptimizedEffect.enabled = blurOptimized[(int)REGIME]; }
        if (null != vignetteAndChromaticAberationEffect  && vignetteAndChromaticAberationTag.Equals(tag)) { vignetteAndChromaticAberationEffect.enabled = vignetteAndChromaticAberation[(int)REGIME]; }
        if (null != noiseAndGrainEffect  && noiseAndGrainTag.Equals(tag)) { noiseAndGrainEffect.enabled = noiseAndGrain[(int)REGIME]; }
        if (null != grayscaleEffect  && grayscaleTag.Equals(tag)) { grayscaleEffect.enabled = grayscale[(int)REGIME]; }
        if (null != tealEffect  && tealTag.Equals(tag)) { tealEffect.enabled = teal[(int)REGIME]; }

        if (null != analogGlitchEffect  && analogGlitchTag.Equals(tag)) { analogGlitchEffect.enabled = analogGlitch[(int)REGIME]; }
        if (null != analogGlitchEffect20  && analogGlitch20Tag.Equals(tag)) { analogGlitchEffect20.enabled = analogGlitch20[(int)REGIME]; }
        if (null != digitalGlitchEffect  && digitalGlitchTag.Equals(tag)) { digitalGlitchEffect.enabled = digitalGlitch[(int)REGIME]; }

        if (null != videoGlitchEffectNoiseAnalog  && videoGlitchNoiseAnalogTag.Equals(tag)) { videoGlitchEffectNoiseAnalog.enabled = videoGlitchNoiseAnalog[(int)REGIME]; }
        if (null != videoGlitchEffectNoiseDigital  && videoGlitchNoiseDigitalTag.Equals(tag)) { videoGlitchEffectNoiseDigital.enabled = videoGlitchNoiseDigital[(int)REGIME]; }
        if (null != videoGlitchEffectOldVHS  && videoGlitchOldVHSTag.Equals(tag)) { videoGlitchEffectOldVHS.enabled = videoGlitchOldVHS[(int)REGIME]; }
        if (null != videoGlitchEffectSpectrumOffset  && videoGlitchSpectrumOffsetTag.Equals(tag)) { videoGlitchEffectSpectrumOffset.enabled = videoGlitchSpectrumOffset[(int)REGIME]; }
        if (null != videoGlitchEffectVHSPause  && videoGlitchVHSPauseTag.Equals(tag)) { videoGlitchEffectVHSPause.enabled = videoGlitchVHSPause[(int)REGIME]; }
    }

    public void HideAllEffectsWithTag(string tag = "")
    {

        // Uses the same tag match as ShowAllEffectsWithTag but does not call AwakeEffects, so it
        // changes nothing until the cache is filled.
        if (null != bloomOptimizedEffect && bloomOptimizedTag.Equals(tag)){ bloomOptimizedEffect.enabled = false; }
        if (null != bloomEffect && bloomTag.Equals(tag)){ bloomEffect.enabled = false; }
        if (null != blurOptimizedEffect && blurOptimizedTag.Equals(tag)){ blurOptimizedEffect.enabled = false; } 
        if (null != vignetteAndChromaticAberationEffect  && vignetteAndChromaticAberationTag.Equals(tag)) { vignetteAndChromaticAberationEffect.enabled = false; }
        if (null != noiseAndGrainEffect  && noiseAndGrainTag.Equals(tag)) { noiseAndGrainEffect.enabled = false; }
        if (null != grayscaleEffect  && grayscaleTag.Equals(tag)) { grayscaleEffect.enabled = false; }
        if (null != tealEffect  && tealTag.Equals(tag)) { tealEffect.enabled = false; }

        if (null != analogGlitchEffect  && analogGlitchTag.Equals(tag)) { analogGlitchEffect.enabled = false; }
        if (null != analogGlitchEffect20  && analogGlitch20Tag.Equals(tag)) { analogGlitchEffect20.enabled = false; }
        if (null != digitalGlitchEffect  && digitalGlitchTag.Equals(tag)) { digitalGlitchEffect.enabled = false; }

        if (null != videoGlitchEffectNoiseAnalog  && videoGlitchNoiseAnalogTag.Equals(tag)) { videoGlitchEffectNoiseAnalog.enabled = false; }
        if (null != videoGlitchEffectNoiseDigital  && videoGlitchNoiseDigitalTag.Equals(tag)) { videoGlitchEffectNoiseDigital.enabled = false; }
        if (null != videoGlitchEffectOldVHS  && videoGlitchOldVHSTag.Equals(tag)) { videoGlitchEffectOldVHS.enabled = false; }
        if (null != videoGlitchEffectSpectrumOffset  && videoGlitchSpectrumOffsetTag.Equals(tag)) { videoGlitchEffectSpectrumOffset.enabled = false; }
        if (null != videoGlitchEffectVHSPause  && videoGlitchVHSPauseTag.Equals(tag)) { videoGlitchEffectVHSPause.enabled = false; }
    }

    //API METHODS ----- END



    public void AwakeEffects()
    {
        if (!flag_awake)
        {
            // The flag is set before ShowAllEffects runs below. Since ShowAllEffects calls back
            // into AwakeEffects, setting it afterwards would make the two methods recurse until
            // the stack overflows.
            flag_awake = true;
            // GetComponent searches only this GameObject and returns the first attached component
            // of each type, or null when none is attached.
            bloomOptimizedEffect = gameObject.GetComponent<BloomOptimized>();
            bloomEffect = gameObject.GetComponent<Bloom>();
            blurOptimizedEffect = gameObject.GetComponent<BlurOptimized>();
            vignetteAndChromaticAberationEffect = gameObject.GetComponent<VignetteAndChromaticAberration>();
            noiseAndGrainEffect = gameObject.GetComponent<NoiseAndGrain>();
            grayscaleEffect = gameObject.GetComponent<Grayscale>();

            tealEffect = gameObject.GetComponent<TealTone>();

            analogGlitchEffect = gameObject.GetComponent<AnalogGlitch>();
            analogGlitchEffect20 = gameObject.GetComponent<AnalogGlitch20>();
            digitalGlitchEffect = gameObject.GetComponent<DigitalGlitch>();

            videoGlitchEffectNoiseAnalog = gameObject.GetComponent<VideoGlitchNoiseAnalog>();
            videoGlitchEffectNoiseDigital = gameObject.GetComponent<VideoGlitchNoiseDigital>();
            videoGlitchEffectOldVHS = gameObject.GetComponent<VideoGlitchOldVHS>();
            videoGlitchEffectSpectrumOffset = gameObject.GetComponent<VideoGlitchSpectrumOffset>();
            videoGlitchEffectVHSPause = gameObject.GetComponent<VideoGlitchVHSPause>();

            // Applies the presets for the tier current at this moment; the nested AwakeEffects
            // call inside ShowAllEffects returns at once because the flag is already true.
            if (showOnAwake) { ShowAllEffects(); }
        }    
    }
}
