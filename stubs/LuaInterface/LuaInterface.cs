// Placeholder for the Lua binding library's stand-in: the members the project calls, not yet working.
using System;
using UnityEngine;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.All)]
    public class NoToLuaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public static class LuaIndexes
    {
        public const int LUA_REGISTRYINDEX = -1001000;
    }

    public enum LuaGCOptions
    {
        LUA_GCSTOP = 0,
        LUA_GCRESTART = 1,
        LUA_GCCOLLECT = 2,
    }

    public class LuaState : IDisposable
    {
        public void Start() { throw new NotImplementedException(); }
        public void DoFile(string fileName) { throw new NotImplementedException(); }
        public LuaFunction GetFunction(string name) { throw new NotImplementedException(); }
        public LuaTable GetTable(string name) { throw new NotImplementedException(); }
        public int LuaGC(LuaGCOptions what, int data = 0) { throw new NotImplementedException(); }
        public void LuaGetField(int index, string key) { throw new NotImplementedException(); }
        public void LuaSetField(int index, string key) { throw new NotImplementedException(); }
        public void LuaSetTop(int top) { throw new NotImplementedException(); }
        public void OpenLibs(LuaCSFunction open) { throw new NotImplementedException(); }
        public void BeginModule(string name) { throw new NotImplementedException(); }
        public void EndModule() { throw new NotImplementedException(); }
        public void BeginClass(Type t, Type baseType, string name = null) { throw new NotImplementedException(); }
        public void RegFunction(string name, LuaCSFunction func) { throw new NotImplementedException(); }
        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set) { throw new NotImplementedException(); }
        public void EndClass() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }

    public class LuaFunction : IDisposable
    {
        public void Call() { throw new NotImplementedException(); }
        public void Call<T1>(T1 arg1) { throw new NotImplementedException(); }
        public void Call<T1, T2>(T1 arg1, T2 arg2) { throw new NotImplementedException(); }
        public object[] LazyCall(params object[] args) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }

    public class LuaTable : IDisposable
    {
        public LuaFunction GetLuaFunction(string name) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }

    public static class ToLua
    {
        public static object CheckObject(IntPtr L, int pos, Type type) { throw new NotImplementedException(); }
        public static object CheckObject<T>(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static string CheckString(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static void CheckArgsCount(IntPtr L, int count) { throw new NotImplementedException(); }
        public static Delegate CheckDelegate<T>(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static LuaFunction CheckLuaFunction(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static LuaTable CheckLuaTable(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static object ToObject(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static string ToString(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static object ToVarObject(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static object[] ToParamsObject(IntPtr L, int pos, int count) { throw new NotImplementedException(); }
        public static void Push(IntPtr L, object obj) { throw new NotImplementedException(); }
        public static void PushObject(IntPtr L, object obj) { throw new NotImplementedException(); }
        public static void PushSealed<T>(IntPtr L, T obj) { throw new NotImplementedException(); }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L) { throw new NotImplementedException(); }
    }

    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L) { throw new NotImplementedException(); }
        public static bool luaL_checkboolean(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static double luaL_checknumber(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static long tolua_checkint64(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static void tolua_pushint64(IntPtr L, long n) { throw new NotImplementedException(); }
        public static void lua_pushboolean(IntPtr L, bool value) { throw new NotImplementedException(); }
        public static void lua_pushnumber(IntPtr L, double number) { throw new NotImplementedException(); }
        public static void lua_pushstring(IntPtr L, string str) { throw new NotImplementedException(); }
        public static int luaL_throw(IntPtr L, string message) { throw new NotImplementedException(); }
        public static int toluaL_exception(IntPtr L, Exception e) { throw new NotImplementedException(); }
        public static int toluaL_exception(IntPtr L, Exception e, object o, string msg) { throw new NotImplementedException(); }
        public static int luaopen_bit(IntPtr L) { throw new NotImplementedException(); }
        public static int luaopen_cjson(IntPtr L) { throw new NotImplementedException(); }
        public static int luaopen_cjson_safe(IntPtr L) { throw new NotImplementedException(); }
        public static int luaopen_socket_core(IntPtr L) { throw new NotImplementedException(); }
    }

    public static class TypeChecker
    {
        public static bool CheckTypes<T1>(IntPtr L, int pos) { throw new NotImplementedException(); }
        public static bool CheckTypes<T1, T2>(IntPtr L, int pos) { throw new NotImplementedException(); }
    }

    public static class DelegateTraits<T>
    {
        public static Delegate Create(LuaFunction func) { throw new NotImplementedException(); }
        public static Delegate Create(LuaFunction func, LuaTable self) { throw new NotImplementedException(); }
    }

    public class LuaLooper : MonoBehaviour
    {
        public LuaState luaState;
        public void Destroy() { throw new NotImplementedException(); }
    }

    public class LuaFileLoader : IDisposable
    {
        public LuaFileLoader() { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }

    public static class LuaCoroutine
    {
        public static void Register(LuaState state, MonoBehaviour behaviour) { throw new NotImplementedException(); }
    }
}
