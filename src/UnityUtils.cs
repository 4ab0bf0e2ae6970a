/// <summary>
/// Process-wide flags of the engine side.
/// </summary>
public static class UnityUtils
{
    /// <summary>
    /// Set when the application quits; resources are no longer unloaded from then on.
    /// </summary>
    public static bool bQuitApp = false;
}
