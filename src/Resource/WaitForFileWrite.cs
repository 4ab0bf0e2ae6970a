/*
 * Writes text or bytes to a file on a background thread, creating the parent directory and
 * replacing any existing file, and lets a coroutine yield until done. Exceptions are stored in
 * error instead of thrown, and notComplete is cleared on success and failure alike. Only the byte
 * overload also logs the error.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Threading;

namespace Resource
{
    /// <summary>
    /// 写入文件
    /// </summary>
    public class WaitForFileWrite : CustomYieldInstruction
    {
        /// <summary>
        /// 异常提示
        /// </summary>
        public string error;
        /// <summary>
        /// 是否完成
        /// </summary>
        private bool notComplete = true;

        public WaitForFileWrite(string path, string strContent)
        {
            Thread mThread = new Thread(
                delegate (object obj)
                {
                    try
                    {
                        // Text is encoded as UTF-8 without a byte-order mark.
                        byte[] buffer = Encoding.UTF8.GetBytes(strContent);
                        // The parent directory is cut at the last '/', so paths must use forward
                        // slashes. A path with no '/' makes Substring throw, which ends up in
                        // error.
                        string strDir = path.Substring(0, path.LastIndexOf("/"));
                        DirectoryInfo dirInfo = new DirectoryInfo(strDir);
                        if (!dirInfo.Exists)
                        {
                            dirInfo.Create();
                        }

                        // Any existing file is removed first, and FileMode.Create then makes a new
                        // one.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }

                        using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                        {
                            fileStream.Write(buffer, 0, buffer.Length);
                            fileStream.Flush();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        error = ex.ToString();
                    }

                    notComplete = false;
                }
            );
            mThread.Start(this);
        }

        public WaitForFileWrite(string path, byte[] data, int count=-1)
        {            
            Thread mThread = new Thread(
                delegate (object obj)
                {
                    try
                    {                         
                        string strDir = path.Substring(0, path.LastIndexOf("/"));
                        DirectoryInfo dirInfo = new DirectoryInfo(strDir);
                        if (!dirInfo.Exists)
                        {
                            dirInfo.Create();
                        }

                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }

                        // -1 means the whole array. Otherwise only the first count bytes are
                        // written; for example, count 100 on a 4096-byte buffer writes 100 bytes.
                        if(count==-1)
                        {
                            count = data.Length;
                        }

                        using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                        {
                            fileStream.Write(data, 0, count);
                            fileStream.Flush();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        error = ex.ToString();
                        Debug.LogError("Write File error:::" + path+"  msg:"+error);
                    }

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
