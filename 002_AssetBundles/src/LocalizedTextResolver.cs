/*
 * What a purchase manager knows about one product: the catalogue entry (Session), the store's
 * product when the store is connected (Product), or, for stores without one, price data cached
 * from the store's SKU list (FallbackSource). The text getters take the store's own text first,
 * then the cached SKU data, then the catalogue.
 */
using UnityEngine.Purchasing;

public class LocalizedTextResolver
{
    public ProductInfo Session;
    public Product Product;
    public LocalizedTextFormatter FallbackSource;

    /// <summary>
    /// The product's title as the store gives it, or an empty string when no store data is held.
    /// </summary>
    public string GetEmptyText()
    {
        if (null != Product && null != Product.metadata)
        {
            return Product.metadata.localizedTitle;
        }
        if (null != FallbackSource)
        {
            return FallbackSource.Description;
        }
        return "";
    }

    /// <summary>
    /// The localized price: the store's price string, the cached SKU price, or the catalogue's
    /// dollar price ("USD 0.99"); empty when none is known.
    /// </summary>
    public string GetSessionOrUsdText()
    {
        if (null != Product && null != Product.metadata && !string.IsNullOrEmpty(Product.metadata.localizedPriceString))
        {
            return Product.metadata.localizedPriceString;
        }
        if (null != FallbackSource)
        {
            return FallbackSource.JoinPrefixedSpaceRaw();
        }
        if (null != Session && !string.IsNullOrEmpty(Session.Suffix))
        {
            return "USD " + Session.Suffix;
        }
        return "";
    }
}
