using LuaInterface;
using Resource;
using Soldevio.Core;

/// <summary>
/// Makes the delegate types the wraps take from Lua functions.
/// </summary>
public static class DelegateFactory
{
    public static void Init()
    {
        DelegateTraits<ResourceCallback>.Init((func, self) => (obj, parms) => Call(func, self, obj, parms));
        DelegateTraits<UIModelManager.LoadUIFinish>.Init((func, self) => (obj, parms) => Call(func, self, obj, parms));
        DelegateTraits<EventDelegate.Callback>.Init((func, self) => () => Call(func, self));
    }

    /// <summary>
    /// Calls the Lua function, with the self table first when the delegate was made with one.
    /// </summary>
    private static void Call(LuaFunction func, LuaTable self, params object[] args)
    {
        if (self != null)
        {
            object[] withSelf = new object[args.Length + 1];
            withSelf[0] = self;
            args.CopyTo(withSelf, 1);
            args = withSelf;
        }
        func.LazyCall(args);
    }
}
