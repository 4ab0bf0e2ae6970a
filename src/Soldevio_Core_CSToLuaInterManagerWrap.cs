/*
 * Exposes the static helpers of CSToLuaInterManager to Lua scripts through the tolua binding
 * layer. Register adds a Lua class table and maps each Lua-visible name to one private static
 * adapter. Every adapter follows the same pattern: read and check arguments from the Lua stack,
 * call the matching C# method, push any result, and return how many values it pushed. The
 * overloaded helpers are picked at call time by argument count and runtime types. Each adapter
 * turns a C# exception into a Lua error, so no managed exception crosses back into native Lua
 * code.
 */
using System;
using System.Collections.Generic;
using Soldevio.Core;
using LuaInterface;

public class Soldevio_Core_CSToLuaInterManagerWrap
{
	/// <summary>
	/// Must run against a LuaState before Lua code can reach CSToLuaInterManager. Every name
	/// registered between BeginClass and EndClass becomes a field of the same class table.
	/// </summary>
	public static void Register(LuaState L)
	{
		// Registers the type with object as its base, and with no extra argument for the third
		// parameter. EndClass must close this block, or the class table is not finished.
		L.BeginClass(typeof(CSToLuaInterManager), typeof(object), null);
		L.RegFunction("PrintType", PrintType);
		L.RegFunction("GetMD5", GetMD5);
		L.RegFunction("UpdatePingValue", UpdatePingValue);
		L.RegFunction("LongSub", LongSub);
		L.RegFunction("LongAdd", LongAdd);
		L.RegFunction("LongDiv", LongDiv);
		L.RegFunction("LongDivFloor", LongDivFloor);
		L.RegFunction("LongMax", LongMax);
		L.RegFunction("LongEquip", LongEquip);
		L.RegFunction("LongNoMax", LongNoMax);
		L.RegFunction("LongMul", LongMul);
		L.RegFunction("OnIntoGame", OnIntoGame);
		L.RegFunction("AddButtonClick", AddButtonClick);
		L.RegFunction("SetEventDelegate", SetEventDelegate);
		L.RegFunction("SetGameObjectParent", SetGameObjectParent);
		L.RegFunction("SetGameObjectLayer", SetGameObjectLayer);
		L.RegFunction("GetChild", GetChild);
		L.RegFunction("AddComponent", AddComponent);
		L.RegFunction("GetComponent", GetComponent);
		L.RegFunction("TryGetComponent", TryGetComponent);
		L.RegFunction("GetChildComponent", GetChildComponent);
		L.RegFunction("RevertPosition", RevertPosition);
		// Lua code makes an instance by calling New, and the constructor adapter below handles
		// that call.
		L.RegFunction("New", _CreateSoldevio_Core_CSToLuaInterManager);
		// Binds the __tostring metamethod, so that Lua's tostring on a pushed instance goes
		// through the library's shared converter.
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	/// <summary>
	/// Marks the method so it can be called as a native callback when the build is compiled ahead
	/// of time. Every adapter in this class carries the same attribute.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSoldevio_Core_CSToLuaInterManager(IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments passed, because the stack holds only this
			// call's arguments.
			int count = LuaDLL.lua_gettop(L);
			if (count == 0)
			{
				CSToLuaInterManager o = new CSToLuaInterManager();
				ToLua.PushObject(L, o);
				return 1;
			}
			// Any call with one or more arguments ends here, because only the parameterless
			// constructor is bound.
			return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Soldevio.Core.CSToLuaInterManager.New");
		}
		catch (Exception e)
		{
			// Turns the caught C# exception into a Lua error. This stops the managed exception
			// from unwinding through native Lua frames.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PrintType(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// Position 1 can hold any Lua value, converted to its C# object form without a type
			// check.
			object obj = ToLua.ToVarObject(L, 1);
			// Everything from position 2 on is packed into the params array, count - 1 values in
			// all. A call with only one argument gives an empty array.
			object[] array = ToLua.ToParamsObject(L, 2, count - 1);
			CSToLuaInterManager.PrintType(obj, array);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetMD5(IntPtr L)
	{
		try
		{
			// Throws a Lua error unless exactly one argument was passed. CheckString then requires
			// that argument to be a string.
			ToLua.CheckArgsCount(L, 1);
			string str = ToLua.CheckString(L, 1);
			string o = CSToLuaInterManager.GetMD5(str);
			// The hash string is pushed as the single return value, and returning 1 tells Lua how
			// many results to take from the stack.
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int UpdatePingValue(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// Lua numbers arrive as double and are narrowed to float here, so some precision past
			// float's range of digits is lost before the C# method sees them.
			float pingValue = (float)LuaDLL.luaL_checknumber(L, 1);
			CSToLuaInterManager.UpdatePingValue(pingValue);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LongSub(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// Both operands are read as 64-bit integers through tolua's int64 support. The same
			// pair of reads is used by LongAdd, LongDiv, LongDivFloor, LongMax, LongEquip and
			// LongNoMax.
			long a = LuaDLL.tolua_checkint64(L, 1);
			long b = LuaDLL.tolua_checkint64(L, 2);
			long o = CSToLuaInterManager.LongSub(a, b);
			// The result goes back to Lua as a tolua int64 value, not as a plain Lua number.
			LuaDLL.tolua_pushint64(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LongAdd(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			long a = LuaDLL.tolua_checkint64(L, 1);
			long b = LuaDLL.tolua_checkint64(L, 2);
			long o = CSToLuaInterManager.LongAdd(a, b);
			LuaDLL.tolua_pushint64(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LongDiv(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			long a = LuaDLL.tolua_checkint64(L, 1);
			long b = LuaDLL.tolua_checkint64(L, 2);
			// The C# result is a float, and it is pushed as an ordinary Lua number, not as an
			// int64.
			float o = CSToLuaInterManager.LongDiv(a, b);
			LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LongDivFloor(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			long a = LuaDLL.tolua_checkint64(L, 1);
			long b = LuaDLL.tolua_checkint64(L, 2);
			// The float result is pushed as a plain number, the same way as in LongDiv.
			float o = CSToLuaInterManager.LongDivFloor(a, b);
			LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LongMax(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			long a = LuaDLL.tolua_checkint64(L, 1);
			long b = LuaDLL.tolua_checkint64(L, 2);
			// The comparison result reaches Lua as a boolean. LongEquip and LongNoMax return their
			// results the same way.
			bool o = CSToLuaInterManager.LongMax(a, b);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LongEquip(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			long a = LuaDLL.tolua_checkint64(L, 1);
			long b = LuaDLL.tolua_checkint64(L, 2);
			bool o = CSToLuaInterManager.LongEquip(a, b);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LongNoMax(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			long a = LuaDLL.tolua_checkint64(L, 1);
			long b = LuaDLL.tolua_checkint64(L, 2);
			bool o = CSToLuaInterManager.LongNoMax(a, b);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LongMul(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// The first factor is read as a plain Lua number (double), not as int64. Only the
			// second factor goes through the int64 check, and the product is pushed back as int64.
			double a = LuaDLL.luaL_checknumber(L, 1);
			long b = LuaDLL.tolua_checkint64(L, 2);
			long o = CSToLuaInterManager.LongMul(a, b);
			LuaDLL.tolua_pushint64(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnIntoGame(IntPtr L)
	{
		try
		{
			// Takes no arguments, and any argument passed raises a Lua error.
			ToLua.CheckArgsCount(L, 0);
			CSToLuaInterManager.OnIntoGame();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddButtonClick(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// The two overloads are tried in order, with the UIButton form first. A value that is
			// neither a UIButton nor a GameObject, or a call with a different argument count, ends
			// at the throw below.
			if (count == 2 && TypeChecker.CheckTypes<UIButton, EventDelegate.Callback>(L, 1))
			{
				UIButton btn = (UIButton)ToLua.ToObject(L, 1);
				EventDelegate.Callback call = (EventDelegate.Callback)ToLua.ToObject(L, 2);
				CSToLuaInterManager.AddButtonClick(btn, call);
				return 0;
			}
			// Reached when position 1 is a GameObject and not a UIButton, so the GameObject
			// overload of AddButtonClick is called.
			if (count == 2 && TypeChecker.CheckTypes<UnityEngine.GameObject, EventDelegate.Callback>(L, 1))
			{
				UnityEngine.GameObject go = (UnityEngine.GameObject)ToLua.ToObject(L, 1);
				EventDelegate.Callback call = (EventDelegate.Callback)ToLua.ToObject(L, 2);
				CSToLuaInterManager.AddButtonClick(go, call);
				return 0;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.CSToLuaInterManager.AddButtonClick");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetEventDelegate(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// With two arguments, onlyCallable is passed as true. A third argument lets Lua choose
			// the value instead.
			if (count == 2)
			{
				List<EventDelegate> list = (List<EventDelegate>)ToLua.CheckObject(L, 1, typeof(List<EventDelegate>));
				// CheckDelegate converts the Lua value at position 2 into an
				// EventDelegate.Callback, or raises a Lua error if it cannot.
				EventDelegate.Callback call = (EventDelegate.Callback)ToLua.CheckDelegate<EventDelegate.Callback>(L, 2);
				CSToLuaInterManager.SetEventDelegate(list, call, true);
				return 0;
			}
			if (count == 3)
			{
				List<EventDelegate> list = (List<EventDelegate>)ToLua.CheckObject(L, 1, typeof(List<EventDelegate>));
				EventDelegate.Callback call = (EventDelegate.Callback)ToLua.CheckDelegate<EventDelegate.Callback>(L, 2);
				// luaL_checkboolean requires a real boolean at position 3. Any other type raises a
				// Lua error.
				bool onlyCallable = LuaDLL.luaL_checkboolean(L, 3);
				CSToLuaInterManager.SetEventDelegate(list, call, onlyCallable);
				return 0;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.CSToLuaInterManager.SetEventDelegate");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetGameObjectParent(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// With two arguments, worldPositionStays is passed as true. A third boolean argument
			// overrides it.
			if (count == 2)
			{
				UnityEngine.GameObject go = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				UnityEngine.GameObject parent = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
				CSToLuaInterManager.SetGameObjectParent(go, parent, true);
				return 0;
			}
			if (count == 3)
			{
				UnityEngine.GameObject go = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				UnityEngine.GameObject parent = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
				bool worldPositionStays = LuaDLL.luaL_checkboolean(L, 3);
				CSToLuaInterManager.SetGameObjectParent(go, parent, worldPositionStays);
				return 0;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.CSToLuaInterManager.SetGameObjectParent");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetGameObjectLayer(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			// The Lua number is cast to int, which drops any fraction toward zero, so 5.9 becomes
			// layer 5.
			int layer = (int)LuaDLL.luaL_checknumber(L, 2);
			CSToLuaInterManager.SetGameObjectLayer(obj, layer);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetChild(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// The first argument's type picks the overload, GameObject or Transform, and the
			// second argument must be a string.
			if (count == 2 && TypeChecker.CheckTypes<UnityEngine.GameObject, string>(L, 1))
			{
				UnityEngine.GameObject go = (UnityEngine.GameObject)ToLua.ToObject(L, 1);
				string childName = ToLua.ToString(L, 2);
				UnityEngine.GameObject child = CSToLuaInterManager.GetChild(go, childName);
				// PushSealed pushes the GameObject returned by either overload back to Lua.
				ToLua.PushSealed(L, child);
				return 1;
			}
			if (count == 2 && TypeChecker.CheckTypes<UnityEngine.Transform, string>(L, 1))
			{
				UnityEngine.Transform transform = (UnityEngine.Transform)ToLua.ToObject(L, 1);
				string childName = ToLua.ToString(L, 2);
				UnityEngine.GameObject child = CSToLuaInterManager.GetChild(transform, childName);
				ToLua.PushSealed(L, child);
				return 1;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.CSToLuaInterManager.GetChild");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddComponent(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// Only position 2 is type-checked to pick between the Type and string overloads.
			// Position 1 is checked next by CheckObject, which throws if it is not a GameObject.
			if (count == 2 && TypeChecker.CheckTypes<Type>(L, 2))
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				Type type = (Type)ToLua.ToObject(L, 2);
				UnityEngine.Component o = CSToLuaInterManager.AddComponent(obj, type);
				ToLua.Push(L, o);
				return 1;
			}
			// A string at position 2 selects the overload that takes a type name instead of a Type
			// object.
			if (count == 2 && TypeChecker.CheckTypes<string>(L, 2))
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				string type = ToLua.ToString(L, 2);
				UnityEngine.Component o = CSToLuaInterManager.AddComponent(obj, type);
				ToLua.Push(L, o);
				return 1;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.CSToLuaInterManager.AddComponent");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetComponent(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// Dispatch works as in AddComponent: a Type or a string at position 2 picks the
			// overload.
			if (count == 2 && TypeChecker.CheckTypes<Type>(L, 2))
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				Type type = (Type)ToLua.ToObject(L, 2);
				UnityEngine.Component o = CSToLuaInterManager.GetComponent(obj, type);
				ToLua.Push(L, o);
				return 1;
			}
			if (count == 2 && TypeChecker.CheckTypes<string>(L, 2))
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				string type = ToLua.ToString(L, 2);
				UnityEngine.Component o = CSToLuaInterManager.GetComponent(obj, type);
				ToLua.Push(L, o);
				return 1;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.CSToLuaInterManager.GetComponent");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int TryGetComponent(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// Same dispatch as GetComponent, and the overload's return value is pushed whatever it
			// is.
			if (count == 2 && TypeChecker.CheckTypes<Type>(L, 2))
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				Type type = (Type)ToLua.ToObject(L, 2);
				UnityEngine.Component o = CSToLuaInterManager.TryGetComponent(obj, type);
				ToLua.Push(L, o);
				return 1;
			}
			if (count == 2 && TypeChecker.CheckTypes<string>(L, 2))
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				string type = ToLua.ToString(L, 2);
				UnityEngine.Component o = CSToLuaInterManager.TryGetComponent(obj, type);
				ToLua.Push(L, o);
				return 1;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.CSToLuaInterManager.TryGetComponent");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetChildComponent(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// Here the type argument is third, so the Type or string check is made at position 3.
			if (count == 3 && TypeChecker.CheckTypes<Type>(L, 3))
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				// The path at position 2 must be a string, and CheckString raises a Lua error for
				// other values.
				string indexPath = ToLua.CheckString(L, 2);
				Type type = (Type)ToLua.ToObject(L, 3);
				UnityEngine.Component o = CSToLuaInterManager.GetChildComponent(obj, indexPath, type);
				ToLua.Push(L, o);
				return 1;
			}
			if (count == 3 && TypeChecker.CheckTypes<string>(L, 3))
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
				string indexPath = ToLua.CheckString(L, 2);
				string type = ToLua.ToString(L, 3);
				UnityEngine.Component o = CSToLuaInterManager.GetChildComponent(obj, indexPath, type);
				ToLua.Push(L, o);
				return 1;
			}
			return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.CSToLuaInterManager.GetChildComponent");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RevertPosition(IntPtr L)
	{
		try
		{
			// Exactly one argument, which must be a UIScrollView. Anything else raises a Lua
			// error, and nothing is returned to Lua.
			ToLua.CheckArgsCount(L, 1);
			UIScrollView panel = (UIScrollView)ToLua.CheckObject(L, 1, typeof(UIScrollView));
			CSToLuaInterManager.RevertPosition(panel);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
