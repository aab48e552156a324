/*
 * Other names the callers use for OfferRecord's values: the success event, the pass type a pass
 * offer sells (its asset index), the sku code and the larger discount.
 */

public partial class OfferRecord
{
    public string EventName { get { return OnSuccessEvent; } }

    public PassProductType PassId { get { return (PassProductType)AssetIndex; } }

    public PassProductType ProductId { get { return (PassProductType)AssetIndex; } }

    public int ParseIapSkuCode2() { return ParseIapSkuCode(); }

    public int MaxDiscount9() { return MaxDiscount(); }
}
