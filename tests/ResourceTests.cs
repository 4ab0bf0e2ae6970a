/*
 * Tests bundle loading on bundles that Boot writes into the cache folder before running
 * UpdateManager.Load. Each test loads by path through ResourceManager or UIModelManager and waits
 * for the callbacks with Engine.RunUntil. IsLoaded then shows which bundles survive Unload, Cache
 * and UnloadUnusedAssets. Loads are counted, so the tests pair loads with unloads to show exactly
 * when a bundle is released.
 */
using System.Collections.Generic;
using System.IO;
using Resource;
using Soldevio.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// ResourceManager and UIModelManager on bundles written into the cache folder (read by ABFileLoader
/// before the streaming assets), with the merge map and manifest read by UpdateManager.Load.
/// </summary>
public class ResourceTests
{
    /// <summary>
    /// Bundle path of the test view, whose manifest entry depends on atlas/common.
    /// </summary>
    private const string View = "UIPb/Test/TestView";

    /// <summary>Writes the bundles, then runs UpdateManager.Load as the start does.</summary>
    private static ResourceManager Boot(GameEnv env)
    {
        MergeResConfigB merge = new MergeResConfigB();
        // The merge map sends the path UI/Panel to the rtpanel asset inside bundle ui/panel.
        merge.dicMerge["UI/Panel"] = new MergeBundleConfigBVo { strBundle = "ui/panel", strAssetName = "rtpanel" };
        MemoryStream ms = new MemoryStream();
        ProtoBuf.Serializer.Serialize(ms, merge);
        env.WriteBundle("mergeconfig", "mergeconfig.bytes", ms.ToArray());
        // The manifest bundle takes the platform's name; its line makes uipb/test/testview depend
        // on atlas/common.
        env.WriteBundle("Android", "AssetBundleManifest", "uipb/test/testview: atlas/common\n");
        // Each line names an object path: TestView, its Body child, and a Title carrying a
        // UILabel.
        env.WriteBundle("uipb/test/testview", "TestView.prefab", "TestView\nTestView/Body\nTestView/Body/Title UILabel\n");
        env.WriteBundle("atlas/common", "rtatlas.txt", "atlas");
        env.WriteBundle("data/text", "rttext.txt", "hello");
        // ui/panel holds two assets with rtmain first, so the bundle path and the merged path
        // reach different ones.
        env.WriteBundle("ui/panel", "rtmain.txt", "main", "rtpanel.txt", "panel");
        env.WriteBundle("font/fontsimhei", "rtfont.txt", "font");
        // Five one-asset bundles, q/1 to q/5, for the loader limit test.
        for (int i = 1; i <= 5; i++) env.WriteBundle("q/" + i, "rtq" + i + ".txt", "q");
        bool ready = false;
        UpdateManager.Instance.StartCoroutine(UpdateManager.Instance.Load(() => ready = true));
        Assert.True(Engine.RunUntil(() => ready, 5));
        // Two more frames let Load's follow-up work finish, so the update view's bundle is already
        // released when a test checks it.
        Engine.RunFrames(2);
        return ResourceManager.Instance;
    }

    /// <summary>Whether a loaded bundle holds the asset.</summary>
    private static bool IsLoaded(string asset)
    {
        // Every loaded bundle is asked for the asset by name, so any bundle carrying it counts.
        return System.Array.Exists(AssetBundle.GetAllLoadedAssetBundles(), b => b.LoadAsset(asset) != null);
    }

    [Fact]
    public void LoadCallsBackWithTheAssetByPathAndTheParms()
    {
        using (GameEnv env = new GameEnv())
        {
            Object got = null;
            object parms = null;
            // The third argument comes back unchanged as the callback's second parameter.
            Boot(env).Load("Data/Text", (o, p) => { got = o; parms = p; }, "parms");
            Assert.True(Engine.RunUntil(() => got != null, 5));
            Assert.Equal("hello", ((TextAsset)got).text);
            Assert.Equal("parms", parms);
        }
    }

