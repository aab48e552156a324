/*
 * Other names the callers use for the shared EntryRanking and its product lookup.
 */

public partial class EntryRanking
{
    public static EntryRanking SharedInstanceAlpha() { return Instance; }
    public static EntryRanking SharedInstanceBeta() { return Instance; }
    public static EntryRanking SharedInstanceChi() { return Instance; }
    public static EntryRanking SharedInstanceDelta() { return Instance; }
    public static EntryRanking SharedInstanceEpsilon() { return Instance; }
    public static EntryRanking SharedInstanceGamma() { return Instance; }
    public static EntryRanking SharedInstanceIota() { return Instance; }
    public static EntryRanking SharedInstanceLambda() { return Instance; }
    public static EntryRanking SharedInstanceMu() { return Instance; }
    public static EntryRanking SharedInstanceNu() { return Instance; }
    public static EntryRanking SharedInstanceOmega() { return Instance; }
    public static EntryRanking SharedInstancePrime() { return Instance; }
    public static EntryRanking SharedInstanceXi() { return Instance; }
    public static EntryRanking SharedInstanceZeta() { return Instance; }

    public ProductInfo FindEntryByNameBeta(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameDelta(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameEpsilon(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameIota(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameKappa(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameLambda(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameNu(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameOmega(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameOmicron(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNamePi(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameSigma(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameTau(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameTheta(string productId) { return FindEntryByNameAlpha(productId); }
    public ProductInfo FindEntryByNameXi(string productId) { return FindEntryByNameAlpha(productId); }
}
