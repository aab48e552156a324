/// <summary>
/// Text table categories. A table is stored under the category its pack entry names and found by
/// the first category whose name prefixes the table name; names with no such prefix go to misc (4).
/// </summary>
public enum LoadingTextCategory
{
    common,
    anthology,
    avatars,
    cards,
    misc
}
