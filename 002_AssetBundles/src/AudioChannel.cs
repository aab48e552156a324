/// <summary>
/// The kind of sound an audio source plays.
/// </summary>
public enum AudioChannel
{
    music,
    sfx,
    ambient
}
