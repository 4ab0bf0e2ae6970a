/*
 * Provides the platform-specific bridge for the voice recording SDK as a lazily built singleton.
 */
using UnityEngine;

/// <summary>
/// 新语音模块接口.
/// </summary>
namespace Soldevio.Core
{
	public abstract class RecordInterface
	{
		
		private static RecordInterface _instance;
		
		protected RecordInterface() { }
		
		
		public static RecordInterface Instance
		{
			get
			{
				if (_instance == null)
				{
					// The platform is read on first access only: Android and iPhone get their own
					// bridges, and every other platform, the editor included, gets the PC one.
					switch (UnityEngine.Application.platform)
					{
						case UnityEngine.RuntimePlatform.Android:
							_instance = new RecordInterfaceAndroid();
							break;
						case UnityEngine.RuntimePlatform.IPhonePlayer:
							_instance = new RecordInterfaceIOS();
							break;
						default:
							_instance = new RecordInterfacePc();
							break;
					}
				}
				return _instance;
			}
		}
		
		public static void Reset()
		{
			// The next Instance access builds a new bridge.
			_instance = null;
		}
		
		public abstract void SDKCall(string method, string param = null);
		
		public abstract string SDKLazyCall(string method, string param = null);
		
		public abstract string SDKCallWithReturn(string method, string param = null);
		



	}
}
