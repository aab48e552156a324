/// <summary>
/// Two entry modes; loadIntoStory is 0 and therefore the default.
/// </summary>
public enum StoryEntryMode
{
    loadIntoStory,
    stayInLobby,
};
