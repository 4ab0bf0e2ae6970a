/*
 * Registered as "Record"; registration touches the three recording singletons so that their
 * objects exist from then on, and RecordManager's Start then clears old recordings.
 */
using UnityEngine;
using LitJson;
using Resource;
/// <summary>
/// 语音模块Proxy
/// </summary>
namespace Soldevio.Core
{
	class RecordProxy : BasicProxy
	{
        private RecordInterface _recordInterface;
        private RecordCallback _recordCallback;
        private RecordManager _recordMgr;

        public RecordProxy()
            : base("Record")
		{
		}

		protected override void OnRegister()
		{
			base.OnRegister();

            _recordInterface = RecordInterface.Instance;
            _recordCallback = RecordCallback.Instance;
            _recordMgr = RecordManager.Instance;
		}

		protected override void OnUnRegister()
		{
            base.OnUnRegister();            
        }
	}
}
