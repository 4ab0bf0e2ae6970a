// Plain stand-ins: the skeleton-animation renderer (Spine.Unity.SkeletonRenderer) and the crash-report
// SDK (BuglyAgent, LogSeverity), which only take the game's settings here.
namespace Spine.Unity
{
    public class SkeletonRenderer : UnityEngine.MonoBehaviour
    {
    }
}

public enum LogSeverity
{
    Log,
    LogDebug,
    LogInfo,
    LogWarning,
    LogAssert,
    LogError,
    LogException,
}

public static class BuglyAgent
{
    public static void ConfigDebugMode(bool enable)
    {
    }

    public static void ConfigAutoReportLogLevel(LogSeverity level)
    {
    }

    public static void ConfigAutoQuitApplication(bool autoQuit)
    {
    }

    public static void InitWithAppId(string appId)
    {
    }

    public static void EnableExceptionHandler()
    {
    }
}
