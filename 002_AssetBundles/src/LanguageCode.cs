/// <summary>
/// Each of the sixteen codes 0 to 15 has an e1 twin sixteen higher, for example ru (1) with
/// e1ru (17); count is 32.
/// </summary>
public enum LanguageCode
{
    en,
    ru,
    fr,
    es,
    pt,
    cs,
    it,
    pl,
    tr,
    jp,
    io,
    nl,
    ro,
    cz,
    de,
    ct,
    e1en,
    e1ru,
    e1fr,
    e1es,
    e1pt,
    e1cs,
    e1it,
    e1pl,
    e1tr,
    e1jp,
    e1io,
    e1nl,
    e1ro,
    e1cz,
    e1de,
    e1ct,
    count,
    /// <summary>
    /// No language given. Further names of this value that callers use follow (en has none: its
    /// name is the text tables' field name, read with ToString).
    /// </summary>
    NONE = -1,
    Unknown = NONE,
    dusty = NONE
}
