/*
 * Bridge for every platform other than Android and iPhone: calls do nothing and both returning
 * methods give "0".
 */
using UnityEngine;

namespace Soldevio.Core
{
	internal class RecordInterfacePc : RecordInterface
	{
		
		public RecordInterfacePc()
		{
			
		}
		
		public override void SDKCall(string method, string param = null)
		{
		}
		
		
		public override string SDKCallWithReturn(string method, string param = null)
		{
            return "0";
		}

		public override string SDKLazyCall(string method, string param = null)
		{
			return "0";
		}
	}
}
