/*
 * Exercises the phone start-up update flow on an Android GameEnv against a LoopbackServer that
 * every request reaches through http_proxy. The server answers white.php, cdn.php and file
 * requests. Each test builds asset lists and versions, starts the scene, and checks what landed in
 * the persistent folder and how often the server was asked. The lambdas handed to Cdn capture
 * local variables, so reassigning version or list between starts changes the server's next
 * answers. Static settings a test changes are put back in finally blocks, because later tests
 * share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Resource;
using UnityEngine;
using Xunit;

public class PhoneUpdateTests
{
    /// <summary>
    /// The libc calls take the path as raw bytes, so a folder whose name is not valid UTF-8 can be
    /// created and removed, which the string-based managed directory calls cannot express.
    /// </summary>
    [DllImport("libc")]
    private static extern int mkdir(byte[] path, int mode);

    [DllImport("libc")]
    private static extern int rmdir(byte[] path);

    private static byte[] Bytes(string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }

    /// <summary>The game's CDN: white.php, cdn.php (files on cdn.example, the app package here), files by name.</summary>
    private static LoopbackServer Cdn(Func<string, byte[]> files)
    {
        LoopbackServer server = new LoopbackServer();
        // Both apk_url and pre_apk_url hold the loopback /game.apk address as a one-element JSON
        // array, and pre_cdn_domain is empty.
        string apk = "[\"" + server.url + "/game.apk\"]";
        byte[] cdn = Bytes("{\"apk_url\":" + apk + ",\"pre_apk_url\":" + apk + ",\"cdn_domain\":\"cdn.example\",\"pre_cdn_domain\":\"\"}");
        // Only white.php and cdn.php are answered by name. Every other path goes to files with
        // "/Android/" removed, so "/Android/data/a" is looked up as "data/a", while "/game.apk"
        // arrives unchanged with its leading slash.
        server.answer = p => p == "/white.php" ? Bytes("[]") : p == "/cdn.php" ? cdn : files(p.Replace("/Android/", ""));
        // Setting http_proxy sends the game's requests, including those to cdn.example, to the
        // loopback server; nothing here resets the variable afterwards.
        Environment.SetEnvironmentVariable("http_proxy", server.url);
        return server;
    }

    private static UpdateFileInfo Info(string name, byte[] data, int location = 0)
    {
        // MD5 and length come from the given bytes, so a served file matches its entry unless the
        // test changes the size or serves other bytes.
        return new UpdateFileInfo(name, UpdateUtils.GetMD5(data), data.Length, location);
    }

    private static Dictionary<string, UpdateFileInfo> Dic(params UpdateFileInfo[] files)
    {
        Dictionary<string, UpdateFileInfo> dic = new Dictionary<string, UpdateFileInfo>();
        // A later entry with the same name replaces an earlier one.
        foreach (UpdateFileInfo f in files) dic[f.name] = f;
        return dic;
    }

    /// <summary>The asset list bundle: versions "app:res:lua" and the files (those tagged IsLua in the Lua list).</summary>
    private static byte[] AssetList(string version, params UpdateFileInfo[] files)
    {
        // The version needs three colon-separated parts or v[2] throws; "1:2:1" gives app 1,
        // resources 2, code 1.
        string[] v = version.Split(':');
        UpdateFileInfoDic dic = new UpdateFileInfoDic { strAppVersion = v[0], strResVersion = v[1], strCodeVersion = v[2] };
        // Entries flagged isLua go to dicLuaInfo and all others to dicResInfo, keyed by name.
        foreach (UpdateFileInfo f in files) (f.isLua ? dic.dicLuaInfo : dic.dicResInfo)[f.name] = f;
        return GameEnv.Bundle("assetlist.bytes", UpdateUtils.SerializeToBytes(dic));
    }

    private static UpdateFileInfoDic Cached(GameEnv env)
    {
        UpdateFileInfoDic dic = null;
        try
        {
            // An absent file or folder raises an IOException, which is swallowed, so the method
            // returns null when no asset list has been saved yet.
            UpdateUtils.UnSerialzeToT(File.ReadAllBytes(env.persistentPath + "/assetlist"), ref dic);
        }
        catch (IOException)
        {
        }
        return dic;
    }

    private static byte[] Read(GameEnv env, string name)
    {
        return File.ReadAllBytes(env.persistentPath + "/" + name);
    }

    private static string Text(string path)
    {
        // If the object is missing, GameObject.Find returns null and this line throws.
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    private static void Start(GameEnv env)
    {
        Program.CreateScene();
        // RunUntil returns false when the condition is not met in time, so a start that never logs
        // StartGame fails here.
        Assert.True(Engine.RunUntil(() => env.Logged("----StartGame----")));
    }

    [Fact]
    public void FirstAndroidStartUnpacksAndDownloadsTheChangedFilesThenASecondStartUpdatesNothingAThirdRefetchesAMissingFileAndAFourthWithoutFreeSpaceAlerts()
    {
        // A two-part version, app and resources.
        string version = "1:2";
        byte[] a = Bytes("file a"), b = Bytes("zipped file b");
        MemoryStream zipped = new MemoryStream();
        // These two header bytes go ahead of the raw deflate data. Passing leaveOpen true keeps
        // zipped usable for ToArray after disposing the DeflateStream, which flushes the
        // compressed bytes.
        zipped.Write(new byte[] { 0x78, 0x9C }, 0, 2);
        using (DeflateStream d = new DeflateStream(zipped, CompressionMode.Compress, true)) d.Write(b, 0, b.Length);
        // data/b is listed with the compressed bytes' MD5 and size and the IsZip tag, yet the
        // unpacked b is expected on disk afterwards.
        byte[] zb = zipped.ToArray(), list = AssetList("1:2:1", Info("data/a", a), Info("data/b", zb, UpdateFileTag.IsZip));
        using (GameEnv env = new GameEnv("Android"))
        using (LoopbackServer server = Cdn(n => n == "version.txt" ? Bytes(version) : n == "assetlist" ? list : n == "data/a" ? a : n == "data/b" ? zb : null))
        {
            // A folder left in the cache under a GBK name, which the unpacking cannot delete by its decoded name.
            byte[] gbk = Encoding.UTF8.GetBytes(Application.persistentDataPath + "/").Concat(new byte[] { 0xD7, 0xCA, 0xD4, 0xB4, 0 }).ToArray();
            // mkdir returns 0 on success, and the folder must exist before the first start runs.
            Assert.Equal(0, mkdir(gbk, 493));
            Start(env);
            // The folder is removed by its raw bytes once the start has passed with it present.
            rmdir(gbk);
            Assert.True(env.Logged("first load game!"));
            // The first start unpacks the packaged Lua, so luabytes/Main equals Main.lua's bytes.
            Assert.Equal(File.ReadAllBytes(Application.dataPath + "/Lua/Main.lua"), Read(env, "luabytes/Main"));
            Assert.Equal(a, Read(env, "data/a"));
            Assert.Equal(b, Read(env, "data/b"));
            Assert.Equal(Bytes(version), Read(env, "version.txt"));
            Assert.Equal("2", Cached(env).strResVersion);
            // After download, data/b keeps IsZip in its location and gains InLocalPath.
            Assert.Equal(UpdateFileTag.IsZip | UpdateFileTag.InLocalPath, Cached(env).dicResInfo["data/b"].location);

            // Restart followed by Start is a second launch on the same persistent folder. The
            // assetlist count staying at 1 shows this launch did not fetch the list again.
            env.Restart();
            Start(env);
            Assert.False(env.Logged("first load game!"));
            Assert.Equal(1, server.Count("/Android/assetlist"));
            // data/a, listed with location 0, reports 1 once downloaded.
            Assert.Equal(1, UpdateManager.Instance.GetResLocation("data/a"));

            // A downloaded file gone from the cache is fetched again.
            File.Delete(env.persistentPath + "/data/a");
            env.Restart();
            Start(env);
            Assert.Equal(a, Read(env, "data/a"));
            // The count of two is the first start's request plus this refetch.
            Assert.Equal(2, server.Count("/Android/data/a"));

            // The device answers no free space for the next release's download.
            Environment.SetEnvironmentVariable("GAME_DEVICE_getFreeDiskSpace", "0");
            // This works because Cdn's lambda captured these locals; the three-part version raises
            // resources from 2 to 3 and the list adds data/c.
            version = "1:3:1";
            list = AssetList(version, Info("data/a", a), Info("data/b", zb, UpdateFileTag.IsZip), Info("data/c", a));
            env.Restart();
            Program.CreateScene();
            // Start is not used here because StartGame must not be reached, so the test waits for
            // the alert instead.
            Assert.True(Engine.RunUntil(() => GameObject.Find("ObjAlert") != null));
            Assert.Equal(AppConfig.strTipsNoFreeSpace, Text("ObjAlert/Txt"));
            // The no-free-space alert offers only the right button, and clicking it requests quit.
            Assert.Null(GameObject.Find("BtnLeft"));
            GameObject.Find("BtnRight").GetComponent<UIButton>().OnClick();
            Assert.True(Engine.quitRequested);
            // data/c was never requested, so the space check stopped the update before any
            // download.
            Assert.Equal(0, server.Count("/Android/data/c"));
            Assert.False(env.Logged("----StartGame----"));
        }
    }

    [Fact]
    public void VersionCompareTellsAppResourcesLuaOrNoneAndMinusOneWithoutTheServerFile()
    {
        // Each server version is compared with the local "1:1:1". A newer app part gives 1, a
        // newer resource or Lua part both give 2, and an equal version gives 0. A null version
        // means version.txt is not served, which gives -1.
        string[] versions = { "2:1:1", "1:2:1", "1:1:2", "1:1:1", null };
        int[] results = { 1, 2, 2, 0, -1 };
        string version = null;
        using (GameEnv env = new GameEnv("Android"))
        using (Cdn(n => n == "version.txt" && version != null ? Bytes(version) : null))
        {
            // The local version is written straight into persistentDataPath, with no start run
            // first.
            File.WriteAllText(Application.persistentDataPath + "/version.txt", "1:1:1");
            // With no start, the CDN host is set directly so CompareVersion can fetch version.txt
            // from it.
            ResourcePath.SetCdnPath("cdn.example", null);
            for (int i = 0; i < versions.Length; i++)
            {
                version = versions[i];
                // int.MinValue marks "no callback yet", because -1 is one of the expected results.
                int result = int.MinValue;
                UpdateManager.Instance.CompareVersion(r => result = r);
                Assert.True(Engine.RunUntil(() => result != int.MinValue));
                Assert.Equal(results[i], result);
            }
        }
    }

    [Fact]
    public void DownListTakesChangedAndNewFilesSkipsBuiltInOnesAndKeepsAllOnEqualVersions()
    {
        Dictionary<string, UpdateFileInfo> local = Dic(new UpdateFileInfo("same", "1", 1), new UpdateFileInfo("changed", "2", 2)), current = Dic();
        Dictionary<string, UpdateFileInfo> server = Dic(new UpdateFileInfo("same", "1", 1), new UpdateFileInfo("changed", "3", 3),
            new UpdateFileInfo("new", "4", 4), new UpdateFileInfo("builtin", "5", 5, (int)FileFrom.Bulitin));
        // Versions "1" and "2" differ. So changed (MD5 2 to 3) and new are listed, builtin is
        // skipped for its Bulitin location, and the size is 3 + 4 = 7. The unchanged same goes
        // into current.
        WaitForGetDownList wait = new WaitForGetDownList("1", "2", local, server, current);
        Assert.True(Engine.RunUntil(() => !wait.keepWaiting));
        Assert.Equal(new[] { "changed", "new" }, wait.downList.ConvertAll(f => f.name));
        Assert.Equal(7, wait.size);
        Assert.Equal(new[] { "same" }, current.Keys);

        // With equal versions nothing is downloaded, and current ends up holding every local
        // entry, changed included.
        wait = new WaitForGetDownList("2", "2", local, server, current);
        Assert.True(Engine.RunUntil(() => !wait.keepWaiting));
        Assert.Empty(wait.downList);
        Assert.Equal(local, current);
    }

    [Fact]
    public void FailedFilesRetryTheUpdateAndTheAssetListIsSavedWhileDownloading()
    {
        byte[] big = Bytes("big"), good = Bytes("good"), slow = Bytes("slow");
        UpdateFileInfo bigInfo = Info("data/big", big);
        // The listed size for data/big is set to 2097152, while the server sends three bytes.
        bigInfo.size = 2097152;
        // The first list holds ../evil; the second, served to the retry pass, does not.
        byte[] first = AssetList("1:2:1", bigInfo, Info("data/bad", good), Info("../evil", good), Info("data/slow", slow));
        byte[] second = AssetList("1:2:1", bigInfo, Info("data/bad", good), Info("data/slow", slow));
        ManualResetEvent gate = new ManualResetEvent(false);
        int lists = 0, bads = 0, slows = 0;
        // Interlocked counters survive calls from the server's threads. The first assetlist
        // request gets the list with ../evil, and the first data/bad answer is tampered so its MD5
        // fails. The first data/slow request blocks on gate for up to 10 seconds. /evil is served
        // too, so the failure for ../evil is not down to a missing answer.
        using (GameEnv env = new GameEnv("Android"))
        using (Cdn(n => n == "version.txt" ? Bytes("1:2:1") : n == "assetlist" ? (Interlocked.Increment(ref lists) == 1 ? first : second)
            : n == "data/big" ? big : n == "data/bad" ? (Interlocked.Increment(ref bads) == 1 ? Bytes("tampered") : good)
            : n == "/evil" ? good : n == "data/slow" && (Interlocked.Increment(ref slows) > 1 || gate.WaitOne(10000)) ? slow : null))
        {
            Program.CreateScene();
            // The asset list with data/big is saved while data/slow is still held, before
            // StartGame.
            Assert.True(Engine.RunUntil(() => Cached(env) != null && Cached(env).dicResInfo.ContainsKey("data/big")));
            // A one-unit wait must fail, because the start cannot finish while data/slow is held.
            Assert.False(Engine.RunUntil(() => env.Logged("----StartGame----"), 1));
            gate.Set();
            Assert.True(Engine.RunUntil(() => env.Logged("----StartGame----")));
            Assert.True(env.Logged("name:data/bad state:2"));
            Assert.True(env.Logged("name:../evil state:4"));
            // Nothing may be written beside the persistent folder through the ../ name.
            Assert.False(File.Exists(Path.GetDirectoryName(env.persistentPath) + "/evil"));
            // lists of 2 means the failed files caused exactly one more update pass; slows of 1
            // means the finished data/slow was not fetched again.
            Assert.Equal(new[] { 2, 1 }, new[] { lists, slows });
            Assert.Equal(good, Read(env, "data/bad"));
            Assert.Equal(slow, Read(env, "data/slow"));
            Assert.Equal(Bytes("1:2:1"), Read(env, "version.txt"));
        }
    }

    [Fact]
    public void WithoutUpdateTheStartOnlyUnpacks()
    {
        using (GameEnv env = new GameEnv("Android"))
        using (LoopbackServer server = Cdn(n => null))
        {
            // A WithoutUpdateManager is placed in UpdateManager's static instance field, so Load
            // runs on it.
            UpdateManager manager = new GameObject("UpdateManager").AddComponent<WithoutUpdateManager>();
            GameEnv.SetStatic(typeof(UpdateManager), "instance", manager);
            bool done = false;
            manager.StartCoroutine(manager.Load(() => done = true));
            Assert.True(Engine.RunUntil(() => done));
            Assert.NotEmpty(Read(env, "luabytes/Main"));
            Assert.Equal(Bytes("1:1:1"), Read(env, "version.txt"));
            Assert.Equal("1", Cached(env).strCodeVersion);
            // Only unpacking happened: version 1:1:1 and code version 1 are written, and no
            // request reached the server.
            Assert.Empty(server.requests);
        }
    }

    [Fact]
    public void OnDemandDownModulesFetchesOnlyTheModuleFilesNotInTheCacheAndCheckUpdateUpdates()
    {
        byte[] m1 = Bytes("module 1"), m2 = Bytes("module 2"), c = Bytes("file c");
        string version = "1:1:1";
        // version starts at 1:1:1 and is raised to 1:2:1 before CheckUpdate, when this list's
        // data/c is fetched.
        byte[] list = AssetList("1:2:1", Info("mod/m1", m1), Info("data/c", c));
        using (GameEnv env = new GameEnv("Android"))
        using (LoopbackServer server = Cdn(n => n == "version.txt" ? Bytes(version) : n == "assetlist" ? list
            : n == "mod/m1" ? m1 : n == "mod/m2" ? m2 : n == "data/c" ? c : null))
        {
            Start(env);
            DynLoadConfigData config = new DynLoadConfigData();
            config.dicResModules["one"] = new List<UpdateFileInfo> { Info("mod/m1", m1) };
            config.dicResModules["two"] = new List<UpdateFileInfo> { Info("mod/m1", m1), Info("mod/m2", m2) };
            int result = -1;
            // "two" shares mod/m1 with "one", and "none" is absent from the config; a missing
            // module reports 0 and the others 1.
            foreach (string key in new[] { "one", "two", "none" })
            {
                ResourceManager.Instance.SetLoadingConfig(config);
                result = -1;
                ResourceManager.Instance.DownModules(key, r => result = r);
                Assert.True(Engine.RunUntil(() => result == (key == "none" ? 0 : 1)));
            }
            // mod/m1 was fetched once although both modules list it, because "two" finds it
            // already cached.
            Assert.Equal(1, server.Count("/Android/mod/m1"));
            Assert.Equal(m2, Read(env, "mod/m2"));
            // The low bit of mod/m2's location is set once it has been downloaded.
            Assert.Equal(1, Cached(env).dicResInfo["mod/m2"].location & 1);

            version = "1:2:1";
            bool updated = false;
            // CheckUpdate with the raised version fetches data/c, does not fetch mod/m1 again, and
            // records the new version.
            UpdateManager.Instance.CheckUpdate(0, () => updated = true);
            Assert.True(Engine.RunUntil(() => updated));
            Assert.Equal(c, Read(env, "data/c"));
            Assert.Equal(1, server.Count("/Android/mod/m1"));
            Assert.Equal(Bytes("1:2:1"), Read(env, "version.txt"));
        }
    }

    [Fact]
    public void DownModulesKeepsTheLuaFilesInTheAssetListSoTheNextReleaseFetchesOnlyWhatChanged()
    {
        byte[] main = Bytes("print('main')"), extra = Bytes("print('extra')");
        string version = "1:2:2";
        // Main is tagged IsLua, so it sits in the served list's dicLuaInfo.
        byte[] list = AssetList(version, Info("luabytes/Main", main, UpdateFileTag.IsLua));
        using (GameEnv env = new GameEnv("Android"))
        using (LoopbackServer server = Cdn(n => n == "version.txt" ? Bytes(version) : n == "assetlist" ? list
            : n == "luabytes/Main" ? main : n == "luabytes/Extra" ? extra : n.StartsWith("mod/") ? Bytes("module") : null))
        {
            // The first start updates, the second finds nothing new; each then downloads a module.
            foreach (string module in new[] { "mod/m1", "mod/m2" })
            {
                Start(env);
                DynLoadConfigData config = new DynLoadConfigData();
                // Each pass asks for a different module, so each launch downloads one new file.
                config.dicResModules["module"] = new List<UpdateFileInfo> { new UpdateFileInfo(module, "1", 1) };
                ResourceManager.Instance.SetLoadingConfig(config);
                int result = -1;
                ResourceManager.Instance.DownModules("module", r => result = r);
                Assert.True(Engine.RunUntil(() => result == 1));
                // After each module download, the cached Lua list still holds Main alone.
                Assert.Equal(new[] { "luabytes/Main" }, Cached(env).dicLuaInfo.Keys);
                // Restart so the next pass's Start is a fresh launch on the same cache.
                env.Restart();
            }

            version = "1:2:3";
            // The new list adds Extra and raises the Lua part of the version to 3.
            list = AssetList(version, Info("luabytes/Main", main, UpdateFileTag.IsLua), Info("luabytes/Extra", extra, UpdateFileTag.IsLua));
            Start(env);
            Assert.Equal(extra, Read(env, "luabytes/Extra"));
            // Main was fetched only on the first update; the last update took just Extra.
            Assert.Equal(1, server.Count("/Android/luabytes/Main"));
        }
    }

    [Fact]
    public void UpdateViewShowsEachStateAndItsAlerts()
    {
        using (GameEnv env = new GameEnv())
        {
            // These sizes give the expected labels: uncompressing 1 of 4 prints 25%, and update
            // sizes 1<<20 and 2<<20 bytes print as 1.00M and 2.00M with count 1/2.
            UpdateStateMVo state = new UpdateStateMVo { m_currentUncompressSize = 1, m_totalUncompressSize = 4,
                m_currentUpdateSize = 1 << 20, m_totalUpdateSize = 2 << 20, m_currentUpdateCount = 1, m_totalUpdateCount = 2 };
            // The view reads the shared state object, so the test only changes m_updateState and
            // waits two frames for the label.
            UpdateProcessView.Init(state, () => { });
            Assert.True(Engine.RunUntil(() => GameObject.Find("BarLabel") != null));
            // Pairs of state and expected bar label, walked two at a time below.
            object[] texts = { UpdateState.Connecting, AppConfig.strTipsLink, UpdateState.Uncompress, "正在解壓資源(25%)",
                UpdateState.CheckUpdate, AppConfig.strTipsCheckUpdate, UpdateState.Updating, "正在載入資源,共(1.00M/2.00M)(1/2)",
                UpdateState.DownAppEnd, AppConfig.strTipsDownAppEnd, UpdateState.StartDownApp, AppConfig.strTipsPrepareApp };
            for (int i = 0; i < texts.Length; i += 2)
            {
                state.m_updateState = (UpdateState)texts[i];
                Engine.RunFrames(2);
                Assert.Equal(texts[i + 1], Text("BarLabel"));
            }
            // The last state, StartDownApp, leaves the new-app alert up with its left button.
            Assert.Equal(AppConfig.strTipsApp, Text("ObjAlert/Txt"));
            Assert.NotNull(GameObject.Find("BtnLeft"));

            // NoFreeSpace shows only the right button, which requests quit.
            state.m_updateState = UpdateState.NoFreeSpace;
            Engine.RunFrames(2);
            Assert.Equal(AppConfig.strTipsNoFreeSpace, Text("ObjAlert/Txt"));
            Assert.Null(GameObject.Find("BtnLeft"));
            GameObject.Find("BtnRight").GetComponent<UIButton>().OnClick();
            Assert.True(Engine.quitRequested);

            state.m_updateState = UpdateState.End;
            Engine.RunFrames(2);
            Assert.Equal(AppConfig.strTipsDownResEnd, Text("BarLabel"));
            // After End, the view clone is destroyed without further calls.
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIUpdateView(Clone)") == null));
        }
    }

    [Fact]
    public void NewAppVersionPromptsAndTheLeftButtonOpensTheStoreOrResumesThePackageDownload()
    {
        byte[] apk = Bytes("the new app package");
        // The package host (HEAD then GET each try) fails the first GET and ends the second at 12 bytes.
        int calls = 0;
        // calls counts HEAD and GET together. Call 2, the first GET, gets null; call 4, the second
        // GET, gets only the first 12 bytes; every other call gets the whole package.
        Func<byte[]> package = () => { int call = Interlocked.Increment(ref calls); return call == 2 ? null : call == 4 ? apk.Take(12).ToArray() : apk; };
        using (GameEnv env = new GameEnv("Android"))
        using (LoopbackServer server = Cdn(n => n == "version.txt" ? Bytes("2:1:1") : n == "/game.apk" ? package() : null))
        {
            Program.CreateScene();
            Assert.True(Engine.RunUntil(() => GameObject.Find("ObjAlert") != null));
            Assert.Equal(AppConfig.strTipsApp, Text("ObjAlert/Txt"));
            UIButton left = GameObject.Find("BtnLeft").GetComponent<UIButton>();
            // With the default GotoStore type, the left button opens the apk address taken from
            // cdn.php.
            left.OnClick();
            Assert.Equal(server.url + "/game.apk", Engine.openedURL);

            // The package name carries the app version, and the .temp file holds a partial
            // download.
            string name = "game" + UpdateParmsData.strAppVersion + ".apk";
            // Seven bytes are already in .temp, so the download resumes from there.
            File.WriteAllBytes(env.persistentPath + "/" + name + ".temp", Bytes("the new"));
            // updateAppType is static, so the finally block puts back GotoStore for other tests.
            AppConfig.updateAppType = AppConfig.UpdateAppType.DownApp;
            try
            {
                left.OnClick();
                // This click runs the failed try and the cut-off one, leaving .temp at 12 bytes
                // without installing.
                Assert.True(Engine.RunUntil(() => new FileInfo(env.persistentPath + "/" + name + ".temp").Length == 12));
                Assert.Equal(4, calls);
                Assert.False(env.Logged("installApk"));
                // A further click resumes from 12 bytes and completes the package.
                left.OnClick();
            }
            finally
            {
                AppConfig.updateAppType = AppConfig.UpdateAppType.GotoStore;
            }
            Assert.True(Engine.RunUntil(() => env.Logged("installApk")));
            Assert.Equal(apk, Read(env, name));
            // The number after the path matches the .temp length each GET asked from: two GETs
            // from 7 and one from 12.
            Assert.Equal(2, server.Count("GET /game.apk 7"));
            Assert.Equal(1, server.Count("GET /game.apk 12"));
            Engine.RunFrames(2);
            Assert.Equal(AppConfig.strTipsDownAppEnd, Text("BarLabel"));
        }
    }
}
