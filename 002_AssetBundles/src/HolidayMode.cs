/// <summary>
/// none is last at 2, so the default value 0 is vacation.
/// </summary>
public enum HolidayMode
{
    vacation,
    mystery,
    none
}
