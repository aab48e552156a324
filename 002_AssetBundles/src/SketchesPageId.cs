/// <summary>
/// Pages grouped by tens: home 0, editor 10–11, explore 20–25, creators 30 and user 40; values in
/// between match no member.
/// </summary>
public enum SketchesPageId
{
	sketchesPageHome = 0,

	sketchesPageEditorInProgress = 10,
	sketchesPageEditorPublished,

	sketchesPageExploreLatest = 20,
	sketchesPageExploreViewed,
	sketchesPageExploreRated,
	sketchesPageExplorePicks,
	sketchesPageExploreFavorites,
	sketchesPageExploreSearch,

	sketchesPageCreators = 30,

	sketchesPageUser = 40,
}
