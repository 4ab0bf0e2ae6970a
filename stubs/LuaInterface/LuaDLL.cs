// Stand-in for the Lua binding library's C API calls (LuaDLL), the delegate, attributes and enums the
// wraps use, and the library modules the game opens (cjson, bit, socket.core).
using System;
using KeraLua;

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

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The Lua C API calls the wraps make. The error calls only record the message: the function
    /// that LuaState registered raises it in Lua once the wrap has returned.
    /// </summary>
    public static class LuaDLL
    {
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static int lua_gettop(IntPtr L)
        {
            return LuaState.L(L).GetTop();
        }

        public static bool luaL_checkboolean(IntPtr L, int pos)
        {
            Lua l = LuaState.L(L);
            if (l.Type(pos) != LuaType.Boolean)
            {
                throw LuaState.ArgError(l, pos, "boolean");
            }
            return l.ToBoolean(pos);
        }

        public static double luaL_checknumber(IntPtr L, int pos)
        {
            Lua l = LuaState.L(L);
            double? d = l.ToNumberX(pos);
            if (d == null)
            {
                throw LuaState.ArgError(l, pos, "number");
            }
            return d.Value;
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            LuaState.L(L).PushBoolean(value);
        }

        public static void lua_pushnumber(IntPtr L, double value)
        {
            LuaState.L(L).PushNumber(value);
        }

        public static void lua_pushstring(IntPtr L, string value)
        {
            LuaState.L(L).PushString(value);
        }

        /// <summary>
        /// A Lua integer, or a float with an exact integer value.
        /// </summary>
        public static long tolua_checkint64(IntPtr L, int pos)
        {
            Lua l = LuaState.L(L);
            long? n = l.Type(pos) == LuaType.Number ? l.ToIntegerX(pos) : null;
            if (n == null)
            {
                throw LuaState.ArgError(l, pos, "int64");
            }
            return n.Value;
        }

        public static void tolua_pushint64(IntPtr L, long value)
        {
            LuaState.L(L).PushInteger(value);
        }

        public static int luaL_throw(IntPtr L, string message)
        {
            LuaState.pendingError = message;
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e)
        {
            return luaL_throw(L, e.Message);
        }

        public static int toluaL_exception(IntPtr L, Exception e, object o, string message)
        {
            return luaL_throw(L, o == null ? message : e.Message);
        }

        public static int luaopen_cjson(IntPtr L)
        {
            return Module(L, null);
        }

        public static int luaopen_cjson_safe(IntPtr L)
        {
            return Module(L, null);
        }

        public static int luaopen_bit(IntPtr L)
        {
            return Module(L, "bit");
        }

        public static int luaopen_socket_core(IntPtr L)
        {
            Lua l;
            LuaState.Get(L, out l).PushFunction(l, gettime);
            Module(L, "socket.core");
            l.Insert(-2);
            l.SetField(-2, "gettime");
            return 1;
        }

        static int gettime(IntPtr L)
        {
            LuaState.L(L).PushNumber((DateTime.UtcNow - epoch).TotalSeconds);
            return 1;
        }

        /// <summary>
        /// Pushes a new module table, also kept in package.loaded when it has a name.
        /// </summary>
        static int Module(IntPtr L, string name)
        {
            Lua l = LuaState.L(L);
            l.NewTable();
            if (name != null)
            {
                l.GetField(LuaRegistry.Index, "_LOADED");
                l.PushCopy(-2);
                l.SetField(-2, name);
                l.Pop(1);
            }
            return 1;
        }
    }
}
