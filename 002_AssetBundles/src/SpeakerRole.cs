/// <summary>
/// nonPlayerCharacter is pinned to 0 and is the default; narrator is 1 and playerCharacter is 2.
/// </summary>
public enum SpeakerRole
{
    nonPlayerCharacter = 0,
    narrator,
    playerCharacter
};
