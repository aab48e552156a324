/*
 * One search concept row of the stories search balance: its key, category and kind, whether it
 * is exempt from censoring ("nc"), and its nine language fields.
 */
public class Concept
{
	public string Id;
	public string Category;
	public string Kind;
	public bool IsDefault;
	public string[] Tags;
}
