/*
 * Ties the Lua loader's lifetime to the "Lua" proxy: registering creates LuaLoadManager,
 * unregistering destroys it, and entering the game removes the update progress view.
 */
using UnityEngine;
using LitJson;
using Resource;

namespace Soldevio.Core
{
    public class LuaManagerProxy : BasicProxy
    {
        public LuaManagerProxy() : base("Lua")
        {

        }

        protected override void OnRegister()
        {
            base.OnRegister();
            LuaLoadManager.New();
        }
        protected override void OnUnRegister()
        {
            base.OnUnRegister();
            LuaLoadManager.Destroy();
        }


        public void OnIntoGame()
        {
			Resource.UpdateProcessView.Destroy();
        }

    }

}
