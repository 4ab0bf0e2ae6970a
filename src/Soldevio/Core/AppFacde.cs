/*
 * Keeps a name-keyed registry of BasicProxy objects as a singleton. Registering adds a proxy and
 * calls its Register hook. Removing calls UnRegister and then drops the entry. Lookups return null
 * for unknown names.
 */
using System.Collections.Generic;
using Resource;


namespace Soldevio.Core
{
	public class AppFacde : Singleton<AppFacde>
	{
		public const string KeyWord = "KeyWord";
		public const string Lua = "Lua";
		public const string SDK = "SDK";
		public const string Loading = "Loading";
		public const string ClientError = "ClientError";
		public const string Record = "Record";
		

		private Dictionary<string, BasicProxy> m_dicProxy = new Dictionary<string, BasicProxy>(); 
		 
	
		public void RegisterProxy(BasicProxy proxy)
		{
			// A duplicate name is ignored: the first proxy stays, and the second is never
			// registered.
			if (!m_dicProxy.ContainsKey(proxy.proxyName))
			{
				m_dicProxy.Add(proxy.proxyName , proxy);
				proxy.Register();
			} 
		}

		public BasicProxy RetrieveProxy(string name)
		{
			if (m_dicProxy.ContainsKey(name))
			{
				return m_dicProxy[name];
			}
			return null;
		}

        public T RetrieveProxy<T>(string name) where T : BasicProxy
        {
            if (m_dicProxy.ContainsKey(name))
            {
                // The cast throws if the stored proxy is not a T. A missing name returns null
                // instead.
                return (T)m_dicProxy[name];
            }
            return null;
        }
		 
		public void RemoveProxy(string name)
		{
			if (m_dicProxy.ContainsKey(name))
			{
				// The proxy's UnRegister hook runs while it is still in the registry, before the
				// entry is removed.
				m_dicProxy[name].UnRegister();
				m_dicProxy.Remove(name);
			}
		}
	}
}
