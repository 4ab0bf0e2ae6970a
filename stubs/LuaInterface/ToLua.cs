// Stand-in for the Lua binding library's ToLua (values between the Lua stack and C#), TypeChecker
// (overload checks) and DelegateTraits (delegates made from Lua functions).
using System;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// Moves values between the Lua stack and C#. A Check on a wrong value throws a LuaException,
    /// which the wrap's catch hands on as a Lua error.
    /// </summary>
    public static class ToLua
    {
        public static object CheckObject(IntPtr L, int pos, Type type)
        {
            Lua l;
            LuaState s = LuaState.Get(L, out l);
            object o = s.ToObject(l, pos);
            if (type.IsInstanceOfType(o) || l.IsNoneOrNil(pos))
            {
                return o;
            }
            throw LuaState.ArgError(l, pos, type.FullName);
        }

        public static object CheckObject<T>(IntPtr L, int pos)
        {
            return CheckObject(L, pos, typeof(T));
        }

        public static string CheckString(IntPtr L, int pos)
        {
            Lua l = LuaState.L(L);
            switch (l.Type(pos))
            {
                case LuaType.None:
                case LuaType.Nil:
                    return null;
                case LuaType.String:
                case LuaType.Number:
                    return l.ToString(pos, false);
            }
            throw LuaState.ArgError(l, pos, "string");
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaState.L(L).GetTop();
            if (n != count)
            {
                throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
            }
        }

        /// <summary>
        /// A Lua function, made into T by DelegateTraits, or a delegate of type T.
        /// </summary>
        public static Delegate CheckDelegate<T>(IntPtr L, int pos)
        {
            Lua l;
            LuaState s = LuaState.Get(L, out l);
            switch (l.Type(pos))
            {
                case LuaType.None:
                case LuaType.Nil:
                    return null;
                case LuaType.Function:
                    return DelegateTraits<T>.Create(new LuaFunction(s, LuaState.RefAt(l, pos)));
            }
            Delegate d = s.ToObject(l, pos) as Delegate;
            if (d is T)
            {
                return d;
            }
            throw LuaState.ArgError(l, pos, typeof(T).FullName);
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int pos)
        {
            return Check(L, pos, LuaType.Function) as LuaFunction;
        }

        public static LuaTable CheckLuaTable(IntPtr L, int pos)
        {
            return Check(L, pos, LuaType.Table) as LuaTable;
        }

        public static object ToObject(IntPtr L, int pos)
        {
            Lua l;
            return LuaState.Get(L, out l).ToObject(l, pos);
        }

        public static string ToString(IntPtr L, int pos)
        {
            Lua l = LuaState.L(L);
            return l.IsStringOrNumber(pos) ? l.ToString(pos, false) : null;
        }

        public static object ToVarObject(IntPtr L, int pos)
        {
            Lua l;
            return LuaState.Get(L, out l).ToVar(l, pos);
        }

        public static object[] ToParamsObject(IntPtr L, int pos, int count)
        {
            object[] list = new object[Math.Max(count, 0)];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = ToVarObject(L, pos + i);
            }
            return list;
        }

        public static void Push(IntPtr L, object o)
        {
            Lua l;
            LuaState.Get(L, out l).Push(l, o);
        }

        public static void PushObject(IntPtr L, object o)
        {
            Lua l;
            LuaState.Get(L, out l).PushObject(l, o);
        }

        public static void PushSealed<T>(IntPtr L, T o)
        {
            PushObject(L, o);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            LuaState.L(L).PushString(o == null ? "null" : o.ToString());
            return 1;
        }

        static object Check(IntPtr L, int pos, LuaType type)
        {
            Lua l;
            LuaState s = LuaState.Get(L, out l);
            LuaType t = l.Type(pos);
            if (t != type && t > LuaType.Nil)
            {
                throw LuaState.ArgError(l, pos, l.TypeName(type));
            }
            return s.ToVar(l, pos);
        }
    }

    public static class TypeChecker
    {
        public static bool CheckTypes<T1>(IntPtr L, int pos)
        {
            return Check<T1>(L, pos);
        }

        public static bool CheckTypes<T1, T2>(IntPtr L, int pos)
        {
            return Check<T1>(L, pos) && Check<T2>(L, pos + 1);
        }

        /// <summary>
        /// A string is a Lua string; a delegate type a Lua function, which is turned into the
        /// delegate in place so that ToObject then reads it, or a delegate; any other class a
        /// userdata holding an instance, or nil.
        /// </summary>
        static bool Check<T>(IntPtr L, int pos)
        {
            Lua l;
            LuaState s = LuaState.Get(L, out l);
            LuaType t = l.Type(pos);
            if (typeof(T) == typeof(string))
            {
                return t == LuaType.String;
            }
            if (typeof(Delegate).IsAssignableFrom(typeof(T)) && t == LuaType.Function)
            {
                s.PushObject(l, DelegateTraits<T>.Create(new LuaFunction(s, LuaState.RefAt(l, pos))));
                l.Replace(pos);
                return true;
            }
            return t == LuaType.Nil || s.ToObject(l, pos) is T;
        }
    }

    /// <summary>
    /// Makes delegates of type T from Lua functions, with the factory that DelegateFactory.Init
    /// gives.
    /// </summary>
    public static class DelegateTraits<T>
    {
        static Func<LuaFunction, LuaTable, T> factory;

        public static void Init(Func<LuaFunction, LuaTable, T> create)
        {
            factory = create;
        }

        public static Delegate Create(LuaFunction func)
        {
            return Create(func, null);
        }

        public static Delegate Create(LuaFunction func, LuaTable self)
        {
            if (factory == null)
            {
                throw new LuaException("no delegate factory for " + typeof(T).FullName);
            }
            return (Delegate)(object)factory(func, self);
        }
    }
}
