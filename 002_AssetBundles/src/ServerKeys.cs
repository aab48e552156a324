/*
 * Field names of the backend's JSON replies that several readers share.
 */
public static class ServerKeys
{
    /// <summary>
    /// Holds the content object of one entry, e.g. of an important title.
    /// </summary>
    public const string Content = "c";
}
