// Stand-in for the Lua binding library's LuaLooper (drives Lua each frame), LuaFileLoader (reads the
// game's Lua files) and LuaCoroutine.
using System;
using System.IO;
using UnityEngine;

namespace LuaInterface
{
    /// <summary>
    /// Calls the Lua global Update(deltaTime, unscaledDeltaTime) each frame while it lives.
    /// </summary>
    public class LuaLooper : MonoBehaviour
    {
        public LuaState luaState;

        void Update()
        {
            LuaFunction update = luaState == null ? null : luaState.GetFunction("Update");
            if (update != null)
            {
                update.Call(Time.deltaTime, Time.unscaledDeltaTime);
                update.Dispose();
            }
        }

        public void Destroy()
        {
            luaState = null;
        }
    }

    /// <summary>
    /// Reads Lua files for DoFile and require: first from the cache the update fills (the path
    /// ResourcePath.GetLuaFilePath builds), then from the game's Lua folder.
    /// </summary>
    public class LuaFileLoader : IDisposable
    {
        public static LuaFileLoader Instance { get; private set; }

        public LuaFileLoader()
        {
            Instance = this;
        }

        public void Dispose()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public byte[] ReadFile(string fileName)
        {
            if (fileName.EndsWith(".lua"))
            {
                fileName = fileName.Substring(0, fileName.Length - 4);
            }
            int index = fileName.LastIndexOf('.');
            if (index == -1)
            {
                index = fileName.LastIndexOf('/');
            }
            string path = Application.persistentDataPath + "/" + "/luabytes/" + fileName.Substring(index + 1);
            if (!File.Exists(path))
            {
                path = Application.dataPath + "/Lua/" + fileName.Replace('.', '/') + ".lua";
            }
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }

    public static class LuaCoroutine
    {
        /// <summary>
        /// The game's Lua uses no coroutine helpers, so there is nothing to register.
        /// </summary>
        public static void Register(LuaState state, MonoBehaviour behaviour)
        {
        }
    }
}
