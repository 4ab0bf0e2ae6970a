/*
 * Builds, on a background thread, the list of server files to download and their total size, and
 * fills dicCurVes with the local entries that are already current. When the version strings match,
 * every local entry is copied and nothing is queued. Otherwise each server entry is compared with
 * the local entry of the same key by MD5. Callers read downList, size and dicCurVes only after the
 * wait ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Resource
{
    /// <summary>
    /// 获取下载列表
    /// </summary>
    public class WaitForGetDownList : CustomYieldInstruction
    {
        /// <summary>
        /// 异常提示
        /// </summary>
        public string error;
        /// <summary>
        /// 是否完成
        /// </summary>
        private bool notComplete = true;
        /// <summary>
        /// 下载文件列表
        /// </summary>
        private List<UpdateFileInfo> m_downList = new List<UpdateFileInfo>();
        /// <summary>
        /// Sum of size over every queued file, in whatever unit UpdateFileInfo.size uses.
        /// </summary>
        private long m_size;

        /// <summary>
        /// 获取下载列表
        /// </summary>
        /// <param name="strLocalVersion">客户端版本</param>
        /// <param name="strServerVersion">服务器端版本</param>
        /// <param name="dicLocal">客户端资源信息</param>
        /// <param name="dicServer">服务器端资源信息</param>
        /// <param name="dicCurVes">当前版本资源信息</param>
        public WaitForGetDownList(string strLocalVersion, string strServerVersion, Dictionary<string, UpdateFileInfo> dicLocal, Dictionary<string, UpdateFileInfo> dicServer, Dictionary<string, UpdateFileInfo> dicCurVes)
        {
            Thread mThread = new Thread(
               delegate (object obj)
               {
                   try
                   {
                       // Cleared first so entries from an earlier comparison do not remain.
                       dicCurVes.Clear();
                        
                       // A plain string comparison, so any difference triggers the per-file check,
                       // not only a newer server version.
                       if (strLocalVersion != strServerVersion)
                       {
                           UpdateFileInfo serverInfo = null;
                           UpdateFileInfo clientInfo = null;
                           //比较KEY

                           foreach (KeyValuePair<string, UpdateFileInfo> kv in dicServer)
                           {
                               serverInfo = kv.Value;
                               if (dicLocal.ContainsKey(kv.Key))
                               {
                                   // A queued file contributes the server's info, and dicCurVes
                                   // gets the client's info only when the MD5 values match.
                                   // Changed files are therefore absent from dicCurVes until they
                                   // are downloaded.
                                   clientInfo = dicLocal[kv.Key];
                                   //这样还可以处理本地文件丢失的情况
                                   if (clientInfo.md5 != serverInfo.md5)
                                   {
                                       //需要更新(里面会进行判断)
                                       m_downList.Add(serverInfo);
                                       m_size += serverInfo.size;
                                   }
                                   else//跟服务器一致 则添加到更新数据表中
                                   {
                                       // Only keys present on the server are visited, so files
                                       // that exist only locally are not carried into dicCurVes.
                                       dicCurVes.Add(kv.Key, clientInfo);
                                   }
                               }
                               else
                               {
                                   //极有可能为新添加的资源文件(Resources下面的lua也会出现这个问题)
                                   //已经下载的也不更新 
                                   if ( (serverInfo.location & (int)FileFrom.Bulitin) == 0)
                                   {
                                       m_downList.Add(serverInfo);
                                       m_size += serverInfo.size;
                                   }
                               }
                           }
                       }
                       else
                       {
                           //相等直接使用本地数据
                           foreach (KeyValuePair<string, UpdateFileInfo> kv in dicLocal)
                           {
                               // Same version: local data is reused as it is, the download list
                               // stays empty and size stays 0.
                               dicCurVes.Add(kv.Key, kv.Value);
                           }

                       }
                   }
                   catch (System.Exception)
                   {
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
        /// <summary>
        /// 下载大小
        /// </summary>
        public long size
        {
            get
            {
                return m_size;
            }
        }
        /// <summary>
        /// 下载文件列表
        /// </summary>
        public List<UpdateFileInfo> downList
        {
            get
            {
                return m_downList;
            }
        }
    }
}
