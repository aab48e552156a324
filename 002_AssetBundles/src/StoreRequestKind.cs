/// <summary>
/// Why the store is being asked: a check made on its own, a purchase the user asked for, or a
/// restore of earlier purchases.
/// </summary>
public enum StoreRequestKind
{
    AutomatedCheck,
    PurchaseIntent,
    RestorePurchases
}
