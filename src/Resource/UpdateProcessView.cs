/*
 * Drives the auto-update screen. Init creates or reuses a single view, and the updater then
 * changes the shared UpdateStateMVo. Every other frame, Update reads that state and refreshes the
 * label, progress bar and alert. In the app-download phase it also polls DownApk. The view
 * destroys itself one second after End, and OnDestroy releases the downloader and unloads unused
 * assets. The alert's buttons either start the app package download or quit.
 */
using System;
using Soldevio.Core;
using Resource;
using Tor_Updater;
using UnityEngine;


namespace Resource
{ 
	/// <summary>
	/// 自动更新界面
	/// </summary>
	public class UpdateProcessView : MonoBehaviour
	{
	    /// <summary>
	    /// Set in Awake and cleared in OnDestroy. Init uses it to decide between loading the prefab
	    /// and reusing the live view.
	    /// </summary>
	    private static UpdateProcessView m_instance;
	    private float m_fltEndTime;
	    private int m_stepUpdate;
        /// <summary>
        /// Makes the prefab's resource unload run once per enable, after the view exists.
        /// </summary>
        private bool m_hasUnload;

		/// <summary> 显示进度条信息 </summary>
		private UILabel m_updateTipsLabel;
        /// <summary> 资料进度条 </summary>
        private UISprite m_spProcess;
	    private UpdateStateMVo m_updateStateMvo;

		/// <summary> 资料 Mb换算单位 </summary>
		private float m_fltRate = 1024f * 1024f;
		/// <summary> 程序 Mb换算单位 </summary>
		private float m_fltAppRate = 1024f * 1024f;

		private UpdateProcessAlertWidget m_alertWidget;
		

        /// <summary>
        /// The first call loads the prefab asynchronously. AddComponent runs Awake, which sets
        /// m_instance, then the state record is assigned and call runs. Later calls reuse the
        /// instance and invoke call synchronously.
        /// </summary>
        public static void Init(UpdateStateMVo mvo, Action call)
        {
            if (null == m_instance)
            {
                UIModelManager.Instance.GetUIGameObject("UIPb/Update/UIUpdateView",
                    (obj, par) => { 
                        UpdateProcessView view = obj.AddComponent<UpdateProcessView>();
                        view.updateStateMvo = mvo;
                        obj.SetActive(true);
                        call();
                    }, null, true, null);
            }
            else
            {
                m_instance.updateStateMvo = mvo;
                m_instance.gameObject.SetActive(true);
                call();
            }
        }

        public static void Destroy()
        {
            if (null != m_instance)
            {
                NGUITools.Destroy(m_instance.gameObject);
            }
        }

        public UpdateStateMVo updateStateMvo
        {
            set { m_updateStateMvo = value; }
        }

	    private void Awake()
	    {
            m_instance = this;
	        m_updateTipsLabel = NxUICommonTools.GetChild<UILabel>(gameObject, "BarLabel");
            m_spProcess = NxUICommonTools.GetChild<UISprite>(gameObject, "Bar");
            m_spProcess.fillAmount = 0;
            m_spProcess.gameObject.SetActive(false);

		    m_alertWidget = new UpdateProcessAlertWidget();
		    m_alertWidget.Load(NxUICommonTools.GetChild(gameObject, "ObjAlert"), OnClickDown, OnClickQuit);
	    }

        private void OnEnable()
        {
            // Resets per-show state, so a reused view unloads again and restarts the one-second
            // end timer.
            m_hasUnload = false;
            m_fltEndTime = 0f;
        }

