/// <summary>
/// Fifteen hints up to hintNone at 14, so the default value 0 is hintNew. The kinds after
/// hintNone are the further card hints the focus item tells apart.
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
	hintNone,
	hintNewSeason,
	hintHistory,
	hintHistoryLocked,
	hintUpdated,
	hintUpdatedEpisodes,
	hintBeforeBonusUnlocked1,
	hintBeforeBonusUnlocked2,
	hintNextEpisodesWasTeased,
	hintNoSerenytalk,
	hintSpecialEvent,
	hintEventAvailable,
	hintRecapStory,
	hintSurpriseStory,
	hintOldRecommended,
	hintRead
}
