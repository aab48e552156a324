/// <summary>
/// The seven story stats a character can hold, in slot order (stat0 is slot 0), then none.
/// Positions of stat icons and bonus lookups are cast to this enum, so the order is fixed.
/// </summary>
public enum PlayerStat
{
	stat0,
	stat1,
	stat2,
	stat3,
	stat4,
	stat5,
	stat6,
	none
}
