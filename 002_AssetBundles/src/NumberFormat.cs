/// <summary>
/// standard is 0 and the default; count equals 2, the number of formats.
/// </summary>
public enum NumberFormat
{
	standard, 
	integer,
	count
};
