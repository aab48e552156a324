/// <summary>
/// Three cover text sources; coverTextClient is 0 and therefore the default.
/// </summary>
public enum CoverTextSource
{
	coverTextClient,
	coverTextFranchise,
	coverTextExplore
}
