/*
 * Holds the constant tables of client-error report endpoints and of the key names used in error
 * and player records, plus the proxy that switches bug uploading on through BugUploadManager.
 */
using UnityEngine;
using Resource;
using System.Collections.Generic;
using LitJson;

namespace Soldevio.Core
{
    public class BugUploadConfig
    {
        public const string ClientErrorUploadURLTEST = "http://www.bugreport.example/api/game/log_error.php";
        public const string ClientErrorUploadURL = "http://192.168.1.2:1080/user/log_client.php";
        public const string ClientErrorOutURL = "http://203.0.113.10:1080/user/log_client.php";
        /// <summary>
        /// Format string whose two placeholders take a host and a port.
        /// </summary>
        public const string ClientErrorOutAutoURL = "http://{0}:{1}/user/log_client.php";
    }

    public class ClientErrorDef
    {
        public const string listFaceError = "strFaceError";
        public const string listFaceWarning = "strFaceWarning";
        public const string listFaceLog = "strFaceLog";
        public const string strMessage = "strMessage";
        public const string strStack = "strStack";
        public const string strTime = "strTime";
    }

    public class PlayerNxDataDef
    {
        public const string intRoleId = "intRoleId";
        public const string strRoleName = "strRoleName";
        public const string strPlatform = "strPlatform";
        public const string intServerId = "intServerId";
    }
    // 提交bug，传到服务器自己处理
    public class BugUploadProxy : BasicProxy
    {
        public Dictionary<string, List<LoginData>> data = new Dictionary<string, List<LoginData>>();
        /// <summary>
        /// Registered under "ClientError", the name ModulesLoader.DestroyModels passes to remove
        /// it; uploading is enabled in the constructor, so it is switched on as soon as the object
        /// is built, before registration.
        /// </summary>
        public BugUploadProxy():base("ClientError")
        {
            BugUploadManager.Instance.SetUpload(true);
        }
    }
}
