using LuaInterface;

/// <summary>
/// Registers the wrapped classes with Lua under their namespaces.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        L.BeginModule(null);
        L.BeginModule("Soldevio");
        L.BeginModule("Core");
        Soldevio_Core_SoundManagerWrap.Register(L);
        Soldevio_Core_UIModelManagerWrap.Register(L);
        Soldevio_Core_CSToLuaInterManagerWrap.Register(L);
        L.EndModule();
        L.EndModule();
        L.EndModule();
    }
}
