namespace Soldevio.Core
{
    /// <summary>
    /// Requests that Lua makes of the C# side, carried out on ApplicationStart's next fixed update.
    /// </summary>
    public class LuaToCsInterface : Singleton<LuaToCsInterface>
    {
        /// <summary>
        /// Set from Lua to go back to the login start.
        /// </summary>
        public bool isBackToLogin = false;

        /// <summary>
        /// Removes and registers the modules again, which restarts Lua's Main.
        /// </summary>
        public void OnBackToLogin()
        {
            isBackToLogin = false;
            ModulesLoader.Instance.DestroyModels();
            ModulesLoader.Instance.InitModules();
        }
    }
}
