/// <summary>
/// Eight presets, 0 to 7; presetLightRayCorrected (6) is a separate member from presetLightRay (1).
/// </summary>
public enum LightingPreset
{
    presetCandle,
    presetLightRay,
    presetStarFlicker,
    presetWindowFlicker,
    presetDoorOpenClose,
    presetRandomValue,
    presetLightRayCorrected,
    presetTranslationFadeToZeroAtEndpointsOnXAxis
}
