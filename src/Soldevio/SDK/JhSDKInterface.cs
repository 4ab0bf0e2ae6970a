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
    /// Forwards calls to the current Android activity through JNI.
    /// </summary>
    internal class JhSDKInterfaceAndroid : JhSDKInterface
    {
        private AndroidJavaObject _jo;

        public JhSDKInterfaceAndroid()
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                _jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        public override void SDKCall(string method, string param = null)
        {
            try
            {
                if (param == null)
                {
                    _jo.Call(method);
                }
                else
                {
                    _jo.Call(method, param);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("----SDK AndroidCall Exception----: " + e);
            }
        }

        public override string SDKCallWithReturn(string method, string param = null)
        {
            try
            {
                return param == null ? _jo.Call<string>(method) : _jo.Call<string>(method, param);
            }
            catch (System.Exception e)
            {
                Debug.LogError("----SDK AndroidCall Exception----: " + e);
                return string.Empty;
            }
        }

        /// <summary>
        /// The device's free bytes answer it; without an answer the space is taken as enough.
        /// </summary>
        public override bool IsEnoughFreeDisk(long bytes)
        {
            long free;
            return !long.TryParse(SDKCallWithReturn("getFreeDiskSpace"), out free) || free >= bytes;
        }
    }

    /// <summary>
    /// This machine: no SDK (calls do nothing, answers are empty), the cache folder's free disk space.
    /// </summary>
    internal class JhSDKInterfacePc : JhSDKInterface
    {
        public override void SDKCall(string method, string param = null) { }
        public override string SDKCallWithReturn(string method, string param = null) { return string.Empty; }
        public override bool IsEnoughFreeDisk(long bytes)
        {
            return new System.IO.DriveInfo(Application.persistentDataPath).AvailableFreeSpace >= bytes;
        }
    }
}
