/*
 * Receives voice recording events on a GameObject named "RecordTool" and forwards each one to the
 * function of the same name in the Lua table "RecordCallback". Every event is dropped without
 * error when LuaLoadManager has no instance, the table is missing or the function is absent.
 */
using UnityEngine;
using LitJson;
using Resource;
using LuaInterface;

namespace Soldevio.Core
{
	/// <summary>
	/// 语音SDK统一回调.
	/// </summary>
    public class RecordCallback : MonoBehaviour
	{
		public const string CALLBACK_GAMEOBJECT_NAME = "RecordTool";
		private static RecordCallback _instance = null;
		public static RecordCallback Instance
		{
			get
			{
				// The object is shared with RecordManager, which looks it up by the same name; it
				// is marked DontDestroyOnLoad only when it is created here, not when it is found
				// already in the scene.
				if (null == _instance)
				{
					GameObject go = GameObject.Find(CALLBACK_GAMEOBJECT_NAME);
					if (null == go)
					{
						go = new GameObject(CALLBACK_GAMEOBJECT_NAME);
						DontDestroyOnLoad(go);
						_instance = go.AddComponent<RecordCallback>();
					}
					else
					{
						_instance = go.GetComponent<RecordCallback>();

						if (null == _instance)
						{
							_instance = go.AddComponent<RecordCallback>();
						}
					}
				}
				return _instance;
			}
		}

        public void OnStartRecording()
        {
            ToLuaCall("OnStartRecording");
        }
        public void OnCancelRecording()
        {
            ToLuaCall("OnCancelRecording");
        }
        public void OnStopRecording(string deltaTime)
        {
            ToLuaCall("OnStopRecording", deltaTime);
        }
        public void OnPlayingRecord()
        {
            ToLuaCall("OnPlayingRecord");
        }
        public void OnStopPlayRecord()
        {
            ToLuaCall("OnStopPlayRecord");
        }
		public void OnConvertOver(string fileName)
		{
			ToLuaCall("OnConvertOver", fileName);
		}
		public void OnResToStringOver(string content, byte[] bytes)
		{
			
			// Unlike ToLuaCall, this passes two arguments.
			if (null == LuaLoadManager.Instance) return;
			LuaTable tb = LuaLoadManager.Instance.GetTable("RecordCallback");
			if(null!=tb)
			{
				LuaFunction func = tb.GetLuaFunction("OnResToStringOver");
				if(null!=func)
				{
					try
					{
						func.Call(content,bytes);
					}
					finally
					{
						func.Dispose();
					}
				}
			}
		}
		
        public void ErrorEvent(string errType)
        {
            ToLuaCall("ErrorEvent", errType);
        }

        private void ToLuaCall(string method, string args = null)
        {
            if (null != LuaLoadManager.Instance)
            {
                // A null argument becomes an empty string, so the Lua side always receives one
                // string.
                args = args == null ? string.Empty : args;
				LuaTable tb = LuaLoadManager.Instance.GetTable("RecordCallback");
				if(null!=tb)
				{
					LuaFunction func = tb.GetLuaFunction(method);
					if(null!=func)
					{
						try
						{
							// The function is looked up anew on each call and disposed in the
							// finally block, so an exception from Lua still releases it before
							// reaching the caller.
							func.Call(args);
						}
						finally
						{
							func.Dispose();
						}
					}
				}
            }
        }
    }

	
}
