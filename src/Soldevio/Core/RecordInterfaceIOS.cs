/*
 * Implements the bridge for iPhone players; here SDKCall makes no native call, and
 * SDKCallWithReturn returns an empty string where the Android failure path returns "0".
 * SDKLazyCall passes its arguments straight to SDKCallWithReturn.
 */
using UnityEngine;

namespace Soldevio.Core
{
	internal class RecordInterfaceIOS : RecordInterface
	{
		
		public RecordInterfaceIOS()
		{
			
		}
		
		public override void SDKCall(string method, string param = null)
		{
			try
			{
                if (param == null)
                {
                    param = string.Empty;
                }
			}
			catch (System.Exception e)
			{
				Debug.LogError("----Record SDKCall Exception----: " + e);
			}
		}
		public override string SDKCallWithReturn(string method, string param = null)
		{
			try
			{
                if (param == null)
                {
                    param = string.Empty;
                }
			}
			catch (System.Exception e)
			{
				Debug.LogError("----Record SDKCallWithReturn Exception----: " + e);
			}
            return string.Empty;
		}
		public override string SDKLazyCall(string method, string param = null)
		{
			return SDKCallWithReturn(method, param);
		}
		
	}
}
