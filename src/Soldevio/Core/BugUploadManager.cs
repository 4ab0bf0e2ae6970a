using System;
using System.Collections.Generic;
using LitJson;
using Resource;
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// Sends the client's errors to the error server: while uploading is on, each error and
    /// exception the log reports is posted once, as a JSON report, to the client-error address the
    /// build's settings call for.
    /// </summary>
    public class BugUploadManager : Singleton<BugUploadManager>
    {
        private bool m_isUpload = false;
        // Messages already sent; a failed post logs an error itself, which is then not sent again.
        private HashSet<string> m_sent = new HashSet<string>();

        public void SetUpload(bool isUpload)
        {
            if (m_isUpload == isUpload)
            {
                return;
            }
            m_isUpload = isUpload;
            if (isUpload)
            {
                Application.logMessageReceived += OnLogMessage;
            }
            else
            {
                Application.logMessageReceived -= OnLogMessage;
            }
        }

        /// <summary>
        /// Debug builds report to the test server, the others to the LAN or the outside server.
        /// </summary>
        private static string uploadUrl
        {
            get
            {
                if (UpdateParmsData.versionType == VersionType.Debug)
                {
                    return BugUploadConfig.ClientErrorUploadURLTEST;
                }
                return UpdateParmsData.networkType == NetworkType.LAN ? BugUploadConfig.ClientErrorUploadURL : BugUploadConfig.ClientErrorOutURL;
            }
        }

        private void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            if ((type == LogType.Error || type == LogType.Exception) && m_sent.Add(condition))
            {
                Upload(new BugUploadData(condition, stackTrace, type));
            }
        }

        private void Upload(BugUploadData data)
        {
            JsonData entry = new JsonData();
            entry[ClientErrorDef.strMessage] = data.strLog;
            entry[ClientErrorDef.strStack] = data.strTrace;
            entry[ClientErrorDef.strTime] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            JsonData report = new JsonData();
            report[ClientErrorDef.listFaceError] = new JsonData();
            report[ClientErrorDef.listFaceError].SetJsonType(JsonType.Array);
            report[ClientErrorDef.listFaceError].Add(entry);
            report[ClientErrorDef.listFaceWarning] = new JsonData();
            report[ClientErrorDef.listFaceWarning].SetJsonType(JsonType.Array);
            report[ClientErrorDef.listFaceLog] = new JsonData();
            report[ClientErrorDef.listFaceLog].SetJsonType(JsonType.Array);
            report[PlayerNxDataDef.intRoleId] = 0;
            report[PlayerNxDataDef.strRoleName] = string.Empty;
            report[PlayerNxDataDef.strPlatform] = Application.platform.ToString();
            report[PlayerNxDataDef.intServerId] = 0;
            HttpMgr.Post(uploadUrl, report.ToJson(), null);
        }
    }
}
