/*
 * Hosts the Lua VM as a singleton MonoBehaviour. New waits for ShaderManager's init callback
 * before adding the component to the LuaManager object. Awake creates the state, opens the native
 * libraries and binds C# types, and Start starts the VM, runs Main.lua, attaches a LuaLooper and
 * calls MainStart. Other code reaches Lua globals through Instance. Destroy calls
 * MainOnApplicationQuit, then Close calls MainOnDetroy and releases loader, looper and state,
 * after which the component is destroyed and Instance cleared.
 */
using System;
using UnityEngine;
using LuaInterface;

namespace Soldevio.Core
{
    /// <summary>
    /// lua加载管理
    /// </summary>
    public class LuaLoadManager : MonoBehaviour
    {
        /// <summary>
        /// 获取静态实例
        /// </summary>
        public static LuaLoadManager Instance
        {
            get
            {
                return m_instance;
            }
        }

        #region 事件
        private static System.Action OnGameInitEvent;
        #endregion

        /// <summary>
        /// 静态实例
        /// </summary>
        private static LuaLoadManager m_instance = null;

        /// <summary>
        /// lua状态
        /// </summary>
        private LuaState m_luaState = null;
        /// <summary>
        /// 文件加载
        /// </summary>
        private LuaFileLoader m_loader;
        /// <summary>
        /// lua协调
        /// </summary>
        private LuaLooper m_loop = null;
        /// <summary>
        /// 上一次程序运行时间
        /// </summary>
        private float m_fltLastTime = 0.0f;

        #region static LuaCSFunction
        static LuaCSFunction _MakeRef = null;
        static LuaCSFunction _FastTween=null;
        static LuaCSFunction _KillTween = null;
        static LuaCSFunction _KillAllTween = null;
        #endregion

        /// <summary>
        /// 创建一个新的lua管理对象
        /// </summary>
        public static void New()
        {
            // Instance stays null until ShaderManager invokes this callback. If no active object
            // named LuaManager exists, Find returns null and AddComponent throws.
            ShaderManager.Instance.Init(
                delegate()
                {
                    GameObject go = GameObject.Find("LuaManager");
                    m_instance = go.AddComponent<LuaLoadManager>();
                }
            );

        }

        /// <summary>
        /// 删除静态lua对象
        /// </summary>
        public static void Destroy()
        {
            if (null != m_instance)
            {
                // Runs the quit hook while the Lua state is still alive, before Close disposes it.
                m_instance.CallFunction("MainOnApplicationQuit");
                m_instance.Close();

                // Object.Destroy removes only this component, not the LuaManager GameObject.
                UnityEngine.Object.Destroy(m_instance);
                m_instance = null;
            }
        }


        /// <summary>
        /// 检查资源更新
        /// </summary>
        public static void CheckUpdate()
        {
        }

        /// <summary>
        /// 初始化lua虚拟机
        /// </summary>
        public void InitStart()
        {
            // Runs in this order: start the VM, register delegates, load Main.lua, then attach the
            // looper that drives Lua updates.
            m_luaState.Start();         //启动LUAVM
            DelegateFactory.Init();
            StartMain();
            StartLooper();
        }

        /// <summary>
        /// 执行一个lua文件
        /// </summary>
        /// <param name="filename"></param>
        public void DoFile(string filename)
        {
            m_luaState.DoFile(filename);
        }

        /// <summary>
        /// 回调类lua函数
        /// </summary>
        /// <param name="funcName"></param>
        public void CallFunction(string funcName)
        {
            // A missing global is skipped without error. The LuaFunction is disposed after each
            // call, so every call looks the name up again.
            LuaFunction func = m_luaState.GetFunction(funcName);
            if (func != null)
            {
                func.Call();
                func.Dispose();
            }
        }

        /// <summary>
        /// 回调类lua函数
        /// </summary>
        /// <param name="funcName"></param>
        /// <param name="parms"></param>
        public void CallFunction(string funcName, object parms)
        {
            LuaFunction func = m_luaState.GetFunction(funcName);
            if (func != null)
            {
                func.Call<object>(parms);
                func.Dispose();
            }
        }

