/// <summary>
/// Fourteen keys, 0 to 13; each of the first five has a Hof twin five places later, for example
/// gpbpUndosCount (4) and gpbpUndosCountHof (9).
/// The pass thumbnail's text slots follow from 14 (gpbpInfoDesc) to 29 (oldPrice); a slot past the
/// end of a balance array reads as 1. ptsGained is the incent-ad multiplier (13) under the lobby's name.
/// </summary>
public enum GamePassBalanceKey
{
	gpbpChoicesCount,
	gpbpStartDiscount,
	gpbpEndDiscount,
	gpbpDiscountIncrement,
	gpbpUndosCount,
	gpbpChoicesCountHof,
	gpbpStartDiscountHof,
	gpbpEndDiscountHof,
	gpbpDiscountIncrementHof,
	gpbpUndosCountHof,
	gpbpDaysDuration,
	gpbpWeeksDuration,
	gpbpMonthsDuration,
	gpbpIncentAdMultiplier,
	gpbpInfoDesc,
	gpbpPremiumDesc,
	gpbpTokenDuration,
	gpbpGoldDuration,
	passInfoTitle,
	passInfoPrice,
	passInfoDuration,
	passInfoCost,
	unwishRequests,
	premiumRequests,
	giftCardSlots,
	goldGiftSlots,
	expiredPassSlots,
	goldExpiredSlots,
	hideAction,
	oldPrice,
	ptsGained = gpbpIncentAdMultiplier
}
