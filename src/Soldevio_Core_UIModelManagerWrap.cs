/*
 * Exposes the C# Soldevio.Core.UIModelManager type to Lua scripts through ToLua. Register binds a
 * Lua class table to static callbacks. Each callback reads its arguments from the Lua stack, picks
 * an overload from the argument count, calls the manager, pushes any result and returns how many
 * values it pushed. For instance methods, the manager object sits at stack index 1, so every count
 * includes it. A C# exception in any callback is turned into a Lua error.
 */
using System;
using LuaInterface;

public class Soldevio_Core_UIModelManagerWrap
{
	/// <summary>
	/// Registers everything between BeginClass and EndClass, which must stay paired around the
	/// registrations. Declaring object as the base gives Lua no inherited members beyond those
	/// listed here.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Soldevio.Core.UIModelManager), typeof(object));
		L.RegFunction("UnLoad", UnLoad);
		L.RegFunction("GetAssetObject", GetAssetObject);
		L.RegFunction("GetUIGameObject", GetUIGameObject);
		L.RegFunction("DestroyUIGameObject", DestroyUIGameObject);
		L.RegFunction("AddChild", AddChild);
		L.RegFunction("New", _CreateSoldevio_Core_UIModelManager);
		L.RegFunction("__tostring", ToLua.op_ToString);
		// Both variables are registered with a null setter, so Lua gets a getter only and has no
		// registered way to assign them.
		L.RegVar("strPrefabPath", get_strPrefabPath, null);
		L.RegVar("Instance", get_Instance, null);
		// Lua calls this entry to wrap a Lua function as a LoadUIFinish delegate, for use as the
		// callback argument of GetUIGameObject.
		L.RegFunction("LoadUIFinish", Soldevio_Core_UIModelManager_LoadUIFinish);
		L.EndClass();
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int _CreateSoldevio_Core_UIModelManager(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				Soldevio.Core.UIModelManager obj = new Soldevio.Core.UIModelManager();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Soldevio.Core.UIModelManager.New");
			}
		}
		catch (Exception e)
		{
			// The exception is reported as a Lua error rather than propagating out of the native
			// callback; every callback below ends the same way.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int UnLoad(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				obj.UnLoad(arg0, true);
				// Returning 0 tells Lua this call produced no results.
				return 0;
			}
			else if (count == 3)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				bool arg1 = LuaDLL.luaL_checkboolean(L, 3);
				obj.UnLoad(arg0, arg1);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.UIModelManager.UnLoad");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetAssetObject(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				Resource.ResourceCallback arg1 = (Resource.ResourceCallback)ToLua.CheckDelegate<Resource.ResourceCallback>(L, 3);
				obj.GetAssetObject(arg0, arg1, true, null);
				return 0;
			}
			else if (count == 4)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				Resource.ResourceCallback arg1 = (Resource.ResourceCallback)ToLua.CheckDelegate<Resource.ResourceCallback>(L, 3);
				bool arg2 = LuaDLL.luaL_checkboolean(L, 4);
				obj.GetAssetObject(arg0, arg1, arg2, null);
				return 0;
			}
			else if (count == 5)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				Resource.ResourceCallback arg1 = (Resource.ResourceCallback)ToLua.CheckDelegate<Resource.ResourceCallback>(L, 3);
				bool arg2 = LuaDLL.luaL_checkboolean(L, 4);
				// ToVarObject takes the fifth value as a plain object without a type check, so any
				// Lua value can be passed through here.
				object arg3 = ToLua.ToVarObject(L, 5);
				obj.GetAssetObject(arg0, arg1, arg2, arg3);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.UIModelManager.GetAssetObject");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetUIGameObject(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 3)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				// CheckDelegate requires the third value to convert to a LoadUIFinish delegate;
				// otherwise ToLua raises an argument error.
				Soldevio.Core.UIModelManager.LoadUIFinish arg1 = (Soldevio.Core.UIModelManager.LoadUIFinish)ToLua.CheckDelegate<Soldevio.Core.UIModelManager.LoadUIFinish>(L, 3);
				obj.GetUIGameObject(arg0, arg1, null, true, null);
				return 0;
			}
			else if (count == 4)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				Soldevio.Core.UIModelManager.LoadUIFinish arg1 = (Soldevio.Core.UIModelManager.LoadUIFinish)ToLua.CheckDelegate<Soldevio.Core.UIModelManager.LoadUIFinish>(L, 3);
				UnityEngine.GameObject arg2 = (UnityEngine.GameObject)ToLua.CheckObject(L, 4, typeof(UnityEngine.GameObject));
				obj.GetUIGameObject(arg0, arg1, arg2, true, null);
				return 0;
			}
			else if (count == 5)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				Soldevio.Core.UIModelManager.LoadUIFinish arg1 = (Soldevio.Core.UIModelManager.LoadUIFinish)ToLua.CheckDelegate<Soldevio.Core.UIModelManager.LoadUIFinish>(L, 3);
				UnityEngine.GameObject arg2 = (UnityEngine.GameObject)ToLua.CheckObject(L, 4, typeof(UnityEngine.GameObject));
				bool arg3 = LuaDLL.luaL_checkboolean(L, 5);
				obj.GetUIGameObject(arg0, arg1, arg2, arg3, null);
				return 0;
			}
			else if (count == 6)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				Soldevio.Core.UIModelManager.LoadUIFinish arg1 = (Soldevio.Core.UIModelManager.LoadUIFinish)ToLua.CheckDelegate<Soldevio.Core.UIModelManager.LoadUIFinish>(L, 3);
				UnityEngine.GameObject arg2 = (UnityEngine.GameObject)ToLua.CheckObject(L, 4, typeof(UnityEngine.GameObject));
				bool arg3 = LuaDLL.luaL_checkboolean(L, 5);
				object arg4 = ToLua.ToVarObject(L, 6);
				obj.GetUIGameObject(arg0, arg1, arg2, arg3, arg4);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.UIModelManager.GetUIGameObject");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int DestroyUIGameObject(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
				obj.DestroyUIGameObject(arg0);
				return 0;
			}
			else if (count == 3)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				UnityEngine.GameObject arg1 = (UnityEngine.GameObject)ToLua.CheckObject(L, 3, typeof(UnityEngine.GameObject));
				obj.DestroyUIGameObject(arg0, arg1);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.UIModelManager.DestroyUIGameObject");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int AddChild(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
				UnityEngine.GameObject o = obj.AddChild(arg0);
				// The returned GameObject is pushed through PushSealed, which ToLua provides for
				// types that no other class derives from.
				ToLua.PushSealed(L, o);
				return 1;
			}
			else if (count == 3)
			{
				Soldevio.Core.UIModelManager obj = (Soldevio.Core.UIModelManager)ToLua.CheckObject<Soldevio.Core.UIModelManager>(L, 1);
				UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
				UnityEngine.GameObject arg1 = (UnityEngine.GameObject)ToLua.CheckObject(L, 3, typeof(UnityEngine.GameObject));
				UnityEngine.GameObject o = obj.AddChild(arg0, arg1);
				ToLua.PushSealed(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.UIModelManager.AddChild");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_strPrefabPath(IntPtr L)
	{
		try
		{
			LuaDLL.lua_pushstring(L, Soldevio.Core.UIModelManager.strPrefabPath);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, Soldevio.Core.UIModelManager.Instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Soldevio_Core_UIModelManager_LoadUIFinish(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			LuaFunction func = ToLua.CheckLuaFunction(L, 1);

			if (count == 1)
			{
				Delegate arg0 = DelegateTraits<Soldevio.Core.UIModelManager.LoadUIFinish>.Create(func);
				ToLua.Push(L, arg0);
			}
			else
			{
				LuaTable self = ToLua.CheckLuaTable(L, 2);
				Delegate arg0 = DelegateTraits<Soldevio.Core.UIModelManager.LoadUIFinish>.Create(func, self);
				ToLua.Push(L, arg0);
			}

			// Both branches push exactly one delegate, so the result count is always 1.
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

}
