/// <summary>
/// Three animation phases numbered 0 to 2; animationAppear is the default.
/// </summary>
public enum AnimationPhase
{
    animationAppear,
    animationAppearCached,
    animationDisappearCached
}
