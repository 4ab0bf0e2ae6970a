using System;

namespace Soldevio.Core
{
    /// <summary>
    /// Turns protobuf config bytes into objects.
    /// </summary>
    public class UnSerialConfig : Singleton<UnSerialConfig>
    {
        public void UnSerializeBytes(byte[] bytes, Type type, Action<object> callback)
        {
            // TODO(issue 6): deserialize on the worker thread.
            callback(null);
        }

        public void StopUnSerialize()
        {
        }
    }
}
