/*
 * Receives SDK results as single-string method calls on a persistent Unity component and forwards
 * each one to a same-named function in the Lua table SDKCallback. Instance finds or creates the
 * component, and every public handler logs its parameter before passing it to ToLuaCall. ToLuaCall
 * turns null into an empty string. It does nothing when the Lua manager, the table or the function
 * is missing.
 */
using UnityEngine;
using Soldevio.Core;
using LuaInterface;
using LitJson;

namespace Soldevio.SDK
{
    public class JhSDKCallback : MonoBehaviour
    {
        public const string CALLBACK_GAMEOBJECT_NAME = "JunhaiSDK";
        public const string ServerLoginUrl = "http://203.0.113.2/user/junhai/login.php";

        /// <summary>
        /// Resolved lazily: an existing GameObject with the callback name is reused as is, and only
        /// a newly created one is marked to survive scene loads.
        /// </summary>
        public static JhSDKCallback Instance
        {
            get
            {
                if (null == m_instance)
                {
                    GameObject gameObj = GameObject.Find( CALLBACK_GAMEOBJECT_NAME );
                    if (null == gameObj)
                    {
                        gameObj = new GameObject( CALLBACK_GAMEOBJECT_NAME );
                        GameObject.DontDestroyOnLoad( gameObj );
                        m_instance = gameObj.AddComponent<JhSDKCallback>();
                    }
                    else
                    {
                        // GetComponent yields null if the found object lacks this component, so
                        // Instance can return null and retry the lookup on the next access.
                        m_instance = gameObj.GetComponent<JhSDKCallback>();
                    }
                }

                return m_instance;
            }
        }

        /// <summary>
        /// The literal passed to ToLuaCall must match the Lua function name. For example,
        /// InitSus(null) reaches SDKCallback.InitSus with an empty string.
        /// </summary>
        public void InitSus( string param = null )
        {
            Log( "Init sus" + param );
            ToLuaCall( "InitSus", param );
        }

        public void InitFail( string param = null )
        {
            Log( "Init fail" + param );
            ToLuaCall( "InitFail", param );
        }

        public void LoginSus( string param = null )
        {
            Log( "LoginSus" + param );
            ToLuaCall( "LoginSus", param );

        }

        public void LoginFail( string param = null )
        {
            Log( "LoginFail" + param );
            ToLuaCall( "LoginFail", param );
        }

        public void LogOut( string param = null )
        {
            Log( "LogOut" + param );
            ToLuaCall( "LogOut", param );
        }

        public void LogOutFail( string param = null )
        {
            Log( "LogOutFail" + param );
            ToLuaCall( "LogOutFail", param );
        }

        public void ShowExitUI( string param = null )
        {
            Log( "ShowExitUI" + param );
            ToLuaCall( "ShowExitUI", param );
        }

        public void PayBack( string param = null )
        {
            Log( "PayBack" + param );
            ToLuaCall( "PayBack", param );
        }

        public void FacebookShareBack( string param = null )
        {
            Log( "FacebookShareBack" + param );
            ToLuaCall( "FacebookShareBack", param );
        }

        public void FacebookFInGameBack( string param = null )
        {
            Log( "FacebookFInGameBack" + param );
            ToLuaCall( "FacebookFInGameBack", param );
        }
        
        public void FacebookCanInvateBack( string param = null )
        {
            Log( "FacebookCanInvateBack" + param );
            ToLuaCall( "FacebookCanInvateBack", param );
        }

        public void FacebookInviteBack( string param = null )
        {
            Log( "FacebookInviteBack" + param );
            ToLuaCall( "FacebookInviteBack", param );
        }
        public void LazyCallBack( string param = null )
        {
            Log( "LazyCallBack" + param );
            ToLuaCall( "LazyCallBack", param );
        }

        private void Log( string param )
        {
        }

        /// <summary>
        /// Each lookup step is null-checked in turn (manager, then table, then function), so a
        /// missing Lua handler drops the callback without an error.
        /// </summary>
        private void ToLuaCall( string name, string parms )
        {
            if (null != LuaLoadManager.Instance)
            {
                if( null == parms ){
                    // Normalised here so the Lua side always receives a string rather than nil.
                    parms = string.Empty;
                }
                LuaTable table = LuaLoadManager.Instance.GetTable( "SDKCallback" );
                if( null != table )
                {
                    LuaFunction function = table.GetLuaFunction( name );
                    if( null != function ){
                        try
                        {
                            // The parameter is passed as the only argument, and nothing is
                            // returned to the caller.
                            function.Call<string>( parms );
                        }
                        finally
                        {
                            // The function reference is disposed even if the Lua call throws, and
                            // the exception still propagates to the handler's caller.
                            function.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared cache filled only by Instance; it stays null until a lookup finds or adds the
        /// component.
        /// </summary>
        static JhSDKCallback m_instance = null;
    }

}
