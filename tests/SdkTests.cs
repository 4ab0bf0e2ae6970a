/*
 * Boots the game against a fake SDK, a Lua chunk or a loopback HTTP proxy, and checks the native
 * bridges: client errors posted as JSON, SDK setup and exit, platform and voice-record callbacks
 * into Lua, record files on disk, going back to login, and quitting. Boot starts the scene and
 * waits for Lua's MainStart line, counting earlier ones so it also works for a second start in the
 * same environment. It then writes a chunk where the Lua loader finds it and runs it. Output from
 * Lua's print appears in GameEnv's log with the "Log: " prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using LitJson;
using Resource;
using Soldevio.Core;
using Soldevio.SDK;
using UnityEngine;
using Xunit;

/// <summary>The SDK bridge, voice-record files, client error upload, back to login and shutdown.</summary>
public class SdkTests
{
    /// <summary>
    /// The proxies a boot registers: going back to login must leave them all registered, and
    /// quitting must remove them all.
    /// </summary>
    private static readonly string[] Proxies = { AppFacde.KeyWord, AppFacde.Lua, AppFacde.SDK, AppFacde.ClientError, AppFacde.Record };

    /// <summary>
    /// Stands in for the SDK singleton. It records the method name of each SDKCall, answers queries
    /// with an empty string and always reports enough disk.
    /// </summary>
    private class FakeSdk : JhSDKInterface
    {
        public readonly List<string> calls = new List<string>();
        public override void SDKCall(string method, string param = null) { calls.Add(method); }
        public override string SDKCallWithReturn(string method, string param = null) { return string.Empty; }
        public override bool IsEnoughFreeDisk(long bytes) { return true; }
    }

    /// <summary>A loopback HTTP server as the proxy for every named host, answering each request empty.</summary>
    private static LoopbackServer Proxy()
    {
        // Answers every request with an empty body unless a test swaps answer; a null answer makes
        // the request fail.
        LoopbackServer server = new LoopbackServer { answer = p => new byte[0] };
        // Routes the game's HTTP requests through the server, which records each post as its URL
        // followed by its body.
        Environment.SetEnvironmentVariable("http_proxy", server.url);
        return server;
    }

    /// <summary>Runs frames for half a real second, for what must not happen.</summary>
    private static void Settle() { Engine.RunUntil(() => false, 0.5f); }

    /// <summary>
    /// Matches whole lines only, so "MainStart" counts just that line and not longer ones that
    /// contain it.
    /// </summary>
    private static int Count(GameEnv env, string line) { return env.log.FindAll(l => l == "Log: " + line).Count; }

    /// <summary>Starts the game as the start does, up to Lua's MainStart, then runs chunk in its VM.</summary>
    private static void Boot(GameEnv env, string chunk = null)
    {
        int starts = Count(env, "MainStart");
        Program.CreateScene();
        Assert.True(Engine.RunUntil(() => Count(env, "MainStart") > starts));
        if (chunk == null) return;
        Directory.CreateDirectory(env.persistentPath + "/luabytes");
        // The file is written without an extension while DoFile is given sdktest.lua, which is the
        // name the loader resolves to that file.
        File.WriteAllText(env.persistentPath + "/luabytes/sdktest", chunk);
        LuaLoadManager.Instance.DoFile("sdktest.lua");
    }

    [Fact]
    public void ErrorsAreUploadedOnceAsJsonToTheAddressTheBuildCallsForWhileUploadIsOn()
    {
        using (new GameEnv())
        using (LoopbackServer server = Proxy())
        {
            UpdateParmsData.networkType = NetworkType.LAN;
            // A Debug build posts to the test address.
            UpdateParmsData.versionType = VersionType.Debug;
            AppFacde.Instance.RegisterProxy(new BugUploadProxy());
            Debug.Log("plain");
            Debug.LogWarning("warned");
            Debug.LogError("boom");
            Debug.LogError("boom");
            Debug.LogException(new InvalidOperationException("bad"));
            // The plain log and the warning aren't uploaded, and the two identical errors go once,
            // so the error and the exception make exactly two posts. Settle shows that no third
            // one arrives late.
            Assert.True(Engine.RunUntil(() => server.Count("POST ") == 2, 10));
            Settle();
            Assert.Equal(2, server.Count("POST "));
            List<string> messages = new List<string>();
            foreach (string[] request in server.posts)
            {
                Assert.Equal(BugUploadConfig.ClientErrorUploadURLTEST, request[0]);
                JsonData report = JsonMapper.ToObject(request[1]);
                // Each body has these top-level keys in this order, with one error entry holding
                // message, stack and time.
                Assert.Equal(new[] { "strFaceError", "strFaceWarning", "strFaceLog", "intRoleId", "strRoleName", "strPlatform", "intServerId" }, report.Keys);
                JsonData entry = report[ClientErrorDef.listFaceError][0];
                messages.Add((string)entry[ClientErrorDef.strMessage]);
                Assert.Equal(new[] { "strMessage", "strStack", "strTime" }, entry.Keys);
            }
            // The posts can come in either order, so the messages are sorted; ordinal order puts
            // the uppercase exception text first.
            messages.Sort(StringComparer.Ordinal);
            Assert.Equal(new[] { "InvalidOperationException: bad", "boom" }, messages);

            // Other builds: the LAN server, then the outside one.
            UpdateParmsData.versionType = VersionType.ReleaseCDN;
            Debug.LogError("on lan");
            Assert.True(Engine.RunUntil(() => server.Count("POST ") == 3, 10));
            UpdateParmsData.networkType = NetworkType.WAN;
            Debug.LogError("on wan");
            Assert.True(Engine.RunUntil(() => server.Count("POST ") == 4, 10));
            // A release build uses the LAN address on LAN and the outside address on WAN.
            Assert.Equal(BugUploadConfig.ClientErrorUploadURL, server.posts[2][0]);
            Assert.Equal(BugUploadConfig.ClientErrorOutURL, server.posts[3][0]);

            // A failed post logs an error, sent once, and not again when it fails too.
            server.answer = p => null;
            Debug.LogError("refused");
            // Post five carries "refused" and post six the error its failure logged.
            Assert.True(Engine.RunUntil(() => server.Count("POST ") == 6, 10));
            // With upload off, nothing more is posted.
            BugUploadManager.Instance.SetUpload(false);
            Debug.LogError("while off");
            Settle();
            Assert.Equal(6, server.Count("POST "));
            // Resets the build statics shared with other tests.
            UpdateParmsData.networkType = NetworkType.LAN;
            UpdateParmsData.versionType = VersionType.Debug;
        }
    }

    [Fact]
    public void SdkProxySetsUpTheBridgeAndEscapeAsksTheSdkToExit()
    {
        using (new GameEnv())
        {
            FakeSdk sdk = new FakeSdk();
            // Puts the fake into the private singleton field before boot, so the SDK proxy wires
            // the bridge to it.
            GameEnv.SetStatic(typeof(JhSDKInterface), "_instance", sdk);
            Program.CreateScene();
            Assert.True(Engine.RunUntil(() => AppFacde.Instance.RetrieveProxy(AppFacde.SDK) != null));
            Assert.NotNull(GameObject.Find(JhSDKCallback.CALLBACK_GAMEOBJECT_NAME).GetComponent<JhSDKCallback>());
            Input.PressKey(KeyCode.Escape);
            // Escape reaches the SDK as a single "exit" call within two frames.
            Engine.RunFrames(2);
            Assert.Equal(new[] { "exit" }, sdk.calls);
            AppFacde.Instance.RemoveProxy(AppFacde.SDK);
            // Removing the proxy resets the singleton, so Instance no longer returns the fake.
            Assert.NotSame(sdk, JhSDKInterface.Instance);
        }
    }

    [Fact]
    public void PlatformCallbacksReachLuaSdkCallbackWithTheirString()
    {
        using (GameEnv env = new GameEnv())
        {
            // Defines the global SDKCallback table, whose functions the callbacks look up by name.
            Boot(env, "SDKCallback = { LoginSus = function(s) print('LoginSus[' .. s .. ']') end }");
            JhSDKCallback.Instance.LoginSus("{\"uid\":7}");
            // A null string reaches Lua as an empty one.
            JhSDKCallback.Instance.LoginSus(null);
            Assert.True(env.Logged("LoginSus[{\"uid\":7}]"));
            Assert.True(env.Logged("LoginSus[]"));

            JhSDKCallback.Instance.PayBack("paid"); // no function, then no table: nothing happens
            RecordCallback.Instance.OnStopRecording("3");
            RecordCallback.Instance.OnResToStringOver("a.amr", new byte[1]);
            // Callbacks whose function or table is missing log no exception.
            Assert.DoesNotContain(env.log, l => l.StartsWith("Exception"));
        }
    }

    [Fact]
    public void RecordFileIsWrittenFoundReadBackIntoLuaAndClearedByTheNextStart()
    {
        using (GameEnv env = new GameEnv())
        {
            // Prints each byte separated by commas, so values 0 and 255 must survive the round
            // trip.
            Boot(env, "RecordCallback = { OnConvertOver = print, OnResToStringOver = function(name, bytes) print(name, table.concat({ bytes:byte(1, -1) }, ',')) end }");
            byte[] clip = { 1, 2, 3, 0, 255 };
            RecordManager.Instance.StringToRecordFile(clip, "a.amr");
            // Writing the file calls OnConvertOver with its name.
            Assert.True(env.Logged("Log: a.amr"));
            Assert.True(RecordManager.Instance.ResIsExist("a.amr"));
            Assert.False(RecordManager.Instance.ResIsExist("b.amr"));
            RecordManager.Instance.MyRecordToString("a.amr");
            // The read-back finishes over later frames, hence the wait.
            Assert.True(Engine.RunUntil(() => env.Logged("a.amr\t1,2,3,0,255")));

            Engine.Quit();
            // Quitting and booting again clears the record folder, so the earlier file is gone.
            Boot(env);
            Assert.False(File.Exists(env.persistentPath + "/record/a.amr"));
        }
    }

    [Fact]
    public void RecordFailuresReachErrorEventAndAreHarmlessWithoutLua()
    {
        using (GameEnv env = new GameEnv())
        {
            // Without Lua, writing into a folder that doesn't exist only logs an error, and
            // reading a missing file or calling back directly throws nothing.
            RecordManager.Instance.StringToRecordFile(new byte[] { 1 }, "no/dir.amr");
            RecordManager.Instance.MyRecordToString("b.amr");
            RecordCallback.Instance.OnResToStringOver("b.amr", new byte[] { 1 });
            Settle();
            Assert.True(env.Logged("CreatFile error"));
            Assert.DoesNotContain(env.log, l => l.StartsWith("Exception"));

            Boot(env, "RecordCallback = { ErrorEvent = print, OnConvertOver = print }");
            RecordManager.Instance.StringToRecordFile(new byte[] { 1 }, "no/dir.amr");
            // With Lua loaded, ErrorEvent gets the step, the name and the exception type joined by
            // "|", and OnConvertOver isn't called.
            Assert.True(env.Logged("convert|no/dir.amr|System.IO.DirectoryNotFoundException"));
            Assert.False(env.Logged("Log: no/dir.amr"));
            RecordManager.Instance.MyRecordToString("b.amr");
            // Reading a missing file reports an upload error carrying the file URL inside the
            // record folder.
            Assert.True(Engine.RunUntil(() => env.Logged("Log: upload|file://" + env.persistentPath + "/record/b.amr|b.amr")));
        }
    }

    [Fact]
    public void BackToLoginRestartsLuaMainOnce()
    {
        using (GameEnv env = new GameEnv())
        {
            Boot(env);
            LuaToCsInterface.Instance.isBackToLogin = true;
            // The flag makes later frames run Lua's quit hook and MainStart again.
            Assert.True(Engine.RunUntil(() => Count(env, "MainStart") == 2));
            Settle();
            Assert.Equal(2, Count(env, "MainStart"));
            Assert.Equal(1, Count(env, "MainOnApplicationQuit"));
            // The flag is cleared, which is why Settle sees no third start.
            Assert.False(LuaToCsInterface.Instance.isBackToLogin);
            Assert.All(Proxies, name => Assert.NotNull(AppFacde.Instance.RetrieveProxy(name)));
        }
    }

    [Fact]
    public void QuitRunsTheLuaHooksOnceAndRemovesTheModules()
    {
        using (GameEnv env = new GameEnv())
        {
            Boot(env);
            Thread worker = null;
            // Reads UnSerialConfig's private worker thread by reflection, waiting until the boot
            // has started it.
            Assert.True(Engine.RunUntil(() => (worker = (Thread)typeof(UnSerialConfig).GetField("m_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnSerialConfig.Instance)) != null));
            Engine.Quit();
            // Quitting must stop that worker, run each Lua quit and destroy hook once, set the
            // quit flag and remove all proxies.
            Assert.False(worker.IsAlive);
            Assert.Equal(1, Count(env, "MainOnApplicationQuit"));
            Assert.Equal(1, Count(env, "MainOnDetroy"));
            Assert.True(UnityUtils.bQuitApp);
            Assert.All(Proxies, name => Assert.Null(AppFacde.Instance.RetrieveProxy(name)));
            Assert.DoesNotContain(env.log, l => l.StartsWith("Exception"));
        }
    }
}
