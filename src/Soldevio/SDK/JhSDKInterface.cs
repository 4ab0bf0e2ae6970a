using UnityEngine;

namespace Soldevio.SDK
{
    /// <summary>
    /// The platform SDK's calls, chosen by platform on first access and cached until Reset.
    /// </summary>
    public abstract class JhSDKInterface
    {
        private static JhSDKInterface _instance;

        public static JhSDKInterface Instance
        {
            get
            {
                if (_instance == null)
                {
                    switch (Application.platform)
                    {
                        case RuntimePlatform.Android:
                            _instance = new JhSDKInterfaceAndroid();
                            break;
                        default:
                            _instance = new JhSDKInterfacePc();
                            break;
                    }
                }
                return _instance;
            }
        }

        public static void Reset()
        {
            _instance = null;
        }

        public abstract void SDKCall(string method, string param = null);

        public abstract string SDKCallWithReturn(string method, string param = null);

        /// <summary>
        /// Whether the device has at least the given number of bytes free.
        /// </summary>
        public abstract bool IsEnoughFreeDisk(long bytes);
    }

    /// <summary>
    /// TODO(issue 5): the device calls.
    /// </summary>
    internal class JhSDKInterfaceAndroid : JhSDKInterface
    {
        public override void SDKCall(string method, string param = null) { }
        public override string SDKCallWithReturn(string method, string param = null) { return string.Empty; }
        public override bool IsEnoughFreeDisk(long bytes) { return true; }
    }

    /// <summary>
    /// TODO(issue 5): free disk space of this machine.
    /// </summary>
    internal class JhSDKInterfacePc : JhSDKInterface
    {
        public override void SDKCall(string method, string param = null) { }
        public override string SDKCallWithReturn(string method, string param = null) { return string.Empty; }
        public override bool IsEnoughFreeDisk(long bytes) { return true; }
    }
}
