/// <summary>
/// State of a purchase manager: idle, buying, or validating a receipt, and how the last step ended.
/// </summary>
public enum PurchaseValidationState
{
    Idle,
    PurchaseInProgress,
    PurchaseFailed,
    ValidatePending,
    ValidateInProgress,
    ValidateException,
    ValidateSuccess,
    ValidateFailed
}
