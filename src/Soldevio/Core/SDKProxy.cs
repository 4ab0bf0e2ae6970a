using Soldevio.SDK;

namespace Soldevio.Core
{
    /// <summary>
    /// Registered as "SDK": the bridge to the platform SDK. Registering creates the callback object
    /// the native side sends to and the platform's interface; removing lets go of them.
    /// </summary>
    public class SDKProxy : BasicProxy
    {
        private JhSDKCallback _sdkCallback;
        private JhSDKInterface _sdkInterface;

        public SDKProxy() : base("SDK")
        {
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            _sdkCallback = JhSDKCallback.Instance;
            _sdkInterface = JhSDKInterface.Instance;
        }

        protected override void OnUnRegister()
        {
            base.OnUnRegister();
            _sdkCallback = null;
            _sdkInterface = null;
            JhSDKInterface.Reset();
        }
    }
}
