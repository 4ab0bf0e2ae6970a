/*
 * Base class for named proxies held by AppFacde. The name is fixed at construction and is the
 * registry key. Register and UnRegister forward to virtual hooks that subclasses override.
 */
namespace Soldevio.Core
{
	public class BasicProxy 
	{
		private string m_strProxyName;

        public BasicProxy(string name)
		{
			m_strProxyName = name;
		}
		
		public string proxyName
		{
			get { return m_strProxyName; }
		}

		
		public void Register()
		{
			OnRegister();
		}

		public void UnRegister()
		{
			OnUnRegister();
		}

	    protected virtual void OnRegister()
	    {
	    }

		protected virtual void OnUnRegister()
		{
		} 


	    public int GetInfo()
		{
            int userid = 1;
            return userid;
		}

		public object GetUserData(int d)
		{
		    return null;
		}

	}
	

  
}