    [Fact]
    public void UIGameObjectIsPlacedUnderTheUIRootThenDestroyedAndReleased()
    {
        using (GameEnv env = new GameEnv())
        {
            Boot(env);
            // The start's update view opened through UIModelManager, its bundle already released.
            Assert.NotNull(GameObject.Find("UIUpdateView(Clone)"));
            Assert.False(IsLoaded("UIUpdateView"));
            UIModelManager ui = UIModelManager.Instance;
            GameObject view = null;
            object parms = null;
            // The trailing 7 arrives in the callback as parms.
            ui.GetUIGameObject(View, (o, p) => { view = o; parms = p; }, null, true, 7);
            Assert.True(Engine.RunUntil(() => view != null, 5));
            Assert.Same(LayerManager.Instance.UIRoot2D.transform, view.transform.parent);
            Assert.NotNull(NxUICommonTools.GetChild<UILabel>(view, "Title"));
            Assert.Equal(7, parms);
            ui.DestroyUIGameObject(View, view);
            // Unity destroys objects at the end of the frame, so one Frame is needed before the
            // view compares equal to null.
            Engine.Frame();
            Assert.True(view == null);
            Assert.False(IsLoaded("TestView"));

            // The asset handed on, placed by AddChild under the UI root or a parent, then released.
            GameObject prefab = null;
            // GetAssetObject hands on the prefab itself; AddChild makes the instances.
            ui.GetAssetObject(View, (o, p) => prefab = (GameObject)o, true, null);
            Assert.True(Engine.RunUntil(() => prefab != null, 5));
            GameObject a = ui.AddChild(prefab);
            GameObject b = ui.AddChild(prefab, a);
            Assert.Same(LayerManager.Instance.UIRoot2D.transform, a.transform.parent);
            Assert.Same(a.transform, b.transform.parent);
            // Destroying a also takes its child b, and UnLoad then releases the view's bundle.
            ui.DestroyUIGameObject(a);
            ui.UnLoad(View, true);
            Engine.Frame();
            Assert.True(a == null && b == null);
            Assert.False(IsLoaded("TestView"));
        }
    }

    [Fact]
    public void DependencyLoadsFirstIsCountedAndGoesWithItsDependant()
    {
        using (GameEnv env = new GameEnv())
        {
            ResourceManager rm = Boot(env);
            Object view = null, atlas = null;
            bool atlasFirst = false;
            // atlasFirst records whether the atlas was already loaded when the view's callback
            // ran.
            rm.Load(View, (o, p) => { view = o; atlasFirst = IsLoaded("rtatlas"); });
            // Asked for in the same frame: it loads as the view's dependency and still answers.
            rm.Load("Atlas/Common", (o, p) => atlas = o);
            Assert.True(Engine.RunUntil(() => view != null && atlas != null, 5));
            Assert.True(atlasFirst);
            // Unloading the view leaves the atlas, which still holds the count from its own Load.
            rm.Unload(View);
            Assert.False(IsLoaded("TestView"));
            Assert.True(IsLoaded("rtatlas"));
            rm.Unload("Atlas/Common");
            Assert.False(IsLoaded("rtatlas"));

            view = null;
            // Loaded only as a dependency this time, the atlas is released with the view's Unload.
            rm.Load(View, (o, p) => view = o);
            Assert.True(Engine.RunUntil(() => view != null, 5));
            Assert.True(IsLoaded("rtatlas"));
            Assert.True(rm.Unload(View));
            Assert.False(IsLoaded("rtatlas"));
        }
    }

    [Fact]
    public void LoadedBundleIsSharedCountedAndFoundThroughTheMergeMap()
    {
        using (GameEnv env = new GameEnv())
        {
            ResourceManager rm = Boot(env);
            Object first = null, second = null, named = null, main = null;
            rm.Load("Data/Text", (o, p) => first = o);
            Assert.True(Engine.RunUntil(() => first != null, 5));
            rm.Load("Data/Text", (o, p) => second = o);
            // The second Load answers at once, with the same object from the already loaded
            // bundle.
            Assert.Same(first, second);
            // Unload returns false while a load count remains, and true once the bundle is
            // released.
            Assert.False(rm.Unload("Data/Text"));
            Assert.True(IsLoaded("rttext"));
            Assert.True(rm.Unload("Data/Text"));
            Assert.False(IsLoaded("rttext"));

            // UI/Panel resolves through the merge map to rtpanel, while the bundle path ui/panel
            // gives its main asset, rtmain.
            rm.Load("UI/Panel", (o, p) => named = o);
            rm.Load("ui/panel", (o, p) => main = o);
            Assert.True(Engine.RunUntil(() => named != null && main != null, 5));
            Assert.Equal("rtpanel", named.name);
            Assert.Equal("rtmain", main.name);
        }
    }

