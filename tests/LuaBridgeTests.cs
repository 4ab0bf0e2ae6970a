/*
 * Each test gets a fresh GameEnv and a LuaState that is bound and started in the constructor. Run
 * wraps a chunk as a function taking its arguments as "..." and returns its results, and Error
 * expects the chunk to fail. CS is a Lua alias for CSToLuaInterManager so chunks reach its statics
 * briefly. The tests cover the boot's Lua hooks, member access, int64 helpers, overload choice and
 * error texts, delegates made from Lua functions, and asynchronous UI, asset and sound loading.
 */
using System;
using LuaInterface;
using Resource;
using Soldevio.Core;
using UnityEngine;
using Xunit;

public class LuaBridgeTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so no Lua state is
    /// shared between tests.
    /// </summary>
    private readonly GameEnv env = new GameEnv();
    private readonly LuaState lua = new LuaState();

    public LuaBridgeTests()
    {
        LuaBinder.Bind(lua);
        lua.Start();
        DelegateFactory.Init();
        lua.DoString("CS = Soldevio.Core.CSToLuaInterManager");
    }

    public void Dispose()
    {
        lua.Dispose();
        env.Dispose();
    }

    private object[] Run(string chunk, params object[] args)
    {
        // The chunk becomes the body of a vararg function; calling it with args returns all of its
        // results as an array.
        return ((LuaFunction)lua.DoString("return function(...) " + chunk + " end")[0]).LazyCall(args);
    }

    private string Error(string chunk, params object[] args)
    {
        // pcall returns false and the message on failure; the assertion makes a chunk that
        // succeeds fail the test.
        object[] r = Run("return pcall(function(...) " + chunk + " end, ...)", args);
        Assert.Equal(false, r[0]);
        return (string)r[1];
    }

    [Fact]
    public void BootRunsMainLuaAndItsHooks()
    {
        Program.CreateScene();
        Assert.True(Engine.RunUntil(() => env.Logged("MainStart")));
        LuaLoadManager manager = LuaLoadManager.Instance;
        Assert.NotNull(Shader.Find(ShaderConfig.UIGrayPath));
        bool called = false;
        // The callback runs before Init returns, with no frame between.
        ShaderManager.Instance.Init(() => called = true);
        Assert.True(called);

        Engine.Pause(true);
        // Lua's print separates its arguments with tabs, hence the tabs in the expected log line.
        Assert.True(env.Logged("MainOnApplicationPause\ttrue\t"));
        manager.CallFunction("NoSuchFunction");
        // select(2, 1, 3, "x") returns its arguments from the second on, so the call yields 3 and
        // "x".
        Assert.Equal(new object[] { 3L, "x" }, manager.LazyCall("select", 2, 1, 3L, "x"));
        // Calling a missing function gives an empty result instead of an error, just as
        // CallFunction above does not throw.
        Assert.Empty(manager.LazyCall("NoSuchFunction"));
        Assert.NotNull(manager.GetTable("Soldevio.Core"));
        Assert.Null(manager.GetTable("NoSuchTable"));
        Assert.IsType<LuaTable>(manager.LazyCall("require", "cjson.safe")[0]);
        manager.LuaGC();

        // A module in the update's cache folder, found by require; its Update runs each frame.
        System.IO.Directory.CreateDirectory(env.persistentPath + "/luabytes");
        // require finds "game.probe" as the file probe in luabytes; the Update it defines clears
        // itself, so it logs once, with both frame times above zero.
        System.IO.File.WriteAllText(env.persistentPath + "/luabytes/probe", "function Update(dt, udt) print('Update', dt > 0, udt > 0) Update = nil end");
        manager.LazyCall("require", "game.probe");
        Engine.Frame();
        Assert.True(env.Logged("Update\ttrue\ttrue"));

        // Destroy runs the Lua quit and destroy hooks, whose names are logged as spelled.
        LuaLoadManager.Destroy();
        Assert.True(env.Logged("MainOnApplicationQuit"));
        Assert.True(env.Logged("MainOnDetroy"));
    }

    [Fact]
    public void StaticsInstanceMembersAndVarsFromLua()
    {
        object[] r = Run(@"local s = Soldevio.Core.SoundManager.Instance
            s.fltSoundVolume = 0.5
            s:StopSound('bgm')
            return s.fltSoundVolume, s:IsActiving('bgm'), s == Soldevio.Core.SoundManager.Instance,
                tostring(s), Soldevio.Core.UIModelManager.strPrefabPath, CS.GetMD5('abc')");
        // The float set from Lua reads back as the double 0.5, and the static string field is read
        // without an instance.
        Assert.Equal(new object[] { 0.5, false, true, SoundManager.Instance.ToString(), "UIPb/", UpdateUtils.GetMD5("abc") }, r);
        Assert.Equal(0.5f, SoundManager.Instance.fltSoundVolume);
        Assert.IsType<SoundManager>(Run("return Soldevio.Core.SoundManager.New()")[0]);
        // Assigning to Instance fails with a "does not exist" message.
        Assert.Contains("does not exist", Error("Soldevio.Core.SoundManager.Instance = 1"));
    }

    [Fact]
    public void LongHelpersKeepInt64Exact()
    {
        object[] r = Run(@"return CS.LongAdd(9007199254740993, 2), CS.LongSub(-9007199254740993, 2), CS.LongAdd(2.0, 3),
            CS.LongDiv(7, 2), CS.LongDivFloor(-7, 2), CS.LongMax(2, 1), CS.LongEquip(2, 2), CS.LongNoMax(2, 1),
            CS.LongMul(2, 9007199254740993), CS.LongMul(1.5, 4)");
        // 9007199254740993 is above 2^53, past which a double cannot hold every integer, so exact
        // sums show the value travels as int64 both ways; LongDiv returns the double 3.5 and
        // LongDivFloor rounds down, so -7 / 2 gives -4.0, not -3.
        Assert.Equal(new object[] { 9007199254740995L, -9007199254740995L, 5L, 3.5, -4.0, true, true, false, 18014398509481986L, 6L }, r);
        Run("CS.UpdatePingValue(35) CS.PrintType('text', 1, true)");
        Assert.Equal(35f, CSToLuaInterManager.ping);
        Assert.True(env.Logged("System.String 1 True"));
    }

    [Fact]
    public void OverloadsByCountAndTypeAndErrorsReachLua()
    {
        GameObject parent = new GameObject("parent");
        GameObject child = new GameObject("child");
        child.transform.localPosition = new Vector3(1, 0, 0);
        parent.transform.localPosition = new Vector3(5, 0, 0);
        Run("CS.SetGameObjectParent(...)", child, parent);
        // With two arguments the world position is kept: the child at x = 1 under a parent at x =
        // 5 ends at local x = 1 - 5 = -4; with false below, the local 1 stays.
        Assert.Equal(-4f, child.transform.localPosition.x);
        GameObject other = new GameObject("other");
        other.transform.localPosition = new Vector3(1, 0, 0);
        Run("local go, parent = ... CS.SetGameObjectParent(go, parent, false)", other, parent);
        Assert.Equal(1f, other.transform.localPosition.x);
        Assert.Same(child, Run("return CS.GetChild(..., 'child')", parent)[0]);
        // GetChild accepts the parent as a GameObject or as its Transform.
        Assert.Same(child, Run("return CS.GetChild(..., 'child')", parent.transform)[0]);
        // AddComponent takes a Type or a type name; TryGetComponent below also accepts the full
        // name.
        Assert.IsType<UIButton>(Run("return CS.AddComponent(...)", parent, typeof(UIButton))[0]);
        Assert.IsType<UISprite>(Run("return CS.AddComponent(..., 'UISprite')", child)[0]);
        Assert.IsType<UISprite>(Run("return CS.GetChildComponent(..., '0', 'UISprite')", parent)[0]);
        AudioSource source = (AudioSource)Run("return CS.AddComponent(..., 'AudioSource')", child)[0];
        Assert.Same(source, Run("return CS.TryGetComponent(..., 'UnityEngine.AudioSource')", child)[0]);
        Assert.Same(source, Run("return CS.GetChildComponent(..., '0', 'AudioSource')", parent)[0]);
        // No RecordCallback was added to child above, yet one comes back.
        Assert.IsType<RecordCallback>(Run("return CS.TryGetComponent(..., 'RecordCallback')", child)[0]);

        // Each failure reaches Lua as an error with the message named, whether the argument count,
        // an argument's type or a name is wrong.
        Assert.Contains("no overload for method takes '1' arguments", Error("CS.LongAdd(1)"));
        Assert.Contains("bad argument #1 (int64 expected, got string)", Error("CS.LongAdd('x', 1)"));
        Assert.Contains("bad argument #3 (boolean expected, got number)", Error("local go, parent = ... CS.SetGameObjectParent(go, parent, 1)", child, parent));
        Assert.Contains("invalid arguments to method: Soldevio.Core.CSToLuaInterManager.GetChild", Error("CS.GetChild(1, 2)"));
        Assert.Contains("invalid arguments to ctor method: Soldevio.Core.SoundManager.New", Error("Soldevio.Core.SoundManager.New(1)"));
        Assert.Contains("no type named NoSuchType", Error("CS.AddComponent(..., 'NoSuchType')", parent));
        Assert.Contains("attempt to index fltSoundVolume on a nil value", Error("return Soldevio.Core.SoundManager.fltSoundVolume"));
        Assert.Contains("lua says no", Assert.Throws<LuaException>(() => Run("error('lua says no')")).Message);
    }

    [Fact]
    public void DelegatesMadeFromLuaFunctionsCallBack()
    {
        GameObject go = new GameObject("button");
        Run("CS.AddButtonClick(..., function() clicks = (clicks or 0) + 1 end)", go);
        UIButton button = go.GetComponent<UIButton>();
        button.OnClick();
        Run("CS.SetEventDelegate(..., function() clicks = clicks + 10 end, false)", button.onClick);
        button.OnClick();
        // The second click ran both handlers, 1 + 1 + 10 = 12, so SetEventDelegate with false adds
        // to the click list rather than replacing it.
        Assert.Equal(12L, Run("return clicks")[0]);

        UIModelManager.LoadUIFinish finish = (UIModelManager.LoadUIFinish)Run(@"
            local view = {name = 'view'}
            function view:OnLoaded(obj, parms) loaded = self.name .. ':' .. tostring(obj) .. ':' .. parms end
            return Soldevio.Core.UIModelManager.LoadUIFinish(view.OnLoaded, view)")[0];
        finish(go, "p");
        Assert.Equal("view:" + go + ":p", Run("return loaded")[0]);

        Run("Soldevio.Core.UIModelManager.Instance:GetAssetObject('shader', function(obj, parms) asset = obj end, false, 1)");
        // The asset loads asynchronously, so frames are pumped until the callback has set asset.
        Assert.True(Engine.RunUntil(() => Run("return asset")[0] is Shader));
    }

    [Fact]
    public void UIGameObjectLoadedFromLua()
    {
        Run("Soldevio.Core.UIModelManager.Instance:GetUIGameObject('UIPb/Update/UIUpdateView', function(obj, parms) view = obj end)");
        Assert.True(Engine.RunUntil(() => Run("return view")[0] != null));
        GameObject view = (GameObject)Run("return view")[0];
        Assert.Same(LayerManager.Instance.UIRoot2D.transform, view.transform.parent);
        Assert.NotNull(NxUICommonTools.GetChild<UILabel>(view, "BarLabel"));
    }

    [Fact]
    public void SoundPlayedPausedAndStoppedFromLua()
    {
        SoundTests.WriteSound(env, "hit", 0.5f);
        SoundTests.WriteSound(env, "bgm", 0.5f);
        Run("S = Soldevio.Core.SoundManager.Instance S:PlaySound('hit') S:PlaySound('bgm', true, 1) S.fltMusicVolume = 0.25");
        Assert.True(Engine.RunUntil(() => SoundTests.Source("bgm") != null && SoundTests.Source("bgm").isPlaying && SoundTests.Source("hit") != null));
        AudioSource bgm = SoundTests.Source("bgm");
        Assert.True(bgm.loop);
        // The music volume set after PlaySound still reaches the playing source.
        Assert.Equal(0.25f, bgm.volume);
        Run("S:PauseSound('bgm')");
        Assert.False(bgm.isPlaying);
        Run("S:ResumeSound('bgm')");
        Engine.RunFrames(60);
        // After 60 frames hit is no longer active while the looping bgm is.
        Assert.Equal(new object[] { true, false }, Run("return S:IsActiving('bgm'), S:IsActiving('hit')"));
        Run("S:StopSound('bgm')");
        Assert.False(bgm.isPlaying);
        Assert.Equal(false, Run("return S:IsActiving('bgm')")[0]);
    }
}
