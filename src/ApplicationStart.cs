using UnityEngine;
using Soldevio.Core;
using Resource;
using Soldevio;


public class AppConfig
{
    public const string buglyAndrod = "BUGLY_ANDROID_APP_ID";
    public const string buglyIOS = "BUGLY_IOS_APP_ID";
    public const string LanHttpWhite = "http://lan.gameserver.example/white.php";
    public const string WanHttpWhite = "https://wan.gameserver.example/white.php";
    public const string LanHttpCdn = "http://lan.gameserver.example/cdn.php";
    public const string WanHttpCdn = "https://wan.gameserver.example/cdn.php";
    public const int isPreCdn = 0;
    public const string strTipsLink = "正在鏈接服務器...";
    public const string strTipsUnpress = "正在解壓資源({0}%)";
    public const string strTipsCheckUpdate = "正在檢查資源更新...";
    public const string strTipsPrepareApp = "準備載入新包...";
    public const string strTipsDownApp = "正在載入遊戲包({0}M/{1}M)";
    public const string strTipsDownAppEnd = "載入完成，準備安裝...";
    public const string strTipsDownRes = "正在載入資源,共({0}M/{1}M)({2}/{3})";
    public const string strTipsDownResEnd = "資源載入完成";
    public const string strTipsApp = "遊戲包有更新，是否進行載入.";
    public const string strTipsNoFreeSpace = "手機可用儲存空間不足，請清理后再運行遊戲.";

    public static int updateAppType = UpdateAppType.GotoStore;
    public class UpdateAppType
    {
        /// <summary>
        /// 跳转应用商店
        /// </summary>
        public const int GotoStore = 1;

        /// <summary>
        /// 直接下载应用
        /// </summary>
        public const int DownApp = 2;
    }

}
public class ApplicationStart : MonoBehaviour
{
    private const string FirstEnterGameKey = "FirstEnterGameKey";
    public bool isDebugLoad = true;
    private bool m_turnResolution = false;
    private bool m_hasUpdate = true;

    void Awake()
    {
        if (!PlayerPrefs.HasKey(FirstEnterGameKey))
        {
            Debug.Log("------first enter game-----");
            UpdateParmsData.isFirstEnterGame = true;
            PlayerPrefs.SetInt(FirstEnterGameKey, 1);
        }
    }

    void Start()
    {

        ResourceManager.isDebug = isDebugLoad;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Screen.fullScreen = true;
            m_turnResolution = true;
        }
        StartCoroutine(UpdateManager.Instance.Load(OnUpdateFinish));
        BuglyAgent.ConfigDebugMode(false);
        BuglyAgent.ConfigAutoReportLogLevel(LogSeverity.LogError);
        BuglyAgent.ConfigAutoQuitApplication(false);
#if UNITY_ANDROID
        BuglyAgent.InitWithAppId(AppConfig.buglyAndrod);
#else 
        BuglyAgent.InitWithAppId(AppConfig.buglyIOS);
#endif
        BuglyAgent.EnableExceptionHandler();
    }



     void OnUpdateFinish()
    {
         Debug.Log("----StartGame----");
        InitComponent();
        ModulesLoader.Instance.InitModules();
    }

    void OnDestroy()
    {
        UnSerialConfig.Instance.StopUnSerialize();
        ModulesLoader.Instance.DestroyModels();
        GameNetWork.Instance.Clear();
    }

    void OnApplicationFocus()
    {
    }

    void OnApplicationPause()
    {
    }
    void OnApplicationQuit()
    {
        UnityUtils.bQuitApp = true;
        UnSerialConfig.Instance.StopUnSerialize();
        ModulesLoader.Instance.DestroyModels();
        GameNetWork.Instance.Clear();
    }

    void Update()
    {
        float now = Time.time;
        float delta = Time.smoothDeltaTime;
        SoundManager.Instance.Update(now, delta);

        m_hasUpdate = true;
        if (Input.GetKeyDown(KeyCode.Escape)){
            Soldevio.SDK.JhSDKInterface.Instance.SDKCall("exit", null);
            }
    }


    void FixedUpdate()
    {
        if (m_hasUpdate)
        {
            m_hasUpdate = false;
            float now = Time.fixedTime;
            float delta = Time.fixedDeltaTime;

            if (LuaToCsInterface.Instance.isBackToLogin)
            {
                LuaToCsInterface.Instance.OnBackToLogin();
            }
            GameNetWork.Instance.Update(now, delta);
        }      
    }


    void InitComponent()
    {
        GameObject Gesture = GameObject.Find("Gesture");
        if (null == Gesture)
        {
            Gesture = new GameObject();
            Gesture.name = "Gesture";           
        }
    }
}
