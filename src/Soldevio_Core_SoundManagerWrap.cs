/*
 * Exposes the SoundManager class to Lua through ToLua. Register builds a Lua class table whose
 * entries point at the static callbacks below. Each callback reads its arguments off the Lua
 * stack, calls the matching SoundManager member, pushes any result, and returns how many values it
 * pushed. Instance methods expect the SoundManager object as argument 1 with their own arguments
 * after it, so every argument count checked here includes that object. A .NET exception raised
 * while reading arguments or running a member is caught and turned into a Lua error instead of
 * crossing back into native code.
 */
using System;
using LuaInterface;

public class Soldevio_Core_SoundManagerWrap
{
	public static void Register(LuaState L)
	{
		// Everything registered before EndClass goes onto the SoundManager class table, with
		// System.Object given as its base type.
		L.BeginClass(typeof(Soldevio.Core.SoundManager), typeof(System.Object));
		L.RegFunction("PlaySound", new LuaCSFunction(PlaySound));
		L.RegFunction("StopSound", new LuaCSFunction(StopSound));
		L.RegFunction("PauseSound", new LuaCSFunction(PauseSound));
		L.RegFunction("ResumeSound", new LuaCSFunction(ResumeSound));
		L.RegFunction("ClearSound", new LuaCSFunction(ClearSound));
		L.RegFunction("IsActiving", new LuaCSFunction(IsActiving));
		L.RegFunction("StopAllSound", new LuaCSFunction(StopAllSound));
		L.RegFunction("StopAllEffect", new LuaCSFunction(StopAllEffect));
		L.RegFunction("StopAllMusic", new LuaCSFunction(StopAllMusic));
		L.RegFunction("EnableSound", new LuaCSFunction(EnableSound));
		L.RegFunction("ClearSoundAndMusic", new LuaCSFunction(ClearSoundAndMusic));
		L.RegFunction("ClearEffect", new LuaCSFunction(ClearEffect));
		L.RegFunction("StopMusic", new LuaCSFunction(StopMusic));
		// "New" maps to the constructor callback, and __tostring lets Lua print instances through
		// ToLua's shared string conversion.
		L.RegFunction("New", new LuaCSFunction(_CreateSoldevio_Core_SoundManager));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// Instance gets a null setter, so Lua can read it but has no setter to assign through,
		// while both volume fields get a getter and a setter.
		L.RegVar("Instance", new LuaCSFunction(get_Instance), null);
		L.RegVar("fltSoundVolume", new LuaCSFunction(get_fltSoundVolume), new LuaCSFunction(set_fltSoundVolume));
		L.RegVar("fltMusicVolume", new LuaCSFunction(get_fltMusicVolume), new LuaCSFunction(set_fltMusicVolume));
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the method as a native callback, so ahead-of-time compiled builds can
	/// still call it from Lua's native code.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int _CreateSoldevio_Core_SoundManager(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// New is called without a self object, so only an empty argument list builds an
			// instance; New(x) falls through to the error below.
			if (count == 0)
			{
				Soldevio.Core.SoundManager obj = new Soldevio.Core.SoundManager();
				// One value is pushed, hence the return of 1.
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Soldevio.Core.SoundManager.New");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int PlaySound(IntPtr L)
	{
		try
		{
			// The count includes the manager at index 1, so counts 2 to 5 select the PlaySound
			// overloads with one to four arguments; for example, mgr:PlaySound("x", true) gives
			// count 3 and the two-argument overload.
			int count = LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				obj.PlaySound(arg0);
				return 0;
			}
			else if (count == 3)
			{
				Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				bool arg1 = LuaDLL.luaL_checkboolean(L, 3);
				obj.PlaySound(arg0, arg1);
				return 0;
			}
			else if (count == 4)
			{
				Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				bool arg1 = LuaDLL.luaL_checkboolean(L, 3);
				// luaL_checknumber yields a double and the cast drops any fraction, so 2.7 arrives
				// as 2.
				int arg2 = (int)LuaDLL.luaL_checknumber(L, 4);
				obj.PlaySound(arg0, arg1, arg2);
				return 0;
			}
			else if (count == 5)
			{
				Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
				string arg0 = ToLua.CheckString(L, 2);
				bool arg1 = LuaDLL.luaL_checkboolean(L, 3);
				int arg2 = (int)LuaDLL.luaL_checknumber(L, 4);
				bool arg3 = LuaDLL.luaL_checkboolean(L, 5);
				obj.PlaySound(arg0, arg1, arg2, arg3);
				return 0;
			}
			else
			{
				// Any other count, including a call that omits the sound name, raises a Lua error
				// naming this method.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.SoundManager.PlaySound");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int StopSound(IntPtr L)
	{
		try
		{
			// CheckArgsCount demands exactly the manager plus one name, so extra or missing
			// arguments raise a Lua error before the manager is touched.
			ToLua.CheckArgsCount(L, 2);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.StopSound(arg0);
			return 0;
		}
		catch (Exception e)
		{
			// Exceptions from the argument checks or from StopSound itself are reported to Lua
			// here.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int PauseSound(IntPtr L)
	{
		try
		{
			// Same two-argument shape as StopSound: the manager, then the name.
			ToLua.CheckArgsCount(L, 2);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.PauseSound(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ResumeSound(IntPtr L)
	{
		try
		{
			// Same two-argument shape as StopSound: the manager, then the name.
			ToLua.CheckArgsCount(L, 2);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.ResumeSound(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ClearSound(IntPtr L)
	{
		try
		{
			// Same two-argument shape as StopSound: the manager, then the name.
			ToLua.CheckArgsCount(L, 2);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.ClearSound(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int IsActiving(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			bool o = obj.IsActiving(arg0);
			// The bool result is pushed, and returning 1 tells Lua that one value comes back.
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int StopAllSound(IntPtr L)
	{
		try
		{
			// Only the manager itself is accepted, because StopAllSound takes no arguments.
			ToLua.CheckArgsCount(L, 1);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			obj.StopAllSound();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int StopAllEffect(IntPtr L)
	{
		try
		{
			// Like StopAllSound, this takes the manager alone.
			ToLua.CheckArgsCount(L, 1);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			obj.StopAllEffect();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int StopAllMusic(IntPtr L)
	{
		try
		{
			// Like StopAllSound, this takes the manager alone.
			ToLua.CheckArgsCount(L, 1);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			obj.StopAllMusic();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int EnableSound(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			// Argument 2 is read as a bool, not as a name like the neighbouring methods.
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.EnableSound(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ClearSoundAndMusic(IntPtr L)
	{
		try
		{
			// Count 1 (the manager only) calls the parameterless overload, and count 2 passes an
			// int that, as in PlaySound, loses any fraction.
			int count = LuaDLL.lua_gettop(L);

			if (count == 1)
			{
				Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
				obj.ClearSoundAndMusic();
				return 0;
			}
			else if (count == 2)
			{
				Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
				int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
				obj.ClearSoundAndMusic(arg0);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: Soldevio.Core.SoundManager.ClearSoundAndMusic");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ClearEffect(IntPtr L)
	{
		try
		{
			// Same two-argument shape as StopSound: the manager, then the name.
			ToLua.CheckArgsCount(L, 2);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.ClearEffect(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int StopMusic(IntPtr L)
	{
		try
		{
			// Same two-argument shape as StopSound: the manager, then the name.
			ToLua.CheckArgsCount(L, 2);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)ToLua.CheckObject<Soldevio.Core.SoundManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.StopMusic(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_Instance(IntPtr L)
	{
		try
		{
			// Nothing is read from the stack; the static Instance is pushed whatever arguments
			// came with the access.
			ToLua.PushObject(L, Soldevio.Core.SoundManager.Instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_fltSoundVolume(IntPtr L)
	{
		// o is declared outside the try so the catch can pass whatever was read at index 1,
		// together with a nil-index message, to the error report.
		object o = null;

		try
		{
			// ToObject does no type check. A nil self casts to null and the field read then throws
			// NullReferenceException, while an object of another type throws InvalidCastException
			// at the cast; the catch handles both.
			o = ToLua.ToObject(L, 1);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)o;
			float ret = obj.fltSoundVolume;
			// The float is widened to a Lua number, so 0.5f reads back as 0.5.
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index fltSoundVolume on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_fltMusicVolume(IntPtr L)
	{
		object o = null;

		try
		{
			// Same lookup and failure cases as the sound volume getter.
			o = ToLua.ToObject(L, 1);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)o;
			float ret = obj.fltMusicVolume;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index fltMusicVolume on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_fltSoundVolume(IntPtr L)
	{
		object o = null;

		try
		{
			// As in the getter, self is taken unchecked, and a nil or wrong-typed value ends in
			// the catch.
			o = ToLua.ToObject(L, 1);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)o;
			// The Lua double is narrowed to float, so the stored volume is rounded to float
			// precision.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.fltSoundVolume = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index fltSoundVolume on a nil value");
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_fltMusicVolume(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Soldevio.Core.SoundManager obj = (Soldevio.Core.SoundManager)o;
			// Same narrowing to float as for the sound volume.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.fltMusicVolume = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index fltMusicVolume on a nil value");
		}
	}
}
