/// <summary>
/// How a story choice is paid for: free, a single premium purchase, or part of a bulk purchase.
/// </summary>
public enum ProductTier
{
	free,
	premium,
	bulk
}
