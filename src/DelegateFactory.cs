/// <summary>
/// Makes the delegate types the wraps take from Lua functions.
/// </summary>
public static class DelegateFactory
{
    public static void Init()
    {
        // TODO(issue 3)
    }
}
