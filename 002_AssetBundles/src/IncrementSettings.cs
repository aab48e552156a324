/// <summary>
/// Plain data holder: text fields default to empty, numeric fields to zero, and Label and Curve to
/// null.
/// </summary>
public class IncrementSettings
{
    public string DisplayName = "";
    public string Description = "";
    public string Tooltip = "";
    public string Notes = "";
    public int Order;
    public string Label;
    public int MinValue;
    public int MaxValue;
    public int StepCount;
    public int Duration;
    public int Index;
    public LobbyStoryData Curve;

    /// <summary>
    /// Gift target of the card shown: the uid or nickname the player typed, and the nickname in
    /// the Base64 form the backend takes (empty when a uid was typed).
    /// </summary>
    public string RecipientUserId = "";
    public string RecipientNickname = "";
    /// <summary>
    /// Days shown in the card's event-ended note.
    /// </summary>
    public int Delay;

    // The card readers use their own names for the fields CardCarousel fills: MinValue is the
    // card id, Duration the copies collected, MaxValue the copies held as star dust, Index the
    // rarity, StepCount the anthology and Curve the profile of the gift's owner.
    public int CardId { get { return MinValue; } set { MinValue = value; } }
    public int id { get { return MinValue; } set { MinValue = value; } }
    public int Count { get { return Duration; } set { Duration = value; } }
    public int OwnedCount { get { return Duration; } set { Duration = value; } }
    public int collectedCardCount { get { return Duration; } set { Duration = value; } }
    public int copies { get { return Duration; } set { Duration = value; } }
    public int Quantity { get { return Duration; } set { Duration = value; } }
    public int SpareCount { get { return Duration; } set { Duration = value; } }
    public int starDustCount { get { return MaxValue; } set { MaxValue = value; } }
    public int giftCopies { get { return MaxValue; } set { MaxValue = value; } }
    public int Rarity { get { return Index; } set { Index = value; } }
    public int PreviewIndex { get { return StepCount; } set { StepCount = value; } }
    public LobbyStoryData OwnerProfile { get { return Curve; } set { Curve = value; } }
    public string OwnerId { get { return RecipientUserId; } set { RecipientUserId = value; } }
    public string adventureName { get { return RecipientUserId; } set { RecipientUserId = value; } }
    public string OwnerName { get { return RecipientNickname; } set { RecipientNickname = value; } }
    public string docId { get { return RecipientNickname; } set { RecipientNickname = value; } }
}
