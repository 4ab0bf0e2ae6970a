/*
 * Loads an asset bundle straight from disk by bundle name, choosing between a decompressed local
 * copy and the streaming copy. Each path property maps the stored name through ResourcePath.
 * LoadAsync and Load choose one of those paths from the requested LoadType, asking UpdateManager
 * for the location when Default is passed. They then hand the bundle to the base class through
 * OnLoadEnd, mark the loader Loaded and call back. Unload releases the bundle and resets the state
 * to None, so the same loader can be loaded again.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using System;

namespace Resource
{
    public class ABFileLoader : AssetBundleLoader
    {
        public ABFileLoader(string path, bool bAutoLower = true)
        {
            // Names are lower-cased by default, so "UI/Main" and "ui/main" resolve to the same
            // files; pass false to keep the case as given.
            if (bAutoLower)
            {
                this.strBundleName = path.ToLower();
            }
            else {
                this.strBundleName = path;
            }
        }

        public override string strStreamPath
        {
            get
            {
                return ResourcePath.GetStreamFilePath(this.strBundleName);
            }
        }

        public override string strLocalPath
        {
            get
            {
                return ResourcePath.GetDecompressFilePath(this.strBundleName);
            }
        }

        public override string strLoadPath
        {
            get
            {
                // Prefers the local decompressed file and falls back to the streaming path only
                // when that file is missing.
                string path = strLocalPath;
                if (!File.Exists(path))
                {
                    path = strStreamPath;
                }
                return path;
            }
        }

        public override IEnumerator LoadAsync(OnLoaderLoaded onCall = null, int type = LoadType.Default)
        {
            // Only a loader in None starts a load; a call while Loading or Loaded returns at once
            // without invoking onCall.
            if (LoadState.None == this.m_loadState)
            {
                this.m_loadState = LoadState.Loading;
                string path = null;
                if (LoadType.Default == type)
                {
                    // Default is replaced by the location UpdateManager reports for this bundle.
                    // The Default case below is reached only if that lookup itself returns
                    // Default, and then strLoadPath checks for the local file.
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
                float time = Time.realtimeSinceStartup;
                AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
                yield return request;
                // Loads taking more than two seconds of real time are logged as errors, but the
                // bundle is still used.
                if(Time.realtimeSinceStartup - time > 2)
                {
                    Debug.LogError("Load File too long:" + (Time.realtimeSinceStartup - time));
                }
                // The state becomes Loaded and onCall runs even if request.assetBundle came back
                // null.
                this.OnLoadEnd(request.assetBundle);
                this.m_loadState = LoadState.Loaded;
                if (null != onCall)
                {
                    onCall(this);
                }
            }
        }

        public override void Load(OnLoaderLoaded onCall = null, int type = LoadType.Default)
        {
            if (LoadState.None == this.m_loadState)
            {
                this.m_loadState = LoadState.Loading;
                string path = null;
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

                // Same path choice as LoadAsync, but LoadFromFile blocks until the bundle is read.
                this.OnLoadEnd(AssetBundle.LoadFromFile(path));
                this.m_loadState = LoadState.Loaded;
                if (null != onCall)
                {
                    onCall(this);
                }
            }
        }

        public override bool Unload(bool isAll = false)
        {
            // Unloads only when a bundle is held, isUnload permits it, the loader is not marked
            // cached, and the name is not font/fontsimhei. Otherwise the cache mark is cleared, so
            // a cached loader survives this call and can be released by the next one.
            if (null != this.m_bundle && isUnload &&
                !this.m_isCache && "font/fontsimhei" != this.strBundleName)
            {
                OnUnload(isAll);
                this.m_loadState = LoadState.None;
                return true;
            }
            else
            {
                this.m_isCache = false;
            }
            return false;
        }
    }
}
