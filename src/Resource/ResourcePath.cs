/*
 * Builds every path and URL the updater uses from three roots: the read-only StreamingAssets
 * folder, the writable persistentDataPath cache, and a CDN folder set at runtime. Each root has a
 * plain file-path form and a www form with a URL scheme. The server URL and the app-download URL
 * each come in a normal and a pre-server variant. The choice between them is made on every read
 * from UpdateParmsData.isPreServer. SetCdnPath and SetLoadAppUrl must run before serverPath or
 * GetLoadAppUrl return anything but empty strings.
 */
namespace Resource
{
    /// <summary>
    /// 资源路径
    /// </summary>
    public class ResourcePath
    {
        //后缀名//
        public const string assetBundleSuffix = "";
        public const string lzmaSuffix = ".7z";

        //CND路径//
        private static string resUrlNormal = string.Empty;
        /// <summary>
        /// Filled only by SetCdnPath. Until then serverPath is empty, and GetServerFilePath yields
        /// a relative string with no host.
        /// </summary>
        private static string resUrlPre = string.Empty;

        /// <summary>
        /// Set by SetLoadAppUrl and chosen between in GetLoadAppUrl. The value is stored as given,
        /// with no scheme or platform folder added.
        /// </summary>
        private static string loadAppUrlNormal = string.Empty;
        private static string loadAppUrlPre = string.Empty;

        public ResourcePath()
        { }

        public static void SetCdnPath(string rootNormal, string rootPre)
        {
            // An empty or null pre-server root falls back to the normal root, so switching
            // isPreServer on still reaches a valid host.
            if (string.IsNullOrEmpty(rootPre))
            {
                rootPre = rootNormal;
            }
            UnityEngine.Debug.Log(string.Format("Set cnd root:{0} preRoot:{1}", rootNormal, rootPre));
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                resUrlNormal = string.Format("http://{0}/Android/", rootNormal);
                resUrlPre = string.Format("http://{0}/Android/", rootPre);
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                if (UpdateParmsData.networkType == NetworkType.LAN)
                {
                    resUrlNormal = string.Format("http://{0}/IOS/", rootNormal);
                    resUrlPre = string.Format("http://{0}/IOS/", rootPre);
                }
                else
                {
                    resUrlNormal = string.Format("http://{0}/IOS/", rootNormal);
                    resUrlPre = string.Format("http://{0}/IOS/", rootPre);
                }
            }
        }

        public static void SetLoadAppUrl(string urlNormal, string urlPre)
        {
            loadAppUrlNormal = urlNormal; 
            loadAppUrlPre = urlPre;
        }

        public static string GetLoadAppUrl()
        {
            // isPreServer is read from PlayerPrefs on each call, so a changed preference takes
            // effect on the next call without restarting.
            return UpdateParmsData.isPreServer ? loadAppUrlPre : loadAppUrlNormal;
        }
        //文件名//
        public static string strManifestFile
        {
            // Returns "Android" on every platform, regardless of the platform checks used by the
            // other properties.
            get
            {
                return "Android";
            }
        }

        //Streaming资源路径
        public static string streamingFilePath
        {
            get
            {
                // Any platform other than Android and iPhone, including the editor, falls through
                // to the Android folder.
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                {
                    return UnityEngine.Application.streamingAssetsPath + "/Android/";
                }
                else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
                {
                    return UnityEngine.Application.streamingAssetsPath + "/IOS/";
                }
                return UnityEngine.Application.streamingAssetsPath + "/Android/";
            }
        }
        //Streaming资源路径 使用www访问的路径
        public static string streamingWwwPath
        {
            get
            {
                // On Android Unity's streamingAssetsPath is already a jar URL, so no scheme is
                // added. Elsewhere a file scheme is prefixed so www-style loaders can read the
                // folder.
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                {
                    return UnityEngine.Application.streamingAssetsPath + "/Android/";
                }
                else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
                {
                    return "file://" + UnityEngine.Application.streamingAssetsPath + "/IOS/";
                }
                return "file:///" + UnityEngine.Application.streamingAssetsPath + "/Android/";
            }
        }

        //Cache资源路径
        public static string localFilePath
        {
            get
            {
                return UnityEngine.Application.persistentDataPath + "/";
            }
        }

        //Cache资源路径 使用www访问的路径
        public static string localWwwPath
        {
            get
            {
                return "file://" + UnityEngine.Application.persistentDataPath + "/";
            }
        }

        //服务器资料更新文件路径
        public static string serverPath
        {
            get
            {
                // Resolved on every read, so the same relative path maps to the pre-server or the
                // normal CDN depending on the current preference.
                return UpdateParmsData.isPreServer ? resUrlPre : resUrlNormal;
            }
        }

        public static string GetLuaFilePath(string fileName)
        {
            // Keeps the text after the last dot if there is one, otherwise the text after the last
            // slash. For example, "ui.main" becomes "main", and "ui/main" becomes "main".
            int index = fileName.LastIndexOf(".");
            if (index != -1)
            {
                fileName = fileName.Substring(index + 1);
            }
            else
            {
                index = fileName.LastIndexOf("/");
                if (index != -1) fileName = fileName.Substring(index + 1);
            }

            return string.Format("{0}/luabytes/{1}", localFilePath, fileName);
        }

        /// <summary>
        /// 生成一个Stream资源路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetStreamFilePath(string path)
        {
            // assetBundleSuffix is empty, so the result is the streaming folder followed by the
            // path exactly as given.
            return string.Format("{0}{1}{2}", streamingFilePath, path, assetBundleSuffix);
        }

        /// <summary>
        /// 生成一个StreamWww资源路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetStreamWwwPath(string path)
        {
            return string.Format("{0}{1}{2}", streamingWwwPath, path, assetBundleSuffix);
        }

        /// <summary>
        /// 生成一个Cache文件路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetDecompressFilePath(string path)
        {
            return string.Format("{0}{1}{2}", localFilePath, path, assetBundleSuffix);
        }

        /// <summary>
        /// 生成一个Cache文件路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetDecompressWwwPath(string path)
        {
            return string.Format("{0}{1}{2}", localWwwPath, path, assetBundleSuffix);
        }

        /// <summary>
        /// 生成一个服务器路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetServerFilePath(string path)
        {
            // Whole seconds since the Unix epoch in UTC. Used as the query string, it changes the
            // URL every second, so HTTP caches treat each request as new.
            string sTimer =
System.Convert.ToInt64((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0))
                .TotalSeconds).ToString();
            return GetServerFilePath(path, sTimer);
        }

        public static string GetServerFilePath(string path, string strCrc)
        {
            string strPath = string.Format("{0}{1}{2}?{3}", serverPath, path, assetBundleSuffix, strCrc);
            return strPath;
        }

        /// <summary>
        /// 判断本地文件是否存在
        /// </summary>
        /// <param name="strFile"></param>
        /// <returns></returns>
        public static bool ExitsLocalFile(string strFile)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(GetDecompressFilePath(strFile));
            // A zero-length file counts as missing, so a partly written or empty download is
            // treated as absent.
            return file.Exists ? 0 < file.Length : false;
        }
    }
}
