/*
 * Log message constants used by the story loader; the table is not in the project, so each message
 * is its constant's name (EMPTY_STRING is the empty string).
 */
public static class ANM
{
    public const string EMPTY_STRING = "";
    public const string COULD_NOT_LOAD_STORY_ASSET = "COULD_NOT_LOAD_STORY_ASSET";
}
