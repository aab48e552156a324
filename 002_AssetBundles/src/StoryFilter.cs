/// <summary>
/// Story filters numbered by position; filterNone sits mid-list at 12, so default(StoryFilter) is
/// filterNew, not filterNone. Members with the filter and newFilter prefixes are mixed together in
/// the order.
/// </summary>
public enum StoryFilter
{
    filterNew,
    newFilterSupernatural,
    newFilterFantasy,
    newFilterDrama,
    newFilterSizzling,
    newFilterContemporary,
    newFilterLgbtq,
    filterAll,
    filterContinuePlaying,
    filterTopRated,
    filterSpecialEpisodes,
    filterMostPopular,
    filterNone,
    newFilterAdventure,
    newFilterHorror,
    newFilterThriller,
    newFilterSciFi,
    filterCompleted,
    filterFavorites,
    filterSearch,
    filterFranchises,
    filterExplore,
    filterStarter
}
