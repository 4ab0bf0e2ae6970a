/*
 * Registers the C# proxies with AppFacde in a fixed order and later removes them by name; each
 * name passed to RemoveProxy has to equal the one that proxy's constructor hands to BasicProxy, as
 * "KeyWord", "Lua", "ClientError" and "Record" do.
 */
namespace Soldevio.Core
{
    public class ModulesLoader : Singleton<ModulesLoader>
    {
        public ModulesLoader()
        {
        }

        public void InitModules()
        {
            // 纯C#
            AppFacde.Instance.RegisterProxy(new FilterWordProxy());
            AppFacde.Instance.RegisterProxy(new LuaManagerProxy());
            AppFacde.Instance.RegisterProxy(new SDKProxy());
            AppFacde.Instance.RegisterProxy(new BugUploadProxy());
            AppFacde.Instance.RegisterProxy(new RecordProxy());
        }
        public void DestroyModels()
        {
            AppFacde.Instance.RemoveProxy("KeyWord");
            AppFacde.Instance.RemoveProxy("Lua");
            AppFacde.Instance.RemoveProxy("SDK");
            AppFacde.Instance.RemoveProxy("ClientError");
            AppFacde.Instance.RemoveProxy("Loading");
            AppFacde.Instance.RemoveProxy("Record");
        }
    }
}
