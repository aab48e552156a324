/// <summary>
/// Five pass categories, 0 to 4; count equals 5, the number of categories before it.
/// </summary>
public enum PassCategory
{
    gamePass,
    eventPass,
    resourcesPass,
    choicesPass,
    storyPass,
    count
};
