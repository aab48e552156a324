/*
 * Other names the callers use for ProductInfo's localized name, price label and rouble check.
 */

public partial class ProductInfo
{
    public string ChooseLocalizedText02() { return ChooseLocalizedText01(); }
    public string ChooseLocalizedText04() { return ChooseLocalizedText01(); }
    public string ChooseLocalizedText05() { return ChooseLocalizedText01(); }
    public string ChooseLocalizedText06() { return ChooseLocalizedText01(); }
    public string ChooseLocalizedText07() { return ChooseLocalizedText01(); }
    public string ChooseLocalizedText09() { return ChooseLocalizedText01(); }
    public string ChooseLocalizedText10() { return ChooseLocalizedText01(); }
    public string LocalizedTextOrDefault() { return ChooseLocalizedText01(); }

    public string BuildCommaLabel() { return FormatPriceLabel(); }
    public string BuildFriendLabel() { return FormatPriceLabel(); }
    public string BuildProfileLabel() { return FormatPriceLabel(); }
    public string BuildUnloadedLabel() { return FormatPriceLabel(); }
    public string BuildWwwLabel() { return FormatPriceLabel(); }

    public bool IsPriceInRangeRu() { return CanShowCoverCard(); }
}
