/// <summary>
/// Speed of an environment move. The value is the time factor a move uses: the duration is
/// offset * value / 10000 seconds, so immediate moves at once and a higher value is slower.
/// </summary>
public enum TextSpeed
{
	immediate = 0,
	fast = 25,
	normal = 50,
	slow = 75,
	slower = 100,
	slowest = 150,
	talk = 200,
	cosmic = 400
}
