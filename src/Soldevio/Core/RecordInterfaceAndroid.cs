/*
 * Sends recording SDK calls to the current Unity Android activity through JNI, logging any
 * exception instead of throwing it.
 */
using UnityEngine;

namespace Soldevio.Core
{
	internal class RecordInterfaceAndroid : RecordInterface
	{
		private AndroidJavaObject _jo;
		
		public RecordInterfaceAndroid()
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				// Only the activity object is kept; the UnityPlayer class handle is released when
				// the using block ends.
				_jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}
		
		public override void SDKCall(string method, string param = null)
		{
			try
			{
                // A null param calls the Java method with no arguments, so the activity needs a
                // matching overload for each form used.
                if (param == null)
                {
                    _jo.Call(method);
                }
                else
                {
                    _jo.Call(method, param);
                }
			}
			catch (System.Exception e)
			{
				Debug.LogError("----Record AndroidCall Exception----: " + e);
			}
		}
		public override string SDKCallWithReturn(string method, string param = null)
		{
			try
			{
                if (param == null)
                {
                    return _jo.Call<string>(method);
                }
                else
                {
                    return _jo.Call<string>(method, param);
                }
			}
			catch (System.Exception e)
			{
				Debug.LogError("----Record AndroidCall Exception----: " + e);
				// Failure yields "0", the value the PC bridge returns.
				return "0";
			}
		}
		public override string SDKLazyCall(string method, string param = null)
		{
			param = param == null ? string.Empty : param;
			LitJson.JsonData jsonObj = new LitJson.JsonData();
			// The target method and its parameter travel as {"method", "params"} JSON to the
			// activity's LazyCall method.
			jsonObj["method"] = method;
			jsonObj["params"] = param;
			return SDKCallWithReturn("LazyCall", jsonObj.ToJson());
		}
	}
}