        private void Update()
	    {
            if (!m_hasUnload)
            {
                m_hasUnload = true;
                UIModelManager.Instance.UnLoad("UIPb/Update/UIUpdateView", false);
            }
	        if (m_updateTipsLabel != null)
	        {
	            m_stepUpdate++;
	            // Even counts return early, so the display refreshes on every other frame only.
	            if ((m_stepUpdate % 2) == 0)
	            {
	                // 得休息下.
	                return;
	            }

	            switch (m_updateStateMvo.m_updateState)
	            {
	                    case UpdateState.Connecting:
	                    m_updateTipsLabel.text = "正在鏈接服務器...";
                    break;
	                case UpdateState.Uncompress:
	                    m_updateTipsLabel.text = string.Format("正在解壓資源({0}%)", 
                            (m_updateStateMvo.m_currentUncompressSize * 100) / m_updateStateMvo.m_totalUncompressSize);
	                    if (m_spProcess.gameObject.activeSelf)
	                    {
	                        m_spProcess.gameObject.SetActive(false);
	                    }
	                    break;
	                case UpdateState.CheckUpdate:
					    m_updateTipsLabel.text = "正在檢查資源更新...";
					    break;
                case UpdateState.StartDownApp:
				        m_updateTipsLabel.text = "準備載入新包...";
				        // Runs on every refresh, so Open checks activeSelf instead of reactivating
				        // the panel.
				        m_alertWidget.SetState(m_updateStateMvo.m_updateState);
                        m_alertWidget.Open();
                        break;
                case UpdateState.DownAppUpdating:
                        // Polls the downloader. Once it is done, the end handler runs once,
                        // because the state moves to DownAppEnd.
                        if (DownApk.Instance.IsDone)
                        {
                            DownApk.Instance.OnDownloadEnd();
                            m_updateStateMvo.m_updateState = UpdateState.DownAppEnd;
                        }
                        else
                        {
                            if (!m_spProcess.gameObject.activeSelf)
                            {
                                m_spProcess.gameObject.SetActive(true);
                            }
                            // Bytes are shown as MB to two decimals, for example 5242880 / 1048576
                            // gives "5.00".
                            m_updateTipsLabel.text = string.Format("正在載入遊戲包({0}M/{1}M)",
												(DownApk.Instance.GetCurFileSize() / m_fltAppRate).ToString("f2"),
                                                (DownApk.Instance.GetTotalFileSize() / m_fltAppRate).ToString("f2"));
					        m_spProcess.fillAmount = DownApk.Instance.GetProgress();
                        }
                        break;
                case UpdateState.DownAppEnd:
					    m_updateTipsLabel.text = "載入完成，準備安裝...";
                        m_spProcess.fillAmount = 1;
                        break;
                case UpdateState.Updating:
                        if (!m_spProcess.gameObject.activeSelf)
                        {
                            m_spProcess.gameObject.SetActive(true);
                        }
                        m_updateTipsLabel.text = string.Format("正在載入資源,共({0}M/{1}M)({2}/{3})",
                            (m_updateStateMvo.m_currentUpdateSize/m_fltRate).ToString("f2"),
                            (m_updateStateMvo.m_totalUpdateSize/m_fltRate).ToString("f2"), 
                            m_updateStateMvo.m_currentUpdateCount, 
                            m_updateStateMvo.m_totalUpdateCount);
                        // Multiplying by 1.0f forces floating-point division, for example 3 MB of
                        // 12 MB gives 0.25.
                        m_spProcess.fillAmount = (1.0f*m_updateStateMvo.m_currentUpdateSize) /
                                                 m_updateStateMvo.m_totalUpdateSize;
                        break;
	                case UpdateState.End:
                        m_spProcess.fillAmount = 1;
                        m_updateTipsLabel.text = "資源載入完成";
                        // smoothDeltaTime is added on refresh frames only, so the view closes once
                        // those sums reach one second.
                        m_fltEndTime += Time.smoothDeltaTime;
                        if (1 <= m_fltEndTime)
                        {
                            m_fltEndTime = 0;
                            NGUITools.Destroy(this.gameObject);
                        }
                        break;
                    case UpdateState.NoFreeSpace:
                        m_alertWidget.SetState(m_updateStateMvo.m_updateState);
                        m_alertWidget.Open();
                        break;
	            }
	        }
	    }

	    private void OnDestroy()
	    {
	        m_instance = null;
            // Tears down the downloader and frees assets and memory that the update screen held.
            DownApk.Instance.DestroyDown();
            UnityEngine.Resources.UnloadUnusedAssets();
            System.GC.Collect();
	    }

	    /// <summary>
	    /// 确认本次更新
	    /// </summary>
		void OnClickDown()
		{
			// In DownApp mode the package downloads in-game. Otherwise the URL is handed to the
			// system to open externally.
			if (AppConfig.updateAppType == AppConfig.UpdateAppType.DownApp)
			{
                m_updateStateMvo.m_updateState = UpdateState.DownAppUpdating;
				string url = ResourcePath.GetLoadAppUrl();
				int index = url.LastIndexOf("/");
				// The URL's last segment must contain ".apk". For example, ".../game.apk" with
				// strAppVersion "1.2" saves as "game1.2.apk".
				string strName = url.Substring(index + 1, url.Length - index - 1);
                strName = strName.Substring(0, strName.LastIndexOf(".apk"));
                strName = strName + UpdateParmsData.strAppVersion + ".apk";
                DownApk.Instance.Begin(url, strName);
				m_alertWidget.Close();
			}
			else
			{
				Application.OpenURL(ResourcePath.GetLoadAppUrl()); 
			}
		}

	    /// <summary>
		/// 取消下载
		/// </summary>
		void OnClickQuit()
	    {
	        Application.Quit();
	    }
	}
}
