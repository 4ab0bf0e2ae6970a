using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using Resource;
using Soldevio.Core;
using Soldevio.SDK;
using UnityEngine;
using Xunit;

/// <summary>
/// The SDK bridge, the voice-record files, the client error upload, back to login and shutdown.
/// </summary>
public class SdkTests
{
    private class FakeSdk : JhSDKInterface
    {
        public readonly List<string> calls = new List<string>();
        public override void SDKCall(string method, string param = null) { calls.Add(method); }
        public override string SDKCallWithReturn(string method, string param = null) { return string.Empty; }
        public override bool IsEnoughFreeDisk(long bytes) { return true; }
    }

    /// <summary>
    /// A loopback HTTP proxy that keeps each request's target and body and answers with status.
    /// </summary>
    private class LoopbackHttp : IDisposable
    {
        public readonly List<string[]> requests = new List<string[]>();
        public volatile int status = 200;
        private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);

        public LoopbackHttp()
        {
            m_listener.Start();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port + "/");
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Count
        {
            get { lock (requests) return requests.Count; }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = m_listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                        string target = reader.ReadLine().Split(' ')[1];
                        int length = 0;
                        for (string line = reader.ReadLine(); line != ""; line = reader.ReadLine())
                        {
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
                        }
                        char[] body = new char[length];
                        for (int read = 0; read < length; ) read += reader.Read(body, read, length - read);
                        lock (requests) requests.Add(new[] { target, new string(body) });
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
                        stream.Write(answer, 0, answer.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            m_listener.Stop();
        }
    }

    /// <summary>Runs frames for a short real time, for what must not happen.</summary>
    private static void Settle()
    {
        Engine.RunUntil(() => false, 0.5f);
    }

    [Fact]
    public void ErrorsAreUploadedOnceAsJsonToTheAddressTheBuildCallsForWhileUploadIsOn()
    {
        using (new GameEnv())
        using (LoopbackHttp server = new LoopbackHttp())
        {
            UpdateParmsData.networkType = NetworkType.LAN;
            UpdateParmsData.versionType = VersionType.Debug;
            AppFacde.Instance.RegisterProxy(new BugUploadProxy());
            Debug.Log("plain");
            Debug.LogWarning("warned");
            Debug.LogError("boom");
            Debug.LogError("boom");
            Debug.LogException(new InvalidOperationException("bad"));
            Assert.True(Engine.RunUntil(() => server.Count == 2, 10));
            Settle();
            Assert.Equal(2, server.Count);
            string[] messages = new string[2];
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(BugUploadConfig.ClientErrorUploadURLTEST, server.requests[i][0]);
                JsonData report = JsonMapper.ToObject(server.requests[i][1]);
                foreach (string key in new[] { ClientErrorDef.listFaceWarning, ClientErrorDef.listFaceLog, PlayerNxDataDef.intRoleId, PlayerNxDataDef.strRoleName, PlayerNxDataDef.intServerId })
                {
                    Assert.True(report.Keys.Contains(key), key);
                }
                Assert.Equal("LinuxPlayer", (string)report[PlayerNxDataDef.strPlatform]);
                JsonData entry = report[ClientErrorDef.listFaceError][0];
                messages[i] = (string)entry[ClientErrorDef.strMessage];
                Assert.True(entry.Keys.Contains(ClientErrorDef.strStack));
                DateTime.Parse((string)entry[ClientErrorDef.strTime]);
            }
            Array.Sort(messages, StringComparer.Ordinal);
            Assert.Equal(new[] { "InvalidOperationException: bad", "boom" }, messages);

            // Other builds: the LAN server, then the outside one.
            UpdateParmsData.versionType = VersionType.ReleaseCDN;
            Debug.LogError("on lan");
            Assert.True(Engine.RunUntil(() => server.Count == 3, 10));
            UpdateParmsData.networkType = NetworkType.WAN;
            Debug.LogError("on wan");
            Assert.True(Engine.RunUntil(() => server.Count == 4, 10));
            Assert.Equal(BugUploadConfig.ClientErrorUploadURL, server.requests[2][0]);
            Assert.Equal(BugUploadConfig.ClientErrorOutURL, server.requests[3][0]);

            // A failed post logs an error, which is sent once and not again when it fails too.
            server.status = 500;
            Debug.LogError("refused");
            Assert.True(Engine.RunUntil(() => server.Count == 6, 10));
            Settle();
            Assert.Equal(6, server.Count);

            BugUploadManager.Instance.SetUpload(false);
            Debug.LogError("while off");
            Settle();
            Assert.Equal(6, server.Count);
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
            GameEnv.SetStatic(typeof(JhSDKInterface), "_instance", sdk);
            Program.CreateScene();
            Assert.True(Engine.RunUntil(() => AppFacde.Instance.RetrieveProxy(AppFacde.SDK) != null));
            Assert.NotNull(GameObject.Find(JhSDKCallback.CALLBACK_GAMEOBJECT_NAME).GetComponent<JhSDKCallback>());
            Input.PressKey(KeyCode.Escape);
            Engine.RunFrames(2);
            Assert.Equal(new[] { "exit" }, sdk.calls);
            AppFacde.Instance.RemoveProxy(AppFacde.SDK);
            Assert.NotSame(sdk, JhSDKInterface.Instance);
        }
    }

    [Fact]
    public void RecordFileIsWrittenFoundAndClearedOnTheNextStart()
    {
        using (GameEnv env = new GameEnv())
        {
            byte[] clip = { 1, 2, 3, 0, 255 };
            Assert.NotNull(RecordManager.Instance);
            Engine.Frame();
            RecordManager.Instance.StringToRecordFile(clip, "a.amr");
            Assert.True(RecordManager.Instance.ResIsExist("a.amr"));
            Assert.False(RecordManager.Instance.ResIsExist("b.amr"));
            Assert.Equal(clip, File.ReadAllBytes(Path.Combine(env.persistentPath, "record/a.amr")));

            Engine.Clear();
            Assert.True(RecordManager.Instance.ResIsExist("a.amr"));
            Engine.Frame();
            Assert.False(RecordManager.Instance.ResIsExist("a.amr"));
        }
    }

    [Fact]
    public void RecordErrorsAndCallbacksWithoutLuaAreOnlyLogged()
    {
        using (GameEnv env = new GameEnv())
        {
            RecordManager.Instance.StringToRecordFile(new byte[] { 1 }, "no/such/dir.amr");
            RecordManager.Instance.MyRecordToString("missing.amr");
            RecordCallback.Instance.OnResToStringOver("x.amr", new byte[] { 1 });
            RecordCallback.Instance.OnStopRecording(null);
            Settle();
            Assert.True(env.Logged("CreatFile error"));
            Assert.DoesNotContain(env.log, l => l.StartsWith("Exception"));
        }
    }
}
