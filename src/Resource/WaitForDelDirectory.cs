/*
 * Deletes directory contents through UpdateUtils.DeleteAllFile on a background thread so a
 * coroutine can yield until it finishes. Any exception is stored as text in error instead of being
 * thrown.
 */
using UnityEngine;
using System.Threading;

namespace Resource
{
    /// <summary>
    /// 删除文件夹
    /// </summary>
    public class WaitForDelDirectory : CustomYieldInstruction
    {
        /// <summary>
        /// 异常提示
        /// </summary>
        public string error;
        /// <summary>
        /// Boolean值:文件是否删除完成
        /// </summary>
        private bool notComplete = true;

        public WaitForDelDirectory(string path)
        {
            Thread mThread = new Thread(
                delegate (object obj)
                {
                    try
                    {
                        UpdateUtils.DeleteAllFile(path, false);
                    }
                    catch (System.Exception ex)
                    {
                        error = ex.ToString();
                    }

                    // Set after the try/catch so the wait also ends when deletion fails.
                    notComplete = false;
                }
            );
            mThread.Start(this);
        }
        /// <summary>
        /// 是否继续等待
        /// </summary>
        public override bool keepWaiting
        {
            get { return notComplete; }
        }
    }
}
