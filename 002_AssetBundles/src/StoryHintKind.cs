/// <summary>
/// Fifteen hints, with hintNone last at 14, so the default value 0 is hintNew.
/// </summary>
public enum StoryHintKind
{
	hintNew,
	hintEditorsChoice,
	hintSuggested,
	hintInDevelopment,
	hintCompleted,
	hintReadyToPlay,
	hintNewEpisodes,
	hintNewStory,
	hintContinuePlaying,
	hintSpecialEpisode,
	hintPlayAgain,
	hintTryAgain,
	hintOnHiatus,
	hintDiscontinued,
	hintNone
}
