namespace Soldevio.Core
{
    /// <summary>
    /// Registered as "SDK": the bridge to the platform SDK.
    /// </summary>
    public class SDKProxy : BasicProxy
    {
        public SDKProxy() : base("SDK")
        {
        }
    }
}
