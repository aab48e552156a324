/// <summary>
/// Seven gift card actions numbered 0 to 6; sendGiftCardByProfileId is the default.
/// </summary>
public enum GiftCardAction
{
    sendGiftCardByProfileId,
    sendGiftCardByUserId,
    viewGiftCardAsIncomingGift,
    viewGiftCardAsCollected,
    viewGiftCardAsWon,
    viewCardAsCrafted,
    purchaseCardLobby
}
