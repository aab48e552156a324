/// <summary>
/// Selects which alpha animation formula the canvas group animator applies.
/// </summary>
public enum LightingPreset
{
	presetDynamicSwirly,
	presetLightRay,
	presetStarFlicker,
	presetWindowFlicker,
	presetDoorOpenClose,
	presetLightRayCorrected,
	presetRandomValue,
	presetTranslationFadeToZeroAtEndpointsOnXAxis
}
