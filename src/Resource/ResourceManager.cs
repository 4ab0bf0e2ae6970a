/*
 * Loads Unity asset bundles on demand, counts references to them and unloads them, acting as one
 * shared component that Lua scripts can reach. A load request finds or creates a loader for the
 * asset's bundle and raises its reference count. It then either answers at once or waits in a
 * per-bundle list until a coroutine has loaded the bundle's dependencies and then the bundle
 * itself. At most intLoaderLimit coroutines run at once, and extra loaders wait in a FIFO list.
 * Unloading walks the same dependency lists in reverse. The file also has static helpers for
 * protobuf deserialization and symmetric XOR byte masking.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using LitJson;
using ProtoBuf; 
namespace Resource
{
    public class ResourceManager : MonoBehaviour
    {
        //加载相关
        //常量
        public static bool isForceUnLoad = false;
        /// <summary>
        /// Maximum number of StartLoad coroutines running at the same time; OnDealLoadLoader queues
        /// any further loaders in m_listRequestLoader.
        /// </summary>
        public static int intLoaderLimit = 4;
        public static bool isDebug = true;

        public ResourceManager()
        {
        }

        private static byte[] key;
        //反序列化
        public static bool UnSerialzeToT<T>(byte[] buffer, ref T tObj)
        {
            // Null or empty input leaves tObj untouched and reports failure instead of
            // deserializing.
            if (null == buffer || 0 == buffer.Length)
            {
                return false;
            }
            
            // Passing null as the existing value lets the default protobuf model build a fresh
            // instance of T from the stream.
            object obj = ProtoBuf.Meta.RuntimeTypeModel.Default.Deserialize(new System.IO.MemoryStream(buffer), null, typeof(T));
            tObj = (T)(obj);
            return true;
        }

        public static byte[] EncryptBytes(byte[] data)
        {
            if (key == null)
            {
                // The key is built once from a fixed string and cached in the static field for
                // every later call.
                key = System.Text.Encoding.Default.GetBytes("ENCRYPTION_KEY_PLACEHOLDER");
            }
            int keyCur = 0;
            // Masks the array in place and returns the same array, so the caller's buffer is
            // changed. The key repeats cyclically: with a 3-byte key, byte 4 uses key[0] again.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)(data[i] ^ key[keyCur]);
                keyCur = (keyCur + 1) % key.Length;
            }
            return data;
        }

        public static byte[] DecryptBytes(byte[] data)
        {
            // XOR with the same key stream is its own inverse, so decrypting is the same operation
            // as encrypting.
            return EncryptBytes(data);
        }
        /// <summary>
        /// 资源管理器
        /// </summary>
        private static ResourceManager instance;
        public static ResourceManager Instance
        {
            get
            {
                // Created lazily on a new GameObject kept across scene loads, so the component is
                // never constructed directly.
                if (null == instance)
                {
                    GameObject go = new GameObject("ResourceManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<ResourceManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Number of StartLoad coroutines currently holding a load slot, compared against
        /// intLoaderLimit.
        /// </summary>
        private int m_intCurLoadCount = 0;
        /// <summary>
        /// Loaders waiting for a free slot, started in FIFO order when a running StartLoad
        /// finishes.
        /// </summary>
        private List<AssetBundleLoader> m_listRequestLoader = new List<AssetBundleLoader>();
        /// <summary>
        /// Requests waiting for each bundle name, dispatched and cleared by OnLoaderLoaded.
        /// </summary>
        private Dictionary<string, List<LoaderRequestVo>> m_dicRequestVo = new Dictionary<string, List<LoaderRequestVo>>();
        /// <summary>
        /// Every known loader by bundle name, including dependency loaders created in StartLoad.
        /// </summary>
        private Dictionary<string, AssetBundleLoader> m_dicLoader = new Dictionary<string, AssetBundleLoader>();

        //专门资源加载数据
        private Dictionary<string, List<UpdateFileInfo>> m_dynLoadData = new Dictionary<string, List<UpdateFileInfo>>();

        public void ListLoader()
        {
            foreach (var item in m_dicLoader)
            {
                Debug.Log("path:" + item.Key);
            }

        }
        //检查更新
        public void CompareVersion(Action<int> oncall, bool isFirst = false)
        {
            UpdateManager.Instance.CompareVersion(oncall, isFirst);
        }
        //加载资源配置
        [NoToLua]
        public void SetLoadingConfig(DynLoadConfigData dynLoadData)
        {
            m_dynLoadData = dynLoadData.dicResModules;
        }
        public void DownModules(string strKey, Action<int> onCall)
        {
            // Unknown module keys report completion immediately with 0 instead of downloading.
            if (m_dynLoadData.ContainsKey(strKey))
            {
                UpdateManager.Instance.DownModuleRes(m_dynLoadData[strKey], onCall);
            }
            else
            {
                onCall(0);
            }
        }

        //资源卸载
        public void UnloadUnusedAssets()
        {
            // Stopping all coroutines abandons in-flight loads, which is why the load counter and
            // both queues are reset below.
            StopAllCoroutines();
            int intCount = m_dicLoader.Count;
            Dictionary<string, AssetBundleLoader> dicBuff = new Dictionary<string, AssetBundleLoader>();
            //总加载数据
            Dictionary<string, AssetBundleLoader>.Enumerator enumerator = m_dicLoader.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // All reference counts are dropped to zero, so each loader's AutoUnload decides
                // whether it survives; survivors are moved into the new dictionary.
                enumerator.Current.Value.intRefCount = 0;
                if (isForceUnLoad) enumerator.Current.Value.isUnload = true;
                if (!enumerator.Current.Value.AutoUnload())
                {
                    dicBuff.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
            }
            // The force flag lasts for a single sweep and is cleared afterwards.
            isForceUnLoad = false;
            Debug.Log(Time.time + " UnloadUnusedAssets:" + intCount + " ," + dicBuff.Count);
            m_dicLoader.Clear();
            m_dicLoader = dicBuff;
            m_intCurLoadCount = 0;

            m_listRequestLoader.Clear();
            m_dicRequestVo.Clear();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
        public void Cache(string path)
        {
            string strBundleName;
            string strAssetName;
            UpdateManager.Instance.GetAbName(path, out strBundleName, out strAssetName);
            if (m_dicLoader.ContainsKey(strBundleName))
            {
                // Only affects a bundle that already has a loader; calling this before Load does
                // nothing.
                m_dicLoader[strBundleName].SetCache(true);
            }
        }
        public void Load(string path, ResourceCallback callback = null, object parms = null, bool isUnload = true)
        {
            string strBundleName;
            string strAssetName;
            //获取ab文件目录
            UpdateManager.Instance.GetAbName(path, out strBundleName, out strAssetName);
            AssetBundleLoader loader = null;
            if (m_dicLoader.ContainsKey(strBundleName))
            {
                loader = m_dicLoader[strBundleName];
            }
            else
            {
                // A new loader keeps the isUnload value of the first request; later Loads of the
                // same bundle do not change it.
                loader = new ABFileLoader(strBundleName);
                loader.isUnload = isUnload;
                m_dicLoader.Add(strBundleName, loader);
            }
            //计算加载数据
            OnDealLoadLoader(loader, new LoaderRequestVo(strAssetName, callback, parms));
        }
        public AssetBundleLoader LoadLoader(AssetBundleLoader loader, AssetBundleLoader.OnLoaderLoaded onLoaded, bool isUnload = true)
        {
            // When a loader for this bundle name already exists, the loader passed in is discarded
            // and the existing one is used and returned.
            if (m_dicLoader.ContainsKey(loader.strBundleName))
            {
                OnDealLoadLoader(m_dicLoader[loader.strBundleName], new LoaderRequestVo(loader.strBundleName, onLoaded));
            }
            else
            {
                loader.isUnload = isUnload;
                m_dicLoader.Add(loader.strBundleName, loader);
                OnDealLoadLoader(loader, new LoaderRequestVo(loader.strBundleName, onLoaded));
            }
            return m_dicLoader[loader.strBundleName];
        }
        public bool Unload(string path, bool isAll = true, bool bForce = false)
        {
            // Unloading is skipped while the application is quitting.
            if (UnityUtils.bQuitApp)
            {
                return false;
            }
            string strBundleName;
            string strAssetName;
            UpdateManager.Instance.GetAbName(path, out strBundleName, out strAssetName);
            if (m_dicLoader.ContainsKey(strBundleName))
            {
                AssetBundleLoader loader = m_dicLoader[strBundleName];
                // Every Load or LoadLoader call raised this count once, so each should be paired
                // with one Unload.
                loader.intRefCount--;
                if (0 >= loader.intRefCount)
                {
                    loader.intRefCount = 0;

                    if (bForce)
                        loader.isUnload = true;

                    // Removal and dependency release happen only when the loader agrees to unload;
                    // otherwise it stays registered with a zero count.
                    if (loader.Unload(isAll))
                    {
                        m_dicLoader.Remove(strBundleName);
                        //反卸载层级
                        if (0 < loader.listDeps.Count)
                        {
                            UnloadDep(loader, isAll);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        private void OnDealLoadLoader(AssetBundleLoader loader, LoaderRequestVo requestVo)
        {
            //提前增加引用计数
            loader.intRefCount++;
            if (loader.loadState == AssetBundleLoader.LoadState.Loaded)
            {
                OnDealLoaderLoaded(loader, requestVo);
            }
            else
            {
                //载入当中
                string strBundleName = loader.strBundleName;
                List<LoaderRequestVo> listRequest = null;
                if (m_dicRequestVo.ContainsKey(strBundleName))
                {
                    listRequest = m_dicRequestVo[strBundleName];
                }
                else
                {
                    listRequest = new List<LoaderRequestVo>();
                    m_dicRequestVo.Add(strBundleName, listRequest);
                }
                // Requests arriving while the bundle is loading pile up here and all receive the
                // same loader once it finishes.
                listRequest.Add(requestVo);

                if (AssetBundleLoader.LoadState.None == loader.loadState)
                {
                    // Only loaders in state None start a load. With the limit at 4 and four
                    // coroutines running, a fifth bundle waits in m_listRequestLoader, and the
                    // Contains check stops it from being queued twice.
                    if (m_intCurLoadCount >= intLoaderLimit)
                    {
                        if (!m_listRequestLoader.Contains(loader))
                            m_listRequestLoader.Add(loader);
                    }
                    else
                    {
                        m_intCurLoadCount += 1;
                        StartCoroutine(StartLoad(loader, OnLoaderLoaded));
                    }
                }
            }
        }

        private void UnloadDep(AssetBundleLoader loader, bool isAll = true)
        {
            int i = 0;
            int max = loader.listDeps.Count;
            for (; i < max; i++)
            {
                AssetBundleLoader dep = loader.listDeps[i];
                // Releases the reference StartLoad added for this dependency and recurses through
                // the dependency's own dependencies when it unloads.
                dep.intRefCount -= 1;
                if (0 >= dep.intRefCount)
                {
                    if (dep.Unload(isAll))
                    {
                        if (0 < dep.listDeps.Count)
                        {
                            UnloadDep(dep, isAll);
                        }
                        m_dicLoader.Remove(dep.strBundleName);
                    }
                }
            }
            // Clearing the list stops a second release of the same dependencies.
            loader.listDeps.Clear();
        }
        private IEnumerator StartLoad(AssetBundleLoader loader, AssetBundleLoader.OnLoaderLoaded onLoaded = null)
        {
            // Waiting until the end of the frame lets the same frame's requests for this bundle
            // collect in m_dicRequestVo before loading starts.
            yield return new WaitForEndOfFrame();

            string[] arrDeps = UpdateManager.Instance.GetAllDependencies(loader.strBundleName);

            int i = 0;
            int max = arrDeps.Length;
            for (; i < max; i++)
            {
                var depPath = arrDeps[i];
                AssetBundleLoader depLoader;
                if (m_dicLoader.ContainsKey(depPath))
                {
                    depLoader = m_dicLoader[depPath];
                }
                else
                {
                    depLoader = new ABFileLoader(depPath);
                    m_dicLoader.Add(depPath, depLoader);
                }
                // Each dependency gains one reference per dependent bundle, which UnloadDep later
                // releases.
                depLoader.intRefCount += 1;
                // A dependency stays unloadable only while every dependent also is; once any
                // dependent sets false, it stays false.
                depLoader.isUnload = depLoader.isUnload ? loader.isUnload : depLoader.isUnload;
                loader.listDeps.Add(depLoader);

                if (AssetBundleLoader.LoadState.None == depLoader.loadState)
                {
                    // Dependencies load one after another before the bundle itself. A dependency
                    // that is already loading or loaded is awaited through LoaderEnumerator
                    // instead of starting a second load.
                    yield return StartCoroutine(depLoader.LoadAsync(OnLoaderLoaded));
                }
                else
                {
                    yield return new LoaderEnumerator(depLoader);
                }
            }
            yield return StartCoroutine(loader.LoadAsync(onLoaded));

            // The finishing coroutine hands its slot to the oldest waiting loader, so the counter
            // drops only when nothing is waiting.
            if (0 < m_listRequestLoader.Count)
            {
                StartCoroutine(StartLoad(m_listRequestLoader[0], OnLoaderLoaded));
                m_listRequestLoader.RemoveAt(0);
            }
            else
            {
                m_intCurLoadCount -= 1;
            }
        }
        private void OnLoaderLoaded(AssetBundleLoader loader)
        {
            if (m_dicRequestVo.ContainsKey(loader.strBundleName))
            {
                var listRequest = m_dicRequestVo[loader.strBundleName];
                int i = 0;
                // Callbacks run in arrival order and the list is emptied but kept in the
                // dictionary for later requests.
                for (; i < listRequest.Count; i++)
                {
                    var requestVo = listRequest[i];
                    OnDealLoaderLoaded(loader, requestVo);
                }

                //清除
                listRequest.Clear();
            }
        }
        private void OnDealLoaderLoaded(AssetBundleLoader loader, LoaderRequestVo requestVo)
        {
            if (requestVo.onAssetsCall != null)
            {
                UnityEngine.Object obj;
                // A request with no asset name, as LoadLoader makes, receives the bundle's main
                // asset; otherwise the named asset is loaded from the bundle.
                if (null == requestVo.strAssetName)
                {
                    obj = loader.mainAsset;
                }
                else
                {
                    obj = loader.LoadAsset<UnityEngine.Object>(requestVo.strAssetName);
                }
                requestVo.onAssetsCall(obj, requestVo.parms);
            }
            else if (requestVo.onLoaderCall != null)
            {
                requestVo.onLoaderCall(loader);
            }
        }
    }
}
