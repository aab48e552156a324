/*
 * One planned explore group of the lobby: the concept it stands for (its key in the text pack's
 * explore tab), the anthology indices it shows, and the ranking values ItemRanker works out for
 * it (fit, capacity, percentile and final rank, the dominant story kind, and whether it falls in
 * the low-rank band).
 */
using System.Collections.Generic;

public class LobbyEntry
{
	public string Label;
	public List<int> Tags = new List<int>();
	public int Kind;
	public float FitScore;
	public float CapacityScore;
	public float Percentile;
	public float Rank;
	public bool IsLowRank;
}
