/// <summary>
/// Fourteen keys, 0 to 13; each of the first five has a Hof twin five places later, for example
/// gpbpUndosCount (4) and gpbpUndosCountHof (9).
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
	gpbpIncentAdMultiplier
}
