/*
 * The lobby reads an offer's kind as its Status: Pending is the pass offer (LiveOfferKind
 * liveOfferPass, value 0), the one whose pass the lobby opens on entry.
 */

public enum EntryStatus
{
    Pending = LiveOfferKind.liveOfferPass
}

public partial class OfferRecord
{
    public EntryStatus Status { get { return (EntryStatus)Kind; } }
}
