namespace Tor_Updater
{
    /// <summary>
    /// Downloads the new app package.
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

        // TODO(issue 5): every member below, over HttpDownload.
        public bool IsDone { get { return false; } }
        public void Begin(string url, string fileName) { }
        public float GetProgress() { return 0; }
        public long GetCurFileSize() { return 0; }
        public long GetTotalFileSize() { return 0; }
        public void OnDownloadEnd() { }
        public void DestroyDown() { }
    }
}
