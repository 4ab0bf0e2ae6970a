namespace Soldevio.Core
{
    /// <summary>
    /// A login record, listed by BugUploadProxy.
    /// </summary>
    public class LoginData
    {
    }
}
