/*
 * Downloads a queue of files with up to intMultiCount coroutines running at once on a host
 * MonoBehaviour, and acts as a yield instruction that keeps waiting until the last download
 * finishes. The constructor takes the first batch off the front of the caller's list. Each Load
 * coroutine then fetches one file, checks its MD5 off the main thread, decompresses it if needed
 * and writes it out. It records the file in m_dataCacheFile and listDone, or in listFail, and then
 * takes the next file from the same list. The cached asset list is rewritten to disk after roughly
 * each 2 MB of successful downloads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Resource
{
    /// <summary>
    /// 下载辅助工具
    /// </summary>
    public class DownResHelper : CustomYieldInstruction
    {
        /// <summary>
        /// 进度回调
        /// </summary>
        /// <param name="intNum">本次完成数量</param>
        /// <param name="intHasDown">当前已下载</param>
        /// <param name="file"></param>
        public delegate void OnProcess(int intNum, int intHasDown, UpdateFileInfo file);

        /// <summary>
        /// 文件名
        /// </summary>
        protected const string assetListFileName = "assetlist";
        /// <summary>
        /// 同时下载数量
        /// </summary>
        public static int intMultiCount = 8;

        /// <summary>
        /// 是否完成
        /// </summary>
        private bool notComplete = true;

        /// <summary>
        /// 已下载完成数量
        /// </summary>
        private int m_intCurDownCount = 0;
        /// <summary>
        /// 总共需要下载的数量
        /// </summary>
        private int m_intTotalCount = 0;
        /// <summary>
        /// 每2MB=2*1024*1024自动保存一下
        /// </summary>
        private long m_perResAutoSave = 2097152;
        /// <summary>
        /// 资源总长度，用于计算当前资源的总长度，超过一定量时，保存一次配置文档
        /// </summary>
        private long m_lgAutoSaveLength = 0;
        /// <summary>
        /// 进度回调
        /// </summary>
        private OnProcess m_onProcess = null;
        /// <summary>
        /// 下载失败文件
        /// </summary>
        private List<UpdateFileInfo> m_listFail = new List<UpdateFileInfo>();
        /// <summary>
        /// 下载成功文件
        /// </summary>
        private List<UpdateFileInfo> m_listDone = new List<UpdateFileInfo>();

        /// <summary>
        /// Asset list that receives every successful file and is serialized to the assetlist file
        /// during autosave.
        /// </summary>
        private UpdateFileInfoDic m_dataCacheFile = null;
        /// <summary>
        /// Hosts every Load coroutine and also the nested loader coroutine that each Load waits on.
        /// </summary>
        private MonoBehaviour m_monoBehaviour = null;
        /// <summary>
        /// The caller's own list, consumed in place from index 0, so it is empty once every file
        /// has been started.
        /// </summary>
        private List<UpdateFileInfo> m_listDown = null;

        public DownResHelper(MonoBehaviour monoBehavior, UpdateFileInfoDic dataCacheFile, List<UpdateFileInfo> listDown, OnProcess onProcess)
        {
            m_monoBehaviour = monoBehavior;
            m_dataCacheFile = dataCacheFile;
            m_listDown = listDown;
            m_onProcess = onProcess;
            m_intTotalCount = listDown.Count;
            m_intCurDownCount = 0;
            m_lgAutoSaveLength = 0;
            // The total is read before any item is removed. With an empty list the wait starts
            // finished, so yielding on it returns at once.
            notComplete = 0 < m_intTotalCount;

            UpdateFileInfo file;
            // Starts min(intMultiCount, count) coroutines. For example, 20 files with
            // intMultiCount 8 start 8 and leave 12 queued for the running coroutines to pick up.
            for (int i = 0; i < intMultiCount && i < m_intTotalCount; i++)
            {
                file = listDown[0];
                listDown.RemoveAt(0);

                m_monoBehaviour.StartCoroutine(Load(file));
            }

        }

        /// <summary>
        /// 下载成功文件
        /// </summary>
        public List<UpdateFileInfo> listDone
        {
            get
            {
                return m_listDone;
            }
        }
        /// <summary>
        /// 下载失败文件
        /// </summary>
        public List<UpdateFileInfo> listFail
        {
            get
            {
                return m_listFail;
            }
        }

        /// <summary>
        /// 下载文件方法
        /// </summary>
        /// <param name="file">文件信息</param>
        /// <returns></returns>
        public IEnumerator Load(UpdateFileInfo file)
        {
            string downloadFileName = file.name;
            // The server path is built from both name and md5, so the expected checksum is part of
            // what is fetched.
            string downloadFilePath = ResourcePath.GetServerFilePath(file.name, file.md5);
            ABWwwLoader abLoader = new ABWwwLoader(downloadFilePath, true, true);
            yield return m_monoBehaviour.StartCoroutine(abLoader.LoadAsync());

            // A zero byte count is treated as failure state 1 before any checksum work.
            int bytesDownloaded = abLoader.bytesDownloaded;

            byte[] data = abLoader.bytes;
            // The bytes are taken before the loader is unloaded, and only data is used afterwards.
            abLoader.Unload(true);
            // State codes appear only in the failure log: 1 nothing downloaded, 2 MD5 error or
            // mismatch, 3 write failed, 4 name not a relative path.
            int state = 0;
            if (bytesDownloaded == 0)
            {
                file.md5 = "0";
                state = 1;
            }
            else
            {
                //计算md5
                WaitForComputeMD5 md5wait = new WaitForComputeMD5(data);
                yield return md5wait;
                // The manifest file skips the MD5 comparison and is accepted as long as its name
                // passes the relative-path check.
                if ((!string.IsNullOrEmpty(md5wait.error) || md5wait.md5 != file.md5) && file.name != ResourcePath.strManifestFile)
                {
                    file.md5 = "0";
                    state = 2;
                }
                else if (!IsRelativeFileName(downloadFileName))
                {
                    file.md5 = "0";
                    state = 4;
                }
                else
                {
                    // Decompression runs only after the checksum check, so the MD5 is compared
                    // against the bytes as downloaded, not the unpacked ones.
                    if (file.isZip)//解压文件
                    {
                        data = UpdateUtils.DeComPress(data);
                    }

                    if (downloadFileName.Contains("luabytes") && !file.isZip)
                    {
                        Debug.LogError(file.name + "===" + file.location);
                    }

                    //写入file
                    WaitForFileWrite writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(downloadFileName), data);
                    // The write target is built from the name already vetted by
                    // IsRelativeFileName.
                    yield return writeWait;

                    if (!string.IsNullOrEmpty(writeWait.error))
                    {
                        file.md5 = "0";
                        state = 3;
                    }
                }
            }

            //下载完成统计
            m_intCurDownCount++;
            // The counter above is raised for failures too, so m_intCurDownCount still reaches
            // m_intTotalCount when some files fail.
            if (file.isDownSus)
            {

                // Adds the Network flag to the file's location bits and keeps any flags already
                // set.
                file.location |= (int)FileFrom.Network;
                //计算长度，如果自动长度超过标准则保存
                m_lgAutoSaveLength += file.size;

                //修改内存数据
                if (file.isLua)
                {
                    // Lua files and other resources go into separate tables keyed by file name.
                    m_dataCacheFile.dicLuaInfo.Add(file.name, file);
                }
                else
                {
                    m_dataCacheFile.dicResInfo.Add(file.name, file);
                }

                //添加下载成功文件
                m_listDone.Add(file);
            }
            else
            {
                //添加下载失败文件
                m_listFail.Add(file);
                Debug.LogError("down file faild! name:" + file.name + " state:" + state);
            }
            //执行回调
            if (m_onProcess != null)
            {
                // The callback gets 1 for this file and the running completed count, before any
                // autosave below.
                m_onProcess(1, m_intCurDownCount, file);
            }


            // For example, after files of 1.5 MB and 0.8 MB the tally is 2.3 MB, which is at least
            // 2 MB, so the list is saved and the tally reset. No save happens here when this was
            // the final file.
            if (m_lgAutoSaveLength >= m_perResAutoSave && m_intCurDownCount != m_intTotalCount)
            {
                //长度重置为0
                m_lgAutoSaveLength = 0;

                //自动保存资源文件信息
                WaitForFileWrite writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(assetListFileName), UpdateUtils.SerializeToBytes(m_dataCacheFile));
                yield return writeWait;
                if (!string.IsNullOrEmpty(writeWait.error))
                {
                    Debug.LogError("save assetlist File failed! 1");
                }
            }


            //启动下一个任务
            if (0 < m_listDown.Count)
            {
                // Refills the slot this coroutine just freed, which keeps at most intMultiCount
                // downloads in flight.
                file = m_listDown[0];
                m_listDown.RemoveAt(0);
                m_monoBehaviour.StartCoroutine(Load(file));
            }
            else if (m_intCurDownCount == m_intTotalCount)
            {
                // Set by the coroutine that finishes the last download, not while others are still in flight.
                notComplete = false;
            }
        }


        /// <summary>
        /// 文件名是否为资源目录下的相对路径
        /// </summary>
        private static bool IsRelativeFileName(string name)
        {
            // Rejects empty names, names with invalid path characters and rooted paths such as
            // "/a" or "C:\a". It then rejects any ".." segment split on either slash, so
            // "lua/../x" fails while "lua/..x" passes.
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(name))
            {
                return false;
            }
            foreach (string part in name.Split('/', '\\'))
            {
                if (part == "..")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 是否继续等待
        /// </summary>
        public override bool keepWaiting
        {
            // True until the coroutine that finishes the last file clears it.
            get { return notComplete; }
        }
    }
}
