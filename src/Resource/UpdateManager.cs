/*
 * Manages the game's resource files in three places: the packaged stream data, a local cache
 * directory and a download server. The Instance getter builds one object that survives scene
 * loads, reads launch settings from a packaged text file on Android or from the SDK on iOS, and
 * attaches WithUpdateManager, WithoutUpdateManager or PcUpdateManager. DeComposeResource copies
 * packaged data into the cache when the packaged version changes, OnCompareVersion compares
 * version.txt with the server, and CompareAssetAndDownload downloads changed files and rewrites
 * the cached assetlist and version.txt. The asset list dictionaries, merge table and bundle
 * manifest loaded here then answer lookups for bundle names, dependencies and where each bundle is
 * loaded from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Soldevio.SDK;

namespace Resource
{
    /// <summary>
    /// 更新管理器
    /// </summary>
    public class UpdateManager : MonoBehaviour
    {
        /// <summary>
        /// versionFileName and assetListFileName name the packaged copy, the cache copy (via
        /// ResourcePath.GetDecompressFilePath) and the server copy (via
        /// ResourcePath.GetServerFilePath); luaFileName names only the packaged lua bundle that is
        /// copied out on a full copy.
        /// </summary>
        protected const string versionFileName = "version.txt";
        protected const string assetListFileName = "assetlist";
        protected const string luaFileName = "lua/lua";

        /// <summary>
        /// Set only inside the Instance getter, after the platform settings are read, so the first
        /// access does all of the configuration.
        /// </summary>
        private static UpdateManager instance;

        protected NetworkState m_networkState;
        /// <summary>
        /// Progress record for the whole update flow: the state, the uncompress counts and the
        /// download counts and sizes are written here as each coroutine advances.
        /// </summary>
        protected UpdateStateMVo m_updateStateMVo = new UpdateStateMVo();

        private int m_perResAutoSave = 1024 * 1024 * 2;//local文件单个文件小于它部分保存成流文件

        /// <summary>
        /// 保持下载的资源信息
        /// </summary>
        private Dictionary<string, UpdateFileInfo> m_dicResVesData = new Dictionary<string, UpdateFileInfo>();
        /// <summary>
        /// Resource and lua entries keyed by file name. InitAssetMd5Info replaces both with the
        /// cached assetlist contents, StartDownModuleRes adds to the resource one, and both are
        /// written back into the assetlist.
        /// </summary>
        private Dictionary<string, UpdateFileInfo> m_dicLuaVesData = new Dictionary<string, UpdateFileInfo>();
        /// <summary>
        /// 资源与ab映射表
        /// </summary>
        private Dictionary<string, MergeBundleConfigBVo> m_dicAssetsToAb = new Dictionary<string, MergeBundleConfigBVo>();

        /// <summary>
        /// Bundle manifest loaded by InitMaifestInfo; it stays null until then, and
        /// GetAllDependencies treats null as no dependencies.
        /// </summary>
        private AssetBundleManifest m_mainfest;

        /// <summary>
        /// 更新管理器实例
        /// </summary>
        public static UpdateManager Instance
        {
            get
            {
                // The first access creates a DontDestroyOnLoad object so the manager survives
                // scene changes, then fills UpdateParmsData before choosing which component to
                // attach.
                if (null == instance)
                {
                    GameObject gameObject = new GameObject("UpdateManager");
                    GameObject.DontDestroyOnLoad(gameObject);

                    // Defaults used on any platform other than Android and iOS: no build time, lan
                    // network, debug build, no updating and no SDK.
                    string strBuildTime = string.Empty, strNetworkType = "lan", strVersionType = "debug", strIsUpdate = "false", strIsUseSDK = "false";
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        TextAsset txtConfig = Resources.Load("apk_config", typeof(TextAsset)) as TextAsset;
                        // apk_config holds semicolon-separated fields read by position: build
                        // time, network type, version type, update flag, SDK flag and app update
                        // type. CRLF pairs are removed first so the last field has no line break.
                        string[] arrayConfig = txtConfig.text.Replace("\r\n", string.Empty).Split(';');
                        Resources.UnloadAsset(txtConfig);

                        strBuildTime = arrayConfig[0];
                        strNetworkType = arrayConfig[1];
                        strVersionType = arrayConfig[2];
                        strIsUpdate = arrayConfig[3];
                        strIsUseSDK = arrayConfig[4];
                        string updateAppType = arrayConfig[5];
                        // TryParse writes straight into AppConfig.updateAppType, and a non-numeric
                        // field leaves it at 0.
                        Int32.TryParse(updateAppType, out AppConfig.updateAppType);
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        // On iOS the same settings arrive from the SDK call as one JSON object,
                        // with every flag held as a string.
                        string strSdkConfig = JhSDKInterface.Instance.SDKCallWithReturn("getAppConfig", null);
                        JhSDKInterface.Reset();

                        JsonData jsonSdkConfig = JsonMapper.ToObject(strSdkConfig);
                        strBuildTime = (string)jsonSdkConfig["buildTime"];
                        strNetworkType = (string)jsonSdkConfig["netType"];
                        strVersionType = (string)jsonSdkConfig["vesType"];
                        strIsUpdate = (string)jsonSdkConfig["isUpdate"];
                        strIsUseSDK = (string)jsonSdkConfig["isSdk"];
                    }

                    UpdateParmsData.buildTime = strBuildTime;
                    // A flag is true only for the exact lowercase string "true". Values such as
                    // "True" or "1" count as false.
                    UpdateParmsData.isUpdate = (strIsUpdate == "true");
                    UpdateParmsData.isUseSDK = (strIsUseSDK == "true");
                    UpdateParmsData.SetNetworkType(strNetworkType);
                    UpdateParmsData.SetVersionType(strVersionType);

                    //GetSdkInfo
                    string strSdkInfo = JhSDKInterface.Instance.SDKCallWithReturn("getSdkInfo", null);
                    // The channel and game ids are filled only when the SDK returns a non-empty
                    // string; otherwise they keep their earlier values.
                    if (!string.IsNullOrEmpty(strSdkInfo))
                    {
                        JsonData jsonSdkInfo = JsonMapper.ToObject(strSdkInfo);
                        UpdateParmsData.strChanneld = (string)jsonSdkInfo["channel_id"];
                        UpdateParmsData.strGameChanneld = (string)jsonSdkInfo["game_channel_id"];
                        UpdateParmsData.strGameId = (string)jsonSdkInfo["game_id"];
                    }

                    // Without the SDK, a StaticInfoShow component is added to the object named
                    // Gesture, and that object is created if the scene has none.
                    if (!UpdateParmsData.isUseSDK)
                    {
                        GameObject gestureObj = GameObject.Find("Gesture");
                        if (null == gestureObj)
                        {
                            gestureObj = new GameObject();
                            gestureObj.name = "Gesture";
                        }
                        gestureObj.AddComponent<StaticInfoShow>();
                    }

                    Debug.Log(string.Format("----ApplicationStart---- buildTime:{0}  networkType:{1}  versionType:{2}  isUpdate:{3}  isUseSDK:{4}",
                        UpdateParmsData.buildTime, UpdateParmsData.networkType, UpdateParmsData.versionType, UpdateParmsData.isUpdate, UpdateParmsData.isUseSDK));

                    // The subclass chosen here supplies every virtual method below. With updating
                    // on, Android and iOS get WithUpdateManager; with it off, they get
                    // WithoutUpdateManager. Every other platform gets PcUpdateManager in both
                    // cases.
                    if (UpdateParmsData.isUpdate)
                    {
                        switch (Application.platform)
                        {
                            case RuntimePlatform.Android:
                                instance = gameObject.AddComponent<WithUpdateManager>();
                                break;
                            case RuntimePlatform.IPhonePlayer:
                                instance = gameObject.AddComponent<WithUpdateManager>();
                                break;
                            default:
                                instance = gameObject.AddComponent<PcUpdateManager>();
                                break;
                        }
                    }
                    else
                    {
                        switch (Application.platform)
                        {
                            case RuntimePlatform.Android:
                                instance = gameObject.AddComponent<WithoutUpdateManager>();
                                break;
                            case RuntimePlatform.IPhonePlayer:
                                instance = gameObject.AddComponent<WithoutUpdateManager>();
                                break;
                            default:
                                instance = gameObject.AddComponent<PcUpdateManager>();
                                break;
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 加载
        /// </summary>
        public IEnumerator Load(UpdateFinishCallback callback)
        {
            // The merge table and manifest must be loaded before OnLoad runs, because GetAbName
            // and GetAllDependencies read them.
            yield return base.StartCoroutine(InitMaifestInfo());
            OnLoad(callback);
            yield break;
        }
        /// <summary>
        /// 对比版本
        /// </summary>
        /// <param name="oncall"></param>
        public virtual void CompareVersion(Action<int> oncall, bool isFirst = false)
        {
            // The base behaviour reports 0, the same code OnCompareVersion uses for matching
            // versions, and reads no file.
            oncall(0);
        }
        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="intLv">0：一般，1：强制，2：重置</param>
        /// <param name="onCall">更新完成</param>
        public virtual void CheckUpdate(int intLv, Action onCall)
        {
            // The base behaviour finishes at once and ignores intLv.
            onCall();
        }

        /// <summary>
        /// 下载模块资源
        /// </summary>
        /// <param name="listRes">需要下载的资源列表</param>
        /// <param name="onDownEnd">下载完成</param>
        public virtual void DownModuleRes(List<UpdateFileInfo> listRes, Action<int> onDownEnd)
        {
            // The base behaviour reports 1, the success code StartDownModuleRes also sends, and
            // downloads nothing.
            onDownEnd(1);
        }

        /// <summary>
        /// 加载初始化处理
        /// </summary>
        protected virtual void OnLoad(UpdateFinishCallback callback)
        {
            // The base behaviour hands control straight back to the caller of Load.
            callback();
        }

        /// <summary>
        /// 启动下载模块资源
        /// </summary>
        protected IEnumerator StartDownModuleRes(List<UpdateFileInfo> listRes, Action<int> onDownEnd)
        {
            // saveData is built before the loop from the current version strings and from the two
            // dictionaries the loop adds to. It is written as the new assetlist only if something
            // was downloaded.
            UpdateFileInfoDic saveData = new UpdateFileInfoDic();
            saveData.strResVersion = UpdateParmsData.strResVersion;
            saveData.strAppVersion = UpdateParmsData.strAppVersion;
            saveData.strCodeVersion = UpdateParmsData.strCodeVersion;
            saveData.dicResInfo = m_dicResVesData;
            saveData.dicLuaInfo = m_dicLuaVesData;
            bool hasNewRes = false;

            for (int i = 0, max = listRes.Count; i < max; ++i)
            {
                UpdateFileInfo fileInfo = listRes[i];

                // A file already listed in m_dicResVesData is skipped, so calling again with the
                // same list downloads only what is still missing.
                if (!m_dicResVesData.ContainsKey(fileInfo.name))
                {
                    // The server path is built from both the name and the md5, so each content
                    // version of a file has its own address.
                    string downloadFilePath = ResourcePath.GetServerFilePath(fileInfo.name, fileInfo.md5);
                    //开始下载文件
                    ABWwwLoader loader = new ABWwwLoader(downloadFilePath, true, true);
                    yield return base.StartCoroutine(loader.LoadAsync());
                    // A download of zero bytes counts as a failure. The callback gets 0 and the
                    // remaining files are not attempted. Entries added for earlier files stay in
                    // m_dicResVesData, but the assetlist on disk is not rewritten.
                    if (0 == loader.bytesDownloaded)
                    {
                        onDownEnd(0);
                        loader.Unload();
                        yield break;
                    }

                    // The downloaded bytes go to the cache path for that name. A write error ends
                    // the run the same way a failed download does.
                    WaitForFileWrite writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(fileInfo.name), loader.bytes);
                    yield return writeWait;
                    if (!string.IsNullOrEmpty(writeWait.error)) 
                    {
                        onDownEnd(0);
                        loader.Unload();
                        yield break;
                    }

                    hasNewRes = true;
                    loader.Unload();
                    // Setting InLocalPath marks the entry as stored in the local cache, and both
                    // GetResLocation and DeComposeResource check this bit.
                    fileInfo.location = fileInfo.location | UpdateFileTag.InLocalPath;
                    m_dicResVesData.Add(fileInfo.name, fileInfo);
                    Debug.Log("res load:" + fileInfo.name);
                }
            }
            // The assetlist is rewritten once after all files, not once per file. It is then
            // re-read, along with the merge table and manifest, so the state in memory matches
            // what was saved.
            if (hasNewRes)
            {
                WaitForFileWrite writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(assetListFileName), UpdateUtils.SerializeToBytes(saveData));
                yield return writeWait;
                if (!string.IsNullOrEmpty(writeWait.error))
                {
                    onDownEnd(0);
                    yield break;
                }

                yield return base.StartCoroutine(InitAssetMd5Info());
                yield return base.StartCoroutine(InitMaifestInfo());
            }
            // Reached both when every file succeeded and when the list held nothing new.
            onDownEnd(1);
        }

        /// <summary>
        /// 解压缓存包中的内容
        /// </summary>
        protected IEnumerator DeComposeResource()
        {
            // Reads the packaged version.txt and removes its line breaks, so the MD5 below depends
            // only on the version text.
            ABWwwLoader streamVesLoader = new ABWwwLoader(versionFileName, false, true);
            yield return base.StartCoroutine(streamVesLoader.LoadAsync(null, AssetBundleLoader.LoadType.Stream));
            string strLocalVersion = streamVesLoader.text.Replace("\r\n", string.Empty).Replace("\n", string.Empty);
			UpdateParmsData.strStreamVes = strLocalVersion;
            streamVesLoader.Unload();
            streamVesLoader = null;

            // The MD5 of the packaged version is compared with the value saved in PlayerPrefs
            // after the last full copy.
            string streamMd5 = UpdateUtils.GetMD5(strLocalVersion);
            string prefsMd5 = PlayerPrefs.GetString("ResVersionMD5");
            // A full copy runs when no MD5 was saved, when the packaged version changed, or when
            // either cached file is missing. Otherwise the cached files are checked and repaired.
            if (string.IsNullOrEmpty(prefsMd5) || streamMd5 != prefsMd5 || !ResourcePath.ExitsLocalFile(assetListFileName) || !ResourcePath.ExitsLocalFile(versionFileName))
            {
                m_updateStateMVo.m_updateState = UpdateState.Uncompress;
                m_updateStateMVo.m_currentUncompressSize = 0;
                // The total is held at 1 until the lua asset count is known a few steps later.
                m_updateStateMVo.m_totalUncompressSize = 1;
                Debug.Log("first load game!:" + streamMd5 + ":" + prefsMd5 + ":" + ResourcePath.ExitsLocalFile(assetListFileName) + ":" + ResourcePath.ExitsLocalFile(versionFileName));

                // The whole local cache directory is deleted first, so files from an older package
                // do not survive a new install.
                WaitForDelDirectory waitFor = new WaitForDelDirectory(ResourcePath.localFilePath);
                yield return waitFor;

                ABFileLoader streamLuaLoader = new ABFileLoader(luaFileName, true);
                yield return base.StartCoroutine(streamLuaLoader.LoadAsync(null, AssetBundleLoader.LoadType.Stream));
                TextAsset[] luaAsset = streamLuaLoader.LoadAllAssets<TextAsset>();
                m_updateStateMVo.m_totalUncompressSize = luaAsset.Length;

                float fltTime = Time.realtimeSinceStartup;
                // Every lua TextAsset in the packaged lua bundle is copied out, and the copy
                // reports its progress into m_updateStateMVo while this coroutine waits.
                WaitForCopyLua waitforLuaCopy = new WaitForCopyLua(luaAsset, m_updateStateMVo);
                yield return waitforLuaCopy;
                m_updateStateMVo.m_currentUncompressSize = waitforLuaCopy.intHasCopyNum;

                luaAsset = null;
                streamLuaLoader.Unload();
                Debug.Log("copy lua:" + (Time.realtimeSinceStartup - fltTime));

                ABWwwLoader streamMd5Loader = new ABWwwLoader(assetListFileName, false, true);
                yield return base.StartCoroutine(streamMd5Loader.LoadAsync(null, AssetBundleLoader.LoadType.Stream));

                // The packaged version and assetlist are written to the cache only after the lua
                // copy has finished.
                WaitForFileWrite writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(versionFileName), strLocalVersion);
                yield return writeWait;

                writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(assetListFileName), streamMd5Loader.MainAsset<TextAsset>().bytes);
                yield return writeWait;

                streamMd5Loader.Unload();
                streamMd5Loader = null;
                // The MD5 is saved last. If the app stops before this point, the condition above
                // still holds on the next launch and the full copy runs again.
                PlayerPrefs.SetString("ResVersionMD5", streamMd5);
                PlayerPrefs.Save();
            }
            else
            {
                // Cached branch: load the cached assetlist and version.txt. The timing checks here
                // only log when a step runs long.
                float t1 = Time.realtimeSinceStartup;
                ABWwwLoader cacheMd5Loader = new ABWwwLoader(assetListFileName, false, true);
                yield return base.StartCoroutine(cacheMd5Loader.LoadAsync(null, AssetBundleLoader.LoadType.Cache));

                WaitForSerialze<UpdateFileInfoDic> waitforSerial = new WaitForSerialze<UpdateFileInfoDic>(cacheMd5Loader.bytes);
                yield return waitforSerial;
                UpdateFileInfoDic dataCacheFile = waitforSerial.tObj;
                cacheMd5Loader.Unload();
                cacheMd5Loader = null;

                ABWwwLoader cacheResLoader = new ABWwwLoader(versionFileName, false, true);
                yield return base.StartCoroutine(cacheResLoader.LoadAsync(null, AssetBundleLoader.LoadType.Cache));
                string strCacheVersion = cacheResLoader.text;

                if (Time.realtimeSinceStartup - t1 > 2)
                {
                    Debug.LogError("DeComposeResource use time too long！1");
                }
                t1 = Time.realtimeSinceStartup;
                // Repair runs only when both cached files loaded. Otherwise the else branch below
                // writes the packaged copies over them.
                if (dataCacheFile != null && !string.IsNullOrEmpty(strCacheVersion))
                {
                    bool hasCodeChange = false;
                    // Any listed lua file missing from the cache gets md5 "0", and the assetlist's
                    // code version becomes "1".
                    foreach (KeyValuePair<string, UpdateFileInfo> kv in dataCacheFile.dicLuaInfo)
                    {
                        if (!ResourcePath.ExitsLocalFile(kv.Value.name))
                        {
                            hasCodeChange = true;
                            kv.Value.md5 = "0";
                        }
                    }
                    if (hasCodeChange)
                    {
                        dataCacheFile.strCodeVersion = "1";
                    }

                    bool hasResChange = false;
                    foreach (KeyValuePair<string, UpdateFileInfo> kv in dataCacheFile.dicResInfo)
                    {
                        // Only resource entries flagged InLocalPath are expected to be in the
                        // cache, so entries without the flag are not checked.
                        if ((kv.Value.location & UpdateFileTag.InLocalPath) == UpdateFileTag.InLocalPath && !ResourcePath.ExitsLocalFile(kv.Value.name))
                        {
                            hasResChange = true;
                            kv.Value.md5 = "0";
                        }
                    }
                    if (hasResChange)
                    {
                        dataCacheFile.strResVersion = "1";
                    }

                    if (hasCodeChange || hasResChange)
                    {
                        Debug.Log("local file has change:" + hasCodeChange + "," + hasResChange);

                        cacheResLoader.Unload();
                        cacheResLoader = null;
                        // version.txt is rebuilt with each changed field set to "1", so
                        // OnCompareVersion sees a difference from any server version other than
                        // "1". For example, a cached "3:12:7:" with only resources missing becomes
                        // "3:1:7:", and "3:12" with only lua missing becomes "3:12:1:". A trailing
                        // colon is always written.
                        string[] arrCacheVersions = strCacheVersion.Split(':');
                        strCacheVersion = string.Format("{0}:{1}:{2}:", arrCacheVersions[0], hasResChange ? "1" : arrCacheVersions[1], hasCodeChange ? "1" : arrCacheVersions.Length > 2 ? arrCacheVersions[2] : string.Empty);

                        WaitForFileWrite writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(versionFileName), strCacheVersion);
                        yield return writeWait;

                        // The assetlist with the "0" hashes and "1" versions is saved next to the
                        // rewritten version.txt, so the two files stay consistent.
                        writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(assetListFileName), UpdateUtils.SerializeToBytes(dataCacheFile));
                        yield return writeWait;
                    }
                    else
                    {
                        cacheResLoader.Unload();
                        Debug.Log("local file has not change!");
                    }
                    if (Time.realtimeSinceStartup - t1 > 3)
                    {
                        Debug.LogError("DeComposeResource use time too long！2");
                    }
                }
                else
                {
                    // Cached data was missing or empty, so the packaged version and assetlist
                    // replace the cached ones. This is like the full copy, but without deleting
                    // the cache or copying lua.
                    cacheResLoader.Unload();
                    float t3 = Time.realtimeSinceStartup;
                    ABWwwLoader streamMd5Loader = new ABWwwLoader(assetListFileName, false, true);
                    yield return base.StartCoroutine(streamMd5Loader.LoadAsync(null, AssetBundleLoader.LoadType.Stream));

                    WaitForFileWrite writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(versionFileName), strLocalVersion);
                    yield return writeWait;

                    writeWait = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(assetListFileName), streamMd5Loader.MainAsset<TextAsset>().bytes);
                    yield return writeWait;

                    streamMd5Loader.Unload();
                    streamMd5Loader = null;

                    if (Time.realtimeSinceStartup - t3 > 2)
                    {
                        Debug.LogError("DeComposeResource use time too long！3");
                    }
                }
            }
        }
        /// <summary>
        /// 对比版本文件
        /// </summary>
        protected IEnumerator OnCompareVersion(Action<int> oncall, bool isFirst)
        {
            // Results go through oncall: -1 when either version.txt is missing, 1 when the first
            // field differs, 2 when the resource or lua field differs, and 0 when they all match.
            float t1 = Time.realtimeSinceStartup;
            ABWwwLoader cacheResLoader = new ABWwwLoader(versionFileName, false, true);
            yield return base.StartCoroutine(cacheResLoader.LoadAsync(null, AssetBundleLoader.LoadType.Cache));
            string strLocalVersion = cacheResLoader.text;
            cacheResLoader.Unload();
            cacheResLoader = null;

            // Only a null cached text counts as missing here, while the server text is also
            // rejected when it is empty.
            if (null == strLocalVersion)
            {
                Debug.Log("no find the local version.txt");
                oncall(-1);
                yield break;
            }
            if (Time.realtimeSinceStartup - t1 > 1)
            {
                Debug.LogError("OnCompareVersion use too long time! 1");
            }
            t1 = Time.realtimeSinceStartup;
            ABWwwLoader serverVesLoder = new ABWwwLoader(ResourcePath.GetServerFilePath(versionFileName), true, true);
            yield return base.StartCoroutine(serverVesLoder.LoadAsync());

            string strServerRes = serverVesLoder.text;
            serverVesLoder.Unload();
            serverVesLoder = null;

            if (string.IsNullOrEmpty(strServerRes))
            {
                Debug.Log("no find the server version.txt");
                oncall(-1);
                yield break;
            }
            if (Time.realtimeSinceStartup - t1 > 6)
            {
                Debug.LogError("OnCompareVersion use too long time! 2");
            }

            // Fields are split on ':' and compared as strings in order, so the first difference
            // decides the code. Local "3:12:7" against server "3:13:8" gives 2, and "4:12:7"
            // against "3:12:7" gives 1. The lua field is compared only when the local text has a
            // third field.
            string[] arrLocalVersions = strLocalVersion.Split(':');
            string[] arrServerVersions = strServerRes.Split(':');
            Debug.Log(string.Format("isPre:{0},localV:{1},serverV:{2}", UpdateParmsData.isPreServer, strLocalVersion, strServerRes));

            if (arrLocalVersions[0] != arrServerVersions[0])
            {
                oncall(1);
            }
            else if (arrLocalVersions[1] != arrServerVersions[1])//资源
            {
                oncall(2);
            }
            else if (arrLocalVersions.Length > 2 && arrLocalVersions[2] != arrServerVersions[2])//lua
            {
                oncall(2);
            }
            else
            {
                oncall(0);
            }
        }

        /// <summary>
        /// 解析下载的走trunk下的md5文件
        /// </summary>
        protected IEnumerator InitAssetMd5Info()
        {
            // Loads the cached assetlist. A missing or empty file leaves the version strings and
            // the dictionaries unchanged.
            ABWwwLoader cacheMd5Loader = new ABWwwLoader(assetListFileName, false, true);
            yield return base.StartCoroutine(cacheMd5Loader.LoadAsync(null, AssetBundleLoader.LoadType.Cache));
            byte[] objTxtLocal = cacheMd5Loader.bytes;
            cacheMd5Loader.Unload();
            cacheMd5Loader = null;

            if (null == objTxtLocal || objTxtLocal.Length == 0)
            {
                Debug.Log("load local assetList fail!");
                yield break;
            }

            WaitForSerialze<UpdateFileInfoDic> wairtFor = new WaitForSerialze<UpdateFileInfoDic>(objTxtLocal);
            yield return wairtFor;
            UpdateFileInfoDic dataLocalFile = wairtFor.tObj;
            if (null != dataLocalFile)
            {
                // On success the cached versions become the current ones in UpdateParmsData, and
                // both dictionaries are replaced, not merged.
                UpdateParmsData.strResVersion = dataLocalFile.strResVersion;
                UpdateParmsData.strAppVersion = dataLocalFile.strAppVersion;
                UpdateParmsData.strCodeVersion = dataLocalFile.strCodeVersion;
                m_dicResVesData = dataLocalFile.dicResInfo;
                m_dicLuaVesData = dataLocalFile.dicLuaInfo;
            }
            else
            {
                Debug.LogError("InitAssetMd5Info error!");
            }
            yield break;
        }

        /// <summary>
        /// 解析资源ab映射表
        /// </summary>
        protected IEnumerator InitMaifestInfo()
        {
            // mergeConfig maps an asset path to the bundle and asset name it was merged into. The
            // table is kept only if deserialization succeeds, so a failure leaves the previous
            // table in place.
            ABFileLoader mergeLoader = new ABFileLoader("mergeConfig");
            yield return base.StartCoroutine(mergeLoader.LoadAsync());
            WaitForSerialze<MergeResConfigB> wairtFor = new WaitForSerialze<MergeResConfigB>(mergeLoader.MainAsset<TextAsset>().bytes);
            yield return wairtFor;
            MergeResConfigB data = wairtFor.tObj;
            if (null != data)
            {
                m_dicAssetsToAb = data.dicMerge;
            }
            else
            {
                Debug.LogError("InitMaifestInfo error!");
            }
            mergeLoader.Unload();

            ABFileLoader mainfestLoader = new ABFileLoader(ResourcePath.strManifestFile, false);
            yield return base.StartCoroutine(mainfestLoader.LoadAsync());
            // The manifest object is read out of its bundle before the loader is unloaded with
            // false.
            m_mainfest = mainfestLoader.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            mainfestLoader.Unload(false);
            mainfestLoader = null;
        }

        /// <summary>
        /// 比较文件MD5码
        /// </summary>
        /// <param name="intLv">0：一般，1：强制，2：重置</param>
        protected IEnumerator CompareAssetAndDownload(int intLv = 0)
        {
            // The state moves from CheckUpdate to Updating, then stays there on success or becomes
            // UpdateFailed or NoFreeSpace. A missing local assetlist or unreadable list data
            // returns with the state still CheckUpdate.
            m_updateStateMVo.m_updateState = UpdateState.CheckUpdate;
            ABWwwLoader cacheMd5Loader = new ABWwwLoader(assetListFileName, false, true);
            yield return base.StartCoroutine(cacheMd5Loader.LoadAsync(null, AssetBundleLoader.LoadType.Cache));
            byte[] byteMd5Local = cacheMd5Loader.bytes;

            if (null == byteMd5Local)
            {
                Debug.Log("load local assetList fail! 1");
                cacheMd5Loader.Unload();
                yield break;
            }
            if (byteMd5Local.Length == 0)
            {
                Debug.Log("load local assetList fail! 2");
                cacheMd5Loader.Unload();
                yield break;
            }
            Debug.Log("Read local Md5 list!, bytes length:" + byteMd5Local.Length);
            cacheMd5Loader.Unload();
            cacheMd5Loader = null;

            // The server assetlist and version.txt are both fetched before any download, so the
            // server version written at the end is the one fetched together with this list.
            ABWwwLoader serverMd5Loder = new ABWwwLoader(ResourcePath.GetServerFilePath(assetListFileName), true, true);
            yield return base.StartCoroutine(serverMd5Loder.LoadAsync());
            TextAsset objTxtServer = serverMd5Loder.MainAsset<TextAsset>();
            if (null == objTxtServer)
            {
                m_updateStateMVo.m_updateState = UpdateState.UpdateFailed;
                Debug.Log("load server assetList fail! 1:" + ResourcePath.GetServerFilePath(assetListFileName));
                serverMd5Loder.Unload();
                yield break;
            }
            if (objTxtServer.bytes.Length == 0)
            {
                m_updateStateMVo.m_updateState = UpdateState.UpdateFailed;
                Debug.Log("load server assetList fail! 2:" + ResourcePath.GetServerFilePath(assetListFileName));
                serverMd5Loder.Unload();
                yield break;
            }
            Debug.Log("Read server Md5 list!, bytes length:" + objTxtServer.bytes.Length);

            byte[] byteMd5Server = objTxtServer.bytes;
            objTxtServer = null;
            serverMd5Loder.Unload();
            serverMd5Loder = null;

            ABWwwLoader serverVesLoder = new ABWwwLoader(ResourcePath.GetServerFilePath(versionFileName), true, true);
            yield return base.StartCoroutine(serverVesLoder.LoadAsync());
            string strServerVes = serverVesLoder.text;
            serverVesLoder.Unload();
            serverVesLoder = null;

            if (string.IsNullOrEmpty(strServerVes))
            {
                m_updateStateMVo.m_updateState = UpdateState.UpdateFailed;
                Debug.Log("load server version.txt fail!");
                yield break;
            }

            WaitForSerialze<UpdateFileInfoDic> waitforSerial = new WaitForSerialze<UpdateFileInfoDic>(byteMd5Local);
            yield return waitforSerial;
            UpdateFileInfoDic dataLocalFile = waitforSerial.tObj;

            waitforSerial = new WaitForSerialze<UpdateFileInfoDic>(byteMd5Server);
            yield return waitforSerial;
            UpdateFileInfoDic dataServerFile = waitforSerial.tObj;
            UpdateFileInfoDic dataCacheFile = null;

            if (null == dataLocalFile || null == dataServerFile)
            {
                Debug.Log("assetlist data unserial error!" + dataLocalFile + ":" + dataServerFile);
                yield break;
            }
            // The total size is the sum of the resource and lua download lists. It is checked
            // against free disk space before any download starts.
            m_updateStateMVo.m_totalUpdateSize = 0;

            // Download lists are worked out separately for resources and lua. Each uses the local
            // and server version strings and file tables, plus the matching member dictionary.
            WaitForGetDownList waitforGetDownlist = new WaitForGetDownList(dataLocalFile.strResVersion, dataServerFile.strResVersion, dataLocalFile.dicResInfo, dataServerFile.dicResInfo, m_dicResVesData);
            yield return waitforGetDownlist;
            List<UpdateFileInfo> downResList = waitforGetDownlist.downList;
            m_updateStateMVo.m_totalUpdateSize += waitforGetDownlist.size;

            waitforGetDownlist = new WaitForGetDownList(dataLocalFile.strCodeVersion, dataServerFile.strCodeVersion, dataLocalFile.dicLuaInfo, dataServerFile.dicLuaInfo, m_dicLuaVesData);
            yield return waitforGetDownlist;
            List<UpdateFileInfo> downLuaList = waitforGetDownlist.downList;
            m_updateStateMVo.m_totalUpdateSize += waitforGetDownlist.size;

            if (!JhSDKInterface.Instance.IsEnoughFreeDisk(m_updateStateMVo.m_totalUpdateSize))
            {
                m_updateStateMVo.m_updateState = UpdateState.NoFreeSpace;
                yield break;
            }
            m_updateStateMVo.m_updateState = UpdateState.Updating;
            m_updateStateMVo.m_totalUpdateCount = downResList.Count + downLuaList.Count;
            m_updateStateMVo.m_currentUpdateCount = 0;
            m_updateStateMVo.m_currentUpdateSize = 0;
            // dataCacheFile starts from the local versions and the member dictionaries. Each
            // version is raised to the server's only when its own download list finished with no
            // failures.
            dataCacheFile = new UpdateFileInfoDic();
            dataCacheFile.dicResInfo = m_dicResVesData;
            dataCacheFile.dicLuaInfo = m_dicLuaVesData;
            dataCacheFile.strAppVersion = dataLocalFile.strAppVersion;
            dataCacheFile.strResVersion = dataLocalFile.strResVersion;
            dataCacheFile.strCodeVersion = dataLocalFile.strCodeVersion;

            bool hasFailLoad = false;
            if (downResList.Count > 0)
            {
                Debug.Log(dataLocalFile.strResVersion + ": " + dataServerFile.strResVersion + " file num1:" + downResList.Count);

                // DownResHelper reports each finished file through OnDownProcess, which updates
                // the count and size progress.
                DownResHelper downHelper = new DownResHelper(this, dataCacheFile, downResList, OnDownProcess);
                yield return downHelper;

                if (downHelper.listFail.Count == 0)
                {
                    dataCacheFile.strResVersion = dataServerFile.strResVersion;
                }
                else
                {
                    hasFailLoad = true;
                    Debug.LogError("load res end, fail file num:" + downHelper.listFail.Count);
                }
            }
            if (downLuaList.Count > 0)
            {
                Debug.Log(dataLocalFile.strCodeVersion + ": " + dataServerFile.strCodeVersion + " file num2:" + downLuaList.Count);
                DownResHelper downHelper = new DownResHelper(this, dataCacheFile, downLuaList, OnDownProcess);
                yield return downHelper;

                if (downHelper.listFail.Count == 0)
                {
                    dataCacheFile.strCodeVersion = dataServerFile.strCodeVersion;
                }
                else
                {
                    hasFailLoad = true;
                    Debug.LogError("load lua end, fail file num:" + downHelper.listFail.Count);
                }
            }

            if (m_updateStateMVo.m_totalUpdateCount == 0)
            {
                Debug.Log("no down!");
            }

            // The assetlist is saved even after failures, so the files that did finish are
            // recorded.
            WaitForFileWrite writeWaitVes = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(assetListFileName), UpdateUtils.SerializeToBytes(dataCacheFile));
            yield return writeWaitVes;
            if (!string.IsNullOrEmpty(writeWaitVes.error))
            {
                Debug.Log("write assetlist failed!2");
                hasFailLoad = true;
            }

            // version.txt is replaced with the server text only when every download and the
            // assetlist write succeeded. Otherwise the old version stays, and the next comparison
            // still finds a difference.
            if (!hasFailLoad)
            {
                writeWaitVes = new WaitForFileWrite(ResourcePath.GetDecompressFilePath(versionFileName), strServerVes);
                yield return writeWaitVes;
                if (!string.IsNullOrEmpty(writeWaitVes.error))
                {
                    Debug.Log("write version failed!3");
                }
            }
            else
            {
                m_updateStateMVo.m_updateState = UpdateState.UpdateFailed;
            }

            // UpdateParmsData takes the versions actually reached. After a partial failure these
            // can mix server and local values.
            UpdateParmsData.strResVersion = dataCacheFile.strResVersion;
            UpdateParmsData.strCodeVersion = dataCacheFile.strCodeVersion;
            UpdateParmsData.strAppVersion = dataCacheFile.strAppVersion;
            yield break;
        }
        /// <summary>
        /// 下载监听
        /// </summary>
        void OnDownProcess(int intNum, int intHasDown, UpdateFileInfo file)
        {
            // intNum is added to the file count and the file's own size to the byte count;
            // intHasDown is not used.
            m_updateStateMVo.m_currentUpdateCount += intNum;
            m_updateStateMVo.m_currentUpdateSize += file.size;
        }

        /// <summary>
        /// Returns an int that callers use as a LoadType. A listed bundle gives its location masked
        /// to the InLocalPath bit, which is 0 when the bit is clear. An unlisted bundle found in
        /// the cache gives Cache, and anything else gives Stream.
        /// </summary>
        public int GetResLocation(string abName)
        {
            if (m_dicResVesData.ContainsKey(abName))
            {
                return m_dicResVesData[abName].location & UpdateFileTag.InLocalPath;
            }else if(ResourcePath.ExitsLocalFile(abName))
            {
                return AssetBundleLoader.LoadType.Cache;
            }
            return AssetBundleLoader.LoadType.Stream;
        }

        /// <summary>
        /// 获取资源的ab名
        /// 根据资源路径作部分合并处理，合成一个ab（解决一文件多ab问题）
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <param name="abName">Ab名</param>
        public void GetAbName(string path, out string abName,out string assetName)
        {
            // A mapped path returns the merged bundle and the asset name inside it. Any other path
            // becomes its own bundle named by the lowercased path, so "UI/Main" gives "ui/main",
            // and assetName stays null.
            assetName = null;
            if (m_dicAssetsToAb.ContainsKey(path))
            {
                MergeBundleConfigBVo vo = m_dicAssetsToAb[path];
                abName = vo.strBundle;
                assetName = vo.strAssetName;
            }
            else
            {
                abName = path.ToLower();
            }
        }

        /// <summary>
        /// 获取bundle的依赖列表
        /// </summary>
        /// <param name="strBundleName">bundle名称，不包括后缀名</param>
        public string[] GetAllDependencies(string strBundleName)
        {
            // Before InitMaifestInfo has loaded the manifest, this returns an empty array.
            return (null == m_mainfest) ? new string[0] : m_mainfest.GetAllDependencies(strBundleName);
        }

        /// <summary>
        /// 通过资源加载器加载资源
        /// </summary>
        /// <param name="loader">资源加载器</param>
        /// <param name="callback">回调</param>
        /// <param name="isUnloadBundle">是否卸载AB包</param>
        public void LoadOrDownload(AssetBundleLoader loader, Action<AssetBundleLoader> callback = null, bool isUnloadBundle = true)
        {
            // Starts StartLoadOrDownload as a coroutine on this component. Callers that need to
            // wait for the result can yield on StartLoadOrDownload directly.
            base.StartCoroutine(StartLoadOrDownload(loader, callback, isUnloadBundle));
        }
        public IEnumerator StartLoadOrDownload(AssetBundleLoader loader, Action<AssetBundleLoader> callback = null, bool isUnloadBundle = true)
        {
            yield return base.StartCoroutine(loader.LoadAsync());

            // The callback runs before the unload, so it can still read assets from the loader.
            if (null != callback)
            {
                callback(loader);
            }

            // Unload(false) is skipped when the caller keeps the bundle open for later loads.
            if (isUnloadBundle)
            {
                loader.Unload(false);
            }
        }
    }
}
