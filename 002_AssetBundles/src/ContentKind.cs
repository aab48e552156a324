/// <summary>
/// Marks an entry as content or nonContent; content is 0, so it is the default.
/// </summary>
public enum ContentKind
{
	content,
	nonContent
}
