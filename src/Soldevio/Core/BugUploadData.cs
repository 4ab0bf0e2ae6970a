/*
 * Holds one captured log entry: its message, stack trace and Unity log type, exactly as passed in.
 */
using UnityEngine;

namespace Soldevio.Core
{
    public class BugUploadData
    {
        public string strLog;
        public string strTrace;
        public LogType typeLog;

        public BugUploadData(string _strLog, string _strTrace, LogType _typeLog)
        {
            strLog = _strLog;
            strTrace = _strTrace;
            typeLog = _typeLog;
        }
    }
}
