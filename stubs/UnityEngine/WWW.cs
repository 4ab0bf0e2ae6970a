// Stand-in for the engine's WWW: loads http, https and file addresses (and plain paths) on a worker
// thread. http and https go through the proxy named by the http_proxy setting when it is set, so a run
// can point every named host and fixed address at this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_url;
        private volatile bool m_done;
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private AssetBundle m_bundle;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            Thread thread = new Thread(() => Fetch(postData, headers));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The version is ignored and nothing is cached in this stub, so every call downloads
        /// again, unlike Unity, which reuses a cached copy of that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public string url
        {
            get { return m_url; }
        }

        public bool isDone
        {
            get { return m_done; }
        }

        public override bool keepWaiting
        {
            get { return !m_done; }
        }

        public float progress
        {
            // In this stub progress only jumps from 0 to 1 when the fetch ends, unlike Unity,
            // which reports partial progress during a download.
            get { return m_done ? 1f : 0f; }
        }

        public string error
        {
            get { return m_done ? m_error : null; }
        }

        public byte[] bytes
        {
            get { return m_done ? m_bytes : new byte[0]; }
        }

        public int bytesDownloaded
        {
            get { return bytes.Length; }
        }

        public string text
        {
            get { return DecodeText(bytes); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                // Only a zip archive is a bundle; other data (a text file, say) gives no bundle.
                bool zip = m_bytes.Length > 1 && m_bytes[0] == 'P' && m_bytes[1] == 'K';
                if (m_bundle == null && m_done && m_error == null && zip) m_bundle = AssetBundle.LoadFromMemory(m_bytes);
                return m_bundle;
            }
        }

        public Texture2D texture
        {
            // This stub always returns a new blank 2x2 texture, whatever was fetched, unlike
            // Unity, which builds the texture from the downloaded image.
            get { return new Texture2D(2, 2); }
        }

        public void Dispose()
        {
        }

        internal static string DecodeText(byte[] data)
        {
            if (data == null) return string.Empty;
            bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
            return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
        }

        private void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (m_url.StartsWith("http://") || m_url.StartsWith("https://")) FetchHttp(postData, headers);
                else m_bytes = File.ReadAllBytes(LocalPath(m_url));
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_done = true;
        }

        private static string LocalPath(string url)
        {
            if (!url.StartsWith("file:")) return url;
            string path = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
            return Path.DirectorySeparatorChar == '/' ? "/" + path : path;
        }

        private void FetchHttp(byte[] postData, Dictionary<string, string> headers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_url);
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            request.Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy);
            request.Timeout = 15000;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> kv in headers)
                {
                    if (kv.Key == "Content-Type") request.ContentType = kv.Value;
                    else request.Headers[kv.Key] = kv.Value;
                }
            }
            if (postData != null)
            {
                request.Method = "POST";
                if (request.ContentType == null) request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = postData.Length;
                using (Stream s = request.GetRequestStream()) s.Write(postData, 0, postData.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null) throw;
                m_error = (int)response.StatusCode + " " + response.StatusDescription;
            }
            using (response)
            using (Stream s = response.GetResponseStream())
            {
                MemoryStream ms = new MemoryStream();
                s.CopyTo(ms);
                m_bytes = ms.ToArray();
            }
        }
    }
}
