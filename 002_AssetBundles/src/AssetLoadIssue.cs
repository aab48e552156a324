public enum AssetLoadIssue
{
    @set,
    videoLayer,
    environmentMissing,
    notResolvable,
    disabled
};
