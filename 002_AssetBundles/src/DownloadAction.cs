/// <summary>
/// Two download actions; finishDownloadAndProceed is 0 and therefore the default.
/// </summary>
public enum DownloadAction
{
    finishDownloadAndProceed,
    startDownloadAndProceed
};
