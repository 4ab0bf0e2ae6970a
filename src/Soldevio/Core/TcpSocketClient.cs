using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// The game's TCP connection. It connects and reads on a worker thread, so the frame never waits
    /// for the network; received messages and the connection's own events (Protocal.Connect,
    /// Exception, Disconnect, ConnectTimeOut, with an empty body) are queued and handed to onMessage
    /// from Update, on the main thread, which is also where connectState changes.
    /// Each message is one frame, big-endian as ByteWriter writes: an int32 length counting what
    /// follows it, the ushort command, then the body (length = 2 + body length). Commands are ushort
    /// as GameNetWork sends them; the length is an int32 since a body (ByteWriter.ToArray) is not
    /// held to the 65535 bytes of ByteWriter's ushort prefixes.
    /// A failed connect gives ConnectFail with Exception (or ConnectTimeOut after ConnectTimeOutMs);
    /// a lost connection gives Disconnect with Exception, one the server closed Disconnect with
    /// Disconnect. DoDisconnect closes quietly and drops what is still queued.
    /// </summary>
    public class TcpSocketClient
    {
        public enum ConnectState
        {
            OffLine,
            Connecting,
            Connected,
            ConnectFail,
            Disconnect,
        }

        private class Message
        {
            public ushort cmd;
            public byte[] body;
            public ConnectState? state;     // set for the connection's own events
            public string error;
        }

        private const int ConnectTimeOutMs = 10000;
        private const int LengthSize = 4;

        public string strSocketName;
        public OnLuaSocketMessage onMessage;
        public ConnectState connectState = ConnectState.OffLine;

        private Socket m_socket;                                        // the current connection; guarded by m_queue
        private readonly Queue<Message> m_queue = new Queue<Message>();

        public bool bConnected
        {
            get { return connectState == ConnectState.Connected; }
        }

        public void SendConnect(string ip, int port)
        {
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sock.NoDelay = true;
            lock (m_queue) m_socket = sock;
            connectState = ConnectState.Connecting;
            Thread thread = new Thread(() => Run(sock, ip, port));
            thread.IsBackground = true;
            thread.Name = strSocketName + " socket";
            thread.Start();
        }

        public void DoDisconnect()
        {
            Socket sock;
            lock (m_queue)
            {
                sock = m_socket;
                m_socket = null;
                m_queue.Clear();
            }
            connectState = ConnectState.OffLine;
            if (sock != null) Close(sock);
        }

        /// <summary>
        /// Hands the queued messages and events to onMessage.
        /// </summary>
        public void Update(float curTime, float tick)
        {
            while (true)
            {
                Message msg;
                lock (m_queue)
                {
                    if (m_queue.Count == 0) return;
                    msg = m_queue.Dequeue();
                }
                if (msg.state != null)
                {
                    connectState = msg.state.Value;
                    Debug.Log(strSocketName + " socket event " + msg.cmd + ", " + connectState + (msg.error == null ? "" : ": " + msg.error));
                }
                if (onMessage != null) onMessage(msg.cmd, new ByteReader(msg.body));
            }
        }

        public void SendMessage(ushort cmd, byte[] bytes)
        {
            Socket sock = m_socket;
            if (!bConnected || sock == null)
            {
                Debug.LogWarning(strSocketName + " socket not connected, message dropped: " + cmd);
                return;
            }
            int len = bytes == null ? 0 : bytes.Length;
            ByteWriter writer = new ByteWriter();
            writer.WriteInt(2 + len);
            writer.WriteUShort(cmd);
            writer.Write(bytes ?? GameNetWork.emptyBytes, 0, len);
            try
            {
                sock.Send(writer.ToArray());
            }
            catch (Exception e)
            {
                Lost(sock, Protocal.Exception, ConnectState.Disconnect, e);
            }
        }

        private void Run(Socket sock, string ip, int port)
        {
            try
            {
                IAsyncResult connect = sock.BeginConnect(ip, port, null, null);
                if (!connect.AsyncWaitHandle.WaitOne(ConnectTimeOutMs))
                {
                    Lost(sock, Protocal.ConnectTimeOut, ConnectState.ConnectFail, null);
                    return;
                }
                sock.EndConnect(connect);
            }
            catch (Exception e)
            {
                Lost(sock, Protocal.Exception, ConnectState.ConnectFail, e);
                return;
            }
            Post(sock, Protocal.Connect, GameNetWork.emptyBytes, ConnectState.Connected);
            try
            {
                Receive(sock);
            }
            catch (Exception e)
            {
                Lost(sock, Protocal.Exception, ConnectState.Disconnect, e);
            }
        }

        /// <summary>
        /// Reads until the server closes, cutting whole frames out of the bytes however they arrive.
        /// </summary>
        private void Receive(Socket sock)
        {
            byte[] data = new byte[4096];
            int count = 0;
            while (true)
            {
                if (count == data.Length) Array.Resize(ref data, data.Length * 2);
                int read = sock.Receive(data, count, data.Length - count, SocketFlags.None);
                if (read == 0)
                {
                    Lost(sock, Protocal.Disconnect, ConnectState.Disconnect, null);
                    return;
                }
                count += read;
                int pos = 0;
                while (count - pos >= LengthSize)
                {
                    int len = ByteArrayHelper.toInt(data, (uint)pos);
                    if (len < 2) throw new SocketException((int)SocketError.ProtocolNotSupported);
                    if (count - pos - LengthSize < len) break;
                    byte[] body = new byte[len - 2];
                    Buffer.BlockCopy(data, pos + LengthSize + 2, body, 0, body.Length);
                    Post(sock, ByteArrayHelper.toUShort(data, (uint)(pos + LengthSize)), body, null);
                    pos += LengthSize + len;
                }
                Buffer.BlockCopy(data, pos, data, 0, count - pos);
                count -= pos;
            }
        }

        /// <summary>
        /// Queues a message or event of this connection; one from a connection already replaced,
        /// lost or closed by DoDisconnect is dropped, so a loss is told once.
        /// </summary>
        private void Post(Socket sock, ushort cmd, byte[] body, ConnectState? state, Exception e = null)
        {
            lock (m_queue)
            {
                if (sock != m_socket) return;
                if (state != null && state != ConnectState.Connected) m_socket = null;
                m_queue.Enqueue(new Message { cmd = cmd, body = body, state = state, error = e == null ? null : e.Message });
            }
        }

        private void Lost(Socket sock, ushort cmd, ConnectState state, Exception e)
        {
            Post(sock, cmd, GameNetWork.emptyBytes, state, e);
            Close(sock);
        }

        private static void Close(Socket sock)
        {
            try
            {
                if (sock.Connected) sock.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            sock.Close();
        }
    }
}
