// Stand-in for DebuggingEssentials' Helper (runtime console asset): only GetConsoleLogPath.
namespace DebuggingEssentials
{
    public static class Helper
    {
        /// <summary>The log file the engine writes every message to (beside standard output).</summary>
        public static string GetConsoleLogPath() => UnityEngine.Debug.LogFilePath;
    }
}
