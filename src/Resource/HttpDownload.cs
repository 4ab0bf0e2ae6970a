/*
 * Downloads one URL to savePath/fileName on a background thread, resuming from a ".temp" file left
 * by an earlier attempt. The thread gets the total size with a HEAD request, opens the temp file
 * and requests the remaining byte range. It appends 1 KB blocks, updating fileLength and progress.
 * When the temp file reaches the full size it is renamed to the final name and isDone is set.
 * Callers poll isDone and progress; Pause stops the loop and keeps the partial file for a later
 * DownLoad to resume.
 */
using System.IO;
using System.Net;
using System.Threading;

namespace Resource
{
    class HttpDownload
    {
        /// <summary>
        /// Milliseconds: ReadWriteTimeOut bounds each read from the response stream, and
        /// TimeOutWait bounds getting the response.
        /// </summary>
        const int ReadWriteTimeOut = 2000;
        const int TimeOutWait = 5000;

        public HttpDownload(string url, string savePath, string fileName)
        {
            this.url = url;
            this.savePath = savePath;
            this.fileName = fileName;
        }

        private string savePath = string.Empty;
        private string url = string.Empty;
        private string fileName = string.Empty;
        private Thread thread;
        private HttpWebRequest request;
        private FileStream fs;
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public long totalLength { get; private set; }
        public long fileLength { get; private set; }
        private bool isStop = false;


        public void DownLoad()
        {
            isStop = false;
            isDone = false;
            // An existing final file counts as finished without any network request; its content
            // is not checked.
            if (File.Exists(savePath + "/" + fileName))
            {
                this.progress = 1;
                isDone = true;
                return;
            }
            thread = new Thread(() =>
            {
                try
                {
                    DownFile();
                }
                catch
                {
                    // A failure gets one retry after half a second. OnDispose first releases the
                    // request and file stream of the failed attempt so the temp file can be
                    // reopened. A second failure only releases them and leaves isDone false.
                    if (isDone == false)
                    {
                        Thread.Sleep(500);
                        OnDispose();
                        try
                        {
                            DownFile();
                        }
                        catch
                        {
                            OnDispose();
                        }
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Pause()
        {
            isStop = true;
        }

        public void DestroyThread()
        {
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
        }

        /// <summary>
        /// Returns the Content-Length from a HEAD request, or -1 on any exception.
        /// </summary>
        private long GetLength(string url)
        {
            try
            {
                var _request = WebRequest.Create(url) as HttpWebRequest;
                _request.Method = "HEAD";
                var _response = _request.GetResponse() as HttpWebResponse;
                var leng = _response.ContentLength;
                _response.Close();
                return leng;
            }
            catch
            {
                return -1;
            }
        }

        private void DownFile()
        {

            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            var total = GetLength(url);
            // Retries once per second until the HEAD request succeeds.
            while (total == -1)
            {
                Thread.Sleep(1000);
                total = GetLength(url);
            }
            totalLength = total;

            string name = savePath + "/" + fileName;

            string tempName = name + ".temp";
            // OpenOrCreate keeps bytes from an earlier attempt, and their count is where the
            // download resumes. For example, 40,000 of 100,000 bytes on disk leads to a range
            // request starting at 40000.
            this.fs = new FileStream(tempName, FileMode.OpenOrCreate, FileAccess.Write);
            this.fileLength = fs.Length;

            if (fileLength < totalLength)
            {
                this.fs.Seek(fileLength, SeekOrigin.Begin);
                this.request = WebRequest.Create(url) as HttpWebRequest;
                request.ReadWriteTimeout = ReadWriteTimeOut;
                request.Timeout = TimeOutWait;
                request.ServicePoint.ConnectionLimit = 50;
                request.Proxy = null;
                // The offset is cast to int, so this range form covers offsets below 2^31 bytes.
                request.AddRange((int)fileLength);
                Stream ns = request.GetResponse().GetResponseStream();

                byte[] nbytes = new byte[1024];
                while (fileLength < totalLength)
                {
                    if (isStop)
                    {
                        break;
                    }
                    int nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                    if (nReadSize > 0)
                    {
                        fs.Write(nbytes, 0, nReadSize);
                        fileLength += nReadSize;
                        // Example: 40,960 of 102,400 bytes gives progress 0.4.
                        progress = (float)fileLength / totalLength;
                    }
                    else
                    {
                        // A zero-byte read before the expected length counts as a failure and goes
                        // to the retry in DownLoad.
                        throw new IOException("download ended at " + fileLength + " of " + totalLength + " bytes");
                    }
                }
                ns.Close();
                ns.Dispose();
            }
            else
            {
                // A temp file already at or beyond the reported size is treated as complete.
                this.progress = 1;
            }
            fs.Close();
            fs.Dispose();

            // After Pause, progress stays below 1, so the temp file is left in place to be
            // resumed.
            if (progress == 1)
            {
                File.Move(tempName, name);
                isDone = true;
                thread.Abort();
            }
        }

        private void OnDispose()
        {
            if (this.request != null)
            {
                request.Abort();
                request = null;
            }
            if (this.fs != null)
            {
                fs.Close();
                fs.Dispose();
                fs = null;
            }
        }
    }
}
