/*
 * What the game asks of a purchase manager (Unity IAP, Steam or Xiaomi), plus the order helpers
 * they share: the product an order is for (the first item of its cart) and a one-line description
 * of a product for logs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public interface IPurchaseManager
{
    void Initialize();
    bool IsInitialized();
    PurchaseValidationState GetState();
    void StartPurchase(string productId);
    void RestorePurchases();
    void FetchPurchases();
    IEnumerator ValidatePendingPurchases();
    List<PurchaseInfoProvider> GetValidatedPurchases();
    PurchaseFailureReason GetPurchaseFailedReason();
    LocalizedTextResolver GetProductData(string productId);

    /// <summary>
    /// The product of the order's first cart item, or null when the order or its cart is empty.
    /// </summary>
    static Product GetProductFromOrder(Order order)
    {
        if (null == order || null == order.CartOrdered)
        {
            return null;
        }
        IReadOnlyList<CartItem> items = order.CartOrdered.Items();
        if (null == items || items.Count == 0)
        {
            return null;
        }
        return items[0].Product;
    }

    static Product FindProduct(Order order)
    {
        return GetProductFromOrder(order);
    }

    static string GetProductInfo(Product product)
    {
        if (null == product)
        {
            return "null";
        }
        return product.definition.id + " (" + product.definition.storeSpecificId + ", " + product.definition.type + ")";
    }
}
