using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Soldevio.Core;
using UnityEngine;
using Xunit;

public class NetTests
{
    private readonly List<KeyValuePair<ushort, ByteReader>> got = new List<KeyValuePair<ushort, ByteReader>>();

    /// <summary>The scene as the start builds it, whose fixed update polls GameNetWork; received messages go to got.</summary>
    private GameNetWork StartGame()
    {
        Program.CreateScene();
        GameNetWork.Instance.onSocketMessage = (cmd, reader) => got.Add(new KeyValuePair<ushort, ByteReader>(cmd, reader));
        return GameNetWork.Instance;
    }

    private void WaitFor(int count, ushort lastCmd)
    {
        Assert.True(Engine.RunUntil(() => got.Count >= count, 5));
        Assert.Equal(count, got.Count);
        Assert.Equal(lastCmd, got[count - 1].Key);
    }

    private static TcpListener Listen(int port = 0)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        return listener;
    }

    private static int Port(TcpListener listener)
    {
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static NetworkStream Accept(TcpListener listener)
    {
        NetworkStream stream = listener.AcceptTcpClient().GetStream();
        stream.ReadTimeout = 5000;
        return stream;
    }

    private static byte[] Frame(ushort cmd, byte[] body)
    {
        ByteWriter w = new ByteWriter();
        w.WriteInt(2 + body.Length);
        w.WriteUShort(cmd);
        w.Write(body, 0, body.Length);
        return w.ToArray();
    }

    [Fact]
    public void GameNetWorkConnectsSendsReceivesAndDisconnects()
    {
        using (new GameEnv())
        {
            TcpListener listener = Listen();
            try
            {
                GameNetWork net = StartGame();
                int mainThread = Thread.CurrentThread.ManagedThreadId;
                bool onMain = true;
                net.onSocketMessage += (cmd, reader) => onMain &= Thread.CurrentThread.ManagedThreadId == mainThread;
                net.ConnectGame("127.0.0.1", Port(listener));
                WaitFor(1, Protocal.Connect);
                Assert.True(net.bConnected);
                NetworkStream peer = Accept(listener);

                ByteWriter w = new ByteWriter();
                w.WriteInt(-7);
                w.WriteString("hi");
                net.SendMessage(1001, w.ToArray());
                byte[] frame = new byte[14];
                for (int n = 0; n < frame.Length; ) n += peer.Read(frame, n, frame.Length - n);
                Assert.Equal(new byte[] { 0, 0, 0, 10, 0x03, 0xE9, 0xFF, 0xFF, 0xFF, 0xF9, 0, 2, (byte)'h', (byte)'i' }, frame);

                peer.Write(new byte[] { 0, 0, 0, 8, 0x07, 0xD0, 0xFF, 0xFF, 0xFF, 0xF9, 0, 0 }, 0, 12);
                WaitFor(2, 2000);
                ByteReader reply = got[1].Value;
                Assert.Equal(-7, reply.ReadInt());
                Assert.Equal(string.Empty, reply.ReadString());
                Assert.True(reply.isReadEnd);
                Assert.True(onMain);

                net.Disconnect();
                Assert.False(net.bConnected);
                Assert.Equal(0, peer.Read(new byte[1], 0, 1));
                peer.Close();
            }
            finally
            {
                listener.Stop();
            }
        }
    }

    [Fact]
    public void FramesAreDeliveredWholeHoweverTheBytesArrive()
    {
        using (new GameEnv())
        {
            TcpListener listener = Listen();
            try
            {
                GameNetWork net = StartGame();
                net.ConnectGame("127.0.0.1", Port(listener));
                WaitFor(1, Protocal.Connect);
                NetworkStream peer = Accept(listener);

                byte[] big = new byte[10000];
                big[9999] = 9;
                MemoryStream bytes = new MemoryStream();
                foreach (byte[] f in new[] { Frame(1, new byte[] { 7 }), Frame(2, new byte[0]), Frame(3, big) }) bytes.Write(f, 0, f.Length);
                byte[] all = bytes.ToArray();
                peer.Write(all, 0, 3);
                Thread.Sleep(50);
                Engine.RunFrames(3);
                Assert.Single(got);
                peer.Write(all, 3, all.Length - 3);
                WaitFor(4, 3);
                Assert.Equal(1, got[1].Key);
                Assert.Equal(7, got[1].Value.ReadByte());
                Assert.Equal(2, got[2].Key);
                Assert.True(got[2].Value.isReadEnd);
                Assert.Equal(10000, got[3].Value.intByteLen);
                got[3].Value.intReadIndex = 9999;
                Assert.Equal(9, got[3].Value.ReadByte());
                peer.Close();
            }
            finally
            {
                listener.Stop();
            }
        }
    }

    [Fact]
    public void ConnectGameWorksAgainAfterARefusedOrClosedConnectionAndShutdownCloses()
    {
        using (GameEnv env = new GameEnv())
        {
            TcpListener listener = Listen();
            int port = Port(listener);
            listener.Stop();
            GameNetWork net = StartGame();
            net.ConnectGame("127.0.0.1", port);
            WaitFor(1, Protocal.Exception);
            TcpSocketClient socket = net.gameSocket;
            Assert.Equal(TcpSocketClient.ConnectState.ConnectFail, socket.connectState);

            listener = Listen(port);
            try
            {
                net.ConnectGame("127.0.0.1", port);
                WaitFor(2, Protocal.Connect);
                Assert.Same(socket, net.gameSocket);
                Accept(listener).Close();
                WaitFor(3, Protocal.Disconnect);
                Assert.Equal(TcpSocketClient.ConnectState.Disconnect, socket.connectState);
                Assert.False(net.bConnected);

                net.ConnectGame("127.0.0.1", port);
                WaitFor(4, Protocal.Connect);
                NetworkStream peer = Accept(listener);
                Engine.Quit();
                Assert.Equal(0, peer.Read(new byte[1], 0, 1));
                Assert.Null(net.gameSocket);
            }
            finally
            {
                listener.Stop();
            }

            net.SendMessage(5);
            Assert.True(env.Logged("socket is null : 5"));
        }
    }

    [Fact]
    public void ByteReaderReadsBackWhatByteWriterWrote()
    {
        ByteWriter w = new ByteWriter();
        w.WriteString("héllo");
        w.WriteString(null);
        w.WriteByteArr(new byte[] { 1, 2, 3 });
        w.WriteByteArr(null);
        w.WriteSByte(-1);
        w.WriteShort(-2);
        w.WriteUShort(65534);
        w.WriteInt(int.MinValue);
        w.WriteUInt(uint.MaxValue);
        w.WriteLong(-3);
        w.WriteULong(ulong.MaxValue);
        w.WriteBoolean(true);
        ByteReader r = new ByteReader(w.ToArray());
        Assert.Equal("héllo", r.ReadString());
        Assert.Equal(string.Empty, r.ReadString());
        Assert.Equal(new byte[] { 1, 2, 3 }, r.ReadByteArr());
        Assert.Empty(r.ReadByteArr());
        Assert.Equal(-1, r.ReadSByte());
        Assert.Equal(-2, r.ReadShort());
        Assert.Equal(65534, r.ReadUShort());
        Assert.Equal(int.MinValue, r.ReadInt());
        Assert.Equal(uint.MaxValue, r.ReadUInt());
        Assert.Equal(-3L, r.ReadLong());
        Assert.Equal(ulong.MaxValue, r.ReadULong());
        Assert.True(r.ReadBoolean());
        uint end = r.intReadIndex;
        Assert.False(r.ReadBoolean());
        Assert.Equal(end, r.intReadIndex);
        w.WriteByte(5);
        Assert.Equal(new byte[] { 5 }, w.ToArray());
    }

    [Fact]
    public void HttpMgrGetsAndPosts()
    {
        using (new GameEnv())
        {
            TcpListener free = Listen();
            string url = "http://127.0.0.1:" + Port(free) + "/";
            free.Stop();
            HttpListener http = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = http.GetContext();
                        string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                        if (c.Request.Url.AbsolutePath == "/missing") c.Response.StatusCode = 404;
                        byte[] answer = Encoding.UTF8.GetBytes(c.Request.HttpMethod + " " + body);
                        c.Response.OutputStream.Write(answer, 0, answer.Length);
                        c.Response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                }
                catch (System.ObjectDisposedException)
                {
                }
            }) { IsBackground = true }.Start();
            try
            {
                Dictionary<string, string> answers = new Dictionary<string, string>();
                HttpMgr.Get(url + "get", (ok, text) => answers["get"] = ok + " " + text);
                Engine.RunUntil(() => answers.Count == 1, 10);
                HttpMgr.Post(url + "post", "{\"id\":\"中\"}", (ok, text) => answers["post"] = ok + " " + text);
                Engine.RunUntil(() => answers.Count == 2, 10);
                HttpMgr.Get(url + "missing", (ok, text) => answers["missing"] = ok + " " + (text ?? "null"));
                Assert.True(Engine.RunUntil(() => answers.Count == 3, 10));
                Assert.Equal("True GET ", answers["get"]);
                Assert.Equal("True POST {\"id\":\"中\"}", answers["post"]);
                Assert.Equal("False null", answers["missing"]);
            }
            finally
            {
                http.Close();
            }
        }
    }
}
