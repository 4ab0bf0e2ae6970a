/*
 * Mobile update manager that performs the full online update. OnStartUpdate resolves network
 * access, the whitelist and the CDN addresses, then decompresses bundled resources and repeats the
 * version comparison until it gives a result other than -1. Result 0 means no update is needed.
 * Result 1 leaves the state at StartDownApp. Result 2 downloads changed resources, retrying after
 * UpdateFailed, and then reloads the file information. The callback runs only when the state
 * reaches End, so NoFreeSpace or result 1 leaves the caller waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Soldevio.SDK;
using LitJson;

namespace Resource
{
    public class WithUpdateManager : PhoneUpdateManager
    {
        /// <summary>
        /// Written by OnBackCompareVersion; -1 means the comparison must be run again.
        /// </summary>
        private int m_intCompareVesResult = 0;

        public override void CompareVersion(System.Action<int> oncall, bool isFirst = false)
        {
            StartCoroutine(this.OnCompareVersion(oncall, isFirst));
        }

        protected override IEnumerator OnStartUpdate(UpdateFinishCallback callback)
        {
            yield return StartCoroutine(this.RequestCdnInfo());
            yield return StartCoroutine(this.DeComposeResource());
            m_updateStateMVo.m_updateState = UpdateState.CheckUpdate;

            //版本比较结果
            m_intCompareVesResult = 0;
            while (true)
            {
                // The loop has no attempt limit; it repeats until OnCompareVersion reports a
                // result other than -1.
                yield return StartCoroutine(this.OnCompareVersion(OnBackCompareVersion, isFirst: true));
                if (m_intCompareVesResult != -1)
                {
                    break;
                }
            }

            //版本比较结果处理
            if (m_intCompareVesResult == 0)
            {
                //初始化app内置文件信息
                yield return StartCoroutine(this.InitAssetMd5Info());

                //返回更新管理器
                m_updateStateMVo.m_updateState = UpdateState.End;
                callback.Invoke();
            }
            else if (m_intCompareVesResult == 1)
            {
                //更新状态
                m_updateStateMVo.m_updateState = UpdateState.StartDownApp;
            }
            else if (m_intCompareVesResult == 2)
            {
                //更新状态
                m_updateStateMVo.m_updateState = UpdateState.Start;

                // Each UpdateFailed resets the state to Start and runs the download again, with no
                // cap on attempts.
                while (true)
                {
                    //开始比较线上最新版本文件信息，并且开始更新
                    yield return StartCoroutine(this.CompareAssetAndDownload(0));

                    //如果更新失败了，则重新开始更新
                    if (m_updateStateMVo.m_updateState == UpdateState.UpdateFailed)
                    {
                        m_updateStateMVo.m_updateState = UpdateState.Start;
                        continue;
                    }
                    break;
                }

                //初始化最新md5文件信息
                yield return StartCoroutine(this.InitMaifestInfo());

                //比较完后，返回更新管理器
                if (m_updateStateMVo.m_updateState != UpdateState.NoFreeSpace)
                {
                    // When NoFreeSpace is set, the state is left as it is so the view can keep
                    // showing it, and the callback does not run.
                    m_updateStateMVo.m_updateState = UpdateState.End;
                    callback.Invoke();
                }
            }
        }

        protected override void OnDownModuleRes(List<UpdateFileInfo> listRes, System.Action<int> onDownEnd)
        {
            StartCoroutine(StartDownModuleRes(listRes, onDownEnd));
        }

        protected override void OnCheckUpdate(int intLv, System.Action onCall)
        {
            // Module checks reopen the progress view, then compare and download for the given
            // level once it is ready.
            UpdateProcessView.Init(m_updateStateMVo, () =>
            {
                StartCoroutine(StartCheck(intLv, onCall));
            });
        }
        IEnumerator StartCheck(int intLv, System.Action onCall)
        {
            yield return StartCoroutine(this.CompareAssetAndDownload(intLv));

            if (m_updateStateMVo.m_updateState != UpdateState.NoFreeSpace)
            {
                m_updateStateMVo.m_updateState = UpdateState.End;
                onCall();
            }
        }

        IEnumerator RequestCdnInfo()
        {
            // While the device reports no reachability, this waits one frame per pass; the first
            // reachable check marks the network Enable, so later calls skip this loop.
            while (m_networkState == NetworkState.None)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Debug.Log("---network is disconnect---");
                    yield return m_networkState;
                }
                else
                {
                    m_networkState = NetworkState.Enable;
                }
            }

            /*discover whitelist*/
            string strWhiteListUrl = string.Empty;
            // The LAN setting selects the internal server and other builds use the public one; the
            // type query added next names the platform.
            if (UpdateParmsData.networkType == NetworkType.LAN)
            {
                //内网
                strWhiteListUrl = "http://lan-update.example/white.php";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                //外网
                strWhiteListUrl = "https://update-server.example/white.php";
            }
            else
            {
                //外网
                strWhiteListUrl = "https://update-server.example/white.php";
            }
            switch (Application.platform)
            {
                case RuntimePlatform.Android: strWhiteListUrl = string.Format("{0}?type=android", strWhiteListUrl); break;
                case RuntimePlatform.IPhonePlayer: strWhiteListUrl = string.Format("{0}?type=ios", strWhiteListUrl); break;
                default: strWhiteListUrl = string.Format("{0}?type=exe", strWhiteListUrl); break;
            }

            WWW whiteListW = new WWW(strWhiteListUrl);
            yield return whiteListW;

            // A failed request is only logged; parsing below then throws or finds no match,
            // leaving isInWhiteList unchanged.
            if (whiteListW.error != null)
            { 
                Debug.Log("request whitelist http fail:" + whiteListW.error);
            }

            try
            {
                JsonData whitelistJd = JsonMapper.ToObject(whiteListW.text);
                // The device id from the SDK call is compared with each whitelist entry; a match
                // switches the CDN request to test mode.
                string strUUID = Soldevio.SDK.JhSDKInterface.Instance.SDKCallWithReturn("getUUID");
                for (int i = 0; i < whitelistJd.Count; i++)
                {
                    if (strUUID == (string)whitelistJd[i])
                    {
                        UpdateParmsData.isInWhiteList = true;
                        break;
                    }
                }
            }
            catch
            {
                Debug.LogError("back whiteList parms error:" + whiteListW.text);
            }

            whiteListW.Dispose();

            /*app版本*/
            ABWwwLoader streamVesLoader = new ABWwwLoader(versionFileName, false);
            // The app version comes from the streaming copy of the version file, with line breaks
            // removed so it can go straight into the query string.
            yield return StartCoroutine(streamVesLoader.LoadAsync(null, AssetBundleLoader.LoadType.Stream));
            string strVersion = streamVesLoader.text.Replace("\r\n", string.Empty).Replace("\n", string.Empty);
            streamVesLoader.Unload(true);
            streamVesLoader = null;

            string strUrl = string.Empty;
            if (UpdateParmsData.networkType == NetworkType.LAN)
            {
                //内网
                strUrl = "http://lan-update.example/cdn.php";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                //外网
                strUrl = "https://update-server.example/cdn.php";
            }
            else
            {
                //外网
                strUrl = "https://update-server.example/cdn.php";
            }

            switch (Application.platform)
            {
                // test is 1 when the device is whitelisted or the build is Debug. For example, a
                // Debug Android build sends type=android, its channel, test=1 and ver set to the
                // trimmed version text.
                case RuntimePlatform.Android:strUrl += string.Format("?type=android&channel={0}&test={1}&ver={2}", UpdateParmsData.strGameChanneld,
                    UpdateParmsData.isInWhiteList || UpdateParmsData.versionType == VersionType.Debug ? 1 : 0, strVersion); break;
                case RuntimePlatform.IPhonePlayer: strUrl += string.Format("?type=ios&channel={0}&test={1}&ver={2}", UpdateParmsData.strGameChanneld,
                    UpdateParmsData.isInWhiteList || UpdateParmsData.versionType == VersionType.Debug ? 1 : 0, strVersion); break;
                default: strUrl += string.Format("?type=exe&channel={0}&test={1}&ver={2}", UpdateParmsData.strGameChanneld,
                    UpdateParmsData.isInWhiteList || UpdateParmsData.versionType == VersionType.Debug ? 1 : 0, strVersion); break;
            }

            WWW cdnW = new WWW(strUrl);
            yield return cdnW;

            if (cdnW.error != null)
            {
                // On a failed request isUpdate is cleared and the CDN paths stay unset, but
                // OnStartUpdate still goes on to decompression and version comparison.
                UpdateParmsData.isUpdate = false;
                Debug.Log(strUrl + ":request cnd http fail:" + cdnW.error);
                cdnW.Dispose();
                yield break;
            }
            Debug.Log(strUrl + "===request cdn=" + cdnW.text);

            try
            {
                JsonData backStr = JsonMapper.ToObject(cdnW.text);
                // One app address is picked at random from each returned list, spreading clients
                // over the entries.
                string strApkUrl = (string)backStr["apk_url"][Random.Range(0, backStr["apk_url"].Count)];
                string strPreApkUrl = (string)backStr["pre_apk_url"][Random.Range(0, backStr["pre_apk_url"].Count)];

                // All keys are read before either setter runs, so a missing key throws into the
                // catch before any path is set.
                ResourcePath.SetCdnPath((string)backStr["cdn_domain"], (string)backStr["pre_cdn_domain"]);
                ResourcePath.SetLoadAppUrl(strApkUrl, strPreApkUrl);
            }
            catch
            {
                Debug.LogError("back cdn parms error:" + cdnW.text);
                cdnW.Dispose();
                yield break;
            }
            cdnW.Dispose();
        }

        void OnBackCompareVersion(int intResult)
        {
            // Stores the result for the loop in OnStartUpdate to read after the comparison
            // coroutine finishes.
            this.m_intCompareVesResult = intResult;
        }
    }
}
