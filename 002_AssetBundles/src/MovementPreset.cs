/// <summary>
/// Three movement presets numbered 0 to 2; presetFloatScreen is the default.
/// </summary>
public enum MovementPreset
{
    presetFloatScreen,
    presetFloatShip,
    presetMovementBumps
}
