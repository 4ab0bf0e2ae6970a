/*
 * Computes the MD5 of a byte array on a new thread so a coroutine can yield until it is done.
 * Either md5 or error is filled in before the wait ends.
 */
using UnityEngine;
using System.Threading;

namespace Resource
{
    /// <summary>
    /// 计算md5
    /// </summary>
    public class WaitForComputeMD5 : CustomYieldInstruction
    {
        /// <summary>
        /// 异常提示
        /// </summary>
        public string error;
        /// <summary>
        /// md5值
        /// </summary>
        public string md5 = null;
        /// <summary>
        /// 是否完成
        /// </summary>
        private bool notComplete = true;

        public WaitForComputeMD5(byte[] data)
        {
            try
            {
                Thread mThread = new Thread(
                    delegate (object obj)
                    {
                        try
                        {
                            md5 = UpdateUtils.GetMD5(data);
                        }
                        catch (System.Exception ex)
                        {
                            error = ex.ToString();
                        }

                        // Cleared only after md5 or error is set, so a caller resuming from the
                        // yield reads the final result.
                        notComplete = false;
                    }
                );
                mThread.Start(this);
            }
            catch (System.Exception ex)
            {
                // When starting the thread throws, only error is set and notComplete is left true.
                error = ex.ToString();
            }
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
