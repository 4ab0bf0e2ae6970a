// Stand-in for the Lua binding library's LuaFunction and LuaTable: Lua values held from C#.
using System;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// A Lua value held by a registry reference until Dispose.
    /// </summary>
    public abstract class LuaBaseRef : IDisposable
    {
        internal readonly LuaState state;
        internal int reference;

        internal LuaBaseRef(LuaState state, int reference)
        {
            this.state = state;
            this.reference = reference;
        }

        public void Dispose()
        {
            if (reference != 0 && state.lua != null)
            {
                state.lua.Unref(LuaRegistry.Index, reference);
            }
            reference = 0;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(LuaState state, int reference) : base(state, reference)
        {
        }

        public void Call()
        {
            LazyCall();
        }

        public void Call<T1>(T1 arg1)
        {
            LazyCall(arg1);
        }

        public void Call<T1, T2>(T1 arg1, T2 arg2)
        {
            LazyCall(arg1, arg2);
        }

        /// <summary>
        /// Calls the function with the arguments and returns all its results.
        /// </summary>
        public object[] LazyCall(params object[] args)
        {
            Lua l = state.lua;
            LuaState.PushRef(l, reference);
            foreach (object arg in args)
            {
                state.Push(l, arg);
            }
            return state.PCall(l, args.Length);
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, int reference) : base(state, reference)
        {
        }

        public LuaFunction GetLuaFunction(string name)
        {
            Lua l = state.lua;
            LuaState.PushRef(l, reference);
            l.PushString(name);
            LuaFunction f = l.RawGet(-2) == LuaType.Function ? new LuaFunction(state, LuaState.RefAt(l, -1)) : null;
            l.Pop(2);
            return f;
        }
    }
}
