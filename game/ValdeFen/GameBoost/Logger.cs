namespace ValdeFen.GameBoost
{
    /// <summary>
    /// Where the plugin writes its log lines; LoggerCSharp and LoggerUnity implement it.
    /// </summary>
    public interface Logger
    {
        void Log(string Message);
        void LogWarning(string Message);
        void LogError(string Message);
    }
}
