/*
 * Loads through plain WWW requests without the versioned cache, adding bytesDownloaded and a
 * synchronous Load. It serves both as a bundle loader and as a raw file reader: the version check
 * reads its text after LoadAsync with LoadType.Stream. LoadAsync resolves the path, waits on the
 * WWW and stores the bundle via OnLoadEnd when there is no error. It then marks the loader Loaded
 * and calls back. Unload disposes the WWW whether or not a bundle was obtained.
 */
using System.IO;
using UnityEngine;
using System.Collections;

namespace Resource
{
    public class ABWwwLoader : AssetBundleLoader
    {
        private bool m_isFullPath;
        /// <summary>
        /// isFullPath defaults to true, so a bare bundle name must be passed with false to be
        /// resolved and lower-cased.
        /// </summary>
        public ABWwwLoader(string path, bool isFullPath = true, bool bAutoLower = true)
        {
            this.strBundleName = path;
            this.m_isFullPath = isFullPath;
            if (!isFullPath && bAutoLower)
            {
                this.strBundleName = path.ToLower();
            }
        }

        public override string strStreamPath
        {
            get
            {
                return ResourcePath.GetStreamWwwPath(this.strBundleName);
            }
        }

        public override string strLocalPath
        {
            get
            {
                return ResourcePath.GetDecompressWwwPath(this.strBundleName);
            }
        }

        public override string strLoadPath
        {
            get
            {
                string path = null;
                // The local copy wins when the decompressed file exists; otherwise the streaming
                // path is used.
                if (!bExistsLocalFile)
                {
                    path = strStreamPath;
                }
                else {
                    path = strLocalPath;
                }
                return path;
            }
        }

        private WWW www;
        public byte[] bytes
        {
            get
            {
                return this.www == null ? new byte[0] : this.www.bytes;
            }
        }

        /// <summary>
        /// Bytes received so far; 0 before a load starts and after Unload.
        /// </summary>
        public int bytesDownloaded
        { 
            get
            {
                return this.www == null ? 0 : this.www.bytesDownloaded;
            }
        }

        public Texture2D texture
        {
            get
            {
                return this.www == null ? null : this.www.texture;
            }
        }
        public string text
        {
            get
            {
                return this.www == null ? null : this.www.text;
            }
        }

        public override void Load(OnLoaderLoaded onCall = null, int type = LoadType.Default)
        {
            if (LoadState.None == this.m_loadState)
            {
                this.m_loadState = LoadState.Loading;
                string path = null;
                // A full path bypasses LoadType and UpdateManager entirely.
                if (this.m_isFullPath)
                {
                    path = strBundleName;
                }
                else {
                    if (LoadType.Default == type)
                    {
                        type = UpdateManager.Instance.GetResLocation(this.strBundleName);
                    }
                    switch (type)
                    {
                        case LoadType.Cache:
                            path = strLocalPath;
                            break;
                        case LoadType.Stream:
                            path = strStreamPath;
                            break;
                        case LoadType.Default:
                            path = strLoadPath;
                            break;
                    }
                }

                // The loop spins on isDone, holding the calling thread until the request finishes.
                // This path fills www for bytes, text and texture but leaves m_bundle unset, so
                // only those accessors return data afterwards.
                this.www = new WWW(path);
                while (!this.www.isDone) ;

                this.m_loadState = LoadState.Loaded;
                if (null != onCall)
                {
                    onCall(this);
                }
            }
        }

        public override IEnumerator LoadAsync(OnLoaderLoaded onCall = null, int type = LoadType.Default)
        {
            if (LoadState.None == this.m_loadState)
            {
                this.m_loadState = LoadState.Loading;
                string path = null;
                if (this.m_isFullPath)
                {
                    path = strBundleName;
                }
                else
                {
                    if (LoadType.Default == type)
                    {
                        type = UpdateManager.Instance.GetResLocation(this.strBundleName);
                    }
                    switch (type)
                    {
                        case LoadType.Cache:
                            path = strLocalPath;
                            break;
                        case LoadType.Stream:
                            path = strStreamPath;
                            break;
                        case LoadType.Default:
                            path = strLoadPath;
                            break;
                    }
                }
                this.www = new WWW(path);
                yield return this.www;
                // A failed request still ends Loaded with m_bundle null, and onCall still runs.
                if (this.www.error != null)
                {
                    Debug.Log("E:" + path);
                    Debug.Log("E:" + this.www.error);
                }
                else {
                    // Only a request without an error hands its bundle to the base class.
                    this.OnLoadEnd(this.www.assetBundle);
                }
                this.m_loadState = LoadState.Loaded;
                if (null != onCall)
                {
                    onCall(this);
                }
            }
        }

        public override bool Unload(bool isAll = false)
        {
            // A held bundle is released together with the request and the state returns to None.
            if (null != this.m_bundle && isUnload &&
                !this.m_isCache)
            {
                OnUnload(isAll);
                this.www.Dispose();
                this.www = null;
                this.m_loadState = LoadState.None;
                return true;
            }
            else if (null == this.m_bundle && LoadState.Loaded == this.m_loadState)
            {
                // Loaded without a bundle, after a failed or synchronous load: only the request is
                // released, and the state returns to None.
                this.www.Dispose();
                this.www = null;
                this.m_loadState = LoadState.None;
            }
            else
            {
                // Any other case just clears the cache mark, so a cached loader needs a second
                // Unload call.
                this.m_isCache = false;
            }
            return false;
        }
    }
}
