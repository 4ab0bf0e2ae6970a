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
                    // There is no try/catch here; if the delete throws, notComplete is never
                    // cleared and the waiter blocks forever.
                    UpdateUtils.DeleteAllFile(path, false);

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
