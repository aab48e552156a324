/// <summary>
/// Six avatar part slots, 0 to 5; count equals 6.
/// </summary>
public enum AvatarPartSlot
{
    body,
    hair,
    clothes,
    face,
    trinket,
    overlay,
    count
}
