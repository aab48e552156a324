public partial class TextFormatter
{
    public static string ExpandAssetBundleAliases(string name)
    {
        // Lowercasing first lets codes match in any case, and it makes the result always
        // lowercase. Null input throws here, and an empty string comes back empty.
        name = name.ToLower();
        // Each Replace runs over the whole string built so far, so every step sees the output of
        // the steps before it. This is why the longer "absk…" codes come before the plain "abs"
        // step, which would otherwise take their first three letters.
        name = name.Replace("abskv", "assetbundlesketchview");
        name = name.Replace("abskd", "assetbundlesketchesdata");
        name = name.Replace("abskt", "assetbundlesketchthumbnail");
        name = name.Replace("abska", "assetbundlesketchactors");
        name = name.Replace("abcp", "assetbundlecommonpack");
        name = name.Replace("abnap", "assetbundlenpcanimationpack");
        name = name.Replace("abiap", "assetbundleitemanimationpack");
        name = name.Replace("abs", "assetbundlestory");
        name = name.Replace("abap", "assetbundleavatarpack");
        name = name.Replace("abkap", "assetbundlekeepalivepack");
        name = name.Replace("abip", "assetbundleiconspack");
        name = name.Replace("abpp", "assetbundleprofilepack");
        name = name.Replace("abhp", "assetbundleheaderspack");
        name = name.Replace("abaep", "assetbundleavatarextensionpack");
        name = name.Replace("abtp", "assetbundletextpack");
        name = name.Replace("abpv", "assetbundlepurchasingview");
        name = name.Replace("abcv", "assetbundlecutsceneview");
        name = name.Replace("aby", "assetbundleanthology");
        name = name.Replace("abld2", "assetbundlelobbydata2");
        name = name.Replace("abld", "assetbundlelobbydata");
        // abpdl must run before abpd. If abpd ran first, "abpdl" would turn into
        // "assetbundleprofiledatal" instead of "assetbundleprofiledatalocalized".
        name = name.Replace("abpdl", "assetbundleprofiledatalocalized");
        name = name.Replace("abpd7", "assetbundleprofiledata7");
        name = name.Replace("abpd6", "assetbundleprofiledata6");
        name = name.Replace("abpd5", "assetbundleprofiledata5");
        name = name.Replace("abpd4", "assetbundleprofiledata4");
        name = name.Replace("abpd3", "assetbundleprofiledata3");
        name = name.Replace("abpd2", "assetbundleprofiledata2");
        name = name.Replace("abpd", "assetbundleprofiledata");
        name = name.Replace("ablec", "assetbundleliveeventcontent");
        name = name.Replace("abcc", "assetbundlecollectablecard");
        name = name.Replace("abloc", "assetbundleliveoffercontent");
        name = name.Replace("ablpt", "assetbundleliveprofiletheme");
        name = name.Replace("abcf", "assetbundlecustomfader");
        name = name.Replace("abce", "assetbundlecustomeffects");
        name = name.Replace("abfc", "assetbundleframecontainer");
        name = name.Replace("abpft", "assetbundlepublicprofiletheme");
        // From here on the codes are short word fragments, and each is replaced wherever it occurs
        // in the string. That includes text that earlier steps produced, not only whole tokens.
        name = name.Replace("asp", "assetpack");
        name = name.Replace("hdr", "header");
        name = name.Replace("rwd", "reward");
        name = name.Replace("avt", "avatar");
        name = name.Replace("lng", "lounge");
        name = name.Replace("prw", "preview");
        name = name.Replace("sph", "splash");
        name = name.Replace("vrt", "variant");
        // For example, "ABPD2_low" becomes "abpd2_low". The abpd2 step then turns it into
        // "assetbundleprofiledata2_low", and this step makes it
        // "assetbundleprofiledata2_lowendversion".
        name = name.Replace("low", "lowendversion");
        name = name.Replace("mini", "miniversion");
        
        return name;
    }
}
