namespace Torritix.FeatureEnhancementPack.BatteryInformation
{
    /// <summary>
    /// How App.ProcessError reports an error: Error alerts on request, the fatal types always alert and shut down.
    /// </summary>
    public enum AppErrorType
    {
        Error,
        FatalError,
        StartupFatalError
    }
}
