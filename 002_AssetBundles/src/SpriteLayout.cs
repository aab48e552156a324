/*
 * One ranked story search result. Id is the anthology index, Duration the score, Layer the token
 * hits, Order the hits in the interface language, OffsetX the idf-weighted raw score, OffsetY the
 * sort key, and ChildIndices the matched row for each query token (-1 where it missed).
 */
public struct SpriteLayout
{
	public int Id;
	public float Duration;
	public int Layer;
	public int Order;
	public float OffsetX;
	public float OffsetY;
	public int[] ChildIndices;
}
