/*
 * Drives a single app-package download through one shared instance. Begin cancels any download in
 * progress and starts a new one into the persistent data folder. The progress getters then read
 * the live HttpDownload until OnDownloadEnd asks the SDK to install the file. Before Begin, or
 * after DestroyDown, the getters report zero and IsDone is false.
 */
using Resource;
using Soldevio.SDK;
using UnityEngine;

namespace Tor_Updater
{
    /// <summary>
    /// Downloads the new app package into the cache folder, resuming a partial one.
    /// </summary>
    public class DownApk
    {
        private static DownApk m_instance;

        public static DownApk Instance
        {
            get
            {
                if (m_instance == null) m_instance = new DownApk();
                return m_instance;
            }
        }

        private HttpDownload m_download;
        private string m_filePath;

        public bool IsDone { get { return m_download != null && m_download.isDone; } }

        public void Begin(string url, string fileName)
        {
            // Stops the earlier download's thread before the field is replaced, so it is not left
            // running with no reference to it.
            DestroyDown();
            m_filePath = Application.persistentDataPath + "/" + fileName;
            m_download = new HttpDownload(url, Application.persistentDataPath, fileName);
            m_download.DownLoad();
        }

        public float GetProgress() { return m_download == null ? 0 : m_download.progress; }

        public long GetCurFileSize() { return m_download == null ? 0 : m_download.fileLength; }

        public long GetTotalFileSize() { return m_download == null ? 0 : m_download.totalLength; }

        /// <summary>
        /// Hands the finished package to the platform to install.
        /// </summary>
        public void OnDownloadEnd()
        {
            // Uses the path from the last Begin, which stays set even after DestroyDown.
            JhSDKInterface.Instance.SDKCall("installApk", m_filePath);
        }

        public void DestroyDown()
        {
            if (m_download != null)
            {
                m_download.DestroyThread();
                m_download = null;
            }
        }
    }
}
