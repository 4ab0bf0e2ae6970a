/*
 * Base loader that holds one AssetBundle with its load state, dependencies and reference count,
 * and gives callers typed access to its assets. Subclasses supply the paths and the Load,
 * LoadAsync and Unload steps. They store a finished bundle through OnLoadEnd and release it
 * through OnUnload, and both calls clear the cached main asset. The asset accessors return null or
 * empty arrays while no bundle is held, so they can be called before loading finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Resource
{
    public class AssetBundleLoader
    {
        public class LoadType
        {
            /// <summary>
            /// Default (-1) means the location is looked up per bundle; Stream (0) and Cache (1)
            /// force the streaming or the decompressed copy.
            /// </summary>
            public const int Default = -1;
            public const int Stream = 0;
            public const int Cache = 1;
        }
        public enum LoadState
        {
            None = 0,
            Loading,
            Loaded,
        }
        public delegate void OnLoaderLoaded(AssetBundleLoader loader);
        public virtual string strStreamPath
        {
            get
            {
                return null;
            }
        }

        public virtual string strLocalPath
        {
            get
            {
                return null;
            }
        }

        public virtual string strLoadPath
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// AutoUnload acts only when this count is 0 or below; nothing in this class changes it.
        /// </summary>
        public int intRefCount;
        public string strBundleName;
        public bool bAutoUnload;
        /// <summary>
        /// Subclass Unload methods refuse to release the bundle while this is false.
        /// </summary>
        public bool isUnload = true;
        private Object m_mainAssets;
        protected bool m_isCache;
        protected AssetBundle m_bundle;
        protected LoadState m_loadState;
        public List<AssetBundleLoader> listDeps = new List<AssetBundleLoader>();
        public bool bExistsLocalFile
        {
            get
            {
                // Always tests the file-path form of the name, even in WWW loaders that load from
                // a WWW-style path.
                return File.Exists(ResourcePath.GetDecompressFilePath(this.strBundleName));
            }
        }
        public LoadState loadState
        {
            get
            {
                return this.m_loadState;
            }
        }

        public virtual IEnumerator LoadAsync(OnLoaderLoaded onCall = null, int type = LoadType.Default)
        {
            yield break;
        }

        public virtual void Load(OnLoaderLoaded onCall = null, int type = LoadType.Default)
        {
        }

        /// <summary>
        /// The base returns true; subclasses return true only when they actually release a bundle.
        /// </summary>
        public virtual bool Unload(bool isAll = false)
        {
            return true;
        }

        public void SetCache(bool value)
        {
            this.m_isCache = value;
            // The flag is pushed into every dependency recursively, so listDeps must not form a
            // cycle.
            for (int i = 0, n = this.listDeps.Count; i < n; i++)
            {
                this.listDeps[i].SetCache(value);
            }
        }

        //手动判断引用计数少于等于0，则卸载ab包
        public bool AutoUnload(bool isAll = false)
        {
            if (this.intRefCount <= 0)
            {
                return this.Unload(isAll);
            }
            return false;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (null != this.m_bundle)
            {
                return this.m_bundle.LoadAsset<T>(name);
            }
            return null;
        }

        public Object[] LoadAllAssets()
        {
            if (null != this.m_bundle)
            {
                return this.m_bundle.LoadAllAssets();
            }
            return new Object[0];
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            if (null != this.m_bundle)
            {
                return this.m_bundle.LoadAllAssets<T>();
            }
            return new T[0];
        }

        public Object mainAsset
        {
            get
            {
                // The main asset is the first object LoadAllAssets returns, cached until the
                // bundle changes. An empty bundle gives null, and the next access loads all assets
                // again.
                if (null == this.m_mainAssets && null != this.m_bundle)
                {
                    Object[] ret = this.m_bundle.LoadAllAssets();
                    this.m_mainAssets = ret.Length == 0 ? null : ret[0];
                }
                return this.m_mainAssets;
            }
        }

        public T MainAsset<T>() where T : Object
        {
            if (null == this.m_mainAssets && null != this.m_bundle)
            {
                Object[] ret = this.m_bundle.LoadAllAssets();
                this.m_mainAssets = ret.Length == 0 ? null : ret[0];
            }
            // The cast throws if the first asset is not a T; a null main asset passes through as
            // null.
            return (T)this.m_mainAssets;
        }

        protected void OnLoadEnd(AssetBundle value)
        {
            // Clearing the cached main asset keeps a new bundle from returning the previous
            // bundle's asset.
            this.m_bundle = value;
            this.m_mainAssets = null;
        }

        protected void OnUnload(bool isAll)
        {
            this.m_mainAssets = null;
            // m_bundle must be non-null here; the subclasses check this first. With isAll true,
            // AssetBundle.Unload also destroys objects already loaded from the bundle.
            this.m_bundle.Unload(isAll);
            this.m_bundle = null;
        }
    }
}