    [Fact]
    public void CacheAndTheFontKeepBundlesThroughUnloadAndUnloadUnusedAssets()
    {
        using (GameEnv env = new GameEnv())
        {
            ResourceManager rm = Boot(env);
            int loaded = 0;
            foreach (string path in new[] { "Data/Text", "ui/panel", "Font/FontSimHei" }) rm.Load(path, (o, p) => loaded++);
            Assert.True(Engine.RunUntil(() => loaded == 3, 5));
            // Cache makes the next Unload keep the bundle; only a further Unload releases it.
            rm.Cache("Data/Text");
            Assert.False(rm.Unload("Data/Text"));
            Assert.True(IsLoaded("rttext"));
            Assert.True(rm.Unload("Data/Text"));
            Assert.False(IsLoaded("rttext"));
            // Unload never releases the font bundle here.
            Assert.False(rm.Unload("Font/FontSimHei"));
            Assert.True(IsLoaded("rtfont"));

            rm.Load("ui/panel", (o, p) => loaded++);
            // ui/panel is loaded once more and cached before unused assets are unloaded.
            rm.Cache("ui/panel");
            rm.UnloadUnusedAssets();
            Assert.True(IsLoaded("rtmain"));
            Assert.True(IsLoaded("rtfont"));
            // A second UnloadUnusedAssets releases ui/panel, while the font survives both calls.
            rm.UnloadUnusedAssets();
            Assert.False(IsLoaded("rtmain"));
            Assert.True(IsLoaded("rtfont"));
        }
    }

    [Fact]
    public void LoaderLimitQueueRunsAtMostTheLimitAndStartsAWaitingLoadWhenOneEnds()
    {
        using (GameEnv env = new GameEnv())
        {
            ResourceManager rm = Boot(env);
            // intLoaderLimit is static, so the finally block puts back 4 for other tests.
            ResourceManager.intLoaderLimit = 2;
            try
            {
                List<int> frames = new List<int>();
                for (int i = 1; i <= 5; i++) rm.Load("q/" + i, (o, p) => frames.Add(Time.frameCount));
                Assert.True(Engine.RunUntil(() => frames.Count == 5, 5));
                // With a limit of 2, the five loads finish in pairs on successive frames: q/1 and
                // q/2 together, q/3 and q/4 later, and q/5 last.
                Assert.Equal(frames[0], frames[1]);
                Assert.True(frames[2] > frames[1]);
                Assert.Equal(frames[2], frames[3]);
                Assert.True(frames[4] > frames[3]);
            }
            finally
            {
                ResourceManager.intLoaderLimit = 4;
            }
        }
    }

    [Fact]
    public void WwwLoadersLoadTheSameBundlesThroughLoadLoader()
    {
        using (GameEnv env = new GameEnv())
        {
            ResourceManager rm = Boot(env);
            foreach (AssetBundleLoader loader in new AssetBundleLoader[] { new ABWwwLoader("Data/Text", false), new ABWwwCacheLoader("Data/Text", false) })
            {
                AssetBundleLoader got = null;
                // LoadLoader returns the loader it was given at once, and later passes the same
                // loader to the callback.
                Assert.Same(loader, rm.LoadLoader(loader, l => got = l));
                Assert.True(Engine.RunUntil(() => got != null, 5));
                Assert.Same(loader, got);
                Assert.Equal("hello", got.MainAsset<TextAsset>().text);
                // Unload returns true because this loader's load is the only count on the bundle.
                Assert.True(rm.Unload("Data/Text"));
                Assert.False(IsLoaded("rttext"));
            }
        }
    }
}