        /// <summary>
        /// 调用lua函数并返回结果
        /// </summary>
        /// <param name="funcName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public object[] LazyCall(string funcName, params object[] args)
        {
            // Returns an empty array, not null, when the function is missing.
            object[] objs = new object[0];
            LuaFunction func = m_luaState.GetFunction(funcName);
            if (func != null)
            {
                objs = func.LazyCall(args);
                func.Dispose();
            }
            return objs;
        }

        /// <summary>
        /// 获取lua函数
        /// </summary>
        /// <param name="funcName"></param>
        public LuaFunction GetFunction(string funcName)
        {
            // The returned LuaFunction is not disposed here, unlike in CallFunction, so releasing
            // it is left to the caller.
            return m_luaState.GetFunction(funcName);
        }

        /// <summary>
        /// 读取一个lua表
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public LuaTable GetTable(string strName)
        {
            return m_luaState.GetTable(strName);
        }

        /// <summary>
        /// 手动触发垃圾回收下
        /// </summary>
        public void LuaGC()
        {
            m_luaState.LuaGC(LuaGCOptions.LUA_GCCOLLECT);
        }

        /// <summary>
        /// 关闭lua
        /// </summary>
        public void Close()
        {
            // MainOnDetroy is called while the state is still open. Each field is nulled after
            // release, so a second Close skips those releases.
            CallFunction("MainOnDetroy");

            if (m_loader != null)
            {
                m_loader.Dispose();
                m_loader = null;
            }

            if (null != m_loop)
            {
                m_loop.Destroy();
                UnityEngine.Object.Destroy(m_loop);
                m_loop = null;
            }

            if (null != m_luaState)
            {
                // A full collection runs before the state is disposed.
                m_luaState.LuaGC(LuaGCOptions.LUA_GCCOLLECT);
                m_luaState.Dispose();
                m_luaState = null;
            }
        }

        #region 初始化相关
        /// <summary>
        /// 开启lua协调
        /// </summary>
        void StartLooper()
        {
            m_loop = gameObject.AddComponent<LuaLooper>();
            m_loop.luaState = m_luaState;
        }

        /// <summary>
        /// 开启json
        /// </summary>
        protected void OpenCJson()
        {
            // Pushes the registry's _LOADED table and stores cjson and cjson.safe in it so that
            // require finds them. The _LOADED table stays on the stack until Awake resets the top.
            m_luaState.LuaGetField(LuaIndexes.LUA_REGISTRYINDEX, "_LOADED");
            m_luaState.OpenLibs(LuaDLL.luaopen_cjson);
            m_luaState.LuaSetField(-2, "cjson");

            m_luaState.OpenLibs(LuaDLL.luaopen_cjson_safe);
            m_luaState.LuaSetField(-2, "cjson.safe");
        }

        /// <summary>
        /// 加载lua程序入口
        /// </summary>
        void StartMain()
        {
            m_luaState.DoFile("Main.lua");
        }

        /// <summary>
        /// 打开lua库
        /// </summary>
        void OpenLibs()
        {
            m_luaState.OpenLibs(LuaDLL.luaopen_bit);
            m_luaState.OpenLibs(LuaDLL.luaopen_socket_core);

            OpenCJson();
        }
        #endregion

        #region Unity回调函数
        void Awake()
        {
            m_loader = new LuaFileLoader();
            m_luaState = new LuaState();

            OpenLibs();
            // Clears whatever OpenLibs left on the stack, such as the _LOADED table from
            // OpenCJson, before types are bound.
            m_luaState.LuaSetTop(0);
            LuaBinder.Bind(m_luaState);
            LuaCoroutine.Register(m_luaState, this);
        }

        /// <summary>
        /// 初始化lua框架相关
        /// </summary>
        void Start()
        {
            // Baseline for the elapsed time passed to the pause callback.
            m_fltLastTime = Time.realtimeSinceStartup;
            InitStart();
           
            CallFunction("MainStart");
        }

        void OnDestroy()
        {
        }

        void OnApplicationPause(bool pauseStatus)
        {
            LuaFunction func = m_luaState.GetFunction("MainOnApplicationPause");
            if (func != null)
            {
                // Sends the pause flag and the seconds since Start or the previous pause change.
                // For example, a baseline of 100 s and a pause at 130 s sends 30. The baseline is
                // then reset.
                func.Call(pauseStatus, Time.realtimeSinceStartup - m_fltLastTime);
                func.Dispose();
            }
            m_fltLastTime = Time.realtimeSinceStartup;
        }

        #endregion
    }
}
