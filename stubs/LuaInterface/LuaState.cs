// Stand-in for the Lua binding library's LuaState (tolua): one Lua 5.4 VM handed to KeraLua, with
// C# classes registered as Lua class tables and C# objects pushed as userdata.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// One Lua 5.4 VM (KeraLua) and the C# objects and functions it holds.
    /// </summary>
    public class LuaState : IDisposable
    {
        // The Lua half of the bridge. Every C# function reaches Lua through wrap: a C# function
        // that fails returns the sentinel E and the message, and check raises the error from Lua,
        // so no Lua error ever unwinds through managed frames. A class table is the metatable of its
        // instances and finds methods, then getters, then the base class. print goes to the engine's
        // log.
        const string Helper = @"
local E, gc, tostr, search, log = ...
local function check(...)
    if ... == E then error((select(2, ...)), 2) end
    return ...
end
local function wrap(f) return function(...) return check(f(...)) end end
gc, tostr = wrap(gc), wrap(tostr)
table.insert(package.searchers, 2, wrap(search))
log = wrap(log)
print = function(...)
    local t = table.pack(...)
    for i = 1, t.n do t[i] = tostring(t[i]) end
    log(table.concat(t, '\t'))
end
local function lookup(c, o, k)
    repeat
        local v = rawget(c, k)
        if v ~= nil then return v end
        v = rawget(c, '.get')[k]
        if v then return v(o) end
        c = rawget(c, '.base')
    until not c
end
local function assign(c, o, k, v)
    repeat
        local f = rawget(c, '.set')[k]
        if f then return f(o, v) end
        c = rawget(c, '.base')
    until not c
    error('field or property ' .. tostring(k) .. ' does not exist', 3)
end
local function newclass(base)
    local c = {__gc = gc, ['.cs'] = true, ['.get'] = {}, ['.set'] = {}, ['.base'] = base}
    c.__index = function(o, k) return lookup(c, o, k) end
    c.__newindex = function(o, k, v) assign(c, o, k, v) end
    return setmetatable(c, {__index = c.__index, __newindex = c.__newindex})
end
local function find(name)
    local v = _G
    for k in name:gmatch('[^.]+') do
        if type(v) ~= 'table' then return nil end
        v = v[k]
    end
    return v
end
return wrap, newclass, find, setmetatable({}, {__mode = 'v'}), {__gc = gc, __tostring = tostr, ['.cs'] = true}";

        static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();
        static readonly Dictionary<IntPtr, Lua> threads = new Dictionary<IntPtr, Lua>();
        static readonly KeraLua.LuaFunction trampoline = Trampoline;
        [ThreadStatic] internal static string pendingError;

        internal Lua lua;
        readonly List<LuaCSFunction> functions = new List<LuaCSFunction>();
        readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        readonly Dictionary<object, int> ids = new Dictionary<object, int>(new SameObject());
        readonly Dictionary<Type, int> classes = new Dictionary<Type, int>();
        readonly Dictionary<Type, int> metas = new Dictionary<Type, int>();
        int nextId, errorRef, wrapRef, newClassRef, findRef, uboxRef, metaRef;

        public LuaState()
        {
            // The VM is Lua 5.4 through KeraLua, unlike tolua, which runs LuaJIT, a Lua 5.1 VM, so
            // scripts here get 5.4 rules such as separate integer and float numbers.
            lua = new Lua();
            lua.Encoding = Encoding.UTF8;
            states[lua.Handle] = this;
            lua.LoadString(Helper, "=tolua");
            lua.NewTable();
            lua.PushCopy(-1);
            errorRef = lua.Ref(LuaRegistry.Index);
            PushRaw(lua, Collect);
            PushRaw(lua, ToLua.op_ToString);
            PushRaw(lua, Search);
            PushRaw(lua, Log);
            lua.Call(5, 5);
            metaRef = lua.Ref(LuaRegistry.Index);
            uboxRef = lua.Ref(LuaRegistry.Index);
            findRef = lua.Ref(LuaRegistry.Index);
            newClassRef = lua.Ref(LuaRegistry.Index);
            wrapRef = lua.Ref(LuaRegistry.Index);
        }

        /// <summary>
        /// The VM is ready from the constructor on; nothing is left to start.
        /// </summary>
        public void Start()
        {
        }

        public void DoFile(string fileName)
        {
            byte[] bytes = LuaFileLoader.Instance == null ? null : LuaFileLoader.Instance.ReadFile(fileName);
            if (bytes == null)
            {
                throw new LuaException("cannot open " + fileName);
            }
            Load(lua.LoadBuffer(bytes, "@" + fileName));
            PCall(lua, 0);
        }

        public object[] DoString(string chunk)
        {
            Load(lua.LoadString(chunk, "=chunk"));
            return PCall(lua, 0);
        }

        public LuaFunction GetFunction(string name)
        {
            return Find(name, LuaType.Function) ? new LuaFunction(this, lua.Ref(LuaRegistry.Index)) : null;
        }

        public LuaTable GetTable(string name)
        {
            return Find(name, LuaType.Table) ? new LuaTable(this, lua.Ref(LuaRegistry.Index)) : null;
        }

        public int LuaGC(LuaGCOptions what, int data = 0)
        {
            return lua.GarbageCollector((LuaGC)what, data);
        }

        public void LuaGetField(int index, string key)
        {
            lua.GetField(index, key);
        }

        public void LuaSetField(int index, string key)
        {
            lua.SetField(index, key);
        }

        public void LuaSetTop(int top)
        {
            lua.SetTop(top);
        }

        public void OpenLibs(LuaCSFunction opener)
        {
            opener(lua.Handle);
        }

        public void BeginModule(string name)
        {
            if (name == null)
            {
                lua.PushGlobalTable();
                return;
            }
            lua.PushString(name);
            if (lua.RawGet(-2) != LuaType.Table)
            {
                lua.Pop(1);
                lua.NewTable();
                lua.PushString(name);
                lua.PushCopy(-2);
                lua.RawSet(-4);
            }
        }

        public void EndModule()
        {
            lua.Pop(1);
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            int b;
            PushRef(lua, newClassRef);
            if (baseType != null && classes.TryGetValue(baseType, out b))
            {
                PushRef(lua, b);
            }
            else
            {
                lua.PushNil();
            }
            lua.Call(1, 1);
            lua.PushCopy(-1);
            classes[t] = lua.Ref(LuaRegistry.Index);
            lua.PushString(name ?? t.Name);
            lua.PushCopy(-2);
            lua.RawSet(-4);
        }

        public void RegFunction(string name, LuaCSFunction f)
        {
            lua.PushString(name);
            PushFunction(lua, f);
            lua.RawSet(-3);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            RegIn(".get", name, get);
            RegIn(".set", name, set);
        }

        public void EndClass()
        {
            lua.Pop(1);
        }

        public void Dispose()
        {
            if (lua == null)
            {
                return;
            }
            IntPtr handle = lua.Handle;
            lua.Close();
            states.Remove(handle);
            threads.Clear();
            lua = null;
        }

        void RegIn(string table, string name, LuaCSFunction f)
        {
            if (f == null)
            {
                return;
            }
            lua.PushString(table);
            lua.RawGet(-2);
            lua.PushString(name);
            PushFunction(lua, f);
            lua.RawSet(-3);
            lua.Pop(1);
        }

        bool Find(string name, LuaType type)
        {
            PushRef(lua, findRef);
            lua.PushString(name);
            if (lua.PCall(1, 1, 0) == LuaStatus.OK && lua.Type(-1) == type)
            {
                return true;
            }
            lua.Pop(1);
            return false;
        }

        void Load(LuaStatus status)
        {
            if (status != LuaStatus.OK)
            {
                string msg = lua.ToString(-1, false);
                lua.Pop(1);
                throw new LuaException(msg);
            }
        }

        /// <summary>
        /// Calls the function below the nargs arguments on top of the stack and returns its
        /// results; a Lua error becomes a LuaException with the Lua message.
        /// </summary>
        internal object[] PCall(Lua l, int nargs)
        {
            int top = l.GetTop() - nargs - 1;
            if (l.PCall(nargs, -1, 0) != LuaStatus.OK)
            {
                string msg = l.ToString(-1, false) ?? "error object is a " + l.TypeName(-1) + " value";
                l.SetTop(top);
                throw new LuaException(msg);
            }
            object[] results = new object[l.GetTop() - top];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = ToVar(l, top + 1 + i);
            }
            l.SetTop(top);
            return results;
        }

        internal static Lua L(IntPtr L)
        {
            LuaState s;
            if (states.TryGetValue(L, out s))
            {
                return s.lua;
            }
            Lua l;
            if (!threads.TryGetValue(L, out l))
            {
                threads[L] = l = Lua.FromIntPtr(L);
            }
            return l;
        }

        internal static LuaState Get(IntPtr L, out Lua l)
        {
            l = LuaState.L(L);
            return states[l.MainThread.Handle];
        }

        internal static void PushRef(Lua l, int reference)
        {
            l.RawGetInteger(LuaRegistry.Index, reference);
        }

        internal static int RefAt(Lua l, int pos)
        {
            l.PushCopy(pos);
            return l.Ref(LuaRegistry.Index);
        }

        internal static LuaException ArgError(Lua l, int pos, string expected)
        {
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", pos, expected, l.TypeName(pos)));
        }

        static int Trampoline(IntPtr L)
        {
            Lua l;
            LuaState s = Get(L, out l);
            LuaCSFunction f = s.functions[(int)l.ToInteger(Lua.UpValueIndex(1))];
            pendingError = null;
            int n;
            try
            {
                n = f(L);
            }
            catch (Exception e)
            {
                n = 0;
                pendingError = e.Message;
            }
            if (pendingError == null)
            {
                return n;
            }
            PushRef(l, s.errorRef);
            l.PushString(pendingError);
            pendingError = null;
            return 2;
        }

        void PushRaw(Lua l, LuaCSFunction f)
        {
            l.PushInteger(functions.Count);
            functions.Add(f);
            l.PushCClosure(trampoline, 1);
        }

        internal void PushFunction(Lua l, LuaCSFunction f)
        {
            PushRef(l, wrapRef);
            PushRaw(l, f);
            l.Call(1, 1);
        }

        internal void Push(Lua l, object o)
        {
            if (o == null || o is UnityEngine.Object && (UnityEngine.Object)o == null)
            {
                l.PushNil();
            }
            else if (o is bool)
            {
                l.PushBoolean((bool)o);
            }
            else if (o is string)
            {
                l.PushString((string)o);
            }
            else if (o is byte[])
            {
                l.PushBuffer((byte[])o);
            }
            else if (o is double || o is float)
            {
                l.PushNumber(Convert.ToDouble(o));
            }
            else if (o.GetType().IsPrimitive)
            {
                l.PushInteger(Convert.ToInt64(o));
            }
            else if (o is LuaBaseRef)
            {
                PushRef(l, ((LuaBaseRef)o).reference);
            }
            else
            {
                PushObject(l, o);
            }
        }

        /// <summary>
        /// Pushes the userdata of a C# object: the same one while Lua still holds it, else a new
        /// one whose metatable is the class of its type or of its nearest registered base.
        /// </summary>
        internal void PushObject(Lua l, object o)
        {
            if (o == null)
            {
                l.PushNil();
                return;
            }
            int id;
            PushRef(l, uboxRef);
            if (ids.TryGetValue(o, out id))
            {
                if (l.RawGetInteger(-1, id) != LuaType.Nil)
                {
                    l.Remove(-2);
                    return;
                }
                l.Pop(1);
            }
            id = ++nextId;
            ids[o] = id;
            objects[id] = o;
            Marshal.WriteInt32(l.NewUserData(4), id);
            PushRef(l, Meta(o.GetType()));
            l.SetMetaTable(-2);
            l.PushCopy(-1);
            l.RawSetInteger(-3, id);
            l.Remove(-2);
        }

        int Meta(Type t)
        {
            int r;
            if (metas.TryGetValue(t, out r))
            {
                return r;
            }
            for (Type b = t; ; b = b.BaseType)
            {
                if (b == null)
                {
                    r = metaRef;
                    break;
                }
                if (classes.TryGetValue(b, out r))
                {
                    break;
                }
            }
            metas[t] = r;
            return r;
        }

        internal object ToObject(Lua l, int pos)
        {
            if (l.Type(pos) != LuaType.UserData || l.GetMetaField(pos, ".cs") == LuaType.Nil)
            {
                return null;
            }
            l.Pop(1);
            object o;
            objects.TryGetValue(Marshal.ReadInt32(l.ToUserData(pos)), out o);
            return o;
        }

        internal object ToVar(Lua l, int pos)
        {
            switch (l.Type(pos))
            {
                case LuaType.Boolean:
                    return l.ToBoolean(pos);
                case LuaType.Number:
                    // Integers come back as long and other numbers as double, unlike tolua, which
                    // returns every Lua number as double.
                    return l.IsInteger(pos) ? (object)l.ToInteger(pos) : l.ToNumber(pos);
                case LuaType.String:
                    return l.ToString(pos, false);
                case LuaType.UserData:
                    return ToObject(l, pos);
                case LuaType.Table:
                    return new LuaTable(this, RefAt(l, pos));
                case LuaType.Function:
                    return new LuaFunction(this, RefAt(l, pos));
                default:
                    return null;
            }
        }

        int Collect(IntPtr L)
        {
            int id = Marshal.ReadInt32(LuaState.L(L).ToUserData(1));
            object o;
            if (objects.TryGetValue(id, out o))
            {
                objects.Remove(id);
                int current;
                if (ids.TryGetValue(o, out current) && current == id)
                {
                    ids.Remove(o);
                }
            }
            return 0;
        }

        static int Search(IntPtr L)
        {
            Lua l = LuaState.L(L);
            string name = l.ToString(1, false);
            byte[] bytes = LuaFileLoader.Instance == null ? null : LuaFileLoader.Instance.ReadFile(name);
            if (bytes == null)
            {
                l.PushString("\n\tno file '" + name + "' in the game's Lua folders");
            }
            else if (l.LoadBuffer(bytes, "@" + name) != LuaStatus.OK)
            {
                throw new LuaException(l.ToString(-1, false));
            }
            return 1;
        }

        static int Log(IntPtr L)
        {
            UnityEngine.Debug.Log(LuaState.L(L).ToString(1, false));
            return 0;
        }

        class SameObject : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return RuntimeHelpers.GetHashCode(o);
            }
        }
    }
}
